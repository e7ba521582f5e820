/*
 * Holds the injected services of the asset and NFT-asset dashboard page, which builds on
 * StateDataChangeableBase, plus a Type property holding a DashboardAssetAndNFTAssetType value.
 */
using Client.Services.Http;
using Client.Shared;
using Client.Shared.Layouts;
using Domain.Enums;
using Domain.GraphQl;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Metamask;
using Nethereum.UI;

namespace Client.Pages;

public partial class DashboardAssetAndNftAsset : StateDataChangeableBase
{
    [Inject] SubgraphQueryService SubgraphQueryService { get; set; } = null!;
    [Inject] IMetamaskInterop MetamaskProvider { get; set; } = null!;
    [Inject] ILogger Logger { get; set; } = null!;
    [Inject] IConfiguration Configuration { get; set; } = null!;
    [Inject] IEthereumHostProvider MetamaskHostProvider { get; set; } = null!;
    [Inject] IHttpService Http { get; set; } = null!;
    private DashboardAssetAndNFTAssetType Type { get; set; }
}
