/*
 * Renders an admin panel that grants or revokes the governance and controller roles on the storage
 * contract and replaces the CFO key. The markup is built by hand in BuildRenderTree, with both
 * role rows produced by the shared BuildRoleGroup helper. Initialize stores an API key from local
 * storage and a Web3 instance from the injected host provider, and the click handlers later rely
 * on both. Each button runs its handler through Loader.WaitFor. The role handlers check the input,
 * query the current on-chain role so that changes with no effect are skipped, then send a
 * transaction priced at the current gas price and wait for its receipt.
 */
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Pages;
using Client.Services.Http;
using Domain.Models.HttpModels;
using Domain.Storage.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.Web3;
using Nethereum.Web3.Accounts;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Nethereum.UI;
using System.Text.RegularExpressions;

namespace Client.Shared.AdminMenu;

public class GovernanceManipulation : StateDataChangeableBase
{
    [Inject] private ISyncLocalStorageService LocalStorage { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private ILogger Logger { get; set; }
    [Inject] private IHttpService Http { get; set; }
    [Inject] private ServiceManager ServiceManager { get; set; }
    [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

    [CascadingParameter] public Error Error { get; set; }

    [CascadingParameter] public Loader Loader { get; set; }

    private Web3 _web3;

    /// <summary>
    /// Starts empty rather than null, so the prefix check in SetCfoPrivateKey can call ToLower
    /// before the user types anything.
    /// </summary>
    private string _cfoPrivateKey = "";
    /// <summary>
    /// The three status fields hold the string value of a role select, "true" or "false", and start
    /// as "true" to match the option rendered as selected.
    /// </summary>
    private string _newGovernanceSetStatus = "true";
    private string _newControllerSetStatus = "true";
    private string _newCashMinterSetStatus = "true";

    /// <summary>
    /// The governance and controller flags are set when their handler starts and cleared in its
    /// finally block, which disables the button while a request is pending.
    /// </summary>
    private bool _isSetCfoPrivateKeyButtonDisabled;
    private bool _isSetGovernanceBtnDisabled;
    private string _newGovernanceAddress;

    private bool _isSetControllerBtnDisabled;
    private string _newControllerAddress;

    private bool _isSetMinterBtnDisabled;
    private string _newMinterAddress;

    /// <summary>
    /// Read once in Initialize and sent as the Authorization header when the new CFO key is posted
    /// to the server.
    /// </summary>
    private string _apiKey;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.AddMarkupContent(2, "<h3 class=\"text-orange\">Governance Manipulation</h3>");

        // The role rows appear only when both the storage service property and the "Storage" entry
        // of the service manager are non-null, because their handlers call that service.
        if (ServiceManager.StorageService != null && ServiceManager["Storage"] != null)
        {
            // Each role row gets one outer sequence number, 3 or 4. The helper opens a region
            // under that number, so the two calls can reuse the same inner numbers without
            // clashing.
            BuildRoleGroup(builder, 3, "Set governance", "Owner address",
                _newGovernanceAddress, value => _newGovernanceAddress = value,
                _newGovernanceSetStatus, value => _newGovernanceSetStatus = value,
                () => Loader.WaitFor(OnSetGovernanceBtnClick()), _isSetGovernanceBtnDisabled);

            BuildRoleGroup(builder, 4, "Set controller", "Controller address",
                _newControllerAddress, value => _newControllerAddress = value,
                _newControllerSetStatus, value => _newControllerSetStatus = value,
                () => Loader.WaitFor(OnSetControllerBtnClick()), _isSetControllerBtnDisabled);
        }

        // The CFO key row is rendered only once AppState reports that everything is deployed.
        if (AppState.IsEverythingDeployed)
        {
            builder.AddMarkupContent(5, "<span class=\"text-orange\">Change CFO private key</span>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "input-group mb-3");

            builder.OpenElement(8, "input");
            builder.AddAttribute(9, "type", "password");
            builder.AddAttribute(10, "class", "form-control");
            builder.AddAttribute(11, "placeholder", "New CFO private key");
            builder.AddAttribute(12, "name", "key");
            // Manual two-way binding. The value is formatted from the field, the onchange binder
            // writes the new text back, and SetUpdatesAttributeName tells the renderer that this
            // event updates the value attribute.
            builder.AddAttribute(13, "value", BindConverter.FormatValue(_cfoPrivateKey));
            builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, value => _cfoPrivateKey = value, _cfoPrivateKey));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "class", "btn btn-outline-warning");
            builder.AddAttribute(17, "type", "button");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Loader.WaitFor(SetCfoPrivateKey())));
            builder.AddAttribute(19, "disabled", _isSetCfoPrivateKeyButtonDisabled);
            builder.AddContent(20, "Change");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildRoleGroup(RenderTreeBuilder builder, int sequence, string title, string placeholder,
        string address, Action<string> setAddress, string status, Action<string> setStatus,
        Func<Task> onSet, bool disabled)
    {
        // The region restarts sequence numbering at 0, so the fixed literals 0 to 28 below stay
        // stable across renders and separate from the caller's numbers.
        builder.OpenRegion(sequence);

        builder.AddMarkupContent(0, $"<span class=\"text-orange\">{title}</span>");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "input-group mb-3");

        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "text");
        builder.AddAttribute(5, "class", "form-control");
        builder.AddAttribute(6, "placeholder", placeholder);
        builder.AddAttribute(7, "name", "key");
        builder.AddAttribute(8, "value", BindConverter.FormatValue(address));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setAddress, address));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.OpenElement(10, "select");
        builder.AddAttribute(11, "name", "new-governance-status");
        builder.AddAttribute(12, "id", "governance-status");
        builder.AddAttribute(13, "class", "mx-4");
        builder.AddAttribute(14, "value", BindConverter.FormatValue(status));
        builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, setStatus, status));
        builder.SetUpdatesAttributeName("value");

        builder.OpenElement(16, "option");
        // Marked selected so that the initial display agrees with the "true" default of the status
        // fields.
        builder.AddAttribute(17, "selected");
        builder.AddAttribute(18, "value", "true");
        builder.AddContent(19, "set");
        builder.CloseElement();

        builder.OpenElement(20, "option");
        builder.AddAttribute(21, "value", "false");
        builder.AddContent(22, "unset");
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(23, "button");
        builder.AddAttribute(24, "class", "btn btn-outline-warning");
        builder.AddAttribute(25, "type", "button");
        // The onSet callbacks passed in by BuildRenderTree already wrap the handler in
        // Loader.WaitFor.
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onSet));
        builder.AddAttribute(27, "disabled", disabled);
        builder.AddContent(28, "Set");
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Loader is a cascading parameter, so it must be supplied by an ancestor before initialization
    /// runs.
    /// </summary>
    protected override Task OnInitializedAsync() => Loader.WaitFor(Initialize());

    private async Task Initialize()
    {
        try
        {
            _apiKey = LocalStorage.GetItem<string>("apiKey");
            // The handlers read the gas price through this instance, so it must be assigned before
            // any of them runs.
            _web3 = await MetamaskHostProvider.GetWeb3Async();
        }
        catch (Exception e)
        {
            Logger.LogError("Error occured while initializing 'Setup Game' component");
            // After logging, the exception goes on to the caller, the Loader.WaitFor call in
            // OnInitializedAsync.
            throw e;
        }
    }

    private async Task SetCfoPrivateKey()
    {
        // Returns without any message when this service is missing.
        if(ServiceManager.CrimerInfoService == null)
        {
            return;
        }

        string newKey = _cfoPrivateKey;
        
        // The prefix test ignores case. For example, 64 hex digits typed without a prefix become
        // "0x" plus those digits, 66 characters in total.
        if(!_cfoPrivateKey.ToLower().StartsWith("0x"))
        {
            newKey = "0x" + newKey;
        }

        // Accepts only "0x" followed by exactly 64 hex digits, which is the 32-byte form of a
        // private key.
        if (!Regex.IsMatch(newKey, "^0x[0-9a-fA-F]{64}$"))
        {
            ToastService.ShowError("Enter a valid private key");
            return;
        }

        // Derives the account from the key. Only the derived address is sent on chain.
        var account = new Account(newKey);
        var gasprice = await _web3.Eth.GasPrice.SendRequestAsync();

        // Grants the controller role to the new key's address, sent from the connected account.
        var msg = new SetControllerFunction
        {
            FromAddress = AppState.CurrentAccountAddress,
            IsController = true,
            Controller = account.Address,
            GasPrice = gasprice
        };

        try
        {
            // The on-chain change comes first. If it throws, the catch below runs and the key is
            // never posted to the server.
            await ServiceManager.StorageService.SetControllerRequestAndWaitForReceiptAsync(msg);

            // Posts the full prefixed key to contracts/cfo. A null response is only reported with
            // a toast, and the controller change already mined is left in place.
            var resp = await Http.PostAsync<ContractAddress>("contracts/cfo", new ContractAddress { Address = newKey }, new Dictionary<string, string> { { "Authorization", _apiKey } });

            if(resp == null)
            {
                ToastService.ShowError("Error while adding key to server");
            }
        }
        catch(Exception e)
        {
            Logger.LogError("Failed while changing cfo add ress. " + e.Message);
            ToastService.ShowError("Error while changing CFO key");
        }
    }

    async Task OnSetControllerBtnClick()
    {
        try
        {
            _isSetControllerBtnDisabled = true;

            if (ServiceManager.StorageService == null)
            {
                Logger.LogError("storage service is null");
                return;
            }

            // A null address is treated as an empty string, so it is rejected as invalid instead
            // of throwing.
            if (!(_newControllerAddress ?? "").IsAddress())
            {
                ToastService.ShowWarning("Invalid address");
                return;
            }

            // The && short-circuits, so each click makes one role query. With "true", only this
            // query runs and the next condition stops at its Equals. With "false", this one stops
            // early and only the second query runs.
            bool condition = _newControllerSetStatus.Equals("true") // if we want to set
                             && await ServiceManager.StorageService.ControllerQueryAsync(_newControllerAddress); // and already is

            if (condition)
            {
                ToastService.ShowInfo("Address is already the controller");
                return;
            }

            condition = _newControllerSetStatus.Equals("false") // if we want to unset
                        && !await ServiceManager.StorageService.ControllerQueryAsync(_newControllerAddress); // and it isn't

            if (condition)
            {
                ToastService.ShowInfo("Address is already not the controller");
                return;
            }

            // AppState.InvokeStateUpdate is called only after the transaction receipt arrives, so
            // listeners see the updated role.
            await SetController();
            AppState.InvokeStateUpdate();
        }
        catch (Exception e)
        {
            Logger.LogError($"Set controller exception: {e}");
        }
        finally
        {
            _isSetControllerBtnDisabled = false;
        }
    }

    async Task OnSetGovernanceBtnClick()
    {
        try
        {
            _isSetGovernanceBtnDisabled = true;

            if (ServiceManager.StorageService == null)
            {
                Logger.LogError("storage service is null");
                return;
            }

            if (!(_newGovernanceAddress ?? "").IsAddress())
            {
                ToastService.ShowWarning("Invalid address");
                return;
            }

            bool condition = _newGovernanceSetStatus.Equals("true") // if we want to set
                             && await ServiceManager.StorageService.GovernanceQueryAsync(_newGovernanceAddress); // and already is

            if (condition)
            {
                ToastService.ShowInfo("Address is already the governance");
                return;
            }

            condition = _newGovernanceSetStatus.Equals("false") // if we want to unset
                        && !await ServiceManager.StorageService.GovernanceQueryAsync(_newGovernanceAddress); // and it isn't

            if (condition)
            {
                ToastService.ShowInfo("Address is already not the governance");
                return;
            }

            // Blocks the connected account from revoking its own governance role. The comparison
            // ignores case because Ethereum addresses may be written in mixed-case checksum form.
            if (_newGovernanceSetStatus.Equals("false") && // if we want to unset
                String.Equals(AppState.CurrentAccountAddress, _newGovernanceAddress, StringComparison.InvariantCultureIgnoreCase)) // and address it self
            {
                ToastService.ShowInfo("Governance cannot unset itself");
                return;
            }

            await SetGovernance();
            AppState.InvokeStateUpdate();
        }
        catch (Exception e)
        {
            Logger.LogError($"Set governance exception: {e}");
        }
        finally
        {
            _isSetGovernanceBtnDisabled = false;
        }
    }

    private async Task SetGovernance()
    {
        // The gas price is fetched fresh for every transaction rather than cached.
        var gasprice = await _web3.Eth.GasPrice.SendRequestAsync();

        var msg = new SetGovernanceFunction
        {
            FromAddress = AppState.CurrentAccountAddress,
            Governance = _newGovernanceAddress,
            IsGovernance = _newGovernanceSetStatus.Equals("true"),
            GasPrice = gasprice
        };

        await ServiceManager.StorageService.SetGovernanceRequestAndWaitForReceiptAsync(msg);
    }

    private async Task SetController()
    {
        var gasprice = await _web3.Eth.GasPrice.SendRequestAsync();

        var msg = new SetControllerFunction
        {
            FromAddress = AppState.CurrentAccountAddress,
            Controller = _newControllerAddress,
            IsController = _newControllerSetStatus.Equals("true"),
            GasPrice = gasprice
        };

        // Waiting for the receipt keeps the caller's finally block, and with it the button's
        // re-enabling, from running until the transaction is mined or fails.
        await ServiceManager.StorageService.SetControllerRequestAndWaitForReceiptAsync(msg);
    }
}
