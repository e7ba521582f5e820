/*
 * Shows the player's statistics as a row of section buttons, with one statistics component below
 * them for the active section. OnInitialized builds _statisticsSections, which maps each section
 * to the extra CSS class its button carries; BuyAssets starts as "active". Each button click
 * passes its section and the dictionary to StatisticsService.ChooseSection. Rendering asks
 * StatisticsService.IsActive about each stored value in turn to pick the component. Before any of
 * that, BuildRenderTree shows a message and stops if Metamask is not connected, contracts are not
 * deployed, no round is open or the current player has not joined.
 */
using System;
using System.Collections.Generic;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared;
using Client.Shared.Components.Loader;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Nethereum.Web3;
using Nethereum.UI;
using BlockParameter = Nethereum.RPC.Eth.DTOs.BlockParameter;
using Client.Shared.Layouts;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Domain.CrimeCashGamePools.ContractDefinition;
using Nethereum.Util;
using Nethereum.Hex.HexConvertors.Extensions;
using Client.Shared.Statistics;

namespace Client.Pages
{
    /// <summary>
    /// Sits under the dashboard layout with no route parameters, so the active section lives only
    /// in this component's state.
    /// </summary>
    [Route("/dashboard/statistics")]
    [Layout(typeof(Dashboard))]
    public class Statistics : StateDataChangeableBase
    {
        #region Enums

        /// <summary>
        /// These are the keys of _statisticsSections, one per statistics view.
        /// </summary>
        private enum StatisticsSection
        {
            BuyAssets,
            LootHistory,
            MoveBankCash,
            ClaimRewards,
            DepositWithdraw,
            MyReferrals
        }

        /// <summary>
        /// The keys are typed as Enum, so StatisticsSection members are boxed on insert and lookup,
        /// and boxed enums compare by value. Each value is the button's extra CSS class, "active"
        /// or empty. Every section indexed in BuildRenderTree must be in the dictionary built by
        /// OnInitialized, or the lookup throws KeyNotFoundException.
        /// </summary>
        private Dictionary<Enum, string> _statisticsSections;

        #endregion

        #region Methods

        /// <summary>
        /// The gate checks run on every render, and the first one that fails decides the message.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (!AppState.IsMetamaskConnected)
            {
                __builder.AddMarkupContent(0, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Connect Metamask before using this page</h2></div>");
                return;
            }

            if (!AppState.IsEverythingDeployed)
            {
                __builder.AddMarkupContent(1, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Deploy everything before using this page</h2></div>");
                return;
            }

            if (!AppState.IsRoundOpened)
            {
                __builder.AddMarkupContent(2, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Round is not opened yet</h2></div>");
                return;
            }

            // A null CurrentCrimer and one whose Exist flag is false are treated the same: the
            // player has not joined.
            if (AppState.CurrentCrimer == null || !AppState.CurrentCrimer.Exist)
            {
                __builder.AddMarkupContent(3, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Please Join the Game.</h2></div>");
                return;
            }

            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "row justify-content-between mb-4");
            {
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "col wrapper");

                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "btn-group");
                {
                    __builder.OpenElement(10, "button");
                    __builder.AddAttribute(11, "type", "button");
                    // The section's stored class is appended to the base button classes. With the
                    // initial dictionary this button renders as "btn btn-border-orange active",
                    // and each other button's class ends in a space.
                    var baseLocal0 = "btn btn-border-orange " + _statisticsSections[StatisticsSection.BuyAssets];
                    __builder.AddAttribute(12, "class", baseLocal0);
                    __builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () =>
                        {
                            // The handler only calls ChooseSection with this section and the
                            // shared dictionary. Because the EventCallback is bound to this
                            // component, a render follows the handler, so any change to the
                            // dictionary shows in the classes and in the component below.
                            StatisticsService.ChooseSection(StatisticsSection.BuyAssets, _statisticsSections);
                        }));
                    __builder.AddMarkupContent(14, "\n                    bought assets\n                ");
                    __builder.CloseElement();

                    __builder.AddMarkupContent(15, "\n                ");

                    __builder.OpenElement(16, "button");
                    __builder.AddAttribute(17, "type", "button");
                    var baseLocal = "btn btn-border-orange " + _statisticsSections[StatisticsSection.LootHistory];
                    __builder.AddAttribute(18, "class", baseLocal);
                    __builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () =>
                        {
                            StatisticsService.ChooseSection(StatisticsSection.LootHistory, _statisticsSections);
                        }));
                    __builder.AddMarkupContent(20, "\n                    loot history\n                ");
                    __builder.CloseElement();

                    __builder.AddMarkupContent(21, "\n                ");

                    __builder.OpenElement(22, "button");
                    __builder.AddAttribute(23, "type", "button");
                    var baseLocal2 = "btn btn-border-orange " + _statisticsSections[StatisticsSection.MoveBankCash];
                    __builder.AddAttribute(24, "class", baseLocal2);
                    __builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () =>
                        {
                            StatisticsService.ChooseSection(StatisticsSection.MoveBankCash, _statisticsSections);
                        }));
                    __builder.AddMarkupContent(26, "\n                    Transfer Funds\n                ");
                    __builder.CloseElement();

                    __builder.AddMarkupContent(27, "\n                ");

                    __builder.OpenElement(28, "button");
                    __builder.AddAttribute(29, "type", "button");
                    var baseLocal3 = "btn btn-border-orange " + _statisticsSections[StatisticsSection.ClaimRewards];
                    __builder.AddAttribute(30, "class", baseLocal3);
                    __builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () =>
                        {
                            StatisticsService.ChooseSection(StatisticsSection.ClaimRewards, _statisticsSections);
                        }));
                    __builder.AddMarkupContent(32, "\n                    claimed rewards\n                ");
                    __builder.CloseElement();

                    __builder.AddMarkupContent(33, "\n                ");

                    __builder.OpenElement(34, "button");
                    __builder.AddAttribute(35, "type", "button");
                    var baseLocal4 = "btn btn-border-orange " + _statisticsSections[StatisticsSection.DepositWithdraw];
                    __builder.AddAttribute(36, "class", baseLocal4);
                    __builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () =>
                        {
                            StatisticsService.ChooseSection(StatisticsSection.DepositWithdraw, _statisticsSections);
                        }));
                    __builder.AddMarkupContent(38, "\n                    deposits & withdrawal\n                ");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(39, "\n    ");
            __builder.OpenElement(40, "div");
            __builder.AddAttribute(41, "class", "row-mr");
            __builder.AddAttribute(42, "style", "margin-right: 0;");
            {
                __builder.OpenElement(43, "div");
                __builder.AddAttribute(44, "class", "col p-0");

                // Sections are tried in button order, and only the first one whose stored value
                // IsActive accepts is rendered. If none is accepted, the column stays empty.
                if (StatisticsService.IsActive(_statisticsSections[StatisticsSection.BuyAssets]))
                {
                    // Each statistics component is opened without parameters from this page.
                    __builder.OpenComponent<Client.Shared.Statistics.BuyAssets>(45);
                    __builder.CloseComponent();
                }
                else if (StatisticsService.IsActive(_statisticsSections[StatisticsSection.LootHistory]))
                {
                    __builder.OpenComponent<Client.Shared.Statistics.LootHistory>(46);
                    __builder.CloseComponent();
                }
                else if (StatisticsService.IsActive(_statisticsSections[StatisticsSection.MoveBankCash]))
                {
                    __builder.OpenComponent<Client.Shared.Statistics.MoveBankCash>(47);
                    __builder.CloseComponent();
                }
                else if (StatisticsService.IsActive(_statisticsSections[StatisticsSection.ClaimRewards]))
                {
                    __builder.OpenComponent<Client.Shared.Statistics.ClaimRewards>(48);
                    __builder.CloseComponent();
                }
                else if (StatisticsService.IsActive(_statisticsSections[StatisticsSection.DepositWithdraw]))
                {
                    __builder.OpenComponent<Client.Shared.Statistics.DepositWithdraw>(49);
                    __builder.CloseComponent();
                }

                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        /// <summary>
        /// Runs before the first render, so _statisticsSections exists by the time BuildRenderTree
        /// indexes into it. A new instance of the page starts again on BuyAssets.
        /// </summary>
        protected override void OnInitialized()
        {
            // BuyAssets is the only entry starting as "active", which makes it the default
            // section; every other entry starts with an empty class.
            _statisticsSections = new()
            {
                { StatisticsSection.BuyAssets, "active" },
                { StatisticsSection.LootHistory, "" },
                { StatisticsSection.MoveBankCash, "" },
                { StatisticsSection.ClaimRewards, "" },
                { StatisticsSection.DepositWithdraw, "" },
                { StatisticsSection.MyReferrals, ""},
            };

            // Queues a render after the dictionary is filled. The first render would follow
            // OnInitialized anyway, so this does not gate it.
            StateHasChanged();
        }
        #endregion
    }
}
