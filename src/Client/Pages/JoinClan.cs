/*
 * Blazor page that shows one clan's members and lets the current account join it. On
 * initialization, under the cascading loader, it looks up the account's clan record and redirects
 * to the account's own clan page if it is already in this clan. It then loads the member list and
 * the member cap and creates the nonce service. Nothing renders until that sequence finishes. The
 * Join button runs client-side checks, then posts a nonce-authenticated join request and reports
 * the outcome with toasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Services.Http;
using Client.Services.Nonce;
using Client.Shared.Components.Loader;
using Domain.Models.Entities;
using Domain.Models.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.UI;

namespace Client.Pages;

[Route("/clans/{ClanId:int}")]
public class JoinClan : StateDataChangeableBase
{
    #region Parameters
    [Parameter]
    public int ClanId { get; set; }

    [CascadingParameter]
    public Loader Loader { get; set; }
    #endregion

    #region Variables
    /// <summary>
    /// Gates rendering. BuildRenderTree reads _clanMembers without null checks, so this flag must
    /// stay false until Initialize has loaded the data.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Null means the account is in no clan. TryJoinClan refuses to join when this is set.
    /// </summary>
    private CrimerWithClanInfo? _currentCrimerWithClanInfo;

    private IEnumerable<CrimerWithClanInfo>? _clanMembers;

    private NonceService _nonceService;

    private int _maxMembers;
    #endregion

    #region Injects
    [Inject]
    NavigationManager NavManager { get; set; }

    [Inject]
    ILogger Logger { get; set; }

    [Inject]
    IEthereumHostProvider EthereumHostProvider { get; set; }

    [Inject]
    IToastService ToastService { get; set; }

    [Inject]
    private IHttpService HttpService { get; set; }
    #endregion


    #region Rendering
    /// <summary>
    /// The sequence numbers 14–17 repeat for every member inside the loop. Blazor diffs them by
    /// position, so adding members does not need new numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_isInitialized)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-center text-white");

        builder.OpenElement(2, "p");
        builder.AddContent(3, "Clan ID: ");
        builder.AddContent(4, ClanId);
        builder.CloseElement();

        builder.OpenElement(5, "p");
        builder.AddContent(6, "Members: ");
        // With three members and a cap of five, this line renders "Members: 3/5".
        builder.AddContent(7, _clanMembers.Count());
        builder.AddContent(8, "/");
        builder.AddContent(9, _maxMembers);
        builder.CloseElement();

        builder.OpenElement(10, "p");
        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TryJoinClan));
        builder.AddContent(13, "Join");
        builder.CloseElement();
        builder.CloseElement();

        foreach (var member in _clanMembers)
        {
            builder.OpenElement(14, "p");
            builder.AddContent(15, member.CrimerAddress);
            builder.AddContent(16, " - ");
            builder.AddContent(17, member.ClanRole == ClanRole.Leader ? "Leader" : "Member");
            builder.CloseElement();
        }

        builder.CloseElement();
    }
    #endregion


    #region Methods
    protected override Task OnInitializedAsync()
    {
        // Runs the whole initialization inside the cascading Loader, so Loader must be supplied by
        // a parent before this page initializes.
        return Loader.WaitFor(Initialize(), true);
    }

    private async Task Initialize()
    {
        _isInitialized = false;
        await UpdateCurrentCrimerWithClanInfo();

        if (_currentCrimerWithClanInfo is not null && _currentCrimerWithClanInfo.ClanId == ClanId)
        {
            // NavigateTo does not end this method, so the remaining requests still run after the
            // redirect starts.
            NavManager.NavigateTo("clans/my");
        }

        await UpdateClanMembers();
        await UpdateMaxMembers();

        // The Join button only renders after _isInitialized becomes true. That guarantees this
        // service exists before Join can use it.
        _nonceService = new NonceService(HttpService, EthereumHostProvider);

        _isInitialized = true;
    }

    private async Task UpdateCurrentCrimerWithClanInfo()
    {
        _currentCrimerWithClanInfo = await HttpService.GetAsync<CrimerWithClanInfo>($"Clans/find-crimer/{AppState.CurrentAccountAddress}");
    }

    private async Task UpdateClanMembers()
    {
        var result = await HttpService.GetAsync<IEnumerable<CrimerWithClanInfo>>($"Clans/{ClanId}");

        _clanMembers = result;
    }

    private async Task UpdateMaxMembers()
    {
        var response = await HttpService.GetAsync<Domain.Models.HttpModels.IntegerResponse>("Clans/max-members");
        _maxMembers = response.Result;
    }

    private async Task<bool> Join(string address, int clanId)
    {
        // Posts with no body. The header built by the nonce service for this address accompanies
        // the request, and the returned boolean alone decides success.
        var response = await HttpService.PostAsync<Domain.Models.HttpModels.BooleanResponse, Domain.Models.HttpModels.BooleanResponse>($"Clans/{clanId}/join", null, await _nonceService.GetHeader(address));
        return response.Result;
    }

    private async Task TryJoinClan()
    {
        try
        {
            if (_currentCrimerWithClanInfo is not null)
            {
                ToastService.ShowError("You are already in clan");
                return;
            }

            // A clan with no members is treated as not joinable.
            if (_clanMembers.Any() == false)
            {
                ToastService.ShowError("Clan is empty");
                return;
            }

            // The cap is inclusive. With five members and a cap of five, 5 >= 5 holds and the join
            // is refused.
            if (_clanMembers.Count() >= _maxMembers)
            {
                ToastService.ShowError("Clan is full");
                return;
            }

            // The request runs under the loader. A true result goes to the account's clan page.
            if (await Loader.WaitFor(Join(AppState.CurrentAccountAddress, ClanId), true))
            {
                ToastService.ShowSuccess("Success");
                NavManager.NavigateTo("/clans/my");
            }
            else
            {
                ToastService.ShowError("Error");
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError("Error");
            Logger.LogError(ex.ToString());
        }
    }
    #endregion
}
