/*
 * Admin panel that shows the game's on-chain settings as numeric inputs and writes them back to
 * two contracts. Initialize reads the game settings from the CrimerInfo service and the daily roll
 * limit from the CrimeMarketplace service into string-backed fields. It runs on first load and
 * again on every app state change. BuildRenderTree renders one input per field plus two buttons,
 * and each input edits its field's StringValue. Accept sends all ten game values in one
 * SetGameSettings transaction, and Change sends the roll limit in a SetMaximumRollsPerDay
 * transaction; both use the node's current gas price through the Web3 instance that Initialize
 * stores.
 */
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Domain.CrimeMarketplace.ContractDefinition;
using Domain.CrimerInfo.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using System;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;

namespace Client.Shared;


public class GameSettings : StateDataChangeableBase
{
    /// <summary>
    /// Each field holds the text its input shows and edits in StringValue, while the transaction
    /// builders read Value from the same field.
    /// </summary>
    private TypeStringValue<BigInteger> _bank = new();
    private TypeStringValue<BigInteger> _cash = new();
    private TypeStringValue<BigInteger> _attack = new();
    private TypeStringValue<BigInteger> _defense = new();
    private TypeStringValue<BigInteger> _protectedUntil = new();
    private TypeStringValue<BigInteger> _minLimit = new();
    private TypeStringValue<BigInteger> _maxLimit = new();
    private TypeStringValue<byte> _maxStolenCountLimit = new();
    private TypeStringValue<byte> _startCashMintAtRoundDay = new();
    private TypeStringValue<byte> _cashMintAmountPercentage = new();

    private TypeStringValue<BigInteger> _maximumNftRolls= new();
    /// <summary>
    /// True while a roll-limit transaction is pending; it is rendered as the Change button's
    /// disabled attribute.
    /// </summary>
    private bool _changeNftRollsAmountBtnDisabled;

    [Inject]
    private IToastService ToastService { get; set; }
    [Inject]
    private ILogger Logger { get; set; }
    [Inject]
    private Services.NethereumServiceManager.ServiceManager ServiceManager { get; set; }
    [Inject]
    private IEthereumHostProvider MetamaskHostProvider { get; set; }
    [Inject]
    private Microsoft.Extensions.Configuration.IConfiguration Configuration { get; set; }

    /// <summary>
    /// Cascaded from an ancestor; both loading and the transactions are awaited through it with
    /// disableBackground set.
    /// </summary>
    [CascadingParameter]
    public Shared.Components.Loader.Loader Loader { get; set; }

    /// <summary>
    /// Set by Initialize; both transaction methods request the gas price through it, so they rely
    /// on Initialize having run first.
    /// </summary>
    private Nethereum.Web3.Web3 _web3;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Until AppState reports everything deployed, only this notice renders, with no inputs or
        // buttons.
        if (!AppState.IsEverythingDeployed)
        {
            builder.AddMarkupContent(0, "<div class=\"text-white\">Deploy everything for changing game settings</div>");
            return;
        }

        builder.AddMarkupContent(1, "<h2 class=\"text-orange\">Game settings</h2>");

        // Sequence numbers are fixed per call site so Blazor can match elements between renders,
        // and each group gets its own region.
        AddInputGroup(builder, 2, "bank", "Bank", "Bank",
            () => _bank.StringValue, value => _bank.StringValue = value);
        AddInputGroup(builder, 3, "cash", "Cash", "Cash",
            () => _cash.StringValue, value => _cash.StringValue = value);
        AddInputGroup(builder, 4, "attack", "Attack", "Attack",
            () => _attack.StringValue, value => _attack.StringValue = value);
        AddInputGroup(builder, 5, "defense", "Defense", "Defense",
            () => _defense.StringValue, value => _defense.StringValue = value);
        AddInputGroup(builder, 6, "protectedUntil", "Protected Until", "Protected Until",
            () => _protectedUntil.StringValue, value => _protectedUntil.StringValue = value);
        AddInputGroup(builder, 7, "minStolenRateLimit", "Min Stolen Rate Limit", "Min Stolen Rate Limit",
            () => _minLimit.StringValue, value => _minLimit.StringValue = value);
        AddInputGroup(builder, 8, "maxStolenRateLimit", "Max Stolen Rate Limit", "Max Stolen Rate Limit",
            () => _maxLimit.StringValue, value => _maxLimit.StringValue = value);
        AddInputGroup(builder, 9, "maxStolenCountLimit", "Max Stolen Count Limit", "Max Stolen Count Limit",
            () => _maxStolenCountLimit.StringValue, value => _maxStolenCountLimit.StringValue = value);
        AddInputGroup(builder, 10, "startCashMintAtRoundDay", "round day start mint CCash from user's Asset buy'",
            "Start Cash Mint (Round Day)  ",
            () => _startCashMintAtRoundDay.StringValue, value => _startCashMintAtRoundDay.StringValue = value);
        AddInputGroup(builder, 11, "cashMintAmountPercentage", "Percent CCash From asset's price'",
            "Percent CCash will be sent from asset's price",
            () => _cashMintAmountPercentage.StringValue, value => _cashMintAmountPercentage.StringValue = value);

        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "type", "button");
        builder.AddAttribute(14, "class", "btn btn-success px-2");
        // ChangeSettings runs as an EventCallback, so the component re-renders once its task
        // completes.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeSettings));
        builder.AddContent(16, "Accept");
        builder.CloseElement();

        builder.AddMarkupContent(17, "<h2 class=\"text-orange mt-3\">NFT settings</h2>");

        AddInputGroup(builder, 18, "maximumNftRolls", "Maximum NFT Rolls", "Maximum NFT Rolls",
            () => _maximumNftRolls.StringValue, value => _maximumNftRolls.StringValue = value);

        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "type", "button");
        builder.AddAttribute(21, "class", "btn btn-success px-2");
        // Blazor leaves out a boolean attribute whose value is false, so the button is enabled
        // unless a roll change is pending.
        builder.AddAttribute(22, "disabled", _changeNftRollsAmountBtnDisabled);
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeNftRollsAmountBtnClick));
        builder.AddContent(24, "Change");
        builder.CloseElement();
    }

    /// <summary>
    /// The region gives the group its own sequence space. For example, the bank group opens region
    /// 2 and the attack group opens region 4, and both can use 0 to 12 inside without clashing with
    /// each other or with the outer numbers.
    /// </summary>
    private void AddInputGroup(RenderTreeBuilder builder, int sequence, string id, string placeholder, string label,
        Func<string> getValue, Action<string> setValue)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "crime-group");

        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "number");
        builder.AddAttribute(4, "class", "crime-input");
        builder.AddAttribute(5, "id", id);
        builder.AddAttribute(6, "placeholder", placeholder);
        builder.AddAttribute(7, "value", BindConverter.FormatValue(getValue(), CultureInfo.InvariantCulture));
        // Because setValue takes a string, the binder stores the raw input text, and no conversion
        // happens until Value is read at send time.
        builder.AddAttribute(8, "onchange",
            EventCallback.Factory.CreateBinder(this, setValue, getValue(), CultureInfo.InvariantCulture));
        // Tells the renderer that the onchange binder updates the value attribute, keeping the DOM
        // value and the render tree in step.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.OpenElement(9, "label");
        builder.AddAttribute(10, "class", "crime-label");
        builder.AddAttribute(11, "for", id);
        builder.AddContent(12, label);
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    protected override Task OnInitializedAsync()
    {
       
        // Loader awaits the whole load, so the background stays disabled until the settings arrive
        // or the load fails.
        return Loader.WaitFor(Initialize(), disableBackground: true);
        
    }
    private async Task Initialize()
    {
        try
        {

                _web3 = await EthereumHostProvider.GetWeb3Async();
                var settingsDto= await ServiceManager?.CrimerInfoService
                    ?.GetGameSettingsQueryAsync();

                 // If the query yields null, every StringValue becomes null and the inputs render
                 // empty.
                 _bank.StringValue = settingsDto?.InitBank.ToString();

                _cash.StringValue = settingsDto?.InitCash.ToString();

                _attack.StringValue = settingsDto?.InitAttack.ToString();

                _defense.StringValue = settingsDto?.InitDefense.ToString();

                _protectedUntil.StringValue = settingsDto?.InitProtectedUntil.ToString();
                
                _minLimit.StringValue = settingsDto?.MinLimit.ToString();

                _maxLimit.StringValue = settingsDto?.MaxLimit.ToString();

                _maxStolenCountLimit.StringValue = settingsDto?.MaxStolenCountLimit.ToString();

                _startCashMintAtRoundDay.StringValue =
                                        settingsDto?.StartCashMintAtRoundDay.ToString();

                _cashMintAmountPercentage.StringValue =
                                        settingsDto?.CashMintAmountPercentage.ToString();


                // The roll limit comes from the marketplace contract, separate from the other
                // settings.
                var dailyRolls = await ServiceManager?.CrimeMarketplaceService
                .MaximumRollsPerDayQueryAsync();

                _maximumNftRolls.StringValue = dailyRolls.ToString();
        }
        catch (Exception ex)
        {
            // Only the message is logged; the user gets a generic toast instead of the details.
            Logger.LogError(ex.Message);
            ToastService.ShowError("Something went wrong while loading Settings component. Try to refresh the page");
        }
        // Runs after success and failure alike, so the inputs show whatever values were loaded.
        StateHasChanged();
    }
    private async Task ChangeNftRollsAmountBtnClick()
    {
        try
        {
            // Set before the first await; Blazor re-renders at that point, so the button is
            // disabled while the transaction runs.
            _changeNftRollsAmountBtnDisabled = true;
            await Loader.WaitFor(ChangeNftRollsAmount(), disableBackground: true);

        }
        catch (Exception ex)
        {
            // Failures are only logged here, and no toast is shown for this action.
            Logger.LogError($"ChangeNftRollsAmount exception: {ex.ToString()}");
        }
        finally
        {
            // Cleared in finally so the button becomes usable again even after a failed
            // transaction.
            _changeNftRollsAmountBtnDisabled = false;

        }
        StateHasChanged();
    }
    private async Task ChangeNftRollsAmount()
    {
        // Gas price is fetched fresh from the node on each click rather than cached.
        var gasPrice = 
                await _web3.Eth.GasPrice.SendRequestAsync();


        var contract = ServiceManager.CrimeMarketplaceService;

        // RollsPerDay is taken from the edited input; the transaction is sent from AppState's
        // current account.
        var command = new SetMaximumRollsPerDayFunction()
        {
            FromAddress = AppState.CurrentAccountAddress,
            RollsPerDay = _maximumNftRolls.Value,
            GasPrice = gasPrice.Value
           };

        
        // Awaits until a receipt comes back, and any exception propagates to
        // ChangeNftRollsAmountBtnClick.
        var addAssetReceipt = await contract.SetMaximumRollsPerDayRequestAndWaitForReceiptAsync(command);

        
    }
    protected override async Task OnAppStateChange(object sender, Services.AppState newAccount)
    {
        // Any app state change reloads every value from the contracts, overwriting edits that were
        // not yet sent.
        await Loader.WaitFor(Initialize(), disableBackground: true);
    }
    private async Task ChangeSettings()
    {
        var gasPrice = 
           await _web3.Eth.GasPrice.SendRequestAsync();


        var contract = ServiceManager.CrimerInfoService;

        // All ten settings go in one transaction, so untouched inputs resend their loaded values.
        var command = new SetGameSettingsFunction()
        {
            FromAddress = AppState.CurrentAccountAddress,
            Bank = _bank.Value,
            Cash = _cash.Value,
            Attack = _attack.Value,
            Defense = _defense.Value,
            ProtectedUntil = _protectedUntil.Value,

            MinLimit = _minLimit.Value,
            MaxLimit = _maxLimit.Value,
            MaxStolenCountLimit = _maxStolenCountLimit.Value,

            StartCashMintAtRoundDay = _startCashMintAtRoundDay.Value,
            CashMintAmountPercentage = _cashMintAmountPercentage.Value,
            GasPrice = gasPrice.Value
            
        };

        try
        {

            // Only the transaction and its receipt wait are inside the try, and they run under the
            // loader.
            var receipt = await Loader.WaitFor(
                    contract.SetGameSettingsRequestAndWaitForReceiptAsync(command), 
                    disableBackground: true);
            // Shown only after a receipt is returned for the transaction.
            ToastService.ShowSuccess("Params successfully updated");
            
        }
        catch (Exception ex)
        {
            // The user sees a generic message while the exception message goes to the log.
            ToastService.ShowError("Params update failed");
            Logger.LogError(ex.Message);
        }

    }
}
