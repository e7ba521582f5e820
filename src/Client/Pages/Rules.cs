/*
 * Renders the game rules page as one fixed block of markup and, during initialization, works out
 * whether a round has started. BuildRenderTree writes the same HTML on every render, with links to
 * the store, staking, players and fortune-wheel pages. OnInitializedAsync takes the round state
 * from AppState when a wallet client or Metamask is present. Otherwise it asks the game contract,
 * and it falls back to false when no game service exists. OnAppStateChange only asks for a
 * re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.RPC.Fee1559Suggestions;
using Nethereum.Util;
using Nethereum.Web3;
using Domain.IERC20;
using System;
using System.Threading.Tasks;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Layouts;
using BlockParameter = Nethereum.RPC.Eth.DTOs.BlockParameter;

namespace Client.Pages
{
    /// <summary>
    /// Reached at /rules inside the layout that carries the navbar info. Unlike the dashboard
    /// pages, its render has no Metamask, deployment or round gate, so it shows the same content to
    /// every visitor.
    /// </summary>
    [Route("/rules")]
    [Layout(typeof(AppLayoutWithNavbarInfo))]
    public class Rules : StateDataChangeableBase
    {
        #region Component properties

        /// <summary>
        /// Receives the error from a failed contract query in OnInitializedAsync.
        /// </summary>
        [Inject]
        private ILogger Logger { get; set; }

        /// <summary>
        /// Supplies the game contract service used for the round query when no wallet state is
        /// available.
        /// </summary>
        [Inject] 
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        #endregion

        /// <summary>
        /// Starts as true and keeps that value if the contract query throws; OnInitializedAsync
        /// overwrites it on every other path.
        /// </summary>
        private bool _isRoundStarted = true;

        #region Component override methods

        /// <summary>
        /// Nothing in this markup reads component or app state, so every render produces the same
        /// tree whatever _isRoundStarted holds.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The whole page is added as one markup frame with sequence 0, so Blazor treats it as
            // a single opaque unit rather than separate elements. The figures in the text, such as
            // 30-day rounds, 15 minutes of protection, a 10%-50% loot share and 1000 CrimeGold
            // split 3% and 97%, are literal text. They are not read from contracts or
            // configuration, so changing the game rules means editing this string. Links are plain
            // anchors with app-relative hrefs.
            __builder.AddMarkupContent(0,
                "<div class=\"container text-white minus-margin\"><div class=\"tank-bg\"><img src=\"/img/tank.svg\" alt></div>\n" +
                "    <div class=\"row text-center\"><h1 class=\"header__title\">Welcome to CrimeCash World</h1></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><p class=\"main-page__text text-center\"><span class=\"text-semi-bold-orange\" style=\"margin-right: 0.625em;\">What’s the purpose?</span>\n" +
                "                <span class=\"text-info\">To rule <span class=\"text-semi-regular-orange\">CrimeWorld</span> as the ultimate criminal mastermind, ruthless enough to become the strongest, richest, or most influential criminal.</span></p></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Basic rules:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">You need Crime to buy NFTS.</li>\n" +
                "                <li class=\"list__item marker\">Loot other players to get more cash.</li>\n" +
                "                <li class=\"list__item marker\">You can win CrimeGold or buy it from the market.</li>\n" +
                "                <li class=\"list__item marker\">Buy <a href=\"/store\" class=\"main-page__link\">Farming Boost</a> from the store to boost your farming rewards.</li>\n" +
                "                <li class=\"list__item marker\"><a href=\"/dashboard/balance/StakingCrimeCash\" class=\"main-page__link\">Add your loot to the pools</a> to increase your assets with farming rewards.</li>\n" +
                "                <li class=\"list__item marker\">Buy armour to boost your defense to make it harder for other players to loot you.</li>\n" +
                "                <li class=\"list__item marker\">Recruit other criminals to make more cash, and keep a steady supply of newbies to LOOT.</li>\n" +
                "                <li class=\"list__item marker\"><a href=\"/store\" class=\"main-page__link\">Buy weapons in the store</a> to increase your attack power to attack criminals with stronger defense.</li>\n" +
                "                <li class=\"list__item marker\">Mint <a href=\"/fortune-wheel\" class=\"main-page__link\">NFT weapons or Perks</a> from the NFT Fortune Wheel to increase your attack, defense, total power or total farming income.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">To Win:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">Keep amassing loot for 30 game days to win the game. The player with the most cash, power or referrals at the end wins.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">To Play:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">Enter the game and become the richest criminal in CrimeCash World. Develop your own strategy that leads to becoming the ultimate Crime Boss. Loot other players and steal their cash, stake your assets in the different farming pools, win more gold, buy perks, boost your staking assets, and dominate CrimeCash World.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Farming Pools:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">There are 2 types of farming pools CCASH & LP pools. Both pools can help you earn more assets in the game by either staking or providing liquidity.</li>\n" +
                "                <li class=\"list__item marker\">CCASH staking pools are locked forever.</li>\n" +
                "                <li class=\"list__item marker\">LP Pools are unlocked.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Looting other criminals:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">You can loot other criminals on the <a href=\"/players\" class=\"main-page__link\">players page</a> and steal their cash.</li>\n" +
                "                <li class=\"list__item marker\">A criminal with more attack power than another players defense can loot them, and steal 10%-50% of their cash.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Protection (Untouchable):</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">All players are granted 15 minutes of protection upon entering CrimeWorld to get orietated. When you are under protection you are untouchable, and other players can not loot you to steal your cash.</li>\n" +
                "                <li class=\"list__item marker\">Protection is available for purchase <a href=\"/store\" class=\"main-page__link\">in the store</a> for a few seconds to several minutes.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Weapons:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">Increase your attack power by purchasing weapons in the store with CCASH, or by spinning the NFT Wheel of Fortune for a chance to win weapsons at random for a nominal fee paid in Crime.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Defense:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">Various armourments and defenses are available to purchase <a href=\"/store\" class=\"main-page__link\">in the store</a>, or visit the <a href=\"/fortune-wheel\" class=\"main-page__link\">NFT Wheel of Fortune</a> to spin for a chance to win NFT defense items for a small fee payable in WBNB.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">Perks:</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\"><span class=\"text-semi-regular-orange\">Attack Perks</span> - Increase your attack power, enabling you to loot stronger criminals and steal their loot.</li>\n" +
                "                <li class=\"list__item marker\"><span class=\"text-semi-regular-orange\">Defense Perks</span> - Increase your total defense, making it harder for other criminals to steal your loot.</li>\n" +
                "                <li class=\"list__item marker\"><span class=\"text-semi-regular-orange\">Total Power Perks</span> - Increase to your total Attack+Defense giving you a more well rounded boost.</li>\n" +
                "                <li class=\"list__item marker\"><span class=\"text-semi-regular-orange\">Farming Boosts Perks</span> - Increase your farming rewards in the various farming pools in CrimeCash World by buying Farming Perks from the store with CCASH or you can spin the NFT Wheel as long as you have at least 1% of the current CrimeGold supply.</li></ul></div></div>\n" +
                "    <div class=\"row\"><div class=\"col\"><h4 class=\"main-page__title\">CrimeGOLD</h4>\n" +
                "            <ul class=\"main-page__list\"><li class=\"list__item marker\">Every game round (30 days), 1000 new CrimeGold will get created, 3 % of the CrimeGold tokens will go to the developers at the start of the game. 97 % of the CRIMEGOLD will be given away to winners of the CRIMECASH round.</li></ul></div></div></div>");
        }

        //---------------------------------------------------------------------
        
        protected override async Task OnInitializedAsync()
        {
            // With a wallet client or Metamask, AppState already holds the deployment and round
            // flags, so no contract call is made. The round counts as started only when both flags
            // are true.
            if (AppState.IsBackWalletClient || AppState.IsMetamaskAvailable)
            {
                _isRoundStarted = (AppState.IsEverythingDeployed && AppState.IsRoundOpened);
            }
            else if(ServiceManager.CrimeCashGameService is not null)
            {
                // Without a wallet, the round state is read straight from the game contract
                // through the ServiceManager's service, which was checked for null just above.
                try
                {
                    _isRoundStarted = await ServiceManager.CrimeCashGameService.IsRoundOpeningQueryAsync();
                }
                catch (Exception e)
                {
                    // A failing query is logged and swallowed, so the page still renders and
                    // _isRoundStarted stays at its starting value of true.
                    Logger.LogError($"Index page exception. Ex message: {e}");
                }
            }
            else
            {
                // With neither a wallet nor a game service there is no way to ask about the round,
                // so it is treated as not started.
                _isRoundStarted = false;
            }
        }

        //---------------------------------------------------------------------

        protected override Task OnAppStateChange(object sender, AppState newAccount)
        {
            // This override of the base class's app-state hook only requests a render. It does no
            // asynchronous work, so it returns an already completed task.
            StateHasChanged();
            return Task.CompletedTask;
        }

        #endregion
    }
}
