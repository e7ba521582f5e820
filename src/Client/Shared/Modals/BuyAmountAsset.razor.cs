/*
 * Shows a modal where the current account picks how many units of one asset to buy, checks that
 * amount against the daily limit read from the contract, and sends the purchase.
 * OnInitializedAsync reads the limit switch, the limit, today's purchases and whether the asset
 * has a limit through ServiceManager contract queries. Those fields drive both the rendered text
 * and the buy-button state that the Count setter keeps. Clicking buy or pressing Enter runs
 * ProcessBuy, which checks the discounted cost against cash; Buy then sends the transaction
 * through AssetsService, and the modal closes with the resulting event. Cancel closes the modal
 * and returns to the store page.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Client.Extensions;
using Client.Pages;
using Client.Services;
using Client.Services.Http;
using Client.Shared.Components.Loader;
using Domain.CrimerInfo.ContractDefinition;
using Domain.Extensions;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Nethereum.Web3;
using System;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Client.Services.NethereumServiceManager;
using Microsoft.Extensions.Logging;
using Blazored.Toast.Services;
using Domain.AssetManager.ContractDefinition;

namespace Client.Shared.Modals
{
    using Asset = Domain.Models.Entities.Asset;
    public class BuyAmountAsset : StateDataChangeableBase
    {        
        private Web3 _web3;
        private bool _isBuying = false;
        /// <summary>
        /// Whether the contract reports the daily buy limit as active; when false the rendered
        /// limit shows "-" instead of the number.
        /// </summary>
        private bool _limitStatus = false;
        private BigInteger _limit = 0;
        /// <summary>
        /// Units of this asset the current account bought today, subtracted from _limit to get what
        /// remains for today.
        /// </summary>
        private BigInteger _purchasedToday;
        private bool _asssetHasBuyLimit;
        /// <summary>
        /// True when _limit exceeds DAILY_BIG_AMOUNT, in which case the daily-limit text is not
        /// rendered at all.
        /// </summary>
        private bool _isDailyLimitBigger = false;
        private const int DAILY_BIG_AMOUNT = 10000;
        /// <summary>
        /// Recomputed on every Count assignment; together with _isBuying it decides the buy
        /// button's disabled attribute.
        /// </summary>
        private bool _isBuyBtnDisabled = false;

        [CascadingParameter] public Error Error { get; set; }
        [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }
        [Parameter] public Asset Asset { get; set; }
        /// <summary>
        /// Passed to ToDecimal when cash and cost amounts are formatted for the
        /// insufficient-balance message.
        /// </summary>
        [Parameter] public int Precision { get; set; } = 0;

        [CascadingParameter] public Client.Shared.Components.Loader.Loader Loader { get; set; }

        [Inject] private AssetsService AssetsService { get; set; }
        [Inject] private ServiceManager ServiceManager { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IHttpService Http { get; set; }
        [Inject] private ISyncSessionStorageService SessionStorage { get; set; }

        /// <summary>
        /// Starts at 1, so the input opens with a positive amount and the button enabled.
        /// </summary>
        private int _count = 1;
        private decimal Count
        {
            get => _count;
            set
            {
                // The cast drops any fraction (2.9 becomes 2) and throws OverflowException outside
                // the int range. The button is disabled when the count is not positive, or when
                // the asset has a buy limit and the count exceeds what is left today. With _limit
                // 50 and _purchasedToday 45, a count of 6 is over the 5 remaining and disables
                // buying, while the same count stays allowed if _asssetHasBuyLimit is false.
                _count = (int)value;
                _isBuyBtnDisabled = (BigInteger.Parse(_count.ToString()) <= 0 ||
                    (BigInteger.Parse(_count.ToString()) > _limit - _purchasedToday) && _asssetHasBuyLimit);
                // Re-render so the disabled attribute follows the new value; the input binder
                // calls this setter on each input event.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Hand-written render tree whose sequence numbers are constants that let the renderer
        /// match elements between renders, so markup changes should keep them unique and
        /// increasing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Overlay behind the content; clicking it cancels the same way as the cancel button.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-overlay-close");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(3, "style", "z-index: 0");
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "buy-amount-asset-content");
            builder.AddMarkupContent(6, "<div class=\"text-center pt-40px\"><label class=\"text-barlow-condensed buy-amount-asset-title \">buy assets</label></div>");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text-barlow-condensed buy-amount-asset-title ");
            // The limit text appears only for limits up to DAILY_BIG_AMOUNT, and shows the number
            // only when the limit is active and the asset has one.
            if (!_isDailyLimitBigger)
            {
                builder.OpenElement(9, "span");
                builder.AddContent(10, "Daily limit: ");
                builder.AddContent(11, _limitStatus && _asssetHasBuyLimit ? _limit.ToString() : "-");
                builder.CloseElement();
            }
            builder.AddContent(12, " You bought: ");
            builder.AddContent(13, _purchasedToday.ToString());
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex justify-content-center mt-25px");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "input-group");
            builder.AddAttribute(18, "style", "width: 260px;");

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn btn-max btn-outline-white text-barlow-condensed btn-text");
            builder.AddAttribute(21, "type", "button");
            builder.AddAttribute(22, "style", "z-index: 2;");
            // MAX asks the contract for the largest count this account may buy and writes it
            // through Count.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxAvailableAmmountAsset()));
            builder.AddContent(24, "MAX");
            builder.CloseElement();

            builder.OpenElement(25, "input");
            builder.AddAttribute(26, "type", "number");
            builder.AddAttribute(27, "class", "form-control input-interaction text-barlow-condensed btn-text text-end");
            builder.AddAttribute(28, "style", "z-index: 1;");
            // Pressing Enter submits the same way as the buy button.
            builder.AddAttribute(29, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyUp));
            builder.AddAttribute(30, "min", "1");
            // Upper bound for the browser's number input: the allowance remaining for today.
            builder.AddAttribute(31, "max", (_limit - _purchasedToday).ToString());
            builder.AddAttribute(32, "autofocus");
            builder.AddAttribute(33, "value", BindConverter.FormatValue(Count, CultureInfo.InvariantCulture));
            // Two-way binding: each input event parses the text as a decimal with invariant
            // culture and assigns it to Count. SetUpdatesAttributeName tells the renderer that the
            // element's value attribute changes as the user types.
            builder.AddAttribute(34, "oninput", EventCallback.Factory.CreateBinder<decimal>(this, value => Count = value, Count, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(35, "<div class=\"text-barlow-condensed buy-amount-asset-title buy-amount-asset-under-input\">Max 10 per transaction</div>");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "d-flex justify-content-evenly mt-25px");

            builder.OpenElement(38, "button");
            builder.AddAttribute(39, "class", "btn-cancel-buy-amount-asset text-saria-condensed");
            builder.AddAttribute(40, "type", "button");
            builder.AddAttribute(41, "disabled", _isBuying);
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(43, "cancel");
            builder.CloseElement();

            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative");
            builder.AddAttribute(46, "type", "button");
            builder.AddAttribute(47, "style", "z-index: 2;");
            // Disabled while a purchase is in flight and while the Count setter has marked the
            // amount invalid.
            builder.AddAttribute(48, "disabled", _isBuying || _isBuyBtnDisabled);
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBuyBtnClicked));
            builder.AddMarkupContent(50, "buy <img class=\"finger-print\" src=\"/icons/fingerprint.svg\">");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Web3 instance kept for Buy, which reads the gas price through it.
            _web3 = await EthereumHostProvider.GetWeb3Async();
            _limitStatus = await Loader.WaitFor(ServiceManager.CrimerInfoService.DailyBuyAssetLimitStatusQueryAsync());
            _limit = await Loader.WaitFor(ServiceManager.CrimerInfoService.DailyBuyAssetLimitQueryAsync());            
            // A limit of 20000 sets this flag and hides the daily-limit text, while a limit of 500
            // leaves the text shown.
            _isDailyLimitBigger = _limit > DAILY_BIG_AMOUNT;
            // Today's purchases for this asset type and index by the current account address.
            _purchasedToday = await Loader.WaitFor(ServiceManager.CrimerInfoService
                .GetCountOfPurchasedAssetsTodayForCrimerQueryAsync(
                    new GetCountOfPurchasedAssetsTodayForCrimerFunction()
                        {
                            AssetType = (byte)Asset.Type,
                            AssetIndex = Asset.Index,
                            CrimerAddress = AppState.CurrentAccountAddress,
                        }
                    )
                );

            // HasLimit from this record decides whether the Count setter enforces the remaining
            // allowance. Until this assignment runs the flag is false, so only non-positive counts
            // are blocked.
            var assetLimits = await Loader.WaitFor(ServiceManager.AssetManagerService.AssetsQueryAsync(
                new AssetsFunction(){
                        ReturnValue1 = (byte)Asset.Type,
                        ReturnValue2 = Asset.Index
                }
                ));

            _asssetHasBuyLimit = assetLimits.HasLimit;
        }

        private async Task Cancel()
        {
            // Close the modal as cancelled first, then navigate to the store without a full reload
            // (forceLoad false).
            await ModalInstance.CancelAsync();
            NavigationManager.NavigateTo("/store", false);
        }

        private async Task KeyUp(Microsoft.AspNetCore.Components.Web.KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                await OnBuyBtnClicked();
            }
        }

        private async Task OnBuyBtnClicked()
        {
            Logger.LogInformation($"loader is null? {Loader == null}");
            // The whole purchase runs inside Loader.WaitFor, and ProcessBuy also wraps each of its
            // own calls in it.
            await Loader.WaitFor(ProcessBuy());
        }

        private async Task ProcessBuy()
        {
            try
            {
                // Mark the purchase as running and re-render at once, so both buttons are disabled
                // before the first await.
                _isBuying = true;
                StateHasChanged();

                // Price after this account's discount for the asset type and index; the query
                // carries no count.
                var costWithDiscount = await Loader.WaitFor(ServiceManager.CrimerInfoService.GetAssetCostWithDiscountForCrimerQueryAsync(
                    new GetAssetCostWithDiscountForCrimerFunction()
                        {
                            CrimerAddress = AppState.CurrentAccountAddress,
                            AssetType = (byte)Asset.Type,
                            AssetIndex = Asset.Index
                        }
                        ));

                // Only cash is compared, and bank funds only add a hint. With Cash 30, Bank 50 and
                // cost 40, the toast reports the shortfall and suggests moving 10 from the bank.
                // With Bank 5 the sum of 35 stays below 40, so no hint is added.
                if (AppState.CurrentCrimer.Cash < costWithDiscount)
                {
                    string errorMessage = $"Not enough balance. " +
                        $"Current cash balance: {AppState.CurrentCrimer.Cash.ToDecimal(Precision)} CCASH. " +
                        $"Attempted to buy: {Asset.Name} " +
                        $"({costWithDiscount.ToDecimal(Precision)} CCASH).";

                    if (AppState.CurrentCrimer.Bank + AppState.CurrentCrimer.Cash >= costWithDiscount)
                    {
                        errorMessage += $"You can move " +
                            $"${(costWithDiscount - AppState.CurrentCrimer.Cash).ToDecimal(Precision)} CCASH " +
                            $"from bank in Dashboard -> Balance";
                    }

                    ToastService.ShowError(errorMessage);
                    // Returns without closing the modal so the user can change the amount; finally
                    // still clears _isBuying.
                    return;
                }

                var eventBuyAssetEventDTO = await Loader.WaitFor(Buy());

                // The event DTO is handed to whoever opened the modal as the Ok result.
                await ModalInstance.CloseAsync(ModalResult.Ok(eventBuyAssetEventDTO));
            }
            catch (Exception ex)
            {
                // Any failure from the queries or the transaction goes to the cascading Error
                // component.
                Error.ProcessError(ex);
            }
            finally
            {
                // Reset after errors and after the early return as well, so the buttons can be
                // enabled again on the next render.
                _isBuying = false;
            }
        }

        private async Task<EventBuyAssetEventDTO> Buy()
        {
            // The gas price is read from the node on every purchase.
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

            BuyAssetFunction message = new BuyAssetFunction();
            message.FromAddress = AppState.CurrentAccountAddress;
            message.AssetType = (byte)Asset.Type;
            message.AssetIndex = Asset.Index;
            // The bound Count, converted to the contract's integer type.
            message.Count = Count.ToBigInteger();
            message.GasPrice = gasPrice.Value;

            var eventBuyAssetEventDTO = await AssetsService.BuyAsset(message);

            return eventBuyAssetEventDTO;
        }

        private async Task SetMaxAvailableAmmountAsset()
        {
            var countAssetThatIsAvailableToBuy = await ServiceManager.CrimerInfoService.GetMaxCountOfAssetThatAvailableToBuyForCrimerQueryAsync(
                new GetMaxCountOfAssetThatAvailableToBuyForCrimerFunction()
                {
                    CrimerAddress = AppState.CurrentAccountAddress,
                    AssetType = Convert.ToByte(Asset.Type),
                    AssetIndex = Asset.Index,
                });

            // Assigned through the setter so that validation and the re-render run; ToDecimal(0)
            // applies no decimal places.
            Count = countAssetThatIsAvailableToBuy.ToDecimal(0);
        }
    }
}
