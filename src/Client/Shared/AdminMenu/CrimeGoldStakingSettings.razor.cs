/*
 * Blazor admin panel for reading and changing three settings of a staking contract: the tier
 * table, the cooldown for unstaking without a fee, and the fee percentage for unstaking with a
 * fee. OnInitializedAsync loads the current values through the staking service and keeps them as
 * strings, so the hand-built render tree can bind them to plain text inputs. A select chooses
 * which of three panels is drawn. Each panel's button parses the strings back to BigInteger and
 * sends a contract function from the current account at the node's current gas price. It waits for
 * the receipt, then shows a success toast or logs the exception message.
 */
using Client.Pages;
using Blazored.Toast.Services;
using Client.Services.NethereumServiceManager;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using System.Numerics;
using Domain.CrimeGoldStaking.ContractDefinition;

namespace Client.Shared.AdminMenu;

public class CrimeGoldStakingSettings : StateDataChangeableBase
{
    /// <summary>
    /// Token decimals used both for display conversion and for the default tier thresholds, so one
    /// whole CrimeGold is 10^18 base units.
    /// </summary>
    private const int CrimeGoldDecimals = 18;

    #region Injects

    [Inject] private IEthereumHostProvider _metamaskHostProvider { get; set; }
    [Inject] private ServiceManager _serviceManager { get; set; }
    [Inject] private IToastService _toastService { get; set; }
    [Inject] private ILogger _logger { get; set; }

    #endregion

    #region Parameters

    /// <summary>
    /// Supplied by an ancestor component. Every service call in this class is awaited through its
    /// WaitFor, so it must be present before OnInitializedAsync runs.
    /// </summary>
    [CascadingParameter] private Client.Shared.Components.Loader.Loader _loader { get; set; }

    #endregion

    #region Vars & props

    /// <summary>
    /// Set to false at the start of initialization and to true once all three queries have
    /// finished.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Defaults to SetTiers (value 0) because it is never assigned before the first render, so the
    /// tier panel is shown first.
    /// </summary>
    private SelectOptions _currentSelectOption;

    /// <summary>
    /// Backing store for the tier editor. Inputs write raw text here, and nothing is validated
    /// until the list is read through _tiers.
    /// </summary>
    private List<CrimeGoldStakingTierAsStrings> _tiersAsString = new List<CrimeGoldStakingTierAsStrings>();

    /// <summary>
    /// Converts between the editable strings and the contract type. Each get builds a fresh list
    /// with BigInteger.Parse, so one non-numeric or empty field throws FormatException from the
    /// getter. Each set discards all current string rows and rebuilds them from the given tiers.
    /// </summary>
    private List<CrimeGoldStakingTier> _tiers
    {
        get
        {
            var result = new List<CrimeGoldStakingTier>();

            foreach (var tier in _tiersAsString)
            {
                result.Add(new CrimeGoldStakingTier()
                {
                    ShouldBeStaked = BigInteger.Parse(tier.ShouldBeStaked),
                    CrimeCashFortuneWheelCooldown = BigInteger.Parse(tier.CrimeCashFortuneWheelCooldown),
                    AssetsDiscountPercentage = BigInteger.Parse(tier.AssetsDiscountPercentage),
                    FarmBoost = BigInteger.Parse(tier.FarmBoost)
                });
            }

            return result;
        }
        set
        {
            // Clearing first makes assignment a full replacement, so any unsent edits and extra
            // rows are dropped.
            _tiersAsString.Clear();
            foreach (var tier in value)
            {
                _tiersAsString.Add(new CrimeGoldStakingTierAsStrings()
                {
                    ShouldBeStaked = tier.ShouldBeStaked.ToString(),
                    CrimeCashFortuneWheelCooldown = tier.CrimeCashFortuneWheelCooldown.ToString(),
                    AssetsDiscountPercentage = tier.AssetsDiscountPercentage.ToString(),
                    FarmBoost = tier.FarmBoost.ToString()
                });
            }
        }
    }

    /// <summary>
    /// Editable mirror of one tier with every field as text, so a half-typed value can sit in an
    /// input without failing a parse.
    /// </summary>
    private class CrimeGoldStakingTierAsStrings
    {
        /// <summary>
        /// Defaults of "0" let a freshly added row pass BigInteger.Parse if it is sent unchanged.
        /// </summary>
        public string ShouldBeStaked { get; set; } = "0";
        public string CrimeCashFortuneWheelCooldown { get; set; } = "0";
        public string AssetsDiscountPercentage { get; set; } = "0";
        public string FarmBoost { get; set; } = "0";
    }

    /// <summary>
    /// Set to 10^18 during initialization and used by DefaultTiers. Until then it is zero, so
    /// defaults created earlier would all have ShouldBeStaked of 0.
    /// </summary>
    private BigInteger _crimeGoldPrecision;

    private string _unstakeWithoutFeeCooldownString;

    /// <summary>
    /// Parses on every read, so a non-numeric string throws at send time, not when typed.
    /// </summary>
    private BigInteger _unstakeWithoutFeeCooldown
    {
        get => BigInteger.Parse(_unstakeWithoutFeeCooldownString);
        set => _unstakeWithoutFeeCooldownString = value.ToString();
    }

    private string _feePercentageForUnstakeWithFeeString;

    /// <summary>
    /// Same string-backed pattern as the cooldown: the input edits the string, and the parse
    /// happens only when the value is sent.
    /// </summary>
    private BigInteger _feePercentageForUnstakeWithFee
    {
        get => BigInteger.Parse(_feePercentageForUnstakeWithFeeString);
        set => _feePercentageForUnstakeWithFeeString = value.ToString();
    }

    private Nethereum.Web3.Web3 _web3;
    #endregion

    #region Layout

    /// <summary>
    /// Written directly against RenderTreeBuilder. The integer sequence numbers are fixed per
    /// source position, and the loop below reuses the same ones for every tier row, which Blazor's
    /// diff accepts.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-white");

        builder.OpenElement(2, "div");
        builder.OpenElement(3, "select");
        // The select is two-way bound: the binder parses the chosen option's value back into
        // SelectOptions and stores it, which triggers a re-render that swaps the panel below.
        builder.AddAttribute(4, "value", BindConverter.FormatValue<SelectOptions>(_currentSelectOption));
        builder.AddAttribute(5, "onchange",
            EventCallback.Factory.CreateBinder<SelectOptions>(this, value => _currentSelectOption = value,
                _currentSelectOption));
        // Tells the renderer that onchange updates the value attribute, so the element and field
        // stay in sync.
        builder.SetUpdatesAttributeName("value");

        builder.OpenElement(6, "option");
        builder.AddAttribute(7, "value", SelectOptions.SetTiers);
        builder.AddContent(8, "Set tiers");
        builder.CloseElement();

        builder.OpenElement(10, "option");
        builder.AddAttribute(11, "value", SelectOptions.SetUnstakeWithoutFeeCooldown);
        builder.AddContent(12, "Set UnstakeWithoutFee cooldown");
        builder.CloseElement();

        builder.OpenElement(14, "option");
        builder.AddAttribute(15, "value", SelectOptions.SetFeePercentageForUnstakeWithFee);
        builder.AddContent(16, "Set FeePercentage for UnstakeWithFee");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        if (_currentSelectOption == SelectOptions.SetTiers)
        {
            builder.OpenElement(17, "div");
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DefaultTiers));
            builder.AddContent(20, "Default tiers");
            builder.CloseElement();
            builder.CloseElement();

            for (var i = 0; i < _tiersAsString.Count; i++)
            {
                // A copy of the loop counter is needed because each lambda below captures it.
                // Capturing i directly would leave every handler seeing the final value, equal to
                // Count, and indexing past the end.
                var index = i;

                builder.OpenElement(21, "div");
                builder.AddContent(22, "Tier ");
                builder.AddContent(23, index + 1);
                builder.AddContent(24, ":");
                builder.CloseElement();

                builder.OpenElement(26, "div");
                builder.AddContent(27, "ShouldBeStaked: ");
                builder.OpenElement(28, "input");
                builder.AddAttribute(29, "value", BindConverter.FormatValue(_tiersAsString[index].ShouldBeStaked));
                builder.AddAttribute(30, "onchange",
                    EventCallback.Factory.CreateBinder(this, value => _tiersAsString[index].ShouldBeStaked = value,
                        _tiersAsString[index].ShouldBeStaked));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddContent(31, " == ");
                // Shows the raw stake amount converted with 18 decimals beside the input, for
                // example 500000000000000000 shown as 0.5. Text that fails TryParse shows "invalid
                // number" instead of throwing, so rendering never breaks on bad input.
                builder.AddContent(32,
                    BigInteger.TryParse(_tiersAsString[index].ShouldBeStaked, out var shouldBeStaked)
                        ? shouldBeStaked.ToDecimal(CrimeGoldDecimals).ToString()
                        : "invalid number");
                builder.AddContent(33, " CrimeGold");
                builder.CloseElement();

                builder.OpenElement(35, "div");
                builder.AddContent(36, "CrimeCashFortuneWheelCooldown: ");
                builder.OpenElement(37, "input");
                builder.AddAttribute(38, "value",
                    BindConverter.FormatValue(_tiersAsString[index].CrimeCashFortuneWheelCooldown));
                builder.AddAttribute(39, "onchange",
                    EventCallback.Factory.CreateBinder(this,
                        value => _tiersAsString[index].CrimeCashFortuneWheelCooldown = value,
                        _tiersAsString[index].CrimeCashFortuneWheelCooldown));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddContent(40, " in seconds");
                builder.CloseElement();

                builder.OpenElement(42, "div");
                builder.AddContent(43, "AssetsDiscountPercentage: ");
                builder.OpenElement(44, "input");
                builder.AddAttribute(45, "value",
                    BindConverter.FormatValue(_tiersAsString[index].AssetsDiscountPercentage));
                builder.AddAttribute(46, "onchange",
                    EventCallback.Factory.CreateBinder(this,
                        value => _tiersAsString[index].AssetsDiscountPercentage = value,
                        _tiersAsString[index].AssetsDiscountPercentage));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddContent(47, " in percents");
                builder.CloseElement();

                builder.OpenElement(49, "div");
                builder.AddContent(50, "FarmBoost: ");
                builder.OpenElement(51, "input");
                builder.AddAttribute(52, "value", BindConverter.FormatValue(_tiersAsString[index].FarmBoost));
                builder.AddAttribute(53, "onchange",
                    EventCallback.Factory.CreateBinder(this, value => _tiersAsString[index].FarmBoost = value,
                        _tiersAsString[index].FarmBoost));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddContent(54, " in percents");
                builder.CloseElement();
            }

            // Add appends a row of zeros and Delete removes the last row. Both change only the
            // local list until Set tiers is pressed.
            builder.OpenElement(55, "div");
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddTier));
            builder.AddContent(58, "Add tier");
            builder.CloseElement();
            builder.OpenElement(60, "button");
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteTier));
            builder.AddContent(62, "Delete tier");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetTiers));
            builder.AddContent(67, "Set tiers");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (_currentSelectOption == SelectOptions.SetUnstakeWithoutFeeCooldown)
        {
            builder.OpenElement(68, "div");
            builder.OpenElement(69, "input");
            builder.AddAttribute(70, "value", BindConverter.FormatValue(_unstakeWithoutFeeCooldownString));
            builder.AddAttribute(71, "onchange",
                EventCallback.Factory.CreateBinder(this, value => _unstakeWithoutFeeCooldownString = value,
                    _unstakeWithoutFeeCooldownString));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddContent(72, " in seconds");
            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, SetUnstakeWithoutFeeCooldown));
            builder.AddContent(77, "Set UnstakeWithoutFeeCooldown");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (_currentSelectOption == SelectOptions.SetFeePercentageForUnstakeWithFee)
        {
            builder.OpenElement(78, "div");
            builder.OpenElement(79, "input");
            builder.AddAttribute(80, "value", BindConverter.FormatValue(_feePercentageForUnstakeWithFeeString));
            builder.AddAttribute(81, "onchange",
                EventCallback.Factory.CreateBinder(this, value => _feePercentageForUnstakeWithFeeString = value,
                    _feePercentageForUnstakeWithFeeString));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddContent(82, " in percents");
            builder.CloseElement();

            builder.OpenElement(84, "div");
            builder.OpenElement(85, "button");
            builder.AddAttribute(86, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, SetFeePercentageForUnstakeWithFee));
            builder.AddContent(87, "Set FeePercentageForUnstakeWithFee");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    #endregion

    #region Life cycle

    /// <summary>
    /// The order matters. Web3 is fetched first because every setter later asks it for the gas
    /// price, and the precision is computed before the page is interactive so that DefaultTiers
    /// gets real thresholds.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _isInitialized = false;

        _web3 = await _metamaskHostProvider.GetWeb3Async();

        var getTiersOutputDto =
            await _loader.WaitFor(_serviceManager.CrimeGoldStakingService.GetTiersQueryAsync());

        // Goes through the _tiers setter, which replaces the string rows with the contract's
        // current tiers.
        _tiers = getTiersOutputDto.Tiers;

        _crimeGoldPrecision = BigInteger.Pow(10, CrimeGoldDecimals);

        // Assigning through the property stores the queried value as its decimal string for the
        // input.
        _unstakeWithoutFeeCooldown = await _loader.WaitFor(_serviceManager.CrimeGoldStakingService
            .UnstakeWithoutFeeCooldownQueryAsync());

        _feePercentageForUnstakeWithFee = await _loader.WaitFor(_serviceManager.CrimeGoldStakingService
            .FeePercentageForUnstakeWithFeeQueryAsync());

        _isInitialized = true;
    }

    #endregion

    #region Functions

    /// <summary>
    /// Values of the admin select. Each one picks which input panel BuildRenderTree draws.
    /// </summary>
    private enum SelectOptions
    {
        SetTiers = 0,
        SetUnstakeWithoutFeeCooldown = 1,
        SetFeePercentageForUnstakeWithFee = 2
    }

    #region SetTiers

    /// <summary>
    /// Replaces the editor contents with five preset tiers without touching the contract.
    /// Thresholds step up in whole-token fractions, for example 10^18 / 10 = 10^17 base units,
    /// which is 0.1 CrimeGold, then 0.5, 1, 5 and 15. The fortune wheel cooldown drops from 240 to
    /// 60 seconds while the discount and farm boost rise.
    /// </summary>
    private void DefaultTiers()
    {
        var tiers = new List<CrimeGoldStakingTier>();

        tiers.Add(new CrimeGoldStakingTier()
        {
            ShouldBeStaked = _crimeGoldPrecision / 10,
            CrimeCashFortuneWheelCooldown = new BigInteger(240),
            AssetsDiscountPercentage = new BigInteger(3),
            FarmBoost = new BigInteger(10)
        });

        tiers.Add(new CrimeGoldStakingTier()
        {
            ShouldBeStaked = _crimeGoldPrecision / 2,
            CrimeCashFortuneWheelCooldown = new BigInteger(180),
            AssetsDiscountPercentage = new BigInteger(10),
            FarmBoost = new BigInteger(20)
        });

        tiers.Add(new CrimeGoldStakingTier()
        {
            ShouldBeStaked = _crimeGoldPrecision,
            CrimeCashFortuneWheelCooldown = new BigInteger(150),
            AssetsDiscountPercentage = new BigInteger(15),
            FarmBoost = new BigInteger(30)
        });

        tiers.Add(new CrimeGoldStakingTier()
        {
            ShouldBeStaked = 5 * _crimeGoldPrecision,
            CrimeCashFortuneWheelCooldown = new BigInteger(120),
            AssetsDiscountPercentage = new BigInteger(20),
            FarmBoost = new BigInteger(50)
        });

        tiers.Add(new CrimeGoldStakingTier()
        {
            ShouldBeStaked = 15 * _crimeGoldPrecision,
            CrimeCashFortuneWheelCooldown = new BigInteger(60),
            AssetsDiscountPercentage = new BigInteger(25),
            FarmBoost = new BigInteger(75)
        });

        // Passes through the _tiers setter, so any rows currently in the editor are discarded.
        _tiers = tiers;
    }

    private void AddTier()
    {
        _tiersAsString.Add(new CrimeGoldStakingTierAsStrings());
    }

    private void DeleteTier()
    {
        // Pressing Delete on an empty list does nothing instead of throwing from RemoveAt(-1).
        if (_tiersAsString.Count == 0)
            return;
        _tiersAsString.RemoveAt(_tiersAsString.Count - 1);
    }

    /// <summary>
    /// Sends the whole edited tier list in one transaction and waits for its receipt. Any parse
    /// error from _tiers, RPC failure or reverted call is caught here, and the only result is the
    /// exception message written to the log, with no toast.
    /// </summary>
    private async Task SetTiers()
    {
        try
        {
            var transactionReceipt =
                await _loader.WaitFor(_serviceManager.CrimeGoldStakingService.SetTiersRequestAndWaitForReceiptAsync(
                    new SetTiersFunction()
                    {
                        Tiers = _tiers,
                        FromAddress = AppState.CurrentAccountAddress,
                        GasPrice = await _web3.Eth.GasPrice.SendRequestAsync()
                    }));

            // Reached only after the receipt call has returned without throwing.
            _toastService.ShowSuccess("Success");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
        }
    }

    #endregion

    #region SetUnstakeWithoutFeeCooldown

    /// <summary>
    /// Sends the cooldown value in seconds, using the same sender, gas price, receipt-wait and
    /// error-logging pattern as SetTiers.
    /// </summary>
    private async Task SetUnstakeWithoutFeeCooldown()
    {
        try
        {
            var transactionReceipt =
                await _loader.WaitFor(_serviceManager.CrimeGoldStakingService
                    .SetUnstakeWithoutFeeCooldownRequestAndWaitForReceiptAsync(
                        new SetUnstakeWithoutFeeCooldownFunction()
                        {
                            Cooldown = _unstakeWithoutFeeCooldown,
                            FromAddress = AppState.CurrentAccountAddress,
                            GasPrice = await _web3.Eth.GasPrice.SendRequestAsync()
                        }));

            _toastService.ShowSuccess("Success");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
        }
    }

    #endregion
    
    #region SetFeePercentageForUnstakeWithFee

    /// <summary>
    /// Sends the fee percentage, following the same flow as the other two setters.
    /// </summary>
    private async Task SetFeePercentageForUnstakeWithFee()
    {
        try
        {
            var transactionReceipt =
                await _loader.WaitFor(_serviceManager.CrimeGoldStakingService
                    .SetFeePercentageForUnstakeWithFeeRequestAndWaitForReceiptAsync(
                        new SetFeePercentageForUnstakeWithFeeFunction()
                        {
                            FeePercentage = _feePercentageForUnstakeWithFee,
                            FromAddress = AppState.CurrentAccountAddress,
                            GasPrice = await _web3.Eth.GasPrice.SendRequestAsync()
                        }));

            _toastService.ShowSuccess("Success");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
        }
    }

    #endregion

    #endregion
}
