/*
 * Exercises the pages a visitor reaches before or outside play. These include the index without a
 * wallet, the info pages, joining on the wrong chain, the custodial signup, the landing page,
 * maintenance, contracts, CRIME stats and referral links. Each test opens the App through
 * AppTestContext and waits on the rendered markup, the NavigationManager's URI, the AppState
 * service, or the calls and storage recorded by the test wallet. ClickAndReload imitates a browser
 * reload: it blocks the forced navigation, tears the running app down and opens a new one at the
 * target address. Tests that need it change the host first, through the admin API, or change the
 * wallet before opening a page.
 */
using System.Text;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests;

public class PublicPagesTests
{
    /// <summary>
    /// Shared timeout for every WaitForAssertion in this class.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public void IndexReadsTheOpenRoundWithoutAWallet()
    {
        using var app = new AppTestContext();
        // Without an account, the index must still read the round from the chain, and AppState
        // must report no connected address.
        app.Wallet.Account = null;
        var page = app.Open("/");
        page.WaitForAssertion(() => Assert.Contains("Welcome to DorteVik World", page.Markup), Wait);
        var appState = app.Services.GetRequiredService<Services.AppState>();
        page.WaitForAssertion(() => Assert.True(appState.IsRoundOpened), Wait);
        Assert.Null(appState.CurrentAccountAddress);
    }

    [Fact]
    public void InfoPagesShowTheirText()
    {
        using var app = new AppTestContext();
        foreach (var (path, text) in new[]
                 {
                     ("/home", "Enter the game and become the richest criminal in"),
                     ("/rules", "Welcome to CrimeCash World"),
                     ("/partnership", "FEB 18/19"),
                     ("/faq", "If 10000 + Stakers")
                 })
        {
            var page = app.Open(path);
            page.WaitForAssertion(() => Assert.Contains(text, page.Markup), Wait);
            // The URI still ending with the path shows the page was not redirected elsewhere.
            Assert.EndsWith(path, Uri(app));
            if (path == "/faq")
            {
                // TableExamplePlayerRewards and TableStakerTotalSupplyPoolPercentAmountBurn rows
                Assert.Contains("20% (750 will be burn)", page.Markup);
                Assert.Contains("burn 95%", page.Markup);
            }
        }
    }

    [Fact]
    public void JoinSwitchesTheWalletToTheGameChain()
    {
        using var app = new AppTestContext();
        // 250 differs from Seed.ChainId, so opening the root redirects to /join.
        app.Wallet.ChainId = 250;
        var page = app.Open("/");
        page.WaitForAssertion(() => Assert.EndsWith("/join", Uri(app)), Wait);
        page = ClickAndReload(app, page, ".join-game-btn");
        // The switch-chain call changes the test wallet's chain, so it now matches the game chain.
        Assert.Equal(Seed.ChainId, app.Wallet.ChainId);
        var call = app.Wallet.Calls.Single(c => c.Identifier == "NethereumMetamaskInterop.SwitchChain");
        // The wallet is asked to add or switch to the chain with its id, a name, the currency
        // names and the host's /rpc endpoint.
        Assert.Equal(new object[] { Seed.ChainId, "CrimeCash Local", "Ether", "ETH", app.HostUrl + "/rpc" }, call.Args);
        page.WaitForAssertion(() => Assert.True(app.Services.GetRequiredService<Services.AppState>().RightNetworkUsing), Wait);
        page.WaitForAssertion(() => Assert.Contains("Welcome to DorteVik World", page.Markup), Wait);
        // After the reload, the app lands on the root path, not on /join.
        Assert.Equal("/", new Uri(Uri(app)).AbsolutePath);
    }

    [Fact]
    public void SecretLinkCreatesACustodialAccountThatThenPlays()
    {
        using var app = new AppTestContext();
        var appState = app.Services.GetRequiredService<Services.AppState>();
        app.Wallet.Account = null;
        var page = app.Open("/");
        // Waiting for the round first makes sure the initial load is finished before AppState is
        // changed below.
        page.WaitForAssertion(() => Assert.True(appState.IsRoundOpened), Wait);
        // a browser without Metamask (TestWallet always reports one): the page decides on AppState.IsMetamaskAvailable
        appState.IsMetamaskAvailable = false;
        // Any unknown path serves here as the secret link that offers the custodial signup.
        app.Services.GetRequiredService<NavigationManager>().NavigateTo("/some-secret-link");
        page.WaitForAssertion(() => Assert.Contains("create a player without Metamask", page.Markup), Wait);
        page = ClickAndReload(app, page, ".join-game-btn");
        // Joining stores a 40-hex-digit account address and a non-empty token in local storage.
        // The reloaded app then signs as that account.
        var account = app.Wallet.LocalStorage["backWalletAccount"];
        Assert.Matches("^0x[0-9a-fA-F]{40}$", account);
        Assert.False(string.IsNullOrEmpty(app.Wallet.LocalStorage["backWalletToken"]));
        // the reloaded app runs as the custodial account and signs through the BackWallet
        page.WaitForAssertion(() => page.Find("button.join-the-game").Click(), Wait);
        page.WaitForAssertion(() =>
        {
            // Single fails until exactly one transaction exists, so the wait covers both its
            // arrival and its uniqueness.
            var tx = app.Transactions().Single();
            Assert.Equal("createNewCrimer()", tx["function"]!.ToString());
            Assert.Equal(account, tx["from"]!.ToString(), ignoreCase: true);
        }, Wait);
    }

    [Fact]
    public void LandingOpensTheTutorialAndSubscribes()
    {
        using var app = new AppTestContext();
        var page = app.Open("/Landing");
        // Retries the click until the first get-started button exists; the two wallet calls
        // checked below come from that click.
        page.WaitForAssertion(() => page.FindAll(".get-started__button")[0].Click(), Wait);
        Assert.True(app.Wallet.Called("Landing.ResetScrollGetStarted_1"));
        Assert.True(app.Wallet.Called("Landing.ToggleWindowGetStarted_1_1"));

        // GetResult blocks so that the e-mail is set before the subscribe button is clicked.
        page.InvokeAsync(() => page.Find(".subscribe__input").Change("boss@crime.example")).GetAwaiter().GetResult();
        page.InvokeAsync(() => page.Find(".subscribe__button").Click()).GetAwaiter().GetResult();
        page.WaitForAssertion(() => Assert.Contains("Subscribed boss@crime.example to our news!", page.Markup), Wait);
    }

    [Fact]
    public void MaintenanceOnKeepsPlayersOnTheMaintenancePages()
    {
        using var app = new AppTestContext();
        // Maintenance is turned on at the host before the app opens, so the first load already
        // sees it.
        app.AdminApi(HttpMethod.Post, "game/maintenance", new JObject { ["Result"] = true });
        var page = app.Open("/");
        page.WaitForAssertion(() => Assert.EndsWith("/maintenance", Uri(app)), Wait);
        page.WaitForAssertion(() => Assert.Contains("The website is under maintenance. We apologize", page.Markup), Wait);

        // The second maintenance page is not redirected away from while maintenance is on.
        page = app.Open("/Maintenance-second");
        page.WaitForAssertion(() => Assert.Contains("We will be back shortly", page.Markup), Wait);
        Assert.EndsWith("/Maintenance-second", Uri(app));
    }

    [Fact]
    public void MaintenancePagesLeaveForHomeWhenMaintenanceIsOff()
    {
        using var app = new AppTestContext();
        // With maintenance off, both maintenance pages send the visitor back to the root.
        foreach (var path in new[] { "/maintenance", "/Maintenance-second" })
        {
            var page = app.Open(path);
            page.WaitForAssertion(() => Assert.Contains("Welcome to DorteVik World", page.Markup), Wait);
            Assert.Equal("/", new Uri(Uri(app)).AbsolutePath);
        }
    }

    [Fact]
    public void ContractsShowTheCrimeCashAddressAndOpenItsLink()
    {
        using var app = new AppTestContext();
        // The expected address is read from the API rather than fixed, so the test follows
        // whatever the host seeds.
        var ccash = app.Api("contracts/ccash/current")["CrimeCash"]!.ToString();
        var page = app.Open("/contracts");
        page.WaitForAssertion(() => Assert.Contains(ccash, page.Markup), Wait);
        // Clicking the address is expected to open an explorer page for that address through the
        // wallet's recorded open call.
        page.FindAll(".contract-address").Single(e => e.TextContent == ccash).Click();
        page.WaitForAssertion(() => Assert.Contains(app.Wallet.Calls,
            c => c.Identifier == "open" && (string) c.Args[0] == "https://ftmscan.com/address/" + ccash), Wait);
    }

    [Fact]
    public void CrimeGoldStatsShowSupplyAndBurns()
    {
        using var app = new AppTestContext();
        var page = app.Open("/crimegoldstats");
        // supply 1,000,000 less the game's 20,000 and the dead address's 1,000; burns from the CRIME subgraph
        page.WaitForAssertion(() => Assert.Equal(
            new[] { "Current Circulating Supply:979,000", "Rewards Contract Value:20,000", "Total Burned:850", "BuyBack Burned:250", "FortuneWheel Burned100" },
            page.FindAll(".crime-stat").Select(e => e.TextContent)), Wait);
        // Opening the buyback burn transactions shows a shortened hash.
        page.FindAll("button.buyback-burn-txs-button")[0].Click();
        page.WaitForAssertion(() => Assert.Contains("0xcdcdcd...", page.Markup), Wait);
    }

    [Fact]
    public void ReferralLinkRecordsTheClickAndRemembersTheReferrer()
    {
        using var app = new AppTestContext(Seed.Newcomer);
        // The referral link encodes the referrer's address. The "0x" is stripped, the 40 hex
        // digits become 20 bytes, and those bytes are Base64Url-encoded.
        var link = Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(Convert.FromHexString(Seed.Player[2..]));
        var page = app.Open("/referral/" + link);
        page.WaitForAssertion(() => Assert.Contains("You just clicked the secret link from Player One", page.Markup), Wait);
        page.WaitForAssertion(() => Assert.EndsWith("/join", Uri(app)), Wait);
        // Session storage holds the referrer as JSON, so it is parsed before both sides are
        // lowercased and compared.
        Assert.Equal(Seed.Player.ToLowerInvariant(),
            JToken.Parse(app.Wallet.SessionStorage["ReferralUserAccount"]).ToString().ToLowerInvariant());
        page.WaitForAssertion(() =>
        {
            // The last recorded referral click must link the referrer to the newcomer's address.
            var click = app.Api("referral").Last!;
            Assert.Equal(Seed.Player.ToLowerInvariant(), click["AddressAddTo"]!.ToString().ToLowerInvariant());
            Assert.Equal(Seed.Newcomer, click["AddressFrom"]!.ToString());
        }, Wait);
    }

    [Fact]
    public void MalformedReferralLinkRemembersNoReferrer()
    {
        using var app = new AppTestContext(Seed.Newcomer);
        // "abc" does not yield a known referrer, so nothing is stored and no referrer message is
        // shown, though the visitor still reaches /join.
        var page = app.Open("/referral/abc");
        page.WaitForAssertion(() => Assert.EndsWith("/join", Uri(app)), Wait);
        Assert.Empty(app.Wallet.SessionStorage);
        Assert.DoesNotContain("You just clicked the secret link", page.Markup);
    }

    /// <summary>
    /// Current absolute URI of the test NavigationManager.
    /// </summary>
    private static string Uri(AppTestContext app) => app.Services.GetRequiredService<NavigationManager>().Uri;

    /// Clicks what makes the app load itself afresh (NavigateTo(uri, forceLoad: true)), stops the running app there and
    /// opens it again at that address, as the browser does.
    private static IRenderedComponent<App> ClickAndReload(AppTestContext app, IRenderedComponent<App> page, string selector)
    {
        // The handler cancels every navigation while it is registered. The click is then recorded
        // in History without the running app moving.
        var navigation = (BunitNavigationManager) app.Services.GetRequiredService<NavigationManager>();
        var stop = navigation.RegisterLocationChangingHandler(context =>
        {
            context.PreventNavigation();
            return ValueTask.CompletedTask;
        });
        page.WaitForAssertion(() => page.Find(selector).Click(), Wait);
        // Confirms that the click asked for a full reload, which is the case this helper imitates.
        page.WaitForAssertion(() => Assert.True(navigation.History.First().Options.ForceLoad), Wait);
        // Components are disposed before a new App is opened, so two apps never run on the same
        // services.
        app.DisposeComponentsAsync().GetAwaiter().GetResult();
        // The handler must be removed before reopening, or the new app's own navigations would be
        // cancelled too.
        stop.Dispose();
        return app.Open(navigation.History.First().Uri);
    }
}
