/*
 * Renders an admin form for adding liquidity. Two radio buttons pick the source token by name
 * (CrimeCash or CrimeGold), a checkbox switches WBNB mode, and a text input takes a paired token
 * address. Setting TokenFromName also looks up that name's contract address through
 * ServiceManager's indexer, so the stored address follows the last radio choice. Each input event
 * on the address box runs ValidateTokenAddress, which checks the text's format and then probes the
 * contract for ERC20 metadata. The result enables or disables the Add liquidity button unless WBNB
 * mode is on. Clicking the button passes the selection to AddLiquidityService.
 */
using System;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Client.Extensions;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Shared.Components.Tooltip;
using Domain.IERC20;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.Metamask;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.AdminMenu
{
    public class AddLiquidityTab : ComponentBase
    {
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

        [Inject] private ServiceManager ServiceManager { get; set; }

        [Inject] private IModalService ModalService { get; set; }

        [Inject] private IEthereumHostProvider EthereumHostProvider { get; set; }

        [Inject] private AddLiquidityService AddLiquidityService { get; set; }

        [CascadingParameter] public Loader Loader { get; set; }

        [Inject] private ILogger Logger { get; set; }

        private const string ZeroAddress = "0x0000000000000000000000000000000000000000";

        /// <summary>
        /// When true, the address input is disabled, and an invalid address neither shows its error
        /// text nor disables the Add liquidity button.
        /// </summary>
        private bool _isWBNB;
        private bool _isAddPoolBtnDisabled;
        /// <summary>
        /// Drives the spinner beside the address label while the input handler awaits validation.
        /// </summary>
        private bool _isAddressCheckLoading;
        /// <summary>
        /// Raised for the whole OnAddLiquidity call so a second click cannot start another request
        /// while one is pending.
        /// </summary>
        private bool _isOnAddLiquidityButtonDisabled;
        /// <summary>
        /// Contract address resolved for _tokenFromName; only the TokenFromName setter writes it.
        /// </summary>
        private string _tokenFromAddress;
        private string _tokenFromName;
        /// <summary>
        /// Raw text from the address input; it becomes null when the input event carries no value,
        /// and ValidateTokenAddress reports that case as "Address is required".
        /// </summary>
        private string _tokenAddress = "";
        /// <summary>
        /// Starts out invalid, with the matching message below, so the button stays disabled until
        /// a valid ERC20 address is typed or WBNB is checked.
        /// </summary>
        private bool _isAddressInvalid = true;
        private string _invalidAddressMessage = "Address is required";

        /// <summary>
        /// Keeps name and address in step: for example, clicking the Crime radio sets the name to
        /// "CrimeGold" and the address to ServiceManager["CrimeGold"].
        /// </summary>
        private string TokenFromName
        {
            get => _tokenFromName;
            set
            {
                _tokenFromName = value;
                _tokenFromAddress = ServiceManager[value];
            }
        }

        /// <summary>
        /// CrimeCash counts as available only when ServiceManager returns a non-empty address for
        /// it. This decides both the default chosen in OnInitialized and which radio markup
        /// BuildRenderTree emits.
        /// </summary>
        private bool IsCrimeCashExists => !string.IsNullOrEmpty(ServiceManager["CrimeCash"]);

        /// <summary>
        /// Hand-built render tree. Each source position keeps its own fixed sequence number, and
        /// the two branches use separate ranges, so the diffing can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "label");
            builder.AddAttribute(2, "for", "bankPayoutMethod");
            builder.AddAttribute(3, "class", "crime-radio");
            // Without a CrimeCash address, the CCASH radio is rendered disabled and wrapped in a
            // tooltip that explains why.
            if (!IsCrimeCashExists)
            {
                builder.OpenComponent<Tooltip>(4);
                builder.AddAttribute(5, "Style", "bottom: -105px");
                builder.AddAttribute(6, "Text", "Cannot add liquidity to CCASH before round is started");
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(8, "<span class=\"text-white\">CCASH</span>\n");
                    content.OpenElement(9, "input");
                    content.AddAttribute(10, "type", "radio");
                    content.AddAttribute(11, "disabled");
                    content.AddAttribute(12, "name", "CurrentPayoutMethod");
                    content.AddAttribute(13, "id", "bankPayoutMethod");
                    content.AddAttribute(14, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => { TokenFromName = "CrimeCash"; }));
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(15, "<span class=\"text-white\">CCASH</span>\n");
                builder.OpenElement(16, "input");
                builder.AddAttribute(17, "type", "radio");
                builder.AddAttribute(18, "name", "CurrentPayoutMethod");
                builder.AddAttribute(19, "id", "bankPayoutMethod");
                builder.AddAttribute(20, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => { TokenFromName = "CrimeCash"; }));
                builder.CloseElement();
            }
            builder.AddMarkupContent(21, "<span class=\"checkmark green\"></span>");
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n");

            builder.OpenElement(23, "label");
            builder.AddAttribute(24, "for", "cashPayoutMethod");
            builder.AddAttribute(25, "class", "crime-radio mx-3");
            builder.AddMarkupContent(26, "<span class=\"text-white\">Crime</span>");
            // Mirrors the CCASH branch: the Crime radio is pre-checked only when CrimeCash is
            // missing, which matches the CrimeGold default set in OnInitialized.
            if (!IsCrimeCashExists)
            {
                builder.OpenElement(27, "input");
                builder.AddAttribute(28, "type", "radio");
                builder.AddAttribute(29, "checked");
                builder.AddAttribute(30, "name", "CurrentPayoutMethod");
                builder.AddAttribute(31, "id", "cashPayoutMethod");
                builder.AddAttribute(32, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => { TokenFromName = "CrimeGold"; }));
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(33, "input");
                builder.AddAttribute(34, "type", "radio");
                builder.AddAttribute(35, "name", "CurrentPayoutMethod");
                builder.AddAttribute(36, "id", "cashPayoutMethod");
                builder.AddAttribute(37, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => { TokenFromName = "CrimeGold"; }));
                builder.CloseElement();
            }
            builder.AddMarkupContent(38, "<span class=\"checkmark red\"></span>");
            builder.CloseElement();
            builder.AddMarkupContent(39, "\n");

            builder.OpenElement(40, "input");
            builder.AddAttribute(41, "type", "checkbox");
            builder.AddAttribute(42, "class", "crime-checkbox");
            builder.AddAttribute(43, "id", "isWbnb");
            // Two-way binding: the checked state is read from _isWBNB, the change binder writes it
            // back, and SetUpdatesAttributeName tells the renderer that the browser changes
            // "checked" itself.
            builder.AddAttribute(44, "checked", BindConverter.FormatValue(_isWBNB));
            builder.AddAttribute(45, "onchange",
                EventCallback.Factory.CreateBinder(this, (bool value) => _isWBNB = value, _isWBNB));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddMarkupContent(46, "\n");
            builder.AddMarkupContent(47, "<label for=\"isWbnb\">Is WBNB?</label>\n");

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "crime-group");
            builder.OpenElement(50, "input");
            builder.AddAttribute(51, "class", "crime-input");
            builder.AddAttribute(52, "id", "tokenAddress");
            // Runs on each input event. It raises the loading flags, stores the text, and awaits
            // validation, which may make several chain queries. It then lowers the flags and
            // re-renders to show the result.
            builder.AddAttribute(53, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs args) =>
            {
                _isAddressCheckLoading = true;
                _isAddPoolBtnDisabled = true;
                _tokenAddress = (string)args?.Value;
                await ValidateTokenAddress();
                _isAddPoolBtnDisabled = false;
                _isAddressCheckLoading = false;
                StateHasChanged();
            }));
            builder.AddAttribute(54, "type", "text");
            builder.AddAttribute(55, "placeholder", "Token address");
            // In WBNB mode the address box is disabled, so no token address is typed there.
            builder.AddAttribute(56, "disabled", _isWBNB);
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n");
            builder.AddMarkupContent(58, "<label class=\"crime-label\" for=\"tokenAddress\">Token address</label>");
            if (_isAddressCheckLoading)
                builder.AddMarkupContent(59, "<span class=\"text-orange spinner-border spinner-border-sm\"></span>");
            // The error text is hidden in WBNB mode even when the last check failed.
            if (_isAddressInvalid && !_isWBNB)
            {
                builder.OpenElement(60, "span");
                builder.AddAttribute(61, "class", "text-red");
                builder.AddContent(62, _invalidAddressMessage);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(63, "\n");

            builder.OpenElement(64, "button");
            builder.AddAttribute(65, "type", "button");
            builder.AddAttribute(66, "class", "btn btn-warning");
            // && binds tighter than ||, so the button is disabled while a submit is pending, or
            // when the address is invalid and WBNB is off. For example, an invalid address with
            // WBNB checked leaves the button enabled.
            builder.AddAttribute(67, "disabled", _isOnAddLiquidityButtonDisabled || _isAddressInvalid && !_isWBNB);
            builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddLiquidity));
            builder.AddMarkupContent(69, "\n        Add liquidity\n    ");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Picks the default source token before the first render. Because the setter resolves the
        /// address, _tokenFromAddress is filled here as well.
        /// </summary>
        protected override void OnInitialized()
        {
            if (IsCrimeCashExists)
                TokenFromName = "CrimeCash";
            else
                TokenFromName = "CrimeGold";
        }

        /// <summary>
        /// Sorts input into three outcomes. Null gives "Address is required". Text failing
        /// IsAddress gives "Invalid address" and makes no network call. A well-formed address is
        /// probed as an ERC20 contract. On success the message is left unchanged, but it is only
        /// rendered while _isAddressInvalid is true.
        /// </summary>
        private async Task ValidateTokenAddress()
        {
            if (_tokenAddress is not null)
            {
                if (!_tokenAddress.IsAddress())
                {
                    Logger.LogDebug("Invalid address");
                    _invalidAddressMessage = "Invalid address";
                    _isAddressInvalid = true;
                }
                else if (await IsSupportsERC20Interface(_tokenAddress))
                {
                    Logger.LogDebug("Address support erc20 interface");
                    _isAddressInvalid = false;
                }
                else
                {
                    _invalidAddressMessage = "This token does not support ERC20 interface";
                    _isAddressInvalid = true;
                }
            }
            else
            {
                Logger.LogDebug("Lp token is null");
                _invalidAddressMessage = "Address is required";
                _isAddressInvalid = true;
            }

            // Re-renders here so the outcome shows even before the caller's own StateHasChanged.
            StateHasChanged();
        }

        /// <summary>
        /// Queries decimals, name and symbol in turn; any one of them being non-zero or non-empty
        /// counts as support. For example, decimals 18 with an empty name returns true, while 0, ""
        /// and "" returns false. If any query throws, the method logs the exception and returns
        /// false, even when an earlier query had answered.
        /// </summary>
        private async Task<bool> IsSupportsERC20Interface(string address)
        {
            try
            {
                var web3 = await EthereumHostProvider.GetWeb3Async();
                var erc20 = new IERC20Service(web3, address);
                var decimalsRes = await erc20.DecimalsQueryAsync();
                var nameRes = await erc20.NameQueryAsync();
                var symbolRes = await erc20.SymbolQueryAsync();

                return decimalsRes != 0 || !string.IsNullOrEmpty(nameRes) || !string.IsNullOrEmpty(symbolRes);
            }
            catch (Exception e)
            {
                Logger.LogDebug($"address do not support erc20 interface. Ex msg: {e}");
                return false;
            }
        }

        /// <summary>
        /// Disables the button for the service call and re-enables it in finally, whether the call
        /// succeeds or throws. Exceptions are only logged.
        /// </summary>
        private async Task OnAddLiquidity()
        {
            try
            {
                _isOnAddLiquidityButtonDisabled = true;
                // Sends the selection as it stands at click time: the source name, its resolved
                // address, the typed token address and the WBNB flag.
                await AddLiquidityService.AddLiqudity(TokenFromName, _tokenFromAddress, _tokenAddress, _isWBNB);
            }
            catch (Exception e)
            {
                Logger.LogError("Add liquidity exception: " + e);
            }
            finally
            {
                _isOnAddLiquidityButtonDisabled = false;
            }
        }
    }
}
