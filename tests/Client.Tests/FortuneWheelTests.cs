/*
 * Covers the fortune-wheel page through the App component. Open waits for the roll counter and the
 * swiper set-up call, and Tab picks a wheel by its button text. LastWheel reads the NFT list most
 * recently passed to the wheel's JavaScript loader from the recorded wallet calls, since the
 * wheel's items reach the page only through that call. Spins are checked through the recorded
 * transactions and the prize modal. Marketplace is the address that approvals and weapon rolls go
 * to.
 */
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using Bunit;
using Domain.Models.Nft;
using Nethereum.ABI;
using Xunit;

namespace Client.Tests;

/// The fortune wheel page (/fortune-wheel) and its modals against the seeded marketplace and CCASH wheel.
public class FortuneWheelTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Compared against lower-cased transaction fields, since those may be in checksummed form.
    /// </summary>
    private const string Marketplace = "0xcc0000000000000000000000000000000000000b";

    [Fact]
    public void WheelsShowTheSeededNftsMultipliersRollsAndCosts()
    {
        using var app = new AppTestContext();
        var page = Open(app);
        Assert.Contains("Maximum NFT Rolls per day: 5", page.Markup);
        Assert.Contains("Rolls left for current day: 5", page.Markup);
        Assert.Contains("Spin (10) Crime", page.Find("button.btn-spin").TextContent);
        // The wheel items are checked through the loader call's argument, not through the markup.
        Assert.Contains("Steel Bat", LastWheel(app));

        Tab(page, "perks").Click();
        page.WaitForAssertion(() => Assert.Contains("Spin (300) Crime", page.Find("button.btn-spin").TextContent), Wait);
        Assert.Equal(new[] { "Fast Hands", "Lucky Charm" }, LastWheel(app).Order());

        Tab(page, "cash").Click();
        page.WaitForAssertion(() => Assert.Contains("Maximum NFT Rolls per day: 3", page.Markup), Wait);
        Assert.Contains("Rolls left for current day: 3", page.Markup);
        Assert.False(page.Find("button.btn-spin").HasAttribute("disabled"));
        // The cash wheel loads 24 slots with repeated multipliers. Distinct().Order() sorts them
        // as strings, so 12x lands before 1x.
        var multipliers = LastWheel(app);
        Assert.Equal(24, multipliers.Count);
        Assert.Equal(new[] { "0x", "12x", "1x", "20x", "2x", "40x", "4x", "8x" }, multipliers.Distinct().Order());
    }

    [Fact]
    public void RollingAWeaponApprovesCrimeAndShowsTheWonNft()
    {
        using var app = new AppTestContext();
        var page = Open(app);
        page.Find("button.btn-spin").Click();

        page.WaitForAssertion(() => Assert.Contains("You won the", page.Markup), Wait);
        Assert.Contains("Steel Bat NFT", page.Find(".fortune-wheel-modal-description-prize").TextContent);
        Assert.EndsWith("/images/nft-2.png", page.Find("img.fortune-wheel-modal-img").GetAttribute("src"));
        var txs = app.Transactions();
        // The approval comes first and the roll second, with nothing else sent.
        Assert.Equal(new[] { "approve(address,uint256)", "rollRandomWeapon()" }, txs.Select(t => (string) t["function"]));
        Assert.Equal(Marketplace, ((string) txs[0]["arguments"]!["Spender"])!.ToLowerInvariant());
        // The approval is for the maximum uint256 value.
        Assert.Equal(IntType.MAX_UINT256_VALUE.ToString(), (string) txs[0]["arguments"]!["Amount"]);
        Assert.Equal(Marketplace, ((string) txs[1]["to"])!.ToLowerInvariant());
    }

    [Fact]
    public void RollingWithoutEnoughCrimeOpensThePancakeswapModal()
    {
        // The owner account lacks enough Crime for the 300-cost perk spin.
        using var app = new AppTestContext(Seed.Owner);
        var page = Open(app);
        Tab(page, "perks").Click();
        page.WaitForAssertion(() => Assert.Contains("Spin (300) Crime", page.Find("button.btn-spin").TextContent), Wait);

        page.Find("button.btn-spin").Click();

        page.WaitForAssertion(() => Assert.Contains("enough Crime", page.Markup), Wait);
        Assert.NotNull(page.Find("#fortune-wheel-pancakeswap-btn a[href*='spookyswap']"));
        // No transaction at all: the balance check stops the spin before any approval.
        Assert.Empty(app.Transactions());
    }

    [Fact]
    public void ReRollBurnsTheChosenItemAtHalfPrice()
    {
        using var app = new AppTestContext();
        var page = Open(app);
        page.Find("button.btn-tips-re-roll-nft").Click();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".nft-asset-list-item-modal")), Wait);
        page.Find(".nft-asset-list-item-modal").Click();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".nft-asset-list-confirmation-modal")), Wait);
        var confirmation = page.Find(".nft-asset-list-confirmation-modal");
        Assert.Contains("Steel Bat", confirmation.TextContent);
        // Whitespace is collapsed because the markup splits the label and the price. A price of 5
        // is half the 10 shown for a weapon spin.
        Assert.Contains("Price 5.000000 CRIME", Regex.Replace(confirmation.TextContent, @"\s+", " "));

        page.FindAll(".nft-asset-list-confirmation-modal button").First(b => b.TextContent.Contains("Yes")).Click();

        page.WaitForAssertion(() => Assert.Contains("You won the", page.Markup), Wait);
        Assert.Contains("Steel Bat NFT", page.Find(".fortune-wheel-modal-description-prize").TextContent);
        var reRoll = app.Transactions().Single(t => (string) t["function"] == "reRollRandomItem(uint256)");
        // The burned item id is the id of the inventory entry picked in the list.
        Assert.Equal("2", (string) reRoll["arguments"]!["BurnItemId"]);
    }

    [Fact]
    public void CashWheelSpinShowsTheMultiplierWonThenWaitsForTheCooldown()
    {
        using var app = new AppTestContext();
        var page = Open(app);
        Tab(page, "cash").Click();
        page.WaitForAssertion(() => Assert.Contains("Maximum NFT Rolls per day: 3", page.Markup), Wait);

        page.Find("button.btn-spin").Click();

        page.WaitForAssertion(() => Assert.Contains("You won the", page.Markup), Wait);
        Assert.Contains("You are a first-year thief!", page.Markup);
        Assert.Contains("200 CCASH", page.Find(".fortune-wheel-modal-description-prize").TextContent);
        // Exactly one rollRandom() call. Other recorded transactions are not constrained here.
        Assert.Single(app.Transactions(), t => (string) t["function"] == "rollRandom()");

        page.FindAll("button.fortune-wheel-modal-btn").First(b => b.TextContent.Contains("accept")).Click();
        // After accepting, the button shows a countdown and is disabled, and the daily count drops
        // from 3 to 2.
        page.WaitForAssertion(() => Assert.Matches(@"Spin \(in \d+ Mins \d+ Seconds\)", page.Find("button.btn-spin").TextContent), Wait);
        Assert.True(page.Find("button.btn-spin").HasAttribute("disabled"));
        Assert.Contains("Rolls left for current day: 2", page.Markup);
    }

    [Fact]
    public void InventoryListsTheOwnedNftsThatAreNotInUse()
    {
        using var app = new AppTestContext();
        var page = Open(app);
        page.Find("button.btn-tips-re-roll-nft").Click();

        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".nft-asset-list-item-modal")), Wait);
        var items = page.FindAll(".nft-asset-list-item-modal");
        // Both the order and the titles are compared, so an extra listed item fails the test.
        Assert.Equal(new[] { "Steel Bat", "Lucky Charm" }, items.Select(i => i.QuerySelector(".nft-asset-list-item-title-modal")!.TextContent));
        Assert.EndsWith("/images/nft-2.png", items[0].QuerySelector("img")!.GetAttribute("src"));

        page.Find(".nft-asset-list-container-modal .btn-cross").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".nft-asset-list-container-modal")), Wait);
    }

    /// <summary>
    /// Opens the page and returns it once the roll counter has rendered and the swiper set-up call
    /// has been recorded.
    /// </summary>
    private static IRenderedComponent<App> Open(AppTestContext app)
    {
        var page = app.Open("/fortune-wheel");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Rolls left for current day", page.Markup);
            Assert.True(app.Wallet.Called("CommonSwiper.InitializeSwiper"));
        }, Wait);
        return page;
    }

    /// <summary>
    /// Matches the exact trimmed text. First throws if no such tab exists.
    /// </summary>
    private static IElement Tab(IRenderedComponent<App> page, string name) =>
        page.FindAll(".btn-group button").First(b => b.TextContent.Trim() == name);

    /// <summary>
    /// Takes the last matching call, so after a tab switch it reflects the current wheel. The cast
    /// assumes the first argument is the AssetNFT sequence.
    /// </summary>
    private static List<string> LastWheel(AppTestContext app) =>
        ((IEnumerable<AssetNFT>) app.Wallet.Calls.Last(c => c.Identifier == "FortuneWheel.LoadingAssetNFTOnPage").Args[0])
            .Select(a => a.Name).ToList();
}
