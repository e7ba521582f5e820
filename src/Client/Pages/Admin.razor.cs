/*
 * Renders the admin page at /admin. It shows a dropdown of admin tasks and one panel per task, and
 * only the panel whose mode string matches the selected option is visible. AppState decides what
 * appears: once everything is deployed, a non-owner sees only a no-rights message; otherwise the
 * controls appear only after the API key is validated. After a render, an unvalidated key opens a
 * modal asking for it. Any AppState change triggers a re-render, so the enabled options and the
 * set of panels follow the new state.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.SessionStorage;
using Blazored.Toast.Services;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared;
using Client.Shared.AdminMenu;
using Client.Shared.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Domain.Models.Entities;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Util;
using Nethereum.Web3;
using System.Threading.Tasks;

namespace Client.Pages;

[Route("/admin")]
public class Admin : StateDataChangeableBase
{
    #region Variables

    /// <summary>
    /// Starts at "0", the Deployment option, which shows the SetupGame panel.
    /// </summary>
    string _mode = "0";

    #endregion


    #region Properties
    private string Mode
    {
        get
        {
            return _mode;
        }
        set
        {
            _mode = value;
            // Re-renders so that AddPanel recomputes each panel's display style for the new mode.
            StateHasChanged();
        }
    }
    #endregion


    #region Injects
    [Inject] IToastService ToastService { get; set; }
    [Inject] ServiceManager ServiceManager { get; set; }
    [Inject] IModalService ModalService { get; set; }

    [Inject]
    IHttpService Http { get; set; } = null!;

    [Inject]
    ISyncSessionStorageService SessionStorage { get; set; } = null!;
    #endregion


    #region Rendering
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container mt-50px");

        // The owner check applies only after everything is deployed. Before that, anyone with a
        // validated key reaches the panels. After deployment, a non-owner gets the message even
        // with a validated key.
        if (AppState.IsEverythingDeployed && !AppState.IsOwner)
        {
            builder.AddMarkupContent(2, "<span class=\"text-white\">You have no rights to access this page</span>");
        }
        else if (AppState.ApiKeyValidated)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-lg-3 col-md-6 col-sm-12");
            BuildModeSelect(builder, 7);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-12 mt-4");
            BuildPanels(builder, 10);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildModeSelect(RenderTreeBuilder builder, int sequence)
    {
        var everythingDeployed = AppState.IsEverythingDeployed;
        var roundOpened = AppState.IsRoundOpened;
        // Presale handling is enabled when either presale contract address is set in
        // ServiceManager.
        var presaleAvailable = !string.IsNullOrEmpty(ServiceManager["NewCrimeCashPresale"]) || !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]);
        // Needs both the marketplace service instance and a non-empty marketplace address.
        var marketplaceAvailable = ServiceManager.CrimeMarketplaceService is not null && !string.IsNullOrEmpty(ServiceManager["CrimeMarketplace"]);

        // Each Value must equal the mode string given to AddPanel in BuildPanels, otherwise the
        // option shows no panel. Disabled options stay listed but cannot be selected.
        var options = new (string Value, string Text, bool Enabled)[]
        {
            ("1", "Deploy CCash", true),
            ("2", "Presale Manipulation", presaleAvailable),
            ("3", "Game Settings", everythingDeployed),
            ("4", "Add asset", everythingDeployed && !roundOpened),
            ("5", "Add NFT asset", marketplaceAvailable),
            ("6", "Round manipulations", everythingDeployed),
            ("7", "Reset game", true),
            ("8", "Add liquidity", everythingDeployed),
            ("9", "Add pool", everythingDeployed && roundOpened),
            ("10", "Update APY rates", everythingDeployed && roundOpened),
            ("11", "Governance manipulations", everythingDeployed),
            ("12", "Send NFT Asset to Address", everythingDeployed && roundOpened),
            ("13", "Multiple Address Pair Interaction", everythingDeployed && roundOpened),
            ("15", "Bonus Interaction", true),
            ("16", "Clans Settings", true),
            ("17", "NFT AutoSender", true),
            ("18", "Leaderboard Interaction", true),
            ("19", "CCash Fortune Wheel", true),
            ("20", "Daily Buy Asset Limit Settings", true),
            ("21", "Crime Gold Staking Settings", true)
        };

        // The region gives the sequence numbers below their own scope, so they can restart at 0
        // without clashing with the caller's numbers.
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "class", "form-select bg-transparent text-orange");
        builder.AddAttribute(2, "value", BindConverter.FormatValue(Mode));
        // The binder writes the chosen value back through the Mode setter. SetUpdatesAttributeName
        // marks "value" as updated by this event, so the renderer keeps the DOM value in step with
        // Mode.
        builder.AddAttribute(3, "onchange", EventCallback.Factory.CreateBinder(this, value => Mode = value, Mode));
        builder.SetUpdatesAttributeName("value");

        builder.OpenElement(4, "option");
        builder.AddAttribute(5, "value", "0");
        builder.AddAttribute(6, "selected");
        builder.AddContent(7, "Deployment");
        builder.CloseElement();

        // Every option reuses sequence numbers 8 to 11 because they all come from the same place
        // in the code, which is how the render tree diff expects loops to be numbered.
        foreach (var option in options)
        {
            builder.OpenElement(8, "option");
            builder.AddAttribute(9, "value", option.Value);
            if (!option.Enabled)
            {
                builder.AddAttribute(10, "disabled");
            }
            builder.AddContent(11, option.Text);
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void BuildPanels(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        // Panels that depend on deployed contracts are created only once everything is deployed.
        // AddAsset exists only while no round is open, and the four round panels exist only while
        // a round is open.
        if (AppState.IsEverythingDeployed)
        {
            AddPanel<GameSettings>(builder, 0, "3");

            if (!AppState.IsRoundOpened)
            {
                AddPanel<AddAsset>(builder, 1, "4");
            }

            AddPanel<AddNftAsset>(builder, 2, "5");
            AddPanel<RoundManipulation>(builder, 3, "6");
            AddPanel<AddLiquidityTab>(builder, 4, "8");

            if (AppState.IsRoundOpened)
            {
                AddPanel<AddPool>(builder, 5, "9");
                AddPanel<UpdateApyRate>(builder, 6, "10");
                AddPanel<AssetNFTShipper>(builder, 7, "12");
                AddPanel<RouterAddressInteraction>(builder, 8, "13");
            }
        }

        // These panels are created whatever the deployment or round state is.
        AddPanel<SetupGame>(builder, 9, "0");
        AddPanel<DeployCCashWithPresale>(builder, 10, "1");
        AddPanel<PresaleManipulation>(builder, 11, "2");
        AddPanel<ResetGame>(builder, 12, "7");
        AddPanel<GovernanceManipulation>(builder, 13, "11");
        AddPanel<BonusInteraction>(builder, 14, "15");
        AddPanel<ClansSettings>(builder, 15, "16");
        AddPanel<NFTAutoSender>(builder, 16, "17");
        AddPanel<LeaderboardInteraction>(builder, 17, "18");
        AddPanel<CCashFortuneWheelInteraction>(builder, 18, "19");
        AddPanel<DailyBuyAssetLimitSettings>(builder, 19, "20");
        AddPanel<CrimeGoldStakingSettings>(builder, 20, "21");

        builder.CloseRegion();
    }

    /// <summary>
    /// The panel is hidden with CSS rather than left out, so its component instance and its state
    /// survive a switch between modes. For example, with Mode "3" the GameSettings wrapper gets
    /// "display: unset" and every other wrapper gets "display: none".
    /// </summary>
    private void AddPanel<TComponent>(RenderTreeBuilder builder, int sequence, string mode) where TComponent : notnull, IComponent
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display: " + (Mode == mode ? "unset" : "none"));
        builder.OpenComponent<TComponent>(2);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
    #endregion


    #region Methods
    /// <summary>
    /// Runs after every render, not only the first, so the modal reappears on each render until the
    /// key is validated.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (!AppState.ApiKeyValidated)
        {
            ModalService.Show<ValidateApiKey>("Enter API key");
        }
    }

    /// <summary>
    /// Re-renders so that the owner, deployment, round and API key flags are read again.
    /// </summary>
    protected override Task OnAppStateChange(object sender, AppState newAccount)
    {
        StateHasChanged();
        return Task.CompletedTask;
    }
    #endregion
}
