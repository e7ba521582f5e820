/*
 * Shows a status bar with the current round day, a countdown tooltip, the player's bar when a
 * crimer exists, the count of criminals from a GraphQL subgraph, and CrimeCash and Crime prices
 * with up or down arrows. Initialization gets a Web3 instance and builds the subgraph query
 * service. Prices are loaded only when AppState reports contracts deployed, the round open and the
 * right network; the criminal count is loaded either way. Two timers then start: a 20-second poll
 * that refreshes prices and the count, and a 1-second countdown. One price comes from a pair's
 * reserves and the other from the swap router against the USD token. Dispose sets a flag and stops
 * both timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using System.Timers;
using Client.Pages;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Services.WalletService;
using Domain.Extensions;
using Domain.GraphQl;
using Domain.IUniswapV2Factory;
using Domain.IUniswapV2Pair;
using Domain.UniswapV2Router02;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.GameStateBar;

public class GameStateBar : StateDataChangeableBase
{
    [Inject] private IEthereumHostProvider MetamaskProvider { get; set; }

    [Inject] private IWalletService WalletService { get; set; }

    [Inject] private ServiceManager ServiceManager { get; set; }

    [Inject] private IHttpService HttpService { get; set; }

    [Inject] private ILogger Logger { get; set; }
    
    [Inject] private IConfiguration Configuration { get; set; }
    
    
    /// <summary>
    /// Only switches the CSS visibility of the root div, so the component stays rendered and its
    /// timers keep running while hidden.
    /// </summary>
    [Parameter] public bool Visible { get; set; }
    
    [Parameter] public int DaysCount { get; set; }
    
    [Parameter] public int CurrentDay { get; set; }

    /// <summary>
    /// Filled from the subgraph count at initialization and on each price-timer tick, whether or
    /// not the round is open.
    /// </summary>
    public BigInteger Criminals { set; get; }

    public decimal CrimeCashPrice { set; get; }
    public decimal CrimeGoldPrice { set; get; }

    /// <summary>
    /// Holds raw HTML from Compare, rendered as markup next to the CrimeCash price; it is unset
    /// until the first timer tick.
    /// </summary>
    private string CCashMove { set; get; }

    private string CGoldMove { set; get; }
    
    public System.Timers.Timer PriceTakerTimer { set; get; }

    /// <summary>
    /// The Uniswap V2 factory returns this address when no pair exists for two tokens, and
    /// GetPriceByToken then skips the router query.
    /// </summary>
    private const string ZeroAddress = "0x0000000000000000000000000000000000000000";
    
    /// <summary>
    /// Holds the remaining time as an offset from the Unix epoch, so HH:mm:ss formatting shows it
    /// as a clock; for example, 3725 seconds left gives 01:02:05.
    /// </summary>
    private DateTimeOffset _newRoundIn;
    public System.Timers.Timer NewRoundInTimer;

    private Web3 _web3;
    private SubgraphCrimersQueryService _subGraphCrimersQueryService;
    /// <summary>
    /// Set by Dispose and checked after the initial awaits, so timers are not created for a
    /// component disposed while it was still loading.
    /// </summary>
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "game-state-bar position-absolute");
        // Uses visibility rather than display, so the bar keeps its layout space while hidden.
        __builder.AddAttribute(2, "style", $"z-index: 1000; visibility: {(Visible ? "visible" : "hidden")}");
        __builder.AddAttribute(3, "b-gtvfn0b1ye");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "container d-flex ps-35px game-state-bar-inner ");
        __builder.AddAttribute(6, "b-gtvfn0b1ye");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "d-flex align-items-center game-inventory");
        __builder.AddAttribute(9, "b-gtvfn0b1ye");
        __builder.OpenComponent<Components.Tooltip.Tooltip>(10);
        __builder.AddAttribute(11, "Class", "modal-window text-numbers");
        __builder.AddAttribute(12, "Text", $"Time Till The Day Ends {_newRoundIn:HH:mm:ss}");
        __builder.AddAttribute(13, "Style", "width: 160px; top: 2.5em; right: -1.5em;");
        __builder.AddAttribute(14, "ChildContent", (RenderFragment)(dayBuilder =>
        {
            // The day number as text, so its first and last characters can fill the two digit
            // blocks.
            var currentRoundDay = AppState.CurrentRoundDay.ToString();

            dayBuilder.OpenElement(15, "div");
            dayBuilder.AddAttribute(16, "class", "rectangle-black me-3 d-flex align-items-center justify-content-center");
            dayBuilder.AddAttribute(17, "b-gtvfn0b1ye");
            dayBuilder.AddMarkupContent(18, "<span class=\"text me-1\" style=\"font-size: 14px; text-transform: none\" b-gtvfn0b1ye>Day</span>\n                    ");
            dayBuilder.OpenElement(19, "div");
            dayBuilder.AddAttribute(20, "class", "d-flex");
            dayBuilder.AddAttribute(21, "b-gtvfn0b1ye");
            dayBuilder.OpenElement(22, "span");
            dayBuilder.AddAttribute(23, "class", "day-counter-block p-1 ps-2 pe-2 me-1 name");
            dayBuilder.AddAttribute(24, "b-gtvfn0b1ye");
            // Pads single-digit days: day 7 shows "0" and "7", and day 14 shows "1" and "4".
            dayBuilder.AddContent(25, AppState.CurrentRoundDay < 10 ? "0" : currentRoundDay.First().ToString());
            dayBuilder.CloseElement();
            dayBuilder.AddMarkupContent(26, "\n                        ");
            dayBuilder.OpenElement(27, "span");
            dayBuilder.AddAttribute(28, "class", "day-counter-block p-1 ps-2 pe-2 me-1 name");
            dayBuilder.AddAttribute(29, "b-gtvfn0b1ye");
            dayBuilder.AddContent(30, currentRoundDay.Last().ToString());
            dayBuilder.CloseElement();
            dayBuilder.CloseElement();
            dayBuilder.CloseElement();
        }));
        __builder.CloseComponent();

        // The player's own bar appears only once a crimer is loaded and its Exist flag is true.
        if (AppState.CurrentCrimer != null && AppState.CurrentCrimer.Exist)
        {
            __builder.OpenComponent<UserStateBar>(31);
            __builder.AddAttribute(32, "Crimer", AppState.CurrentCrimer);
            __builder.CloseComponent();
        }

        __builder.CloseElement();
        __builder.AddMarkupContent(33, "\n        \n        ");
        __builder.OpenElement(34, "div");
        __builder.AddAttribute(35, "class", "d-flex text game-stats");
        __builder.AddAttribute(36, "b-gtvfn0b1ye");
        __builder.OpenElement(37, "span");
        __builder.AddAttribute(38, "class", "me-3 me-mobile-3 game-stats-item");
        __builder.AddAttribute(39, "b-gtvfn0b1ye");
        __builder.AddMarkupContent(40, "<span class=\"text-orange me-2\" b-gtvfn0b1ye>Criminals</span>");
        __builder.OpenElement(41, "span");
        __builder.AddAttribute(42, "class", "text-numbers");
        __builder.AddAttribute(43, "b-gtvfn0b1ye");
        __builder.AddContent(44, Criminals);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(45, "\n            \n            ");

        __builder.OpenComponent<Components.Tooltip.Tooltip>(46);
        __builder.AddAttribute(47, "Class", "modal-window");
        __builder.AddAttribute(48, "Text", "Add cash to metamask");
        __builder.AddAttribute(49, "Style", "width: 140px; top: 2.17em; left: -1.3em;");
        __builder.AddAttribute(50, "WrapperStyle", "cursor: pointer;");
        __builder.AddAttribute(51, "ChildContent", (RenderFragment)(cashBuilder =>
        {
            cashBuilder.OpenElement(52, "span");
            cashBuilder.AddAttribute(53, "class", "me-3 me-mobile-3");
            // A click asks the wallet to track the CrimeCash contract as CCASH with 2 decimals.
            cashBuilder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCcashToMetamask));
            cashBuilder.AddAttribute(55, "b-gtvfn0b1ye");
            cashBuilder.AddMarkupContent(56, "<span class=\"text-orange me-2\" b-gtvfn0b1ye>CCash</span>");
            cashBuilder.OpenElement(57, "span");
            cashBuilder.AddAttribute(58, "class", "text-numbers");
            cashBuilder.AddAttribute(59, "b-gtvfn0b1ye");
            cashBuilder.AddContent(60, "$ ");
            cashBuilder.AddContent(61, CrimeCashPrice);
            cashBuilder.AddContent(62, " ");
            // The cast to MarkupString makes the arrow span render as HTML instead of escaped
            // text.
            cashBuilder.AddContent(63, (MarkupString)CCashMove);
            cashBuilder.CloseElement();
            cashBuilder.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(64, "\n\n            ");

        __builder.OpenComponent<Components.Tooltip.Tooltip>(65);
        __builder.AddAttribute(66, "Class", "modal-window");
        __builder.AddAttribute(67, "Text", "Add gold to metamask");
        __builder.AddAttribute(68, "Style", "width: 140px; top: 2.17em; left: -2.5em;");
        __builder.AddAttribute(69, "WrapperStyle", "cursor: pointer;");
        __builder.AddAttribute(70, "ChildContent", (RenderFragment)(goldBuilder =>
        {
            goldBuilder.OpenElement(71, "span");
            goldBuilder.AddAttribute(72, "class", "ms-2");
            goldBuilder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCgoldToMetamask));
            goldBuilder.AddAttribute(74, "b-gtvfn0b1ye");
            goldBuilder.AddMarkupContent(75, "<span class=\"text-orange me-2\" b-gtvfn0b1ye>Crime</span>");
            goldBuilder.OpenElement(76, "span");
            goldBuilder.AddAttribute(77, "class", "text-numbers");
            goldBuilder.AddAttribute(78, "b-gtvfn0b1ye");
            goldBuilder.AddContent(79, "$ ");
            goldBuilder.AddContent(80, CrimeGoldPrice);
            goldBuilder.AddContent(81, " ");
            goldBuilder.AddContent(82, (MarkupString)CGoldMove);
            goldBuilder.CloseElement();
            goldBuilder.CloseElement();
        }));
        __builder.CloseComponent();

        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Web3 must be ready first, because both price methods build their contract services on
        // _web3.
        _web3 = await EthereumHostProvider.GetWeb3Async();
        // The subgraph endpoint comes from the subGraphCrimersUrl configuration key.
        _subGraphCrimersQueryService =
            new SubgraphCrimersQueryService(new GraphQlQueryService(
                new GraphQLHttpClient(Configuration["subGraphCrimersUrl"], new NewtonsoftJsonSerializer())));

        // If any condition fails, both prices keep their default of 0 until a timer tick succeeds.
        if (AppState.IsEverythingDeployed && AppState.IsRoundOpened && AppState.RightNetworkUsing)
        {
            // CrimeCash is priced from the CrimeCash/USDC pair reserves with precisions 6 and 2;
            // CrimeGold is priced through the router using 18 decimals.
            CrimeCashPrice = await GetPriceTokenDependLiquidPool(Configuration.GetValue<string>("PairTradingCrimeCashUSDC"), 6, 2);
            CrimeGoldPrice = await GetPriceByToken(ServiceManager["CrimeGold"], 18);
        }

        var criminalsFromGraph =
            await _subGraphCrimersQueryService.GetCountOfCrimers();

        Criminals = criminalsFromGraph;

        // The first values render before the disposed check, so they show even if the timers never
        // start.
        StateHasChanged();
        if (_disposed) return;
        
        // Polls every 20,000 ms, which is 20 seconds.
        PriceTakerTimer = new System.Timers.Timer(20000);

        PriceTakerTimer.Elapsed += async (s, e) => await OnTimerTick(s, e);

        PriceTakerTimer.Start();

        // New round in timer Part
        var dateTimeUtcNow = DateTimeOffset.UtcNow;
        // Finds the next day at 12:00 UTC: at 15:40:20 it adds a day, subtracts 15 h 40 m 20 s to
        // reach the next midnight, then adds 12 h. Milliseconds are not removed.
        var newTime = dateTimeUtcNow.AddDays(1);
        newTime = newTime.AddHours(-dateTimeUtcNow.Hour);
        newTime = newTime.AddMinutes(-dateTimeUtcNow.Minute);
        newTime = newTime.AddSeconds(-dateTimeUtcNow.Second);
        var zeroTime = newTime.AddHours(12);


        // Writes the current time and the target time to the console.
        Console.WriteLine(dateTimeUtcNow);
        Console.WriteLine(zeroTime);
        
        NewRoundInTimer = new System.Timers.Timer(1000);
        // Each second it works out the whole seconds left from Unix timestamps and re-renders so
        // the tooltip text updates.
        NewRoundInTimer.Elapsed += async (_, _) =>
        {
            var currentNowInMilliseconds = DateTimeOffset.UtcNow;
            var t = zeroTime.ToUnixTimeSeconds();
            var c = currentNowInMilliseconds.ToUnixTimeSeconds();
            // Once the target is reached this timer stops, so the countdown is not recomputed for
            // any later day.
            if (c >= t)
            {
                NewRoundInTimer.Stop();
            }

            _newRoundIn =
                DateTimeOffset.FromUnixTimeSeconds(t - c);

            StateHasChanged();
        };
        NewRoundInTimer.Start();
        
    }

    /// <summary>
    /// Runs on each 20-second tick and reuses the guard from initialization. The stored prices are
    /// the previous tick's values, so they must be compared before they are overwritten.
    /// </summary>
    private async Task OnTimerTick(object? sender, ElapsedEventArgs e)
    {
        if (AppState.IsEverythingDeployed && AppState.IsRoundOpened && AppState.RightNetworkUsing)
        {
            var currentCrimeCashPrice = await GetPriceTokenDependLiquidPool(Configuration.GetValue<string>("PairTradingCrimeCashUSDC"), 6, 2);
            var currentCrimeGoldPrice = await GetPriceByToken(ServiceManager["CrimeGold"], 18);
            
            // For example, an old price of 0.05 and a new one of 0.06 gives a green ▲; equal
            // prices give an empty string and no arrow.
            CCashMove = Compare(currentCrimeCashPrice, CrimeCashPrice);
            
            CGoldMove = Compare(currentCrimeGoldPrice, CrimeGoldPrice);
            
            CrimeCashPrice = currentCrimeCashPrice;
            CrimeGoldPrice = currentCrimeGoldPrice;
            
            // Both price methods return 0 on any failure, so two zeros are taken as failed
            // lookups. Stopping this timer also ends the regular refresh of the criminal count,
            // because that refresh runs only from these ticks.
            if (currentCrimeCashPrice == decimal.Zero && currentCrimeGoldPrice == decimal.Zero)
            {
                PriceTakerTimer.Stop();
                
                Logger.LogWarning("The Price hadn't been calculated and timer was stopped");
            }
        }
        

        var criminalsFromGraph =
            await _subGraphCrimersQueryService.GetCountOfCrimers();

        Criminals = criminalsFromGraph;

        StateHasChanged();
    }

    /// <summary>
    /// Returns an empty string when the prices are equal, a green ▲ span when the price rose and a
    /// dark red ▼ span when it fell.
    /// </summary>
    private static string Compare(decimal current, decimal old)
    {
        return current == old
            ? ""
            : current > old
                ? $"<span style='color: green'>▲</span>"
                : $"<span style='color: darkred'>▼</span>";
    }

    /// <summary>
    /// Prices one unit of a token in the USD token. It asks the factory for the token/USD pair,
    /// then asks the router how much USD one unit swaps for along the path [token, USD]. The last
    /// amount is converted with the USD token's decimals. A missing pair or any exception gives 0.
    /// </summary>
    private async Task<decimal> GetPriceByToken(string address, int decimals)
    {
        try
        {
            var factoryService =
                new IUniswapV2FactoryService(_web3, ServiceManager.SwapRouterFactoryAddress.Address);

            var routerService = new UniswapV2Router02Service(_web3, ServiceManager.SwapRouterAddress.Address);

            var usdTokenAddress = ServiceManager.UsdToken.Address;
            var usdTokenPrecision = ServiceManager.UsdToken.Decimals;

            // One whole token expressed with the token's own decimals, used as the swap input
            // amount.
            var oneTokenValue = 1m.ToBigInteger(decimals);

            var path = new List<string> { address, usdTokenAddress };

            var pairPoolAddress =
                await factoryService.GetPairQueryAsync(usdTokenAddress, address, null);

            // With no pair the router is not called, and amounts stays at default, which becomes a
            // price of 0.
            var amounts = string.Equals(pairPoolAddress, ZeroAddress)
                ? default
                : await routerService.GetAmountsOutQueryAsync(oneTokenValue, path, null);

            return amounts == default
                ? default
                : amounts.Last().ToDecimal(usdTokenPrecision).NormalizeDecimal();
        }
        catch
        {
            Logger.LogError("The price couldn't calculated with using Factory and Router Services " +
                             "\nmethod: GetPriceByToken(), file: GameStateBar.razor");
            
            return default;
        }
    }

    /// <summary>
    /// Derives a price from a pair's reserves as Reserve1 divided by Reserve0, each scaled with its
    /// own precision. The caller passes 6 for Reserve1 and 2 for Reserve0. For example, reserves
    /// that convert to 50,000 and 1,000,000 give 0.05.
    /// </summary>
    private async Task<decimal> GetPriceTokenDependLiquidPool(string pairTradingAddress, int token1Precision = 6, int token2Precision = 2)
    {
        try
        {
            var pairService = new IUniswapV2PairService(_web3, pairTradingAddress);

            var reserves =
                await pairService.GetReservesQueryAsync();

            var reserve1 = reserves.Reserve1.ToDecimal(token1Precision);
            var reserve2 = reserves.Reserve0.ToDecimal(token2Precision);

            // If Reserve0 converts to zero, the division throws and the catch block returns 0.
            var price = (reserve1 / reserve2).NormalizeDecimal();

            return price;
        }
        catch
        {
            Logger.LogError("The price couldn't calculated from liquid pool reserves " +
                             "\nmethod: GetPriceTokenDependLiquidPool(), file: GameStateBar.razor");
            
            return default;
        }
    }
    
    /// <summary>
    /// Asks the wallet service to register the CrimeCash token under the symbol CCASH with 2
    /// decimals and an icon.
    /// </summary>
    private async Task AddCcashToMetamask()
    {
        await WalletService.AddToWallet(ServiceManager["CrimeCash"], "CCASH", 2,
            "https://assets.example/icons/crime_cash.svg");
    }

    /// <summary>
    /// Same as the CrimeCash version, but for CrimeGold under the symbol CRIME with 18 decimals.
    /// </summary>
    private async Task AddCgoldToMetamask()
    {
        await WalletService.AddToWallet(ServiceManager["CrimeGold"], "CRIME", 18,
            "https://assets.example/icons/crime.svg");
    }

    /// <summary>
    /// Re-renders on every app state change so the day counter and the player's bar follow the
    /// shared state.
    /// </summary>
    protected override Task OnAppStateChange(object sender, AppState newAccount)
    {
        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The flag is set before the timers stop, so an initialization still running sees it at its
    /// check and does not start them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        _disposed = true;
        PriceTakerTimer?.Stop();
        NewRoundInTimer?.Stop();
        base.Dispose(disposing);
    }
}
