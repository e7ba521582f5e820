/*
 * Serves the site root as a static welcome page whose body is one fixed HTML string, written into
 * the render tree as a single markup frame. On initialization it works out whether a game round is
 * open, either from flags already held in AppState or by querying the game contract through the
 * injected service manager, and stores the answer in _isRoundStarted. Each app-state change
 * notification from the base class forces a re-render. Because the markup never varies, every
 * render emits the same single frame.
 */
using Client.Services;
using Client.Services.NethereumServiceManager;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Client.Pages
{
    /// <summary>
    /// Maps this component to the application root, so it is the page shown for "/".
    /// </summary>
    [Route("/")]
    public class Index : StateDataChangeableBase
    {
        /// <summary>
        /// The whole page body as one constant HTML string: a title, rule lists and links to the
        /// store, dashboard staking pages, players page and fortune wheel. Changing the page's text
        /// or links means editing this string directly, and the edited HTML must stay well-formed.
        /// </summary>
        private const string PageMarkup =
            "<div class=\"container text-white\" style=\"margin-top: 1.875em;\" b-ievnra2lqe><div class=\"tank-bg\" b-ievnra2lqe><img src=\"/img/tank.svg\" alt b-ievnra2lqe></div>\n    <div class=\"row text-center\" b-ievnra2lqe><h1 class=\"header__title\" b-ievnra2lqe>Welcome to DorteVik World</h1></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><p class=\"main-page__text text-center\" b-ievnra2lqe><span class=\"text-semi-bold-orange\" style=\"margin-right: 0.625em;\" b-ievnra2lqe>What’s the purpose?</span>\n                <span class=\"text-info\" b-ievnra2lqe>To rule <span class=\"text-semi-regular-orange\" b-ievnra2lqe>CrimeWorld</span> as the ultimate criminal mastermind, ruthless enough to become the strongest, richest, or most influential criminal.</span></p></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Basic rules:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>You need Crime to buy NFTS.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>Loot other players to get more cash.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>You can win CrimeGold or buy it from the market.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>Buy <a href=\"/store\" class=\"main-page__link\" b-ievnra2lqe>Farming Boost</a> from the store to boost your farming rewards.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe><a href=\"/dashboard/balance/StakingCrime\" class=\"main-page__link\" b-ievnra2lqe>Add your loot to the pools</a> to increase your assets with farming rewards.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe><a href=\"/dashboard/balance/StakingCrimeCash\" class=\"main-page__link\" b-ievnra2lqe>Add your loot to the pools</a> to increase your assets with farming rewards.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>Buy armour to boost your defense to make it harder for other players to loot you.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>Recruit other criminals to make more cash, and keep a steady supply of newbies to LOOT.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe><a href=\"/store\" class=\"main-page__link\" b-ievnra2lqe>Buy weapons in the store</a> to increase your attack power to attack criminals with stronger defense.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>Mint <a href=\"/fortune-wheel\" class=\"main-page__link\" b-ievnra2lqe>NFT weapons or Perks</a> from the NFT Fortune Wheel to increase your attack, defense, total power or total farming income.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>To Win:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>Keep amassing loot for 30 game days to win the game. The player with the most cash, power or referrals at the end wins.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>To Play:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>Enter the game and become the richest criminal in DorteVik World. Develop your own strategy that leads to becoming the ultimate Crime Boss. Loot other players and steal their cash, stake your assets in the different farming pools, win more gold, buy perks, boost your staking assets, and dominate DorteVik World.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Farming Pools:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>There are 2 types of farming pools CCASH & LP pools. Both pools can help you earn more assets in the game by either staking or providing liquidity.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>CCASH staking pools are locked forever.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>LP Pools are unlocked.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Looting other criminals:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>You can loot other criminals on the <a href=\"/players\" class=\"main-page__link\" b-ievnra2lqe>players page</a> and steal their cash.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>A criminal with more attack power than another players defense can loot them, and steal 10%-50% of their cash.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Protection (Untouchable):</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>All players are granted 15 minutes of protection upon entering CrimeWorld to get orietated. When you are under protection you are untouchable, and other players can not loot you to steal your cash.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe>Protection is available for purchase <a href=\"/store\" class=\"main-page__link\" b-ievnra2lqe>in the store</a> for a few seconds to several minutes.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Weapons:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>Increase your attack power by purchasing weapons in the store with CCASH, or by spinning the NFT Wheel of Fortune for a chance to win weapsons at random for a nominal fee paid in Crime.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Defense:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>Various armourments and defenses are available to purchase <a href=\"/store\" class=\"main-page__link\" b-ievnra2lqe>in the store</a>, or visit the <a href=\"/fortune-wheel\" class=\"main-page__link\" b-ievnra2lqe>NFT Wheel of Fortune</a> to spin for a chance to win NFT defense items for a small fee payable in WBNB.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>Perks:</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe><span class=\"text-semi-regular-orange\" b-ievnra2lqe>Attack Perks</span> - Increase your attack power, enabling you to loot stronger criminals and steal their loot.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe><span class=\"text-semi-regular-orange\" b-ievnra2lqe>Defense Perks</span> - Increase your total defense, making it harder for other criminals to steal your loot.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe><span class=\"text-semi-regular-orange\" b-ievnra2lqe>Total Power Perks</span> - Increase to your total Attack+Defense giving you a more well rounded boost.</li>\n                <li class=\"list__item marker\" b-ievnra2lqe><span class=\"text-semi-regular-orange\" b-ievnra2lqe>Farming Boosts Perks</span> - Increase your farming rewards in the various farming pools in DorteVik World by buying Farming Perks from the store with CCASH or you can spin the NFT Wheel as long as you have at least 1% of the current CrimeGold supply.</li></ul></div></div>\n    <div class=\"row\" b-ievnra2lqe><div class=\"col\" b-ievnra2lqe><h4 class=\"main-page__title\" b-ievnra2lqe>CrimeGOLD</h4>\n            <ul class=\"main-page__list\" b-ievnra2lqe><li class=\"list__item marker\" b-ievnra2lqe>Every game round (30 days), 1000 new CrimeGold will get created, 3 % of the CrimeGold tokens will go to the developers at the start of the game. 97 % of the CRIMEGOLD will be given away to winners of the DORTEVIK round.</li></ul></div></div></div>";

        /// <summary>
        /// Starts as true, so it stays true if the contract query below throws. It becomes false
        /// only when AppState reports the contracts undeployed or the round closed, the query
        /// returns false, or no game service is available.
        /// </summary>
        private bool _isRoundStarted = true;

        /// <summary>
        /// Injected properties are set by the framework after construction and before
        /// OnInitializedAsync runs, so they must not be read from a constructor.
        /// </summary>
        [Inject] private ILogger _logger { get; set; }
        /// <summary>
        /// Provides DorteVikGameService, which can be null; OnInitializedAsync checks for that
        /// before querying the contract.
        /// </summary>
        [Inject] private ServiceManager _serviceManager { get; set; }
        [Inject] private IConfiguration _configuration { get; set; }

        /// <summary>
        /// Builds the page from the constant markup alone, so nothing it renders depends on
        /// component state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AddMarkupContent inserts the string as raw HTML without encoding it. Sequence number
            // 0 is fixed, so the renderer's diff sees an identical frame on each re-render.
            builder.AddMarkupContent(0, PageMarkup);
        }

        /// <summary>
        /// Resolves whether a round is open, with one of four outcomes: AppState flags, contract
        /// query result, unchanged default after a failed query, or false when there is no service.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The conditions are checked left to right and the check stops at the first true one.
            // For example, with MetaMask available the account address is never inspected. If none
            // of the three holds, the component has an account and neither client flag is set, so
            // it asks the contract directly.
            if (AppState.IsBackWalletClient || AppState.IsMetamaskAvailable || AppState.CurrentAccountAddress == null)
            {
                // Both AppState flags must be true. With contracts deployed but the round closed,
                // this gives true && false = false.
                _isRoundStarted = AppState.IsEverythingDeployed && AppState.IsRoundOpened;
                // Returning here skips the contract call, so no network query is made on this
                // path.
                return;
            }
            // The service manager may not have created a game service, for example before an
            // account is connected. Calling it without this check would throw a
            // NullReferenceException.
            if (_serviceManager.DorteVikGameService != null)
            {
                try
                {
                    // Awaits the contract query, and its boolean result replaces the default
                    // directly.
                    _isRoundStarted = await _serviceManager.DorteVikGameService.IsRoundOpeningQueryAsync();
                }
                catch (Exception e)
                {
                    // e.ToString() logs the exception type, message and stack trace. The exception
                    // is swallowed, so initialization finishes normally and _isRoundStarted keeps
                    // its previous value, true.
                    _logger.LogError("Index page exception. Ex message: " + e.ToString());
                }
            }
            else
            {
                // With no game service there is no way to check, so the round is treated as not
                // started.
                _isRoundStarted = false;
            }
        }

        /// <summary>
        /// Invoked by StateDataChangeableBase with the updated AppState. The argument is not used,
        /// because the page re-reads nothing and only needs a re-render.
        /// </summary>
        protected override Task OnAppStateChange(object sender, AppState newAccount)
        {
            // Queues a re-render of this component. The override does no asynchronous work, so it
            // returns the already-completed task.
            StateHasChanged();
            return Task.CompletedTask;
        }
    }
}
