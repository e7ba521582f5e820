/*
 * Renders an admin panel for up to three presale contracts: CrimeGold, CrimeCash and a second
 * CrimeCash presale. Initialize reads each configured presale's address, token and stable
 * balances, and start and duration timestamps into the component's fields. BuildRenderTree draws a
 * section for each presale whose ServiceManager address is non-empty. The buttons call
 * TransferStableToOwner, TransferTokenToOwner or AddLiquidity with a presale key ("Crime", "CCash"
 * or "NewCCash"). Each of these sends one transaction through the matching presale service and
 * waits for its receipt, converting the decimal fields back to BigInteger with the same decimal
 * counts Initialize used to read them.
 */
using System.Globalization;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimeCashPresale;
using Domain.CrimeCashPresale.ContractDefinition;
using Domain.CrimeGoldPresale;
using Domain.Extensions;
using Domain.IERC20;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.AdminMenu;

/// <summary>
/// Admin component built with a hand-written render tree rather than markup; all on-chain state it
/// shows is fetched once in Initialize and held in the private fields below.
/// </summary>
public class PresaleManipulation : StateDataChangeableBase
{
    /// <summary>
    /// Unix seconds captured once in Initialize; the presale sections compare against this
    /// snapshot, so a presale ending while the page is open does not unlock its actions until the
    /// component initializes again.
    /// </summary>
    private ulong _currentTimeStamp;
    
    private string? CrimeGoldPresaleAddress { get; set; }
    /// <summary>
    /// Stable-token balance of the CrimeGold presale contract, read with 6 decimals; it only gates
    /// the "Transfer Stable to owner" button.
    /// </summary>
    private decimal _leftStableCrimeAmount;
    /// <summary>
    /// CRIME balance of the CrimeGold presale, read with 18 decimals; it gates the CRIME transfer
    /// button and is sent as CGoldAmount by AddLiquidity("Crime").
    /// </summary>
    private decimal _crimeAmount;
    /// <summary>
    /// Converted with 6 decimals as StableCoinAmount by AddLiquidity("Crime").
    /// </summary>
    private decimal _stableCrimeAmount;
    /// <summary>
    /// These three CrimeGold timing values are read in Initialize but are not compared when
    /// rendering the CrimeGold section.
    /// </summary>
    private ulong _crimePresaleTimeStart;
    private ulong _presalePrivateDuration;
    private ulong _crimePresaleDuration;
    
    private string? CrimeCashPresaleAddress { get; set; }
    /// <summary>
    /// Stable-token balance of the CrimeCash presale contract (6 decimals), editable in the "Left
    /// Stable Amount" input.
    /// </summary>
    private decimal _leftStableCCashAmount;
    /// <summary>
    /// CCASH held by the CrimeCash presale (2 decimals); two inputs bind to this same field, so
    /// editing "CCASH Liq. Amount" also changes "Left CCASH Amount".
    /// </summary>
    private decimal _cCashAmount;
    private decimal _stableCCashAmount;
    /// <summary>
    /// Start and duration of the CrimeCash presale; their sum is the Unix time after which the
    /// CrimeCash actions appear.
    /// </summary>
    private ulong _cCashPresaleTimeStart;
    private ulong _cCashPresaleDuration;
    
    private string? NewCrimeCashPresaleAddress { get; set; }
    /// <summary>
    /// Fields for the second CrimeCash presale mirror the CrimeCash ones, except _newCCashAmount is
    /// total supply minus sold supply rather than a balance.
    /// </summary>
    private decimal _newLeftStableCCashAmount;
    private decimal _newCCashAmount;
    private decimal _newStableCCashAmount;
    private ulong _newPresaleTimeStart;
    private ulong _newPresaleDuration;

    /// <summary>
    /// While true, BuildRenderTree emits nothing; Initialize sets it false in its finally block,
    /// whether loading succeeded or failed.
    /// </summary>
    private bool _isComponentLoading;
    /// <summary>
    /// Set in Initialize and used by every transaction method to query the gas price; a click
    /// before it is set would throw inside the method's try and only be logged.
    /// </summary>
    private Web3? _web3;
    
    [CascadingParameter] public Error? Error { get; set; }
    
    [CascadingParameter] public Loader? Loader { get; set; }
    
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }
    [Inject] private ILogger Logger { get; set; }
    [Inject] private ServiceManager ServiceManager { get; set; }

    /// <summary>
    /// Sequence numbers 2 to 4 wrap each section in its own region, so each Build* method can
    /// restart its numbering at 0 without clashing with the others in Blazor's diff.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_isComponentLoading)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        // The ServiceManager indexer returns an address string per key; an empty or null entry
        // hides that presale's section entirely.
        if (!string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
        {
            builder.OpenRegion(2);
            BuildCrimeGoldPresale(builder);
            builder.CloseRegion();
        }

        if (!string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
        {
            builder.OpenRegion(3);
            BuildCrimeCashPresale(builder);
            builder.CloseRegion();
        }

        // The second CrimeCash section is skipped when its address equals the first one, so the
        // same contract is not listed twice; string.Equals is ordinal, so the same address written
        // in different letter case still counts as different.
        if (!string.IsNullOrEmpty(ServiceManager["NewCrimeCashPresale"]) &&
            !string.Equals(ServiceManager["CrimeCashPresale"], ServiceManager["NewCrimeCashPresale"]))
        {
            builder.OpenRegion(4);
            BuildNewCrimeCashPresale(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The CrimeGold section has no finished-presale check: its transfer buttons are always
    /// rendered, each disabled while its matching amount is zero or negative.
    /// </summary>
    private void BuildCrimeGoldPresale(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row d-flex align-items-center flex-column");
        AddAddressRow(builder, 2, "CrimeGoldPresale", "CrimeGoldPresale address 0xf39F...",
            CrimeGoldPresaleAddress, value => CrimeGoldPresaleAddress = value);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "p-1 mb-3");
        // The disabled flag reads the field value at render time, so typing a positive amount into
        // the input below and re-rendering enables the button.
        AddActionButton(builder, 5, "btn btn-primary m-2", "Transfer Stable to owner",
            () => TransferStableToOwner("Crime"), _leftStableCrimeAmount <= 0);
        AddActionButton(builder, 6, "btn btn-primary m-2", "Transfer CRIME to owner",
            () => TransferTokenToOwner("Crime"), _crimeAmount <= 0);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col mb-3");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "flex");
        AddAmountInput(builder, 11, "Left CRIME Amount", "CRIME amount...",
            _crimeAmount, value => _crimeAmount = value);
        AddAmountInput(builder, 12, "Left Stable Amount", "Stable amount...",
            _leftStableCrimeAmount, value => _leftStableCrimeAmount = value);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Shows the CrimeCash controls only once the presale has ended, and a "not finished" badge
    /// otherwise.
    /// </summary>
    private void BuildCrimeCashPresale(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row d-flex align-items-center flex-column");
        AddAddressRow(builder, 2, "CrimeCashPresale", "CrimeCashPresale address 0xf39F...",
            CrimeCashPresaleAddress, value => CrimeCashPresaleAddress = value);

        // Example: start 1000 and duration 600 show the controls from timestamp 1600 on. If
        // Initialize never filled these fields, both stay 0 and 0 >= 0 holds, so the controls are
        // shown.
        if (_currentTimeStamp >= _cCashPresaleTimeStart + _cCashPresaleDuration)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "p-1 mb-3");
            AddActionButton(builder, 5, "btn btn-primary m-2", "Transfer Stable to owner",
                () => TransferStableToOwner("CCash"), _leftStableCCashAmount <= 0);
            AddActionButton(builder, 6, "btn btn-primary m-2", "Transfer CCASH to owner",
                () => TransferTokenToOwner("CCash"), _cCashAmount <= 0);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col mb-3");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "flex");
            AddAmountInput(builder, 11, "Left CCASH Amount", "CCASH amount...",
                _cCashAmount, value => _cCashAmount = value);
            AddAmountInput(builder, 12, "Left Stable Amount", "Stable amount...",
                _leftStableCCashAmount, value => _leftStableCCashAmount = value);
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "flex");
            AddAmountInput(builder, 15, "Stable Liq. Amount", "Stable amount...",
                _stableCCashAmount, value => _stableCCashAmount = value);
            AddAmountInput(builder, 16, "CCASH Liq. Amount", "CCASH amount...",
                _cCashAmount, value => _cCashAmount = value);
            builder.CloseElement();

            // Enabled when a CCASH amount is positive and either stable field is positive; for
            // example stable liquidity 0, left stable 5 and CCASH 100 enable it, and AddLiquidity
            // then sends StableCoinAmount 0.
            AddActionButton(builder, 17, "btn btn-primary mb-3", "Add Liquidity",
                () => AddLiquidity("CCash"),
                (_stableCCashAmount <= 0 && _leftStableCCashAmount <= 0) || _cCashAmount <= 0);

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "btn btn-finished");
            builder.AddContent(20, "CCASH PRESALE IS NOT FINISHED");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Same layout as BuildCrimeCashPresale, driven by the _new* fields and the "NewCCash" key.
    /// </summary>
    private void BuildNewCrimeCashPresale(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row d-flex align-items-center flex-column");
        AddAddressRow(builder, 2, "New CrimeCashPresale", "NewCrimeCashPresale address 0xf39F...",
            NewCrimeCashPresaleAddress, value => NewCrimeCashPresaleAddress = value);

        // Same end-of-presale test as the CrimeCash section, against the second presale's start
        // and duration.
        if (_currentTimeStamp >= _newPresaleTimeStart + _newPresaleDuration)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "p-1 mb-3");
            AddActionButton(builder, 5, "btn btn-primary m-2", "Transfer Stable to owner",
                () => TransferStableToOwner("NewCCash"), _newLeftStableCCashAmount <= 0);
            AddActionButton(builder, 6, "btn btn-primary m-2", "Transfer New CCASH to owner",
                () => TransferTokenToOwner("NewCCash"), _newCCashAmount <= 0);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col mb-3");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "flex");
            AddAmountInput(builder, 11, "Left New CCASH Amount", "New CCASH amount...",
                _newCCashAmount, value => _newCCashAmount = value);
            AddAmountInput(builder, 12, "Left Stable Amount", "Stable amount...",
                _newLeftStableCCashAmount, value => _newLeftStableCCashAmount = value);
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "flex");
            // As in the CrimeCash section, the liquidity CCASH input and the left CCASH input both
            // write _newCCashAmount.
            AddAmountInput(builder, 15, "Stable New Liq. Amount", "New Stable amount...",
                _newStableCCashAmount, value => _newStableCCashAmount = value);
            AddAmountInput(builder, 16, "New CCASH Liq. Amount", "New CCASH amount...",
                _newCCashAmount, value => _newCCashAmount = value);
            builder.CloseElement();

            AddActionButton(builder, 17, "btn btn-primary mb-3", "Add Liquidity",
                () => AddLiquidity("NewCCash"),
                (_newStableCCashAmount <= 0 && _newLeftStableCCashAmount <= 0) || _newCCashAmount <= 0);

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "btn btn-finished");
            builder.AddContent(20, "New CCASH PRESALE IS NOT FINISHED");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Renders a labelled read-only text box; the input is disabled, so the value shown is the
    /// address Initialize read, and the binder does not receive user edits in practice.
    /// </summary>
    private void AddAddressRow(RenderTreeBuilder builder, int sequence, string label, string placeholder,
        string? address, Action<string?> setAddress)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col p-0");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "input-group mb-3");
        AddLabel(builder, 6, label, "auto");
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "type", "text");
        builder.AddAttribute(9, "class", "form-control input-interaction text-center");
        builder.AddAttribute(10, "placeholder", placeholder);
        builder.AddAttribute(11, "style", "z-index: 1; background: #1A1B1E");
        builder.AddAttribute(12, "disabled", true);
        builder.AddAttribute(13, "value", BindConverter.FormatValue(address));
        // CreateBinder passes the current value as the binder's existing value and calls
        // setAddress with the parsed string on change; SetUpdatesAttributeName tells Blazor that
        // the "value" attribute is the one this handler updates.
        builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, setAddress, address));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a labelled number input two-way bound to a decimal field through the given setter
    /// lambda.
    /// </summary>
    private void AddAmountInput(RenderTreeBuilder builder, int sequence, string label, string placeholder,
        decimal amount, Action<decimal> setAmount)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "input-wrapper mb-3");
        AddLabel(builder, 2, label, "60%");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "number");
        builder.AddAttribute(5, "class", "form-control input-interaction text-center");
        builder.AddAttribute(6, "placeholder", placeholder);
        builder.AddAttribute(7, "style", "z-index: 1;");
        // Formatting and parsing both use the invariant culture, so the browser's number input
        // always exchanges values with a dot decimal separator whatever the UI culture is; for
        // example 12.5 stays "12.5", not "12,5".
        builder.AddAttribute(8, "value", BindConverter.FormatValue(amount, CultureInfo.InvariantCulture));
        builder.AddAttribute(9, "onchange",
            EventCallback.Factory.CreateBinder(this, setAmount, amount, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// EventCallback.Factory.Create with this as receiver makes Blazor re-render the component
    /// after the returned Task completes, which is how toasts and button states refresh after a
    /// transaction.
    /// </summary>
    private void AddActionButton(RenderTreeBuilder builder, int sequence, string cssClass, string text,
        Func<Task> onClick, bool disabled)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", cssClass);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(4, "disabled", disabled);
        builder.AddContent(5, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The label is a disabled button used for its styling, with z-index 2 so it sits above the
    /// input it accompanies.
    /// </summary>
    private static void AddLabel(RenderTreeBuilder builder, int sequence, string label, string width)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "btn btn-max btn-outline-white text-barlow-condensed btn-text");
        builder.AddAttribute(2, "type", "button");
        builder.AddAttribute(3, "style", $"z-index: 2; width: {width};");
        builder.AddAttribute(4, "disabled", true);
        builder.AddContent(5, label);
        builder.CloseElement();
        builder.CloseRegion();
    }

    protected override Task OnInitializedAsync()
    {
        // Loader is a cascading parameter and is dereferenced with !, so the component expects to
        // be placed inside a Loader; Initialize runs once per component instance.
        return Loader!.WaitFor(Initialize());
    }

    /// <summary>
    /// Loads each presale block independently by the same pattern: guard on service and address,
    /// record the contract address, read balances, then read timestamps. An exception in any await
    /// stops the remaining reads, keeps the values already assigned and is only logged.
    /// </summary>
    private async Task Initialize()
    {
        try
        {
            _web3 = await MetamaskHostProvider.GetWeb3Async();

            // One stable-token ERC20 service is shared for reading the stable balances of all
            // three presale contracts.
            var usdtService = new IERC20Service(_web3, ServiceManager.UsdToken.Address);
            // UTC now converted to whole Unix seconds, matching the units of the contracts' start
            // and duration values it is later compared with.
            var currentTime = (ulong) new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
            _currentTimeStamp = currentTime;
            
            if (ServiceManager.CrimeGoldPresaleService != null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
            {
                CrimeGoldPresaleAddress = ServiceManager.CrimeGoldPresaleService.ContractHandler.ContractAddress;
                // The CRIME balance is read only when the CrimeGold token service is also
                // configured; otherwise _crimeAmount stays 0 and the CRIME transfer button stays
                // disabled.
                if (ServiceManager.CrimeGoldService != null && !string.IsNullOrEmpty(ServiceManager["CrimeGold"]))
                {
                    // The presale address is taken from the ServiceManager key, not from
                    // ContractHandler, and 18 matches the decimal count AddLiquidity("Crime") uses
                    // to convert it back.
                    _crimeAmount = (await ServiceManager.CrimeGoldService.BalanceOfQueryAsync(ServiceManager["CrimeGoldPresale"])).ToDecimal(18);
                }

                _leftStableCrimeAmount =
                    (await usdtService.BalanceOfQueryAsync(ServiceManager["CrimeGoldPresale"])).ToDecimal(6);

                _crimePresaleTimeStart = await ServiceManager.CrimeGoldPresaleService.TimestampStartQueryAsync();

                _presalePrivateDuration = await ServiceManager.CrimeGoldPresaleService.WhitelistDurationPeriodQueryAsync();

                _crimePresaleDuration = await ServiceManager.CrimeGoldPresaleService.PresaleDurationQueryAsync();
            }
            
            if (ServiceManager.CrimeCashPresaleService != null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
            {
                CrimeCashPresaleAddress = ServiceManager.CrimeCashPresaleService.ContractHandler.ContractAddress;
                if (ServiceManager.CrimeCashService != null && !string.IsNullOrEmpty(ServiceManager["CrimeCash"]))
                {
                    // CCASH amounts use 2 decimals here and in AddLiquidity, so a value read and
                    // sent back without edits converts to the same integer.
                    _cCashAmount = (await ServiceManager.CrimeCashService.BalanceOfQueryAsync(ServiceManager["CrimeCashPresale"])).ToDecimal(2);
                }

                _leftStableCCashAmount =
                    (await usdtService.BalanceOfQueryAsync(ServiceManager["CrimeCashPresale"])).ToDecimal(6);

                _cCashPresaleTimeStart = await ServiceManager.CrimeCashPresaleService.TimestampStartQueryAsync();

                _cCashPresaleDuration = await ServiceManager.CrimeCashPresaleService.PresaleDurationQueryAsync();
            }
            
            // Same duplicate-address guard as in BuildRenderTree, so fields are loaded exactly
            // when that section would be drawn.
            if (ServiceManager.NewCrimeCashPresaleService != null &&
                !string.IsNullOrEmpty(ServiceManager["NewCrimeCashPresale"]) && !string.Equals(ServiceManager["CrimeCashPresale"], ServiceManager["NewCrimeCashPresale"]))
            {
                NewCrimeCashPresaleAddress = ServiceManager.NewCrimeCashPresaleService.ContractHandler.ContractAddress;
                if (ServiceManager.NewCrimeCashService != null && !string.IsNullOrEmpty(ServiceManager["NewCrimeCash"]))
                {
                    // For the second presale, the remaining token amount comes from the presale's
                    // own counters: for example a total of 1000.00 and 250.50 sold give 749.50.
                    var totalSupplyAmount = (await ServiceManager.NewCrimeCashPresaleService.TotalSupplyAmountQueryAsync()).ToDecimal(2);
                    var soldAmount = (await ServiceManager.NewCrimeCashPresaleService.SoldSupplyQueryAsync()).ToDecimal(2);

                    _newCCashAmount = totalSupplyAmount - soldAmount;
                }

                _newLeftStableCCashAmount =
                    (await usdtService.BalanceOfQueryAsync(ServiceManager["NewCrimeCashPresale"])).ToDecimal(6);

                _newPresaleTimeStart = await ServiceManager.NewCrimeCashPresaleService.TimestampStartQueryAsync();

                _newPresaleDuration = await ServiceManager.NewCrimeCashPresaleService.PresaleDurationQueryAsync();
            }
        }
        catch (Exception e)
        {
            // Errors are only logged; no toast is shown, and the component renders with whatever
            // fields were filled before the failure.
            Logger.LogError($"Error: {e.Message};\n {e}");
        }
        finally
        {
            // Runs even after an exception, so the panel is never left blank by a failed load.
            _isComponentLoading = false;
        }
    }

    /// <summary>
    /// Sends the owner stable-transfer transaction for the presale named by the key; an unknown key
    /// or an unconfigured service sends nothing and shows nothing.
    /// </summary>
    private async Task TransferStableToOwner(string presaleName)
    {
        try
        {
            // The gas price is fetched fresh on each click and passed explicitly with each
            // transaction; the sender is the app's current account.
            var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();

            switch (presaleName)
            {
                case "CCash":
                    if (ServiceManager.CrimeCashPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
                    {
                        // The call waits for the transaction receipt, so the button's handler
                        // stays pending until the transaction is mined or the call throws.
                        var transferStableToOwnerRequestAndWaitForReceiptAsync = await ServiceManager.CrimeCashPresaleService
                            .TransferStableToOwnerRequestAndWaitForReceiptAsync(new TransferStableToOwnerFunction()
                            {
                                FromAddress = AppState.CurrentAccountAddress,
                                GasPrice = gasPrice.Value,
                            });

                        // A success toast appears only when HasErrors() on the receipt returns
                        // null; any other result produces no message and nothing is logged.
                        if (transferStableToOwnerRequestAndWaitForReceiptAsync.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Transferred CCash from CCash Presale To Owner");
                        }
                    }
                    
                    break;
                case "NewCCash":
                    if (ServiceManager.NewCrimeCashPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["NewCrimeCashPresale"]))
                    {
                        var transferStableToOwnerRequestAndWaitForReceiptAsync = await ServiceManager.NewCrimeCashPresaleService
                            .TransferStableToOwnerRequestAndWaitForReceiptAsync(new TransferStableToOwnerFunction()
                            {
                                FromAddress = AppState.CurrentAccountAddress,
                                GasPrice = gasPrice.Value,
                            });

                        if (transferStableToOwnerRequestAndWaitForReceiptAsync.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Transferred New CCash from New CCash Presale To Owner");
                        }
                    }
                    break;
                case "Crime":
                    if (ServiceManager.CrimeGoldPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
                    {
                        var transferStableToOwnerRequestAndWaitForReceiptAsync = await ServiceManager.CrimeGoldPresaleService
                            .TransferStableToOwnerRequestAndWaitForReceiptAsync(new Domain.CrimeGoldPresale.ContractDefinition.TransferStableToOwnerFunction()
                            {
                                FromAddress = AppState.CurrentAccountAddress,
                                GasPrice = gasPrice.Value,
                            });

                        if (transferStableToOwnerRequestAndWaitForReceiptAsync.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Transferred CRIME from CRIME Presale To Owner");
                        }
                    }
                    break;
            }
        }
        catch (Exception e)
        {
            // Failures, including a rejected wallet request, are logged only; the displayed
            // balances are not re-read after a success either, so they stay as loaded until the
            // component initializes again.
            Logger.LogError($"Error: {e.Message};\n {e}");
        }
    }

    /// <summary>
    /// Mirrors TransferStableToOwner but calls each presale's TransferTokenToOwner function, with
    /// the same key dispatch, receipt wait and toast rule.
    /// </summary>
    private async Task TransferTokenToOwner(string presaleName)
    {
        try
        {
            var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();

            switch (presaleName)
            {
                case "CCash":
                    if (ServiceManager.CrimeCashPresaleService != null &&
                    !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
                    {
                        var transferTokenToOwnerRequestAndWaitForReceiptAsync = await ServiceManager.CrimeCashPresaleService
                            .TransferTokenToOwnerRequestAndWaitForReceiptAsync(new TransferTokenToOwnerFunction()
                            {
                                FromAddress = AppState.CurrentAccountAddress,
                                GasPrice = gasPrice.Value,
                            });

                        if (transferTokenToOwnerRequestAndWaitForReceiptAsync.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Transferred stable from CCash Presale To Owner");
                        }
                    }
                    break;
                    case "NewCCash":
                    if (ServiceManager.NewCrimeCashPresaleService != null &&
                    !string.IsNullOrEmpty(ServiceManager["NewCrimeCashPresale"]))
                    {
                        var transferTokenToOwnerRequestAndWaitForReceiptAsync = await ServiceManager.NewCrimeCashPresaleService
                            .TransferTokenToOwnerRequestAndWaitForReceiptAsync(new TransferTokenToOwnerFunction()
                            {
                                FromAddress = AppState.CurrentAccountAddress,
                                GasPrice = gasPrice.Value,
                            });

                        if (transferTokenToOwnerRequestAndWaitForReceiptAsync.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Transferred stable from CCash Presale To Owner");
                        }
                    }
                    break;
                    case "Crime":
                        if (ServiceManager.CrimeGoldPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
                        {
                            var transferTokenToOwnerRequestAndWaitForReceiptAsync = await ServiceManager.CrimeGoldPresaleService
                                .TransferTokenToOwnerRequestAndWaitForReceiptAsync(new Domain.CrimeGoldPresale.ContractDefinition.TransferTokenToOwnerFunction()
                                {
                                    FromAddress = AppState.CurrentAccountAddress,
                                    GasPrice = gasPrice.Value,
                                });

                            if (transferTokenToOwnerRequestAndWaitForReceiptAsync.HasErrors() == null)
                            {
                                ToastService.ShowSuccess("Transferred stable from CRIME Presale To Owner");
                            }
                        }
                        break;
            }
        }
        catch (Exception e)
        {
            Logger.LogError($"Error: {e.Message};\n {e}");
        }
    }

    /// <summary>
    /// Builds an AddLiquidityToRouter call from the edited amount fields for the chosen presale and
    /// waits for the receipt.
    /// </summary>
    private async Task AddLiquidity(string presaleName)
    {
        try
        {
            var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();

            switch (presaleName)
            {
                case "CCash":
                    if (ServiceManager.CrimeCashPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
                    {
                        // Decimal fields are converted to on-chain integers with the same decimal
                        // counts used when reading. Example: a stable amount of 12.5 with 6
                        // decimals should give 12500000, and 100.25 CCASH with 2 decimals should
                        // give 10025, assuming ToBigInteger scales by a power of ten.
                        var stableCoinAmount = _stableCCashAmount.ToBigInteger(6);
                        var cCashAmount = _cCashAmount.ToBigInteger(2);

                        var addLiquidityToRouterReceipt = await ServiceManager.CrimeCashPresaleService
                            .AddLiquidityToRouterRequestAndWaitForReceiptAsync(
                                new AddLiquidityToRouterFunction
                                {
                                    StableCoinAmount = stableCoinAmount,
                                    CCashAmount = cCashAmount,
                                    FromAddress = AppState.CurrentAccountAddress,
                                    GasPrice = gasPrice.Value,
                                });
                                
                        if (addLiquidityToRouterReceipt.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Added liquidity to CCASH");
                        }
                    }

                    break;
                case "NewCCash":
                    if (ServiceManager.NewCrimeCashPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["NewCrimeCashPresale"]))
                    {
                        var stableCoinAmount = _newStableCCashAmount.ToBigInteger(6);
                        // The second presale uses the same CrimeCash function type, so its token
                        // amount also goes in the CCashAmount property.
                        var newCrimeAmount = _newCCashAmount.ToBigInteger(2);

                        var addLiquidityToRouterReceipt = await ServiceManager.NewCrimeCashPresaleService
                            .AddLiquidityToRouterRequestAndWaitForReceiptAsync(
                                new AddLiquidityToRouterFunction
                                {
                                    StableCoinAmount = stableCoinAmount,
                                    CCashAmount = newCrimeAmount,
                                    FromAddress = AppState.CurrentAccountAddress,
                                    GasPrice = gasPrice.Value,
                                });
                                
                        if (addLiquidityToRouterReceipt.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Added liquidity to New CCASH");
                        }
                    }
                    break;
                case "Crime":
                    if (ServiceManager.CrimeGoldPresaleService != null &&
                        !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
                    {
                        // CrimeGold liquidity uses _stableCrimeAmount and the 18-decimal
                        // _crimeAmount, and its function type names the token amount CGoldAmount.
                        var stableCoinAmount =
                            _stableCrimeAmount.ToBigInteger(6);
                        var cGoldAmount = _crimeAmount.ToBigInteger(18);

                        var addLiquidityToRouterReceipt = await ServiceManager.CrimeGoldPresaleService
                            .AddLiquidityToRouterRequestAndWaitForReceiptAsync(
                                new Domain.CrimeGoldPresale.ContractDefinition.AddLiquidityToRouterFunction
                                {
                                    StableCoinAmount = stableCoinAmount,
                                    CGoldAmount = cGoldAmount,
                                    FromAddress = AppState.CurrentAccountAddress,
                                    GasPrice = gasPrice.Value,
                                });
                                
                        if (addLiquidityToRouterReceipt.HasErrors() == null)
                        {
                            ToastService.ShowSuccess("Added liquidity to CRIME");
                        }
                    }

                    break;
            }
            
        }
        catch (Exception e)
        {
            // As in the transfer methods, an exception ends the attempt with a log entry and no
            // toast.
            Logger.LogError($"Error: {e.Message};\n {e}");
        }
    }
}
