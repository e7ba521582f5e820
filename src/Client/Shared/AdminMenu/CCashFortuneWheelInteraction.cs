/*
 * Admin component that reads and edits a fortune-wheel contract's settings through
 * ServiceManager.CCashFortuneWheelService. On initialization it gets a Web3 instance from the
 * Ethereum host provider. It then loads the multiplier list, the max rolls per day and both
 * percent-formula values into private fields. BuildRenderTree draws three forms bound to those
 * fields: the spins input, the two percent inputs and an editable multiplier table, each with its
 * own Change button. Each button passes its setter to Loader.WaitFor. The setter asks the node for
 * a gas price, builds a contract function message sent from AppState.CurrentAccountAddress, waits
 * for the receipt and shows a success or error toast.
 */
using System.Numerics;
using Client.Extensions;
using Client.Pages;
using Client.Services.Http;
using Client.Shared.Components.Loader;
using Domain.CCashFortuneWheel.ContractDefinition;
using Domain.Extensions;
using Domain.GraphQl;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Nethereum.Web3;
using Nethereum.UI;
using Client.Services.NethereumServiceManager;
using Blazored.Toast.Services;
using System.Globalization;

namespace Client.Shared.AdminMenu
{
    public class CCashFortuneWheelInteraction : StateDataChangeableBase
    {
        /// <summary>
        /// Number of decimals passed to ToDecimal and ToBigIntegerWithDecimals when multiplier
        /// values move between the contract's integer form and the number shown in the table.
        /// </summary>
        private const int PercentDecimals = 5;
        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IHttpService Http { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        /// <summary>
        /// Holds the contract's multipliers as loaded by GetMultipliers. The table's inputs edit
        /// these objects in place, and nothing is sent until the table's Change button submits the
        /// whole list.
        /// </summary>
        private List<Multiplier> _multipliers = new List<Multiplier>();
        private int _maxCCashSpinsPerDay = 0;
        private int _maxPercentFormula = 0;
        private int _percentFormula = 0;
        /// <summary>
        /// Starts false and is only ever set to false again, in Initialize's finally block, so the
        /// early return in BuildRenderTree does not fire for these values.
        /// </summary>
        private bool _isComponentLoading = false;
        private Web3 _web3;

        /// <summary>
        /// Assigning through this property triggers a re-render. The input binders below write the
        /// backing field directly instead, and the event callback re-renders the component
        /// afterwards.
        /// </summary>
        private int MaxCCashSpinsPerDay
        {
            get => _maxCCashSpinsPerDay;
            set
            {
                _maxCCashSpinsPerDay = value;
                StateHasChanged();
            }
        }

        private int MaxPercentFormula
        {
            get => _maxPercentFormula;
            set
            {
                _maxPercentFormula = value;
                StateHasChanged();
            }
        }

        private int PercentFormula
        {
            get => _percentFormula;
            set
            {
                _percentFormula = value;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Both values are supplied by an ancestor component. Loader wraps every contract read and
        /// write so a loading indicator covers the awaited work.
        /// </summary>
        [CascadingParameter] public Error Error { get; set; }
        [CascadingParameter] public Loader Loader { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While the flag is set, the renderer gets no frames at all, not even the outer
            // container.
            if (_isComponentLoading)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            // The forms appear only when the contract address entry is non-empty and the service
            // exists. Otherwise just the empty container div is rendered, which matches the guard
            // used in Initialize and in the setters.
            if (!string.IsNullOrEmpty(ServiceManager["CCashFortuneWheel"]) && ServiceManager.CCashFortuneWheelService != null)
            {
                builder.AddMarkupContent(2, "<h2 class=\"text-orange\">CCash Fortune Wheel settings</h2>");

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "flex-row mb-20px mt-20px");

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "crime-group w-100");
                builder.AddAttribute(7, "style", "height: 60px;");
                builder.OpenElement(8, "input");
                builder.AddAttribute(9, "type", "number");
                builder.AddAttribute(10, "class", "crime-input");
                builder.AddAttribute(11, "id", "maxSpins");
                builder.AddAttribute(12, "placeholder", "Max Spins Per Day");
                builder.AddAttribute(13, "min", "0");
                builder.AddAttribute(14, "step", "1");
                // The number is formatted with the invariant culture so the browser's number input
                // always receives a dot-separated numeral, whatever the user's locale.
                builder.AddAttribute(15, "value", BindConverter.FormatValue(_maxCCashSpinsPerDay, CultureInfo.InvariantCulture));
                // The binder parses the input's text as an int using the invariant culture and
                // stores it in the field. Because the callback's receiver is this component,
                // Blazor re-renders it afterwards, which refreshes the button's disabled state.
                builder.AddAttribute<ChangeEventArgs>(16, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => _maxCCashSpinsPerDay = value, _maxCCashSpinsPerDay, CultureInfo.InvariantCulture));
                // Tells the renderer that the onchange handler updates the value attribute, so the
                // diff does not overwrite what the user just typed.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddMarkupContent(17, "\n                    ");
                builder.AddMarkupContent(18, "<label class=\"crime-label\" for=\"maxSpins\">Max Spins Per Day</label>");
                builder.CloseElement();

                builder.AddMarkupContent(19, "\n                ");

                builder.OpenElement(20, "button");
                builder.AddAttribute(21, "type", "button");
                builder.AddAttribute(22, "class", "btn btn-warning px-2 w-25");
                builder.AddAttribute(23, "style", "height: 56px;");
                // Only negative values disable the button; zero can be submitted. The min
                // attribute is just a browser hint.
                builder.AddAttribute(24, "disabled", _maxCCashSpinsPerDay < 0);
                // The lambda reads the field at click time, so the submitted value is whatever was
                // last bound. The int converts implicitly to SetMaxSpins' decimal parameter.
                builder.AddAttribute<MouseEventArgs>(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(SetMaxSpins(_maxCCashSpinsPerDay))));
                builder.AddMarkupContent(26, "\n                    Change\n                ");
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "flex-row mb-20px mt-20px align-items-center");

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "flex-column w-100");

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "crime-group");
                builder.AddAttribute(33, "style", "height: 60px;");
                builder.OpenElement(34, "input");
                builder.AddAttribute(35, "type", "number");
                builder.AddAttribute(36, "class", "crime-input");
                builder.AddAttribute(37, "id", "maxPercentFormula");
                builder.AddAttribute(38, "placeholder", "Max Percent Formula");
                // A min of 100 only limits the browser's spinner. The button below still enables
                // for any positive maximum, for example 50.
                builder.AddAttribute(39, "min", "100");
                builder.AddAttribute(40, "step", "1");
                builder.AddAttribute(41, "value", BindConverter.FormatValue(_maxPercentFormula, CultureInfo.InvariantCulture));
                builder.AddAttribute<ChangeEventArgs>(42, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => _maxPercentFormula = value, _maxPercentFormula, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddMarkupContent(43, "\n                        ");
                builder.AddMarkupContent(44, "<label class=\"crime-label\" for=\"maxPercentFormula\">Max percent Formula</label>");
                builder.CloseElement();

                builder.AddMarkupContent(45, "\n                    ");

                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "crime-group");
                builder.AddAttribute(48, "style", "height: 60px;");
                builder.OpenElement(49, "input");
                builder.AddAttribute(50, "type", "number");
                builder.AddAttribute(51, "class", "crime-input");
                builder.AddAttribute(52, "id", "percentFormula");
                builder.AddAttribute(53, "placeholder", "Percent formula");
                builder.AddAttribute(54, "min", "0");
                builder.AddAttribute(55, "step", "1");
                builder.AddAttribute(56, "value", BindConverter.FormatValue(_percentFormula, CultureInfo.InvariantCulture));
                builder.AddAttribute<ChangeEventArgs>(57, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => _percentFormula = value, _percentFormula, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddMarkupContent(58, "\n                        ");
                builder.AddMarkupContent(59, "<label class=\"crime-label\" for=\"percentFormula\">Percent Formula</label>");
                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(60, "\n\n                ");

                builder.OpenElement(61, "button");
                builder.AddAttribute(62, "type", "button");
                builder.AddAttribute(63, "class", "btn btn-warning px-2 w-25");
                builder.AddAttribute(64, "style", "height: 56px;");
                // Example: maximum 0 disables the button, while maximum 150 with percent 0 enables
                // it.
                builder.AddAttribute(65, "disabled", _maxPercentFormula <= 0 || _percentFormula < 0);
                builder.AddAttribute<MouseEventArgs>(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(SetPercentFormula(_maxPercentFormula, _percentFormula))));
                builder.AddMarkupContent(67, "\n                    Change\n                ");
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "row text-white mb-3");

                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "col bg-dark-as-table me-5");
                builder.AddMarkupContent(72, "<div class=\"row text-orange border-bottom-for-row-orange\"><div class=\"col p-0-5\">Name</div>\n                        <div class=\"col p-0-5 text-center\">Value</div>\n                        <div class=\"col p-0-5 text-end\">Chance</div></div>");

                // Sequence numbers inside the loop are fixed constants, so every row reuses the
                // same numbers, as Blazor's diffing expects for frames emitted in a loop.
                for (var i = 1; i <= _multipliers.Count; i++)
                {
                    // Copies the loop counter because a for loop has a single variable shared by
                    // all iterations. Handlers capturing i would run after the loop had finished
                    // and see Count + 1, indexing past the list.
                    var rank = i;

                    builder.OpenElement(73, "div");
                    builder.AddAttribute(74, "class", "row border-bottom-for-row row-hovering");

                    builder.OpenElement(75, "div");
                    builder.AddAttribute(76, "class", "col p-0-5");
                    builder.OpenElement(77, "span");
                    builder.AddAttribute(78, "class", "text-orange");
                    builder.AddContent(79, _multipliers[rank - 1].Name);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.AddMarkupContent(80, "\n                            ");

                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "col text-end p-0-5");
                    builder.OpenElement(83, "input");
                    builder.AddAttribute(84, "class", "input-apy-rate");
                    builder.AddAttribute(85, "type", "number");
                    builder.AddAttribute(86, "min", "0");
                    builder.AddAttribute(87, "step", "0.");
                    builder.AddAttribute(88, "value", _multipliers[rank - 1].MultiplierValue.ToDecimal(PercentDecimals));
                    // Editing a value converts the typed text back to the contract's integer form
                    // with PercentDecimals and renames the row after the raw text. For example,
                    // typing 2.5 names it "2.5x". The change stays local until submitted.
                    builder.AddAttribute<ChangeEventArgs>(89, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
                    {
                        _multipliers[rank - 1].MultiplierValue = Convert.ToString(e.Value).ToBigIntegerWithDecimals(PercentDecimals);
                        _multipliers[rank - 1].Name = $"{e.Value}x";
                    }));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.AddMarkupContent(90, "\n                            ");

                    builder.OpenElement(91, "div");
                    builder.AddAttribute(92, "class", "col text-end p-0-5");
                    builder.OpenElement(93, "span");
                    builder.AddAttribute(94, "class", "text-orange");
                    // The Chance column shows the width of the row's From–To range. For example,
                    // From 0 and To 25 displays 25.
                    builder.AddContent(95, _multipliers[rank - 1].To - _multipliers[rank - 1].From);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(96, "\n            ");

                builder.OpenElement(97, "button");
                builder.AddAttribute(98, "type", "button");
                builder.AddAttribute(99, "class", "btn btn-warning px-2 w-25");
                builder.AddAttribute(100, "style", "height: 56px;");
                // This button reuses the percent-formula condition, so it is disabled whenever the
                // percent inputs above fail that check, whatever the multipliers hold.
                builder.AddAttribute(101, "disabled", _maxPercentFormula <= 0 || _percentFormula < 0);
                // Submits the same list instance the table's inputs have been editing, so every
                // pending value and name change goes out together.
                builder.AddAttribute<MouseEventArgs>(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(SetMultiplierNfts(_multipliers))));
                builder.AddMarkupContent(103, "\n                Change\n            ");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Runs the contract reads under the loader. Blazor re-renders once this task completes,
        /// which is why Initialize can assign fields directly without calling StateHasChanged.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(Initialize());
        }

        /// <summary>
        /// Reads happen in sequence: multipliers, then max rolls, then both percent values. If one
        /// throws, the values already read stay assigned, the rest keep their defaults (zero or the
        /// empty list), and the error is only logged, not shown to the user.
        /// </summary>
        private async Task Initialize()
        {
            try
            {
                // Obtained before the service check and kept for the setters, which use it to
                // fetch the gas price for each transaction.
                _web3 = await MetamaskHostProvider.GetWeb3Async();
                if (!string.IsNullOrEmpty(ServiceManager["CCashFortuneWheel"]) && ServiceManager.CCashFortuneWheelService != null)
                {
                    _multipliers = await GetMultipliers();

                    var maxCCashSpinsPerDay = await ServiceManager.CCashFortuneWheelService.MaxRollsPerDayQueryAsync();
                    // Each contract value is cast down to int so it fits the int-bound number
                    // inputs.
                    _maxCCashSpinsPerDay = (int)maxCCashSpinsPerDay;

                    var maxPercent = await ServiceManager.CCashFortuneWheelService.MaxPercentFormulaQueryAsync();
                    _maxPercentFormula = (int)maxPercent;

                    var percentFormula = await ServiceManager.CCashFortuneWheelService.PercentValueFormulaQueryAsync();
                    _percentFormula = (int)percentFormula;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"Error: {ex.Message};\n {ex}");
            }
            finally
            {
                _isComponentLoading = false;
            }
        }

        /// <summary>
        /// Returns an empty list when the service is missing. Otherwise it converts the query's
        /// ReturnValue1 collection into a new List.
        /// </summary>
        private async Task<List<Multiplier>> GetMultipliers()
        {
            var multipliers = new List<Multiplier>();
            if (ServiceManager.CCashFortuneWheelService != null)
            {
                multipliers = (await ServiceManager.CCashFortuneWheelService?.GetMultipliersQueryAsync())!.ReturnValue1.ToList();
            }

            return multipliers;
        }

        /// <summary>
        /// Sends the whole multiplier list in one transaction and waits for the receipt. Any
        /// exception, including a failed gas-price request, is caught and shown as an error toast
        /// with the exception message.
        /// </summary>
        private async Task SetMultiplierNfts(List<Multiplier> multipliers)
        {
            try
            {
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

                var setChangeTopTierWaitTimeFunction = new SetMultipliersFunction
                {
                    GasPrice = gasPrice.Value,
                    Multipliers = multipliers,
                    FromAddress = AppState.CurrentAccountAddress
                };

                // The success toast below follows this block, so it also appears when the guard
                // skips the send.
                if (!string.IsNullOrEmpty(ServiceManager["CCashFortuneWheel"]) && ServiceManager.CCashFortuneWheelService != null)
                {   
                    await ServiceManager.CCashFortuneWheelService.SetMultipliersRequestAndWaitForReceiptAsync(setChangeTopTierWaitTimeFunction);
                }

                ToastService.ShowSuccess("Changed wait time by Tiers");
            }
            catch (Exception ex)
            {
                ToastService.ShowError($"{ex.Message}");
            }
        }

        /// <summary>
        /// The decimal is cast to ulong, which drops any fraction. A negative value makes that
        /// conversion throw OverflowException, and the catch reports it as an error toast.
        /// </summary>
        private async Task SetMaxSpins(decimal value)
        {
            try
            {
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

                var setChangeMaxSpinsFunction = new SetMaxRollsPerDayFunction
                {
                    GasPrice = gasPrice.Value,
                    MaxRollsPerDay = (ulong)value,
                    FromAddress = AppState.CurrentAccountAddress
                };

                if (!string.IsNullOrEmpty(ServiceManager["CCashFortuneWheel"]) && ServiceManager.CCashFortuneWheelService != null)   
                {   
                    await ServiceManager.CCashFortuneWheelService.SetMaxRollsPerDayRequestAndWaitForReceiptAsync(setChangeMaxSpinsFunction);
                }

                ToastService.ShowSuccess($"Changed max spins: [{value}]");
            }
            catch (Exception ex)
            {
                ToastService.ShowError($"{ex.Message}");
            }
        }

        /// <summary>
        /// Sends both percent values in one transaction. The maximum goes through ToBigInteger with
        /// zero decimals, and the percent is cast to ulong. For example, inputs 150 and 20 produce
        /// a message built from 150 and 20.
        /// </summary>
        private async Task SetPercentFormula(decimal maxPercent, decimal percent)
        {
            try
            {
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

                var setChangeFormulaPercentFunction = new SetPercentFormulaFunction
                {
                    GasPrice = gasPrice.Value,
                    MaxPercentFormula = maxPercent.ToBigInteger(0),
                    PercentValueFormula = (ulong)percent,
                    FromAddress = AppState.CurrentAccountAddress
                };

                if (!string.IsNullOrEmpty(ServiceManager["CCashFortuneWheel"]) && ServiceManager.CCashFortuneWheelService != null)
                {   
                    await ServiceManager.CCashFortuneWheelService.SetPercentFormulaRequestAndWaitForReceiptAsync(setChangeFormulaPercentFunction);
                }

                // The toast echoes the decimals as passed in, not the converted contract values.
                ToastService.ShowSuccess($"Changed percent formula: max = [{maxPercent}]; percent = [{percent}]");
            }
            catch (Exception ex)
            {
                ToastService.ShowError($"{ex.Message}");
            }
        }
    }
}
