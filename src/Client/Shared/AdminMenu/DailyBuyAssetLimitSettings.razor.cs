/*
 * Admin form for scheduling the daily buy-asset limit and its on/off status through the CrimerInfo
 * contract service. OnInitializedAsync seeds the start round fields from AppState and loads the
 * current status and limit. Until both loads finish, BuildRenderTree draws nothing. A selector
 * switches between a status toggle and a limit text box, and the start round number and day inputs
 * are shared by both. Each submit button sends a transaction with these fields and the current
 * account address, waits for it through the cascaded Loader and reports the result in a toast.
 */
using System;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimerInfo.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace Client.Shared.AdminMenu;

public class DailyBuyAssetLimitSettings: StateDataChangeableBase
{
    /// <summary>
    /// Set to false at the start of initialization and to true only after both contract queries
    /// have returned, so no half-loaded form is drawn.
    /// </summary>
    private bool _isInitialized;
    
    /// <summary>
    /// Both submit methods call WaitFor on this, so the component must sit under an ancestor that
    /// cascades a Loader.
    /// </summary>
    [CascadingParameter]
    public Loader Loader { get; set; }

    /// <summary>
    /// Defaults to Status, the first enum member, so the status view shows first.
    /// </summary>
    private SelectType _currentSelectType;
    
    private ushort _startRoundNumber;

    private byte _startRoundDay;
    
    private bool _limitStatus;

    /// <summary>
    /// The limit is held as text so the input shows exactly what was typed; the numeric value is
    /// derived from it on demand.
    /// </summary>
    private string _limitString;

    private BigInteger _limit
    {
        // Parses on every read, so an empty or non-numeric entry throws here. Reading happens in
        // SetNextDailyBuyAssetLimit inside its try, which turns that into an error toast. For
        // example, "1000" yields 1000.
        get => BigInteger.Parse(_limitString);
        set => _limitString = value.ToString();
    }

    /// <summary>
    /// The tree is built by hand with literal sequence numbers. The two branches use separate
    /// ranges (24–32 and 33–41), so the diff can tell them apart when the selector changes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_isInitialized)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-white");

        builder.OpenElement(2, "select");
        builder.AddAttribute(3, "value", BindConverter.FormatValue(_currentSelectType));
        builder.AddAttribute(4, "onchange",
            EventCallback.Factory.CreateBinder<SelectType>(this, value => _currentSelectType = value, _currentSelectType));
        // Marks the preceding value attribute as one the onchange binder writes back.
        builder.SetUpdatesAttributeName("value");
        builder.OpenElement(5, "option");
        builder.AddAttribute(6, "value", SelectType.Status);
        builder.AddContent(7, "Status");
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n            ");
        builder.OpenElement(9, "option");
        builder.AddAttribute(10, "value", SelectType.Limit);
        builder.AddContent(11, "Limit");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12, "\n\n        ");
        builder.OpenElement(13, "div");
        builder.AddMarkupContent(14, "\n            Start Round Number: \n            ");
        builder.OpenElement(15, "input");
        builder.AddAttribute(16, "value", BindConverter.FormatValue(_startRoundNumber));
        // The bound field is a ushort, so the round number can range from 0 to 65535.
        builder.AddAttribute(17, "onchange",
            EventCallback.Factory.CreateBinder<ushort>(this, value => _startRoundNumber = value, _startRoundNumber));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(18, "\n\n        ");
        builder.OpenElement(19, "div");
        builder.AddMarkupContent(20, "\n            Start Round Day: \n            ");
        builder.OpenElement(21, "input");
        builder.AddAttribute(22, "value", BindConverter.FormatValue(_startRoundDay));
        builder.AddAttribute(23, "onchange",
            EventCallback.Factory.CreateBinder<byte>(this, value => _startRoundDay = value, _startRoundDay));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        if (_currentSelectType == SelectType.Status)
        {
            builder.OpenElement(24, "div");
            builder.AddMarkupContent(25, "\n                Status: \n                ");
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => { _limitStatus = !_limitStatus; }));
            builder.AddContent(28, _limitStatus ? "Active" : "Inactive");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, SetNextDailyBuyAssetLimitStatus));
            builder.AddContent(32, "SetNextDailyBuyAssetLimitStatus");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(33, "div");
            builder.AddMarkupContent(34, "\n                Limit: \n                ");
            builder.OpenElement(35, "input");
            builder.AddAttribute(36, "value", BindConverter.FormatValue(_limitString));
            builder.AddAttribute(37, "onchange",
                EventCallback.Factory.CreateBinder(this, value => _limitString = value, _limitString));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, SetNextDailyBuyAssetLimit));
            builder.AddContent(41, "SetNextDailyBuyAssetLimit");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        _isInitialized = false;
        
        // The schedule starts by default at the current round and day, and the user can edit both.
        _startRoundNumber = AppState.RoundNumber;
        
        _startRoundDay = AppState.CurrentRoundDay;

        // The two queries run one after the other, and both must succeed before the form appears.
        _limitStatus = await _serviceManager.CrimerInfoService.DailyBuyAssetLimitStatusQueryAsync();
        
        _limit = await _serviceManager.CrimerInfoService.DailyBuyAssetLimitQueryAsync();

        _isInitialized = true;
    }

    private async Task SetNextDailyBuyAssetLimitStatus()
    {
        try
        {
            // Any exception from sending the transaction or waiting for its receipt ends up in the
            // catch below. The user sees a generic message, and only the exception message is
            // logged.
            await Loader.WaitFor(
                _serviceManager.CrimerInfoService.SetNextDailyBuyAssetLimitStatusRequestAndWaitForReceiptAsync(
                    new()
                    {
                        StartRoundNumber = _startRoundNumber,
                        StartRoundDay = _startRoundDay,
                        Value = _limitStatus,
                        FromAddress = AppState.CurrentAccountAddress
                    }));
            
            _toastService.ShowSuccess("Success");
        }
        catch (Exception ex)
        {
            _toastService.ShowError("Error");
            _logger.LogError(ex.Message);
        }
    }
    
    private async Task SetNextDailyBuyAssetLimit()
    {
        try
        {
            await Loader.WaitFor(
                _serviceManager.CrimerInfoService.SetNextDailyBuyAssetLimitRequestAndWaitForReceiptAsync(
                    new()
                    {
                        StartRoundNumber = _startRoundNumber,
                        StartRoundDay = _startRoundDay,
                        Value = _limit,
                        FromAddress = AppState.CurrentAccountAddress
                    }));
            
            _toastService.ShowSuccess("Success");
        }
        catch (Exception ex)
        {
            _toastService.ShowError("Error");
            _logger.LogError(ex.Message);
        }
    }
    
    private enum SelectType
    {
        Status,
        Limit,
    }
    
    [Inject] private ILogger _logger { get; set; }
    
    [Inject] private IToastService _toastService { get; set; }
    
    [Inject] private ServiceManager _serviceManager { get; set; }
}
