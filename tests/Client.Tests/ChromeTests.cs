/*
 * Each test builds its own AppTestContext, opens a route to get the rendered App, and then polls
 * the markup with WaitForAssertion. Polling is needed because the page fills in from timers and
 * chain reads, not from the first render. Assertions compare the markup with injected services
 * (AppState, ServiceManager, NavigationManager) and with what the context records: wallet interop
 * calls, sent transactions, storage entries and the count of game reads per tick. The using
 * declaration disposes each context, so one test passes no state to the next.
 */
using System.Reflection;
using Bunit;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Client.Tests;

/// The chrome around every page: start-up, the wallet widget, the state bars and the info navigation.
public class ChromeTests
{
    /// <summary>
    /// One upper bound shared by every wait in this class; it only caps a wait, so a passing
    /// assertion returns as soon as it holds.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public void StartShowsTheLoaderThenTheWalletStateFromTheChain()
    {
        using var app = new AppTestContext();
        var page = app.Open("/");
        // Checked straight after Open and before any wait, while the loader is still shown; after
        // the chain reads finish the style changes to display: none.
        Assert.Contains("display: block", page.Find(".container-gearbox").GetAttribute("style"));

        // Both conditions sit in one retried block, so the wait passes only once the name has
        // loaded and the loader is hidden.
        page.WaitForAssertion(() =>
        {
            Assert.Equal("Player One", page.Find(".user__name").TextContent);
            Assert.Contains("display: none", page.Find(".container-gearbox").GetAttribute("style"));
        }, Wait);
        var appState = app.Services.GetRequiredService<AppState>();
        Assert.Equal(Seed.ChainId, appState.GameNetworkId);
        // The ServiceManager indexer must hold this address under "CrimeCash" once start-up has
        // loaded the chain settings.
        Assert.Equal("0xcc00000000000000000000000000000000000014", app.Services.GetRequiredService<ServiceManager>()["CrimeCash"]);
        Assert.Contains(page.FindAll(".nav-link"), link => link.TextContent.Trim() == "Dashboard");
    }

    [Fact]
    public void ConnectMetamaskEnablesTheWalletAndShowsThePlayersName()
    {
        using var app = new AppTestContext();
        // With no account before Open, the page starts disconnected, which is what renders the
        // connect button.
        app.Wallet.Account = null;
        var page = app.Open("/");
        var connect = page.WaitForElement("button.btn-orange", Wait);
        Assert.Equal("Connect Metamask", connect.TextContent);

        // The account is set only after the button is found, so the player reaches the page
        // through the click handler's enable call.
        app.Wallet.Account = Seed.Player;
        connect.Click();

        page.WaitForAssertion(() => Assert.Equal("Player One", page.Find(".user__name").TextContent), Wait);
        // Called searches the recorded interop identifiers, showing that the name arrived through
        // the enable path.
        Assert.True(app.Wallet.Called("NethereumMetamaskInterop.EnableEthereum"));
    }

    [Fact]
    public void JoinTheGameCreatesTheCrimerAndShowsIt()
    {
        // Seed.Newcomer becomes the wallet account; the test expects it to have no crimer yet, so
        // the join button shows and the Information icon does not.
        using var app = new AppTestContext(Seed.Newcomer);
        var page = app.Open("/");
        var join = page.WaitForElement("button.join-the-game", Wait);
        Assert.Empty(page.FindAll("img[alt=Information]"));
        join.Click();

        // Assert.Single inside the wait keeps polling until exactly one transaction is recorded.
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        var transaction = app.Transactions().Single();
        Assert.Equal("createNewCrimer()", (string) transaction["function"]);
        // Addresses are compared ignoring case because a hex address can come back in either
        // letter case.
        Assert.Equal(Seed.Newcomer, (string) transaction["from"], StringComparer.OrdinalIgnoreCase);

        // The browser re-renders the nav from its timers; here the player moves on to the home page.
        var appState = app.Services.GetRequiredService<AppState>();
        // CurrentCrimer?.Exist is null until the crimer loads, and Assert.True fails on null, so
        // the wait runs until the crimer exists.
        page.WaitForAssertion(() => Assert.True(appState.CurrentCrimer?.Exist), Wait);
        app.Services.GetRequiredService<NavigationManager>().NavigateTo("/");
        page.WaitForElement("img[alt=Information]", Wait);
    }

    [Fact]
    public void JoinTheGameByReferralSendsTheStoredReferrer()
    {
        using var app = new AppTestContext(Seed.Newcomer);
        // The referrer is stored wrapped in quotes, as a JSON string value.
        app.Wallet.SessionStorage["ReferralUserAccount"] = $"\"{Seed.Player}\"";
        var page = app.Open("/");
        page.WaitForElement("button.join-the-game", Wait).Click();

        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        var transaction = app.Transactions().Single();
        Assert.Equal("createNewCrimerByReferral(address)", (string) transaction["function"]);
        // The referral variant carries the referrer as its ByReferral argument, so the stored
        // value must reach the chain.
        Assert.Equal(Seed.Player, (string) transaction["arguments"]!["ByReferral"], StringComparer.OrdinalIgnoreCase);
        // The entry is removed some time after the transaction is sent, so this check also has to
        // wait.
        page.WaitForAssertion(() => Assert.False(app.Wallet.SessionStorage.ContainsKey("ReferralUserAccount")), Wait);
    }

    [Fact]
    public void GameStateBarShowsTheDayCriminalsAndPricesAndAddsTokens()
    {
        using var app = new AppTestContext();
        var page = app.Open("/");
        // "$ 2.5" signals that the prices have loaded, so the rest of the stats text can be read
        // in one pass.
        page.WaitForAssertion(() => Assert.Contains("$ 2.5", page.Find(".game-stats").TextContent), Wait);

        var stats = page.Find(".game-stats").TextContent;
        // TextContent joins the label and the value with no separator, hence "Criminals2".
        Assert.Contains("Criminals2", stats);
        Assert.Contains("$ 0.002", stats);
        Assert.Equal(new[] { "0", "8" }, page.FindAll(".day-counter-block").Select(d => d.TextContent));

        // Only spans with a Blazor click handler are searched, and the first one whose text starts
        // with CCash is clicked; the retry covers spans that have not rendered yet.
        page.WaitForAssertion(() => page.FindAll(".game-stats span[blazor\\:onclick]").First(s => s.TextContent.StartsWith("CCash")).Click(), Wait);
        var call = app.Wallet.Calls.Single(c => c.Identifier == "WalletService.addTokenToWallet");
        // The arguments are compared in order and by type, so the 2 must arrive as an int, not as
        // a string.
        Assert.Equal(new object[] { "0xcc00000000000000000000000000000000000014", "CCASH", 2, "https://assets.example/icons/crime_cash.svg" }, call.Args);
    }

    [Fact]
    public void UserStateBarShowsTheCrimer()
    {
        using var app = new AppTestContext();
        var page = app.Open("/");
        page.WaitForAssertion(() => Assert.Contains("$ 5 K", page.Find(".middle-state-bar").TextContent), Wait);

        var bar = page.Find(".game-inventory");
        // The first numbers cell carries text-red; its value is the 00:00:00 that heads the list
        // below.
        Assert.Contains("text-red", bar.QuerySelector(".user-state-bar-item .text-numbers")!.ClassName);
        // The two selector groups are returned in document order, not in the order they are
        // written in the selector.
        Assert.Equal(new[] { "00:00:00", "20 %", "270", "1000", "$ 5 K", "$ 1.2 K" },
            bar.QuerySelectorAll(".user-state-bar-item .text-numbers, .middle-state-bar .text-numbers").Select(s => s.TextContent.Trim()));

        // Left for the landing page and back twice: the bars left behind read no more.
        var readsPerTick = app.GameReadsPerTick();
        var navigation = app.Services.GetRequiredService<NavigationManager>();
        for (var i = 0; i < 2; i++)
        {
            // NavigateTo runs on the renderer's dispatcher through InvokeAsync, and blocking on it
            // keeps each step in order.
            page.InvokeAsync(() => navigation.NavigateTo("/home")).GetAwaiter().GetResult();
            // Waiting for the bar to disappear confirms the landing page rendered before the test
            // navigates back.
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".middle-state-bar")), Wait);
            page.InvokeAsync(() => navigation.NavigateTo("/")).GetAwaiter().GetResult();
            page.WaitForAssertion(() => Assert.Contains("$ 5 K", page.Find(".middle-state-bar").TextContent), Wait);
        }
        // An equal count means components left behind stopped reading; any that kept polling would
        // raise the reads per tick.
        Assert.Equal(readsPerTick, app.GameReadsPerTick());
    }

    [Fact]
    public void InfoNavigationAndFooterLinksRouteToPagesAndShowAdminToTheOwner()
    {
        // The owner account is what makes the admin link render.
        using var app = new AppTestContext(Seed.Owner);
        var page = app.Open("/faq");
        page.WaitForAssertion(() => Assert.Contains("Copyright", page.Markup), Wait);
        var links = page.FindAll(".navigation-text a, .footer__navbar a").Select(a => a.GetAttribute("href")).ToList();
        Assert.Contains("admin", links);
        // Route templates are gathered by reflection from every type in the App assembly that has
        // RouteAttribute, then trimmed of slashes and lowercased so they compare with hrefs
        // normalised the same way.
        var routes = typeof(App).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes<RouteAttribute>())
            .Select(r => r.Template.Trim('/').ToLowerInvariant()).ToList();
        // Links starting with http are skipped; every other href must match some route, so
        // renaming a page without updating its link fails here.
        Assert.All(links.Where(href => !href.StartsWith("http")), href => Assert.Contains(href.Trim('/').ToLowerInvariant(), routes));

        // First throws if there is no "rules" link, so this step also checks that the link exists.
        app.Services.GetRequiredService<NavigationManager>().NavigateTo(links.First(href => href == "rules"));
        page.WaitForAssertion(() => Assert.Contains("Welcome to CrimeCash World", page.Markup), Wait);

        // A second context with the default account, opened while the owner's is still alive, must
        // render the same links without admin.
        using var player = new AppTestContext();
        var playerPage = player.Open("/faq");
        playerPage.WaitForAssertion(() => Assert.Contains("Copyright", playerPage.Markup), Wait);
        Assert.DoesNotContain("admin", playerPage.FindAll(".navigation-text a, .footer__navbar a").Select(a => a.GetAttribute("href")));
    }
}
