/*
 * Renders an admin form for registering a staking pool on the CrimeCashGamePools contract, and
 * sends the on-chain transactions it needs through a wallet-backed Web3 from the injected host
 * provider. The user picks a pool type with the radio inputs, types a token address that is
 * checked against the chain as it changes, and sets an open day. The Add pool button runs PostPool
 * under the cascading Loader. PostPool resolves the LP token address, creating a Uniswap-style
 * pair through the router's factory when one is missing, then submits the addPool call and waits
 * for its receipt. Validation, render and submit share the component's flag fields, and every
 * handler re-renders after changing them.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Pages;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.IERC20;
using Domain.IUniswapV2Factory;
using Domain.UniswapV2Router02;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.AdminMenu
{
    public class AddPool : StateDataChangeableBase
    {
        /// <summary>
        /// getPair returns this address when no pair exists for the two tokens, so
        /// CreateSwapPairIfNotExists compares against it without regard to case.
        /// </summary>
        private const string ZeroAddress = "0x0000000000000000000000000000000000000000";
        /// <summary>
        /// This token is added as an attribute to each element built in BuildRenderTree, and it
        /// matches the one written inline in the markup strings.
        /// </summary>
        private const string CssScope = "b-8pe36h8p8v";
        /// <summary>
        /// Set once in OnInitializedAsync; every contract service below is built on it, so the
        /// handlers expect initialization to have finished first.
        /// </summary>
        private Web3 _web3;
        /// <summary>
        /// Turned on while an address check or a submit is in progress, and read by the button's
        /// disabled condition.
        /// </summary>
        private bool _isAddPoolBtnDisabled;
        private bool _isAddressCheckLoading;

        [CascadingParameter] public Loader Loader { get; set; }

        [Inject] private ILogger Logger { get; set; }
        [Inject] private IToastService _toast { get; set; }
        [Inject] private IConfiguration _configuration { get; set; }
        [Inject] private ServiceManager _serviceManager { get; set; }
        [Inject] private IEthereumHostProvider _metamaskProvider { get; set; }

        private string TokenAddress { get; set; }
        private PoolType _poolType { get; set; }
        /// <summary>
        /// Starts invalid with the same message that ValidateLpTokenAddress gives a null address,
        /// so a custom LP pool can't be submitted before any input.
        /// </summary>
        private bool _isAddressInvalid = true;
        private string _invalidAddressMessage = "Address is required";
        private int _openDay { get; set; } = 1;

        /// <summary>
        /// Clamps every write to the range 1 to 30, so the byte cast in PostPool can't overflow;
        /// for example, 45 becomes 30, and 0 or -3 becomes 1.
        /// </summary>
        private int OpenDay
        {
            get => _openDay;
            set
            {
                if (value < 1)
                    _openDay = 1;
                else if (value > 30)
                    _openDay = 30;
                else
                    _openDay = value;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container p-0");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row mb-3");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, "<div class=\"col-1 text-orange\" b-8pe36h8p8v>\n            Pool type:\n        </div>\n        ");
            // The CCASH option is rendered checked and disabled and has no click handler, so none
            // of the shown handlers sets _poolType to Ccash.
            builder.AddMarkupContent(7, "<div class=\"col-2\" b-8pe36h8p8v><div class=\"crime-radio-input mx-2\" b-8pe36h8p8v><label class=\"text-muted\" for=\"poolTypeCcash\" b-8pe36h8p8v>CCASH</label>\n                <input type=\"radio\" checked name=\"CurrentPoolType\" id=\"poolTypeCcash\" disabled b-8pe36h8p8v></div></div>\n        ");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-2");
            builder.AddAttribute(10, CssScope);
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "crime-radio-input mx-2");
            builder.AddAttribute(13, CssScope);
            builder.AddMarkupContent(14, "<label class=\"text-orange\" for=\"poolTypeWbnb\" b-8pe36h8p8v>WBNB</label>\n                ");
            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "type", "radio");
            builder.AddAttribute(17, "name", "CurrentPoolType");
            builder.AddAttribute(18, "id", "poolTypeWbnb");
            // Clicking only records the choice; the re-render after the event disables the address
            // input and the button as required for the new type.
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _poolType = PoolType.Wbnb; }));
            builder.AddAttribute(20, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\n        ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-2");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "crime-radio-input mx-2");
            builder.AddAttribute(27, CssScope);
            builder.AddMarkupContent(28, "<label class=\"text-orange\" for=\"poolTypeCustom\" b-8pe36h8p8v>Custom LP</label>\n                ");
            builder.OpenElement(29, "input");
            builder.AddAttribute(30, "type", "radio");
            builder.AddAttribute(31, "name", "CurrentPoolType");
            builder.AddAttribute(32, "id", "poolTypeCustom");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _poolType = PoolType.CustomLp; }));
            builder.AddAttribute(34, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(35, "\n    ");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "row");
            builder.AddAttribute(38, CssScope);
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col");
            builder.AddAttribute(41, CssScope);
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "row mb-1");
            builder.AddAttribute(44, CssScope);
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "col-2");
            builder.AddAttribute(47, CssScope);
            // The validation message is shown only for the custom LP type, because only that type
            // uses the typed address.
            if (_isAddressInvalid && _poolType == PoolType.CustomLp)
            {
                builder.OpenElement(48, "span");
                builder.AddAttribute(49, "class", "text-red");
                builder.AddAttribute(50, CssScope);
                builder.AddContent(51, _invalidAddressMessage);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(52, "\n                ");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col");
            builder.AddAttribute(55, CssScope);
            if (_isAddressCheckLoading)
            {
                builder.AddMarkupContent(56, "<span class=\"text-orange spinner-border spinner-border-sm\" b-8pe36h8p8v></span>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n            ");

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "row");
            builder.AddAttribute(60, CssScope);
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "crime-group");
            builder.AddAttribute(63, CssScope);
            builder.OpenElement(64, "input");
            builder.AddAttribute(65, "class", "crime-input");
            builder.AddAttribute(66, "id", "lpAddress");
            builder.AddAttribute(67, "type", "text");
            builder.AddAttribute(68, "placeholder", "Token address");
            // The address field is greyed and disabled unless Custom LP is chosen; PostPool
            // ignores TokenAddress for the other types.
            builder.AddAttribute(69, "style", _poolType != PoolType.CustomLp ? "background-color: #353535;" : "");
            // The first StateHasChanged shows the spinner and disables the button before the
            // awaited chain queries, so a submit can't start with a half-checked address. The
            // flags are cleared only after validation has set _isAddressInvalid.
            builder.AddAttribute(70, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs args) =>
            {
                _isAddressCheckLoading = true;
                _isAddPoolBtnDisabled = true;
                StateHasChanged();

                TokenAddress = (string)args?.Value;
                await ValidateLpTokenAddress();

                _isAddPoolBtnDisabled = false;
                _isAddressCheckLoading = false;
                StateHasChanged();
            }));
            builder.AddAttribute(71, "disabled", _poolType != PoolType.CustomLp);
            builder.AddAttribute(72, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(73, "\n                    ");
            builder.AddMarkupContent(74, "<label class=\"crime-label\" for=\"lpAddress\" b-8pe36h8p8v>Token address</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(75, "\n    ");

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "row");
            builder.AddAttribute(78, CssScope);
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "col");
            builder.AddAttribute(81, CssScope);
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "crime-group");
            builder.AddAttribute(84, CssScope);
            builder.OpenElement(85, "input");
            builder.AddAttribute(86, "class", "crime-input");
            builder.AddAttribute(87, "id", "openDay");
            builder.AddAttribute(88, "type", "number");
            builder.AddAttribute(89, "min", "1");
            builder.AddAttribute(90, "max", "30");
            builder.AddAttribute(91, "style", "width: 9%; " + (_poolType != PoolType.CustomLp ? "background-color: #353535;" : ""));
            builder.AddAttribute(92, "value", BindConverter.FormatValue(OpenDay, CultureInfo.InvariantCulture));
            // The binder parses the input as an invariant-culture int and passes it to the OpenDay
            // setter. The setter clamps it, so typing 50 stores 30, and the next render writes 30
            // back into the field.
            builder.AddAttribute(93, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => OpenDay = value, OpenDay, CultureInfo.InvariantCulture));
            // Marks "value" as the attribute the browser itself changes, so the renderer keeps the
            // field in step with the bound OpenDay.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(94, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(95, "\n                ");
            builder.AddMarkupContent(96, "<label class=\"crime-label\" for=\"lpAddress\" b-8pe36h8p8v>Open day</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\n    ");

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "row justify-content-end border-bottom pb-3");
            builder.AddAttribute(100, CssScope);
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "col-2 text-end");
            builder.AddAttribute(103, CssScope);
            builder.OpenElement(104, "button");
            builder.AddAttribute(105, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative");
            builder.AddAttribute(106, "type", "button");
            builder.AddAttribute(107, "style", "width: 160px;");
            // The PostPool task is started here and handed to the cascading Loader together with
            // the flag true.
            builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(PostPool(), true)));
            // && binds tighter than ||, so the address flag counts only for Custom LP; for
            // example, WBNB selected with _isAddressInvalid still true leaves the button enabled.
            builder.AddAttribute(109, "disabled", _isAddPoolBtnDisabled || _poolType == PoolType.NaN || _isAddressInvalid && _poolType == PoolType.CustomLp);
            builder.AddAttribute(110, CssScope);
            builder.AddMarkupContent(111, "\n                Add pool\n                <img class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-8pe36h8p8v>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Gets the Web3 instance from the injected host provider once, at component
            // initialization.
            _web3 = await _metamaskProvider.GetWeb3Async();
        }

        /// <summary>
        /// Any exception from resolving the pair, from the gas query or from the transaction is
        /// caught and shown as an error toast. The finally block always re-enables the button and
        /// re-renders, whether the submit worked or not.
        /// </summary>
        private async Task PostPool()
        {
            try
            {
                _isAddPoolBtnDisabled = true;

                var swapService = new UniswapV2Router02Service(_web3, _serviceManager.SwapRouterAddress.Address);
        
                // CCASH uses the CrimeCash token address directly. WBNB pairs CrimeCash with the
                // router's WETH token, and Custom LP pairs it with the typed address; both may
                // send a createPair transaction first. A NaN type throws here, and the catch below
                // reports it.
                string lpTokenAddress = _poolType switch
                {
                    PoolType.Ccash => _serviceManager["CrimeCash"],
                    PoolType.Wbnb => await CreateSwapPairIfNotExists(_serviceManager["CrimeCash"], await swapService.WETHQueryAsync()),
                    PoolType.CustomLp => await CreateSwapPairIfNotExists(_serviceManager["CrimeCash"], TokenAddress),
                    _ => throw new ArgumentException(nameof(_poolType))
                };
                
                Logger.LogDebug($"Lp token address: {lpTokenAddress}");
                
                // The current network gas price is attached to the addPool transaction.
                var gasPriceGet = await _web3.Eth.GasPrice.SendRequestAsync();

                // The addPool call is sent only when CrimeCashGameService is set; if it is null,
                // the success toast below still shows.
                if (_serviceManager.CrimeCashGameService is not null)
                {
                    var crimeCashGamePoolsService = _serviceManager.CrimeCashGamePoolsService;

                    // The byte cast is safe because OpenDay is limited to 1 to 30. IsCrimeCash is
                    // true only for the CCASH type.
                    var addPoolMessage = new AddPoolFunction()
                    {
                        LpToken = lpTokenAddress,
                        OpenDay = (byte)OpenDay,
                        IsCrimeCash = _poolType == PoolType.Ccash,
                        FromAddress = AppState.CurrentAccountAddress,
                        GasPrice = gasPriceGet
                    };

                    // Waits for the transaction receipt, not just its submission, before the
                    // shared state update and the success toast.
                    await crimeCashGamePoolsService.AddPoolRequestAndWaitForReceiptAsync(addPoolMessage);
                }

                AppState.InvokeStateUpdate();

                // Resetting the type to NaN disables the button through its disabled condition
                // until the user picks a type again.
                _poolType = PoolType.NaN;

                StateHasChanged();

                _toast.ShowSuccess("New pool added");
            }
            catch (Exception ex)
            {
                _toast.ShowError("Cannot add new pool");

                Logger.LogError($"Cannot add new pool. Ex message: {ex}");
            }
            finally
            {
                _isAddPoolBtnDisabled = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Finds the factory through the router's factory query and asks it for the pair of tokenA
        /// and tokenB. A non-zero result is reused as it is; otherwise CreatePair sends a
        /// transaction. Either way, the caller gets the pair's address.
        /// </summary>
        private async Task<string> CreateSwapPairIfNotExists(string tokenA, string tokenB)
        {
            var swapService = new UniswapV2Router02Service(_web3, _serviceManager.SwapRouterAddress.Address);
            
            var factoryResult = await swapService.FactoryQueryAsync();

            var swapFactory = new IUniswapV2FactoryService(_web3, factoryResult);

            string pairAddress = await swapFactory.GetPairQueryAsync(tokenA, tokenB);

            if (!string.Equals(ZeroAddress, pairAddress, StringComparison.OrdinalIgnoreCase))
            {
                Logger.LogDebug($"Pair [{tokenA}, {tokenB}] is already exist");
                
                // Shows an info toast that reports the existing pair's address.
                _toast.ShowInfo("Created LP token. Address: " + pairAddress);
                
                return pairAddress;
            }
            
            pairAddress = await CreatePair(swapFactory, tokenA, tokenB);
            
            _toast.ShowSuccess($"Pair [{tokenA}, {tokenB}] created");
            
            Logger.LogDebug($"Pair [{tokenA}, {tokenB}] created. Pair address: {pairAddress}");
            
            return pairAddress;
        }

        /// <summary>
        /// Sends createPair from the current account at the current gas price and waits for the
        /// receipt. It then reads the new pair's address back with getPair instead of taking it
        /// from the receipt.
        /// </summary>
        private async Task<string> CreatePair(IUniswapV2FactoryService swapFactory, string tokenA, string tokenB)
        {
            var gasPriceGet = await _web3.Eth.GasPrice.SendRequestAsync();

            var createPairFunction = new Domain.IUniswapV2Factory.ContractDefinition.CreatePairFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                TokenA = tokenA,
                TokenB = tokenB,
                GasPrice = gasPriceGet
            };

            await swapFactory.CreatePairRequestAndWaitForReceiptAsync(createPairFunction);
            return await swapFactory.GetPairQueryAsync(tokenA, tokenB);
        }

        /// <summary>
        /// Sets _invalidAddressMessage and _isAddressInvalid for three cases: null, a string that
        /// fails the IsAddress check, or an address that fails the ERC-20 probe. A valid address
        /// clears the flag and leaves the last message in place, but that message is hidden while
        /// the flag is false.
        /// </summary>
        private async Task ValidateLpTokenAddress()
        {
            if (TokenAddress == null)
            {
                Logger.LogDebug("Lp token is null");
                _invalidAddressMessage = "Address is required";
                _isAddressInvalid = true;
            }
            else if (!TokenAddress.IsAddress())
            {
                Logger.LogDebug("Invalid address");
                _invalidAddressMessage = "Invalid address";
                _isAddressInvalid = true;
            }
            else
            {
                if (await IsSupportsErc20Interface(TokenAddress))
                {
                    Logger.LogDebug("Address support erc20 interface");
                    _isAddressInvalid = false;
                }

                else
                {
                    _invalidAddressMessage = "Token is not LP token";
                    _isAddressInvalid = true;
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Queries decimals, name and symbol in turn. If any call throws (for example, no contract
        /// or no such function), the result is false. Otherwise it is true when decimals is
        /// non-zero or name or symbol is non-null; for example, decimals 0 with a returned name
        /// still counts.
        /// </summary>
        private async Task<bool> IsSupportsErc20Interface(string address)
        {
            try
            {
                var erc20 = new IERC20Service(_web3, address);
                var decimalsRes = await erc20.DecimalsQueryAsync();
                var nameRes = await erc20.NameQueryAsync();
                var symbol = await erc20.SymbolQueryAsync();

                return decimalsRes != 0 || nameRes != null || symbol != null;
            }
            catch (Exception ex)
            {
                Logger.LogDebug($"address do not support erc20 interface. Ex msg: {ex}");

                return false;
            }
        }

        /// <summary>
        /// NaN is 0, the default value, so _poolType starts as NaN and the button stays disabled
        /// until a radio is clicked.
        /// </summary>
        private enum PoolType
        {
            NaN = 0,
            Ccash,
            Wbnb,
            CustomLp
        }
    }
}
