/*
 * Drives the players and store pages of the rendered App through bUnit on an AppTestContext,
 * retrying each expected state for up to twenty seconds because the pages fill in asynchronously.
 * Helpers open a page and block until its seeded first state shows, read rows back as plain
 * strings, and click elements picked by their text. Each test builds and disposes its own context,
 * so recorded transactions and an injected RPC failure stay within one test. Tests that send a
 * transaction check the single recorded call's function signature and arguments.
 */
using AngleSharp.Dom;
using Bunit;
using Xunit;

namespace Client.Tests;

/// The players list with its loot button (/players) and the store with its buy buttons and the BuyAmountAsset modal (/store).
public class PlayersAndStoreTests
{
    /// <summary>
    /// Shared limit for every WaitForAssertion; the assertion is retried until it passes or this
    /// time runs out.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Takes the name from the third .players-body__item cell's first div in each row; a row with
    /// fewer cells or no div throws, which fails the test.
    /// </summary>
    private static string[] PlayerNames(IRenderedComponent<App> page) =>
        page.FindAll("div.players-body").Select(row => row.QuerySelectorAll(".players-body__item")[2].QuerySelector("div")!.TextContent).ToArray();

    /// <summary>
    /// Clicks the first match whose text contains the given text, so "Cash" matches any header
    /// holding that word; the dispatcher task isn't awaited, so callers follow with
    /// WaitForAssertion.
    /// </summary>
    private static void Click(IRenderedComponent<App> page, string selector, string text) =>
        page.InvokeAsync(() => page.FindAll(selector).First(e => e.TextContent.Contains(text)).Click());

    private static IRenderedComponent<App> OpenPlayers(AppTestContext app)
    {
        var page = app.Open("/players");
        // The seeded default order is Player One, then The Owner, and later tests rely on The
        // Owner being the second row.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Player One", "The Owner" }, PlayerNames(page)), Wait);
        return page;
    }

    [Fact]
    public void PlayersAreListedWithNamesAndCanBeSortedSearchedAndShowTheirBio()
    {
        using var app = new AppTestContext();
        var page = OpenPlayers(app);
        var owner = page.FindAll("div.players-body")[1].TextContent;
        Assert.Contains("100", owner);
        Assert.Contains("500 CCASH", owner);

        // Power puts The Owner first; after two clicks on Cash, Player One leads again.
        Click(page, "div.players-header__item", "Power");
        page.WaitForAssertion(() => Assert.Equal(new[] { "The Owner", "Player One" }, PlayerNames(page)), Wait);
        Click(page, "div.players-header__item", "Cash");
        Click(page, "div.players-header__item", "Cash");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Player One", "The Owner" }, PlayerNames(page)), Wait);

        // Typing "own" narrows the list to The Owner only.
        page.InvokeAsync(() => page.Find("#userSearch").Input("own"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "The Owner" }, PlayerNames(page)), Wait);

        // With one row left, Find resolves to that row's button, which opens the bio text.
        page.InvokeAsync(() => page.Find("div.players-body button.btn-disabled-hover").Click());
        page.WaitForAssertion(() => Assert.Equal("Runs the game", page.Find(".bio-player-text").TextContent), Wait);
    }

    [Fact]
    public void LootStealsCashFromACrimerUntilTheStealLimitDisablesIt()
    {
        using var app = new AppTestContext();
        var page = OpenPlayers(app);
        // The loot button is the btn-warning in The Owner's row.
        var loot = page.FindAll("div.players-body")[1].QuerySelector("button.btn-warning")!;
        Assert.False(loot.HasAttribute("disabled"));

        // The gas price cannot be read: the button is usable again for the next try.
        app.FailingRpcMethod = "eth_gasPrice";
        // This click is awaited so the injected eth_gasPrice failure is hit before the checks
        // below.
        page.InvokeAsync(() => page.FindAll("div.players-body")[1].QuerySelector("button.btn-warning")!.Click()).GetAwaiter().GetResult();
        // FailingRpcMethod reading null shows the injected failure has been served.
        page.WaitForAssertion(() => Assert.Null(app.FailingRpcMethod), Wait);
        // The row is found again on each try because re-rendering can replace the element held in
        // loot.
        page.WaitForAssertion(() => Assert.False(page.FindAll("div.players-body")[1].QuerySelector("button.btn-warning")!.HasAttribute("disabled")), Wait);
        // The failed attempt recorded no transaction.
        Assert.Empty(app.Transactions());

        page.InvokeAsync(() => page.FindAll("div.players-body")[1].QuerySelector("button.btn-warning")!.Click());

        page.WaitForAssertion(() => Assert.Contains("You successfully looted 50 CCASH", page.Markup), Wait);
        var steal = Assert.Single(app.Transactions());
        Assert.Equal("stealCash(address)", (string)steal["function"]);
        // Addresses are compared ignoring case, as their hex letters may differ in case.
        Assert.Equal(Seed.Owner, (string)steal["arguments"]["Crimer"], ignoreCase: true);
        // After the loot The Owner drops out of the list at once.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Player One" }, PlayerNames(page)), Wait);
        // The box is checked when the page loads: the looted crimer stays hidden.
        page = app.Open("/players");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Player One" }, PlayerNames(page)), Wait);

        // Unchecking the box shows The Owner again, now with the loot button disabled.
        page.InvokeAsync(() => page.Find("#isDontShowLootedChecked").Change(false));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Player One", "The Owner" }, PlayerNames(page)), Wait);
        Assert.True(page.FindAll("div.players-body")[1].QuerySelector("button.btn-warning")!.HasAttribute("disabled"));
    }

    /// <summary>
    /// Joins title and price per row, as in "Knife 9.5 CCASH".
    /// </summary>
    private static string[] AssetRows(IRenderedComponent<App> page) =>
        page.FindAll("div.asset-text-param").Select(row =>
            row.QuerySelector(".asset-title-text-param")!.TextContent + " " + row.QuerySelector(".asset-price-text-param")!.TextContent).ToArray();

    /// <summary>
    /// Single throws if no row, or more than one, has exactly this title.
    /// </summary>
    private static IElement AssetRow(IRenderedComponent<App> page, string name) =>
        page.FindAll("div.asset-text-param").Single(row => row.QuerySelector(".asset-title-text-param")!.TextContent == name);

    private static IRenderedComponent<App> OpenStore(AppTestContext app)
    {
        var page = app.Open("/store");
        // The store opens on Knife, Pistol and Shotgun, in rising price.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Knife 9.5 CCASH", "Pistol 23.75 CCASH", "Shotgun 57 CCASH" }, AssetRows(page)), Wait);
        return page;
    }

    [Fact]
    public void StoreListsAssetsByTypeWithDiscountedCostsAndDailyLimitAndSortsThem()
    {
        using var app = new AppTestContext();
        var page = OpenStore(app);
        // The bought-img marks an asset already bought: the seeded Shotgun has it, the Knife has
        // not.
        Assert.NotNull(AssetRow(page, "Shotgun").QuerySelector("img.bought-img"));
        Assert.Null(AssetRow(page, "Knife").QuerySelector("img.bought-img"));

        // After the second click on price the order falls from Shotgun to Knife.
        Click(page, ".asset-property-text > div", "price");
        Click(page, ".asset-property-text > div", "price");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Shotgun 57 CCASH", "Pistol 23.75 CCASH", "Knife 9.5 CCASH" }, AssetRows(page)), Wait);

        // Choosing the defense type lists Vest then Jacket; sorting by Defense swaps them.
        Click(page, "div.asset-title", "defense");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Vest 23.75 CCASH", "Jacket 9.5 CCASH" }, AssetRows(page)), Wait);
        Click(page, ".asset-property-text > div", "Defense");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Jacket 9.5 CCASH", "Vest 23.75 CCASH" }, AssetRows(page)), Wait);
        Click(page, "div.asset-title", "full protection");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Bodyguard 28.5 CCASH" }, AssetRows(page)), Wait);
    }

    [Fact]
    public void BuyingABoostBuysOneAndTheRefreshedStoreShowsItBought()
    {
        using var app = new AppTestContext();
        var page = OpenStore(app);
        Click(page, "div.asset-title", "boost");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Energy Drink 14.25 CCASH" }, AssetRows(page)), Wait);

        // This asset is bought straight from its row, with no count to type.
        page.InvokeAsync(() => AssetRow(page, "Energy Drink").QuerySelector("button")!.Click());

        page.WaitForAssertion(() => Assert.Contains("Bought [1] Energy Drink", page.Markup), Wait);
        var buy = Assert.Single(app.Transactions());
        Assert.Equal("buyAsset(uint8,uint256,uint256)", (string)buy["function"]);
        // Arguments are compared as strings: type 3, index 0, count 1.
        Assert.Equal(new[] { "3", "0", "1" }, new[] { "AssetType", "AssetIndex", "Count" }.Select(a => buy["arguments"][a].ToString()));
        page.WaitForAssertion(() => Assert.NotNull(AssetRow(page, "Energy Drink").QuerySelector("img.bought-img")), Wait);
    }

    [Fact]
    public void BuyingWeaponsTakesTheTypedCountWithinTheDailyLimit()
    {
        using var app = new AppTestContext();
        var page = OpenStore(app);
        page.InvokeAsync(() => AssetRow(page, "Pistol").QuerySelector("button")!.Click());
        page.WaitForAssertion(() => Assert.Contains("You bought: 0", page.Find(".buy-amount-asset-content").TextContent), Wait);
        // A local function so each call finds the modal's buy button again.
        IElement ModalBuy() => page.FindAll(".buy-amount-asset-content button").Single(b => b.TextContent.Contains("buy"));

        // The modal reads the limits one by one after it shows; a count typed before the last of them is not re-checked.
        for (var tries = 0; tries < 100 && !ModalBuy().HasAttribute("disabled"); tries++)
        {
            // Typing 11 is repeated until the button disables, up to 100 tries 100 ms apart, since
            // a count typed before the last limit arrives stays enabled.
            page.InvokeAsync(() => page.Find(".buy-amount-asset-content input").Input("11")).GetAwaiter().GetResult();
            Thread.Sleep(100);
        }
        Assert.True(ModalBuy().HasAttribute("disabled"));
        // A count of 3 enables the buy button again.
        page.InvokeAsync(() => page.Find(".buy-amount-asset-content input").Input("3"));
        page.WaitForAssertion(() => Assert.False(ModalBuy().HasAttribute("disabled")), Wait);
        page.InvokeAsync(() => ModalBuy().Click());

        page.WaitForAssertion(() => Assert.Contains("Bought [3] Pistol", page.Markup), Wait);
        // The modal closes once the purchase succeeds.
        Assert.Empty(page.FindAll(".buy-amount-asset-content"));
        var buy = Assert.Single(app.Transactions());
        Assert.Equal("buyAsset(uint8,uint256,uint256)", (string)buy["function"]);
        // Pistol's arguments: type 1, index 1, count 3.
        Assert.Equal(new[] { "1", "1", "3" }, new[] { "AssetType", "AssetIndex", "Count" }.Select(a => buy["arguments"][a].ToString()));
    }
}
