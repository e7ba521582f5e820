/*
 * Shows the reward pools of the current round as a row of tabs, with a PoolBody for the chosen
 * pool below them. OnInitializedAsync gets a Web3 instance and runs LoadComponent through the
 * cascading Loader. LoadComponent fills AllPools from GetAllPools, which fetches the round's raw
 * pool list and turns every entry into a token symbol and an index by calling GetPoolAt
 * concurrently. BuildRenderTree checks the app-state gates first and shows a loading text while
 * AllPools is null. Clicking a tab updates the route and SelectedPool, and SelectedPool is the
 * value handed to PoolBody.
 */
using Blazored.Toast.Services;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Domain.CrimeCashGame;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.CrimerInfo;
using Domain.IERC20;
using Domain.IUniswapV2Pair;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Util;
using Nethereum.Web3;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Nethereum.Hex.HexConvertors.Extensions;
using BlockParameter = Nethereum.RPC.Eth.DTOs.BlockParameter;

namespace Client.Pages
{
    /// <summary>
    /// The optional integer segment binds to PoolId. Without it, PoolId stays null, which keeps the
    /// pool body hidden even when a pool is selected.
    /// </summary>
    [Route("/dashboard/reward")]
    [Route("/dashboard/reward/{PoolId:int}")]
    [Layout(typeof(Dashboard))]
    public class Reward : StateDataChangeableBase
    {
        #region Component properties

        //---------------------------------------------------------------------

        [Parameter]
        public int? PoolId { get; set; }

        //---------------------------------------------------------------------

        [Inject]
        private NavigationManager NavigationManager { get; set; }
        
        //---------------------------------------------------------------------

        [Inject]
        private ILogger _logger { get; set; }

        //---------------------------------------------------------------------

        [Inject]
        private IToastService _toast { get; set; }

        //---------------------------------------------------------------------

        [Inject]
        private IConfiguration _configuration { get; set; }

        //---------------------------------------------------------------------

        [Inject]
        private Nethereum.UI.IEthereumHostProvider _metamaskProvider { get; set; }

        //---------------------------------------------------------------------

        [Inject]
        private ServiceManager _serviceManager { get; set; }

        //---------------------------------------------------------------------

        [CascadingParameter]
        public Loader Loader { get; set; }

        //---------------------------------------------------------------------

        #endregion

        #region Component fields

        private List<PoolBaseInfo> AllPools { get; set; }

        //---------------------------------------------------------------------

        private CrimeCashGameService GameService { get; set; }

        //---------------------------------------------------------------------

        private CrimerInfoService CrimerInfoService { get; set; }

        //---------------------------------------------------------------------

        private int? SelectedPool { get; set; }

        //---------------------------------------------------------------------

        private Web3 _web3;

        #endregion

        //---------------------------------------------------------------------

        #region Component overrides

        protected override async Task OnInitializedAsync()
        {
            // When contracts are not deployed or no round is open, nothing is loaded and AllPools
            // stays null. The render then shows the matching gate message, because those checks
            // come before the loading check.
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened)
            {
                return;
            }

            // GetPoolAt builds its pair and ERC-20 contract services on _web3, so it must be set
            // before LoadComponent runs.
            _web3 = await EthereumHostProvider.GetWeb3Async();

            // The load task is handed to the cascading Loader. An ancestor must supply Loader, or
            // this call throws a NullReferenceException.
            await Loader.WaitFor(LoadComponent(), true);
        }

        //---------------------------------------------------------------------

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The gates run in a fixed order: Metamask connection, deployment, open round, loaded
            // pools, then non-empty pools. Only the first one that fails is shown.
            if (!AppState.IsMetamaskConnected)
            {
                __builder.AddMarkupContent(0, "<span class=\"text-white\">Connect Metamask before using this page</span>");
                return;
            }

            if (!AppState.IsEverythingDeployed)
            {
                __builder.AddMarkupContent(1, "<span class=\"text-white\">Deploy everything before using this page</span>");
                return;
            }

            if (!AppState.IsRoundOpened)
            {
                __builder.AddMarkupContent(2, "<span class=\"text-white\">Round is not opened yet</span>");
                return;
            }

            if (AllPools is null)
            {
                __builder.AddMarkupContent(3, "<span>Loading...</span>");
                return;
            }

            // The list is empty when the round has no pools or when every pool was dropped by
            // GetAllPools for lacking a symbol.
            if (!AllPools.Any())
            {
                __builder.AddMarkupContent(4, "<span class=\"text-white\">There is no reward pools available</span>");
                return;
            }

            // Sequence numbers are fixed literals so Blazor's diffing can match frames between
            // renders. Each call site keeps its own number, even inside the loop.
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "container");
            {
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "btn-group btn_min");
                {
                    foreach (var pool in AllPools)
                    {
                        __builder.OpenComponent<Client.Shared.SelectionTab.SelectionTab>(9);
                        // Copying PoolIndex into a local gives each tab's click handler its own
                        // captured value.
                        var index = pool.PoolIndex;
                        __builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            // The route is updated first so the URL shows the tab. Then
                            // SelectedPool is set and a render is requested, so the highlight and
                            // PoolBody follow at once.
                            NavigationManager.NavigateTo($"/dashboard/reward/{index}");

                            SelectedPool = index;
                            StateHasChanged();
                        }));

                        // SelectedPool is a nullable int, so Equals is true only when it has a
                        // value equal to this tab's index.
                        __builder.AddAttribute(11, "IsSelected", SelectedPool.Equals(index));
                        __builder.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                        {
                            __builder2.AddContent(13, pool.TokenSymbol);
                            __builder2.AddContent(14, " ");
                            // Pair pools get an LP suffix, so a pair whose other token is WBNB
                            // reads "WBNB LP". A CrimeCash pool shows its symbol followed by a
                            // space.
                            __builder2.AddContent(15, pool.IsCrimeCash ? "" : "LP");
                        }));
                        __builder.CloseComponent();
                    }
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(16, "\n        ");
                __builder.OpenElement(17, "div");
                __builder.AddAttribute(18, "class", "row");
                {
                    // PoolBody appears only when the route carries a PoolId and a pool is
                    // selected. It receives SelectedPool, not PoolId.
                    if (PoolId != null)
                    {
                        if (SelectedPool != null)
                        {
                            __builder.OpenComponent<PoolBody>(19);
                            __builder.AddAttribute(20, "PoolId", SelectedPool.Value);
                            __builder.CloseComponent();
                        }

                    }
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        #endregion

        //---------------------------------------------------------------------

        #region Component methods

        private async Task LoadComponent()
        {
            GameService = _serviceManager.CrimeCashGameService;
            CrimerInfoService = _serviceManager.CrimerInfoService;

            // ToList materialises the filtered sequence once, so the repeated enumeration in
            // BuildRenderTree does not rerun the lazy Where or the contract queries.
            AllPools = (await GetAllPools()).ToList();

            // The route value wins, and without one pool index 0 is selected. For example,
            // /dashboard/reward/2 gives SelectedPool 2.
            SelectedPool = PoolId ?? 0;
            NavigationManager.NavigateTo("/dashboard/reward/0");
        }

        //---------------------------------------------------------------------

        private async Task<IEnumerable<PoolBaseInfo>> GetAllPools()
        {
            // Pool infos are requested for AppState.RoundNumber, and ReturnValue1 holds the raw
            // pool entries in contract order.
            var rawResults = (await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(AppState.RoundNumber)).ReturnValue1;
            // The Select overload with an index gives each pool its position in the raw list.
            // Task.WhenAll runs all lookups concurrently and keeps the results in that order; if
            // any lookup throws, the whole call fails.
            var results = await Task.WhenAll(rawResults.Select(async (poolRaw, poolIndex) => await GetPoolAt(poolRaw, poolIndex)));
            // Pools whose symbol came back null are dropped, but PoolIndex keeps the raw position.
            // With three pools and the middle one dropped, the tabs are 0 and 2.
            return results.Where(v => v.TokenSymbol != null);
        }

        //---------------------------------------------------------------------

        private async Task<PoolBaseInfo> GetPoolAt(PoolInfoData poolRaw, int poolIndex)
        {
            string tokenAddress;

            // For a CrimeCash pool the LpToken field already holds the staked token, so no pair
            // lookup is needed.
            if (poolRaw.IsCrimeCash)
            {
                tokenAddress = poolRaw.LpToken;
            }
            else
            {
                // Otherwise LpToken is read as a Uniswap V2 pair, and the label uses whichever of
                // its tokens is not CrimeCash.
                var pair = new IUniswapV2PairService(_web3, poolRaw.LpToken);

                var token0Address = await pair.Token0QueryAsync();
                // Addresses are compared case-insensitively because hex addresses can differ only
                // in checksum casing. If token0 is CrimeCash, token1 is used; otherwise token0 is
                // used without querying token1.
                if (string.Equals(token0Address, _serviceManager["CrimeCash"], StringComparison.OrdinalIgnoreCase))
                {
                    tokenAddress = await pair.Token1QueryAsync();
                }
                else
                {
                    tokenAddress = token0Address;
                }
            }

            // The symbol comes from the chosen token's ERC-20 contract. A null symbol makes
            // GetAllPools drop this pool.
            var erc20Service = new IERC20Service(_web3, tokenAddress);
            var result = new PoolBaseInfo
            {
                IsCrimeCash = poolRaw.IsCrimeCash,
                PoolIndex = poolIndex,
                TokenSymbol = await erc20Service.SymbolQueryAsync()
            };

            return result;
        }

        //---------------------------------------------------------------------

        #endregion

        //---------------------------------------------------------------------

        #region Component classes

        private class PoolBaseInfo
        {
            public string TokenSymbol { get; set; }
            /// <summary>
            /// The position in the round's raw pool list. It serves as the route segment and as the
            /// value passed to PoolBody.
            /// </summary>
            public int PoolIndex { get; set; }
            public bool IsCrimeCash { get; set; }
        }

        #endregion
    }
}
