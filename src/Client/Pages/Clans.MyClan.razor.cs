/*
 * Shows the connected account's clan and lets it create, leave, delete or manage a clan through
 * HTTP calls. On first load Initialize fetches the account's clan record, then its member list and
 * the member cap. Only after that does it build the nonce service and set _isInitialized, so
 * nothing renders and no button exists before both are ready. Each button handler follows one
 * pattern: it sends a request with a header from the nonce service for the current account, shows
 * a toast with the outcome, and on success refetches the clan data and re-renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.Extensions;
using Client.Services.Http;
using Client.Services.Nonce;
using Domain.Models;
using Domain.Models.Enums;
using Domain.Models.Entities;
using Domain.Models.HttpModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using Nethereum.Web3;

#nullable enable

namespace Client.Pages
{
    [Route("/clans/my")]
    public class MyClan : StateDataChangeableBase
    {
        /// <summary>
        /// Gates rendering: it is false while Initialize runs, so BuildRenderTree emits nothing
        /// until the clan data and the nonce service are set.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Null when the find-crimer lookup returns nothing; the render treats null as "no clan"
        /// and shows the create button instead of the clan view.
        /// </summary>
        private CrimerWithClanInfo? _currentCrimerWithClanInfo;
        /// <summary>
        /// Filled only while the account has a clan. When a later lookup returns null this keeps
        /// the old list, but the list is rendered only when _currentCrimerWithClanInfo is non-null,
        /// so stale entries never show.
        /// </summary>
        private IEnumerable<CrimerWithClanInfo> _currentCrimerClanMembers = default!;
        /// <summary>
        /// Created in Initialize after the first lookup. Every request method dereferences it with
        /// !, which holds because the handlers are reachable only from buttons rendered after
        /// initialization.
        /// </summary>
        private NonceService? _nonceService;

        /// <summary>
        /// Member cap from the server, shown as the denominator of the Members line; for example, 3
        /// members and a cap of 10 render as 3/10.
        /// </summary>
        private int _maxMembers;
        
        [Inject] private ILogger Logger {get; set;} = default!;
        [Inject] private IEthereumHostProvider EthereumHostProvider {get; set;} = default!;
        [Inject] private Blazored.Toast.Services.IToastService ToastService {get; set;} = default!;
        [Inject] private IHttpService HttpService {get; set;} = default!;

        [CascadingParameter]
        public Shared.Components.Loader.Loader Loader { get; set; } = default!;

        /// <summary>
        /// Sequence numbers are fixed per source position rather than per element, so the
        /// per-member loop reuses 29 to 39 on every iteration. Renumbering or reordering them
        /// changes how Blazor diffs the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!_isInitialized)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-center text-white");
            // No clan: creation is offered, and joining is only described in text, with no control
            // for it rendered here.
            if (_currentCrimerWithClanInfo is null)
            {
                builder.OpenElement(2, "p");
                builder.OpenElement(3, "button");
                builder.AddAttribute(4, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => TryCreateClan()));
                builder.AddContent(5, "Create you own clan");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(6, "\n");
                builder.AddMarkupContent(7, "<p>or join clan via invite link</p>");
            }
            else
            {
                builder.OpenElement(8, "p");
                builder.AddContent(9, "Clan ID: ");
                builder.AddContent(10, _currentCrimerWithClanInfo.ClanId);
                builder.CloseElement();
                builder.AddMarkupContent(11, "\n");
                builder.OpenElement(12, "p");
                builder.AddContent(13, "Clan role: ");
                builder.AddContent(14, _currentCrimerWithClanInfo.ClanRole == ClanRole.Leader ? "Leader" : "Member");
                builder.CloseElement();
                builder.AddMarkupContent(15, "\n");
                builder.OpenElement(16, "p");
                builder.AddContent(17, "Members: ");
                // Count() walks the enumerable on every render; the list itself is replaced only
                // by UpdateCurrentCrimerClanMember.
                builder.AddContent(18, _currentCrimerClanMembers.Count());
                builder.AddContent(19, "/");
                builder.AddContent(20, _maxMembers);
                builder.CloseElement();
                builder.AddMarkupContent(21, "\n");
                builder.OpenElement(22, "p");
                // Leave is rendered for leaders too; TryLeaveClan rejects a leader before any
                // request is sent.
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => TryLeaveClan()));
                builder.AddContent(25, "Leave");
                builder.CloseElement();
                if (_currentCrimerWithClanInfo.ClanRole == ClanRole.Leader)
                {
                    builder.OpenElement(26, "button");
                    builder.AddAttribute(27, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => TryDeleteClan()));
                    builder.AddContent(28, "Delete");
                    builder.CloseElement();
                }
                builder.CloseElement();

                foreach (var clanMember in _currentCrimerClanMembers)
                {
                    builder.OpenElement(29, "p");
                    builder.AddContent(30, clanMember.CrimerAddress);
                    builder.AddContent(31, " - ");
                    builder.AddContent(32, clanMember.ClanRole == ClanRole.Leader ? "Leader" : "Member");
                    // Kick and New leader appear only when the viewer leads the clan and only on
                    // rows other than the viewer's own, so a leader cannot target themselves from
                    // this view.
                    if (_currentCrimerWithClanInfo.ClanRole == ClanRole.Leader &&
                        AppState.CurrentAccountAddress != clanMember.CrimerAddress)
                    {
                        builder.OpenElement(33, "button");
                        // Each lambda captures that iteration's clanMember, so each row's buttons
                        // act on that row's address.
                        builder.AddAttribute(34, "onclick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => TryKickClanMember(clanMember.CrimerAddress)));
                        builder.AddContent(35, "Kick");
                        builder.CloseElement();
                        builder.AddMarkupContent(36, "\n");
                        builder.OpenElement(37, "button");
                        builder.AddAttribute(38, "onclick",
                            EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => TryChangeClanLeader(clanMember.CrimerAddress)));
                        builder.AddContent(39, "New leader");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        protected override Task OnInitializedAsync()
        {
            // Initialization runs through Loader.WaitFor with the same true flag that every
            // handler passes; Blazor awaits the returned task before its post-initialization
            // render.
            return Loader.WaitFor(Initialize(), true);
        }

        private async Task Initialize()
        {
            // Reset first so that a re-run hides the previous clan view until fresh data arrives.
            _isInitialized = false;
            await UpdateCurrentCrimerWithClanInfo();
            // Built after the lookup, so it is ready before _isInitialized lets any button render.
            _nonceService = new NonceService(HttpService, EthereumHostProvider);
            _isInitialized = true;
        }

        private async Task UpdateCurrentCrimerWithClanInfo()
        {
            // Looked up by the current account address from AppState. A null result leaves the
            // member list and the cap untouched.
            _currentCrimerWithClanInfo =
                await HttpService.GetAsync<CrimerWithClanInfo>(
                    $"Clans/find-crimer/{AppState.CurrentAccountAddress}");
            if (_currentCrimerWithClanInfo is not null)
            {
                await UpdateCurrentCrimerClanMember();
            }
        }

        private async Task UpdateCurrentCrimerClanMember()
        {
            // Requires a non-null clan record; the only caller is UpdateCurrentCrimerWithClanInfo,
            // after its null check.
            var clanMembers =
                await HttpService.GetAsync<IEnumerable<CrimerWithClanInfo>>($"Clans/{_currentCrimerWithClanInfo!.ClanId}");
            _currentCrimerClanMembers = clanMembers;
            // The cap is refetched on every member refresh, after the list, so both are updated
            // before the awaiting handler calls StateHasChanged.
            await UpdateMaxMembers();
        }

        private async Task UpdateMaxMembers()
        {
            var response = await HttpService.GetAsync<IntegerResponse>("Clans/max-members");
            _maxMembers = response.Result;
        }

        private async Task<bool> CreateClan(string address)
        {
            // Posts no body: the account is identified only through the header the nonce service
            // builds for the address, and the caller gets the Result flag of the response.
            return (await HttpService.PostAsync<BooleanResponse, BooleanResponse>("Clans/my/create",
                null, await _nonceService!.GetHeader(address))).Result;
        }

        private async Task TryCreateClan()
        {
            // On success the page refetches from the server rather than editing local state, so
            // the view shows whatever clan record the server now returns. A false result and an
            // exception both show the same Error toast, but only the exception is logged.
            try
            {
                var result = await Loader.WaitFor(CreateClan(AppState.CurrentAccountAddress), true);
                if (result)
                {
                    ToastService.ShowSuccess("Success");
                    await UpdateCurrentCrimerWithClanInfo();
                    StateHasChanged();
                }
                else
                {
                    ToastService.ShowError("Error");
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError("Error");
                Logger.LogError($"{e}");
            }
        }

        private async Task<bool> LeaveClan(string address)
        {
            return (await HttpService.DeleteAsync<BooleanResponse, BooleanResponse>("Clans/my/leave",
                null, await _nonceService!.GetHeader(address))).Result;
        }

        private async Task TryLeaveClan()
        {
            try
            {
                // Checked before any nonce header is requested, so a leader's click sends nothing
                // to the server.
                if (_currentCrimerWithClanInfo!.ClanRole == ClanRole.Leader)
                {
                    ToastService.ShowError("Clan leader cannot leave");
                    return;
                }
                var result = await Loader.WaitFor(LeaveClan(AppState.CurrentAccountAddress), true);
                if (result)
                {
                    ToastService.ShowSuccess("Success");
                    await UpdateCurrentCrimerWithClanInfo();
                    StateHasChanged();
                }
                else
                {
                    ToastService.ShowError("Error");
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError("Error");
                Logger.LogError($"{e}");
            }
        }

        private async Task<bool> DeleteClan(string address)
        {
            // Same shape as LeaveClan: a DELETE with no body, carrying only the nonce header for
            // the current account.
            return (await HttpService.DeleteAsync<BooleanResponse, BooleanResponse>("Clans/my/delete",
                null, await _nonceService!.GetHeader(address))).Result;
        }

        private async Task TryDeleteClan()
        {
            try
            {
                var result = await Loader.WaitFor(DeleteClan(AppState.CurrentAccountAddress), true);
                if (result)
                {
                    ToastService.ShowSuccess("Success");
                    await UpdateCurrentCrimerWithClanInfo();
                    StateHasChanged();
                }
                else
                {
                    ToastService.ShowError("Error");
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError("Error");
                Logger.LogError($"{e}");
            }
        }

        private async Task<bool> KickClanMember(string address, string memberAddress)
        {
            // Unlike leave and delete, this DELETE carries a body naming the member to remove,
            // while the header is built for the acting account.
            return (await HttpService.DeleteAsync<BooleanResponse, KickClanMemberRequest>("Clans/my/kick",
                    new KickClanMemberRequest {ClanMemberAddress = memberAddress},
                    await _nonceService!.GetHeader(address)))
                .Result;
        }

        private async Task TryKickClanMember(string memberAddress)
        {
            try
            {
                var result =
                    await Loader.WaitFor(KickClanMember(AppState.CurrentAccountAddress, memberAddress), true);
                if (result)
                {
                    ToastService.ShowSuccess("Success");
                    await UpdateCurrentCrimerWithClanInfo();
                    StateHasChanged();
                }
                else
                {
                    ToastService.ShowError("Error");
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError("Error");
                Logger.LogError($"{e}");
            }
        }

        private async Task<bool> ChangeClanLeader(string address, string newClanLeaderAddress)
        {
            // A PUT whose path ends in a slash; the new leader goes in the body and the header is
            // built for the acting account.
            return (await HttpService.PutAsync<BooleanResponse, ChangeClanLeaderRequest>(
                    "Clans/my/change-clan-leader/",
                    new ChangeClanLeaderRequest {newClanLeaderAddress = newClanLeaderAddress},
                    await _nonceService!.GetHeader(address)))
                .Result;
        }

        private async Task TryChangeClanLeader(string memberAddress)
        {
            try
            {
                var result =
                    await Loader.WaitFor(ChangeClanLeader(AppState.CurrentAccountAddress, memberAddress), true);
                if (result)
                {
                    ToastService.ShowSuccess("Success");
                    // The refetch picks up the viewer's role as the server now reports it. If that
                    // role is no longer Leader, the next render drops Delete, Kick and New leader.
                    await UpdateCurrentCrimerWithClanInfo();
                    StateHasChanged();
                }
                else
                {
                    ToastService.ShowError("Error");
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError("Error");
                Logger.LogError($"{e}");
            }
        }
    }
}
