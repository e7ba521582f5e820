/*
 * A Blazor modal that lets the connected account deposit two tokens into a Uniswap V2-style router
 * to create LP tokens. The render tree shows the pool price from Ratio and two amount inputs.
 * Their property setters round each amount to the token's precision and keep the two amounts in
 * that ratio. The percent and MAX shortcuts read on-chain balances to fill them. The create button
 * runs OnAddLiquidity, which checks balances, approves the router where the allowance is short,
 * calls addLiquidity (or addLiquidityETH when IsWbnb is set), and closes the modal with the pair
 * address from the factory. _web3 is set in OnInitializedAsync and every chain call depends on it,
 * while failures go to the cascaded Error and cancel the modal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using BlazorPagination;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.Extensions;
using Domain.IERC20;
using Domain.IERC20.ContractDefinition;
using Domain.IUniswapV2Factory;
using Domain.IUniswapV2Factory.ContractDefinition;
using Domain.UniswapV2Router02;
using Domain.UniswapV2Router02.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.ABI;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.Modals
{
    public class AddLiquidity : StateDataChangeableBase
    {
        /// <summary>
        /// Scope attribute stamped on every element, and also written literally into the raw markup
        /// strings, so the component's isolated CSS selectors match them; changing it means
        /// changing both places.
        /// </summary>
        private const string CssScope = "b-l2pxiqvm43";

        /// <summary>
        /// Null until OnInitializedAsync completes; every balance, allowance and transaction call
        /// reads it.
        /// </summary>
        private Web3 _web3;

        [CascadingParameter]
        public Loader Loader { get; set; }
        
        [CascadingParameter]
        public Error Error { get; set; }
        
        [CascadingParameter]
        public BlazoredModalInstance ModalInstance { get; set; }

        /// <summary>
        /// When true, the second token is paid from the account's native balance: its balance comes
        /// from eth_getBalance and the deposit goes through addLiquidityETH with the amount sent as
        /// value.
        /// </summary>
        [Parameter]
        public bool IsWbnb { get; set; }
        
        [Parameter]
        public string TokenFromAddress { get; set; }

        [Parameter]
        public string TokenFromName { get; set; }

        [Parameter]
        public int TokenFromPrecision { get; set; }

        [Parameter]
        public string AnotherTokenAddress { get; set; }

        [Parameter]
        public string AnotherTokenName { get; set; }

        [Parameter]
        public int AnotherTokenPrecision { get; set; }

        /// <summary>
        /// Pool price as A units of the first token to B units of the other. Null means the pool
        /// has no liquidity yet: the text says so, and the two amount fields no longer drive each
        /// other.
        /// </summary>
        [Parameter]
        public Ratio? Ratio { get; set; }
        
        /// <summary>
        /// Starts at 10; OnInitializedAsync pushes it back through the setter so the opposite
        /// amount is derived before the first full render.
        /// </summary>
        private decimal _tokenFromAmount = 10;

        private decimal TokenFromAmount
        {
            get => _tokenFromAmount;
            set
            {
                // Rounds toward positive infinity at the token's precision, e.g. 1.231 with
                // precision 2 becomes 1.24.
                _tokenFromAmount = decimal.Round(value, TokenFromPrecision, MidpointRounding.ToPositiveInfinity);
                if (Ratio is null) return;
                // Above this bound the coupled update is skipped, which keeps value * B from
                // overflowing decimal; the input's max attribute uses the same bound.
                if (_tokenFromAmount > decimal.MaxValue / 1000000) return;
                // Derives the other amount from the ratio, e.g. A = 2, B = 5 and 10 entered gives
                // 10 * 5 / 2 = 25. It writes the backing field, so the other setter does not fire
                // back.
                _tokenToAmount = decimal.Round(value * Ratio.Value.B / Ratio.Value.A, AnotherTokenPrecision, MidpointRounding.ToPositiveInfinity); 
                // The button state is refreshed here only when a ratio exists; with no ratio it
                // keeps its previous value.
                _addLiquidityButtonDisabled = _tokenFromAmount <= 0;
            }
        }

        private decimal _tokenToAmount = 0;

        private decimal TokenToAmount
        {
            get => _tokenToAmount;
            set
            {
                _tokenToAmount = decimal.Round(value, AnotherTokenPrecision, MidpointRounding.ToPositiveInfinity);
                if (Ratio is null) return;
                // Same overflow guard for this direction, with the bound decimal.MaxValue / 10^10.
                if (_tokenToAmount > decimal.MaxValue / 10000000000) return;
                // Inverse of the other setter: 25 entered with A = 2, B = 5 gives 25 / 5 * 2 = 10
                // units of the first token.
                _tokenFromAmount = decimal.Round(value / Ratio.Value.B * Ratio.Value.A, TokenFromPrecision, MidpointRounding.ToPositiveInfinity);
                
                _addLiquidityButtonDisabled = _tokenToAmount <= 0;
            }
        }

        [Inject]
        private ILogger Logger { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        /// <summary>
        /// Writes the modal's DOM by hand. Sequence numbers are fixed per source position so the
        /// renderer can diff between renders; the two branches of the price text use distinct
        /// numbers, and the amount columns get their own regions.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "overlay-wrapper");
            // Clicking the backdrop closes the modal without a result, the same as the cross
            // button below.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ModalInstance.CloseAsync()));
            builder.AddAttribute(3, CssScope);
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col d-flex justify-content-end");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "btn-cross");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ModalInstance.CloseAsync()));
            builder.AddAttribute(14, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(15, "<div class=\"row mt-17\" b-l2pxiqvm43><div class=\"col text-barlow-condensed add-liquidity-modal-title\" b-l2pxiqvm43>\n        create lp token\n    </div></div>\n");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row mt-20px");
            builder.AddAttribute(18, CssScope);
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "text-center text-saria-condensed add-liquidity-modal-description");
            builder.AddAttribute(21, CssScope);
            if (Ratio.HasValue)
            {
                builder.OpenElement(22, "p");
                builder.AddAttribute(23, CssScope);
                builder.AddContent(24, "For ");
                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "text-orange");
                builder.AddAttribute(27, CssScope);
                // Shows A divided by itself, which is 1 for any nonzero A, so the sentence reads
                // as one unit of the first token.
                builder.AddContent(28, Ratio.Value.A / Ratio.Value.A);
                builder.AddContent(29, "  ");
                builder.AddContent(30, TokenFromName);
                builder.CloseElement();
                builder.AddContent(31, " you have to pay ");
                builder.OpenElement(32, "span");
                builder.AddAttribute(33, "class", "text-orange");
                builder.AddAttribute(34, CssScope);
                // Price of one first-token unit in the other token, e.g. A = 2, B = 5 displays
                // 2.5.
                builder.AddContent(35, Ratio.Value.B / Ratio.Value.A);
                builder.AddContent(36, " ");
                builder.AddContent(37, AnotherTokenName);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(38, "<p b-l2pxiqvm43>There is <span class=\"text-orange\" b-l2pxiqvm43>no liquidity</span> yet. You can be the first person who will add it.</p>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "row");
            builder.AddAttribute(41, CssScope);

            // Each AddAmountColumn call restarts its sequence numbers at 0; the regions keep the
            // two columns' numbers from clashing with each other and with this method's.
            builder.OpenRegion(42);
            AddAmountColumn(builder, "col add-liq-margin-left", TokenFromName, TokenFromPrecision,
                decimal.MaxValue / 1000000, TokenFromAmount, value => TokenFromAmount = value);
            builder.CloseRegion();

            // This input's max, decimal.MaxValue / 10^11, is ten times lower than the guard bound
            // in TokenToAmount.
            builder.OpenRegion(43);
            AddAmountColumn(builder, "col add-liq-margin-right", AnotherTokenName, AnotherTokenPrecision,
                decimal.MaxValue / 100000000000, TokenToAmount, value => TokenToAmount = value);
            builder.CloseRegion();

            builder.CloseElement();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "row mt-30px");
            builder.AddAttribute(46, CssScope);
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "col text-center");
            builder.AddAttribute(49, CssScope);
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "btn btn-profile btn-profile-text text-saria-condensed");
            builder.AddAttribute(52, "type", "button");
            builder.AddAttribute(53, "style", "width: 200px; color: #fff;");
            // Runs the whole add-liquidity flow under the cascaded Loader; the disabled flag is
            // set inside OnAddLiquidity, not here.
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(OnAddLiquidity(), true)));
            builder.AddAttribute(55, "disabled", _addLiquidityButtonDisabled);
            builder.AddAttribute(56, CssScope);
            builder.AddMarkupContent(57, "\n                create\n        ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one token column: the 50%, 25% and MAX shortcuts and a numeric input bound to
        /// one amount property through setAmount. Both columns share the same shortcut handler, so
        /// any shortcut refills both amounts.
        /// </summary>
        private void AddAmountColumn(RenderTreeBuilder builder, string columnClass, string tokenName, int precision,
            decimal maxAmount, decimal amount, Action<decimal> setAmount)
        {
            // Smallest unit the input accepts, used as both min and step, e.g. precision 6 gives
            // 0.000001. It is computed in double, so the value for large precisions is
            // approximate.
            var step = 1d / Math.Pow(10d, precision);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "flex-row justify-content-center");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "amount-wrapper w-25");
            builder.AddAttribute(8, "style", "z-index: 2");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "flex-row h-50");
            builder.AddAttribute(12, CssScope);
            // AddPercentButton consumes six sequence numbers, here 13 to 18 and 19 to 24, which is
            // why the MAX element starts at 25.
            AddPercentButton(builder, 13, "hover-text-orange p-5px half-button-elem", 0.5m, "\n                        50%\n                    ");
            AddPercentButton(builder, 19, "hover-text-orange p-5px w-50", 0.25m, "\n                        25%\n                    ");
            builder.CloseElement();
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "hover-text-orange flex-row p-5px max-button-elem h-50");
            builder.AddAttribute(27, "type", "button");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentValues(1m)));
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, "<span b-l2pxiqvm43>MAX</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "flex-column text-align-center vertical-align-middle w-75");
            builder.AddAttribute(33, "style", "margin-left: -10px;");
            builder.AddAttribute(34, CssScope);
            builder.OpenElement(35, "span");
            builder.AddAttribute(36, "class", "text-saria-condensed add-liquidity-modal-token-name h-50");
            builder.AddAttribute(37, "style", "padding: 6px");
            builder.AddAttribute(38, CssScope);
            builder.AddContent(39, tokenName);
            builder.CloseElement();
            builder.OpenElement(40, "input");
            builder.AddAttribute(41, "type", "number");
            builder.AddAttribute(42, "class", "form-control input-interaction text-center h-50");
            builder.AddAttribute(43, "style", "z-index: 1;");
            builder.AddAttribute(44, "placeholder", tokenName + " amount");
            builder.AddAttribute(45, "min", step);
            builder.AddAttribute(46, "step", step);
            builder.AddAttribute(47, "max", maxAmount);
            // Formats with the invariant culture so the decimal separator matches what the number
            // input and the binder below use.
            builder.AddAttribute(48, "value", BindConverter.FormatValue(amount, CultureInfo.InvariantCulture));
            // Bound on oninput rather than onchange, so each keystroke goes through the property
            // setter and the opposite field is recalculated while typing.
            builder.AddAttribute(49, "oninput", EventCallback.Factory.CreateBinder(this, setAmount, amount, CultureInfo.InvariantCulture));
            // Marks value as the attribute this handler updates, so the renderer keeps the DOM
            // value in step with the rounded amount.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(50, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one clickable percent shortcut using sequence numbers sequence through sequence +
        /// 5; callers must leave that range free.
        /// </summary>
        private void AddPercentButton(RenderTreeBuilder builder, int sequence, string cssClass, decimal percent, string text)
        {
            builder.OpenElement(sequence, "span");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, "type", "button");
            builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentValues(percent)));
            builder.AddAttribute(sequence + 4, CssScope);
            builder.AddMarkupContent(sequence + 5, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Loads the account's ERC-20 balance of the first token and assigns it through the setter,
        /// so with a ratio the other amount is recomputed too. Returns the rounded value.
        /// </summary>
        private async Task<decimal> SetMaxTokenFrom()
        {
            var erc20TokenFrom = new IERC20Service(_web3, TokenFromAddress);
            TokenFromAmount = (await erc20TokenFrom.BalanceOfQueryAsync(AppState.CurrentAccountAddress)).ToDecimal(TokenFromPrecision);
            return TokenFromAmount;
        }

        /// <summary>
        /// Fills both fields from balances, then scales down whichever side is over. Trace with A =
        /// 1, B = 2 and balances 10 and 30: first from = 10, to = 20; then to = 30, from = 15; from
        /// exceeds 10, so it becomes 10 * percent, and for 50% to follows as 10. Without a ratio
        /// both fields end at full balance and percent has no effect.
        /// </summary>
        private async Task SetPercentValues(decimal percent)
        {
            var maxTokenFrom = await SetMaxTokenFrom();
            var maxTokenTo = await SetMaxTokenTo();
            // A zero first-token balance only warns; the fields are still set.
            if (maxTokenFrom == 0)
            {
                ToastService.ShowWarning("Please, Check your CCash Balance on MetaMask Wallet.");
            }
            if (TokenToAmount > maxTokenTo) TokenToAmount = maxTokenTo * percent;
            if (TokenFromAmount > maxTokenFrom) TokenFromAmount = maxTokenFrom * percent;
        }

        /// <summary>
        /// Same as SetMaxTokenFrom for the second token, but reads the native balance instead of an
        /// ERC-20 balance when IsWbnb is set.
        /// </summary>
        private async Task<decimal> SetMaxTokenTo()
        {
            BigInteger balance;
            if (IsWbnb)
            {
                balance = new HexBigInteger(await _web3.Eth.GetBalance.SendRequestAsync(AppState.CurrentAccountAddress)).Value;
            }
            else
            {
                var anotherToken = new IERC20Service(_web3, AnotherTokenAddress);
                balance = await anotherToken.BalanceOfQueryAsync(AppState.CurrentAccountAddress);
            }
            TokenToAmount = balance.ToDecimal(AnotherTokenPrecision);
            return TokenToAmount;
        }

        /// <summary>
        /// Returns the raw on-chain balance in smallest units. isEth and tokenAddress must agree: a
        /// native balance takes no address and a token balance requires one; otherwise it throws
        /// ArgumentException.
        /// </summary>
        private async Task<BigInteger> GetBalanceOf(bool isEth, string tokenAddress = null)
        {
            if (isEth)
            {
                if (tokenAddress != null) throw new ArgumentException(nameof(tokenAddress));
                return new HexBigInteger(await _web3.Eth.GetBalance.SendRequestAsync(AppState.CurrentAccountAddress)).Value;
            }
            else
            {
                if (tokenAddress == null) throw new ArgumentException(nameof(tokenAddress));
                var erc20contract = new IERC20Service(_web3, tokenAddress);
                return await erc20contract.BalanceOfQueryAsync(AppState.CurrentAccountAddress);
            }
        }

        /// <summary>
        /// The order matters: validate amounts and balances, make sure the router may pull the
        /// tokens, submit the deposit, then look up the pair to return it. Each failing step shows
        /// an error and returns early.
        /// </summary>
        private async Task OnAddLiquidity()
        {
            // Disabled for the whole run; each early validation exit below re-enables it.
            _addLiquidityButtonDisabled = true;
            if (TokenFromAmount == 0 || TokenToAmount == 0)
            {
                ToastService.ShowError("Enter amount corresponding to ratio");
                _addLiquidityButtonDisabled = false;
                return;
            }
            // The gas price is read once and reused for the approvals and the deposit.
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            var router = new UniswapV2Router02Service(_web3, ServiceManager.SwapRouterAddress.Address);
            var erc20TokenFrom = new IERC20Service(_web3, TokenFromAddress);
            // Converted to integer smallest units at each token's precision; these are the values
            // compared with balances and sent to the router.
            var amountADesired = TokenFromAmount.ToBigInteger(TokenFromPrecision);
            var amountBDesired = TokenToAmount.ToBigInteger(AnotherTokenPrecision);

            // check balance
            if (await GetBalanceOf(false, TokenFromAddress) < amountADesired)
            {
                ToastService.ShowWarning("Please, Check your CCash Balance on MetaMask Wallet.");
                _addLiquidityButtonDisabled = false;
                return;
            }
            // The second token is checked against the native balance when IsWbnb is set, otherwise
            // against its ERC-20 balance.
            if (IsWbnb)
            {
                if (await GetBalanceOf(true) < amountBDesired)
                {
                    ToastService.ShowError($"Insufficient {AnotherTokenName} balance");
                    _addLiquidityButtonDisabled = false;
                    return;
                }
            }
            else
            {
                if (await GetBalanceOf(false, AnotherTokenAddress) < amountBDesired)
                {
                    ToastService.ShowError($"Insufficient {AnotherTokenName} balance");
                    _addLiquidityButtonDisabled = false;
                    return;
                }
            }
            Logger.LogDebug($"token from amount : {TokenFromAmount}");
            Logger.LogDebug($"token to amount : {TokenToAmount}");
            try
            {
                // The router pulls the first token with transferFrom, so its allowance must cover
                // the deposit before the deposit is sent.
                var allowanceOfTokenFrom = await erc20TokenFrom.AllowanceQueryAsync(AppState.CurrentAccountAddress, router.ContractHandler.ContractAddress);

                if (allowanceOfTokenFrom < TokenFromAmount.ToBigInteger(TokenFromPrecision))
                {
                    // Approves ten thousand times the deposit, so later deposits up to that size
                    // skip this step. The receipt is awaited so the allowance is in place before
                    // the router call.
                    await Loader.WaitFor(erc20TokenFrom.ApproveRequestAndWaitForReceiptAsync(
                        new ApproveFunction
                        {
                            FromAddress = AppState.CurrentAccountAddress,
                            Spender = router.ContractHandler.ContractAddress,
                            Value = TokenFromAmount.ToBigInteger(TokenFromPrecision) * 10000,
                            GasPrice = gasPrice.Value
                        }, null));
                }
            }
            catch (Exception e)
            {
                // An approval failure is reported through the cascaded Error and the modal is
                // cancelled, which ends the flow.
                Error.ProcessError(e);
                await ModalInstance.CancelAsync();
                return;
            }
            // Percent tolerance for the minimum amounts. BigInteger division truncates: 1050 units
            // gives 1050 - 1050 / 100 * 2 = 1050 - 20 = 1030 as the minimum.
            var slippage = 2;
            if (IsWbnb)
            {
                // On the native side, AmountToSend carries the native amount as the transaction
                // value and AmountETHMin bounds it; only the first token needs an allowance.
                var addLiquidityETHRequest = new AddLiquidityETHFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    Token = TokenFromAddress,
                    AmountTokenMin = amountADesired - (amountADesired / 100 * slippage),
                    AmountTokenDesired = TokenFromAmount.ToBigInteger(TokenFromPrecision),
                    AmountETHMin = amountBDesired - (amountBDesired / 100 * slippage),
                    To = AppState.CurrentAccountAddress,
                    Deadline = DateTimeOffset.Now.ToUnixTimeMilliseconds() + (long)TimeSpan.FromDays(1000).Ticks,
                    AmountToSend = TokenToAmount.ToBigInteger(AnotherTokenPrecision),
                    GasPrice = gasPrice.Value,
                };
                try
                {
                    await Loader.WaitFor(router.AddLiquidityETHRequestAndWaitForReceiptAsync(addLiquidityETHRequest, null));
                }
                catch (Exception e)
                {
                    Error.ProcessError(e);
                    await ModalInstance.CancelAsync();
                    return;
                }
            }
            else
            {
                // The second token gets an allowance of the full uint256 maximum, applied only
                // when its current allowance is below TokenToAmount.
                var tokenApproveFunction = new ApproveFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    Spender = router.ContractHandler.ContractAddress,
                    Value = IntType.MAX_UINT256_VALUE,
                    GasPrice = gasPrice.Value
                };
                var anotherTokenERC20Token = new IERC20Service(_web3, AnotherTokenAddress);
                try
                {
                    if (await anotherTokenERC20Token.AllowanceQueryAsync(AppState.CurrentAccountAddress,
                                router.ContractHandler.ContractAddress) <
                            TokenToAmount.ToBigInteger(AnotherTokenPrecision))
                    {
                        await Loader.WaitFor(anotherTokenERC20Token.ApproveRequestAndWaitForReceiptAsync(
                            tokenApproveFunction,
                            null));
                    }
                }
                catch (Exception e)
                {
                    Error.ProcessError(e);
                    await ModalInstance.CancelAsync();
                    return;
                }

                // Router call for two ERC-20 tokens; it sends the validated desired amounts, and
                // the minimums apply the same truncated 2% slippage.
                var addLiquidityRequest = new AddLiquidityFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    TokenA = TokenFromAddress,
                    TokenB = AnotherTokenAddress,
                    AmountAMin = amountADesired - (amountADesired / 100 * slippage),
                    AmountADesired = amountADesired,
                    AmountBMin = amountBDesired - (amountBDesired / 100 * slippage),
                    AmountBDesired = amountBDesired,
                    To = AppState.CurrentAccountAddress,
                    Deadline = DateTimeOffset.Now.ToUnixTimeMilliseconds() + (long)TimeSpan.FromDays(1000).Ticks,
                    GasPrice = gasPrice.Value
                };
                try
                {
                    // The receipt is awaited, so the pair exists in the factory by the time it is
                    // queried below.
                    await Loader.WaitFor(router.AddLiquidityRequestAndWaitForReceiptAsync(addLiquidityRequest, null));
                }
                catch (Exception e)
                {
                    Error.ProcessError(e);
                    await ModalInstance.CancelAsync();
                    return;
                }
            }
            try
            {
                // Looks up the pair address through the router's factory so the caller receives it
                // as the modal result.
                var factory = await router.FactoryQueryAsync();
                var service = new IUniswapV2FactoryService(_web3, factory);
                var getPairArgs = new GetPairFunction
                {
                    TokenA = TokenFromAddress,
                    TokenB = AnotherTokenAddress,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPrice.Value
                };
                var pair = await service.GetPairQueryAsync(getPairArgs);
                await ModalInstance.CloseAsync(ModalResult.Ok(pair));
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
                await ModalInstance.CancelAsync();
            }
            // Runs after the pair lookup whether or not it succeeded; it re-enables the button and
            // requests a close with an empty-string result.
            _addLiquidityButtonDisabled = false;
            await ModalInstance.CloseAsync(ModalResult.Ok(""));
        }

        /// <summary>
        /// Bound to the create button's disabled attribute; written by the amount setters and by
        /// OnAddLiquidity.
        /// </summary>
        private bool _addLiquidityButtonDisabled = false;

        /// <summary>
        /// Reassigning TokenFromAmount to itself runs its setter now that parameters are set. This
        /// rounds the default 10 and derives TokenToAmount (e.g. A = 2, B = 5 gives 25), and
        /// StateHasChanged then re-renders with both values.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _web3 = await EthereumHostProvider.GetWeb3Async();
            TokenFromAmount = _tokenFromAmount;
            StateHasChanged();
        }
    }
}
