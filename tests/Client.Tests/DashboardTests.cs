/*
 * Drives the dashboard tabs for rewards, profile, assets, NFT assets and statistics through the
 * rendered App, and checks what each one sends out. Contract calls are read back from
 * app.Transactions() by function signature, profile data through the host's API, and session state
 * from the fake wallet's storage. The private helpers carry the common steps: Click retries until
 * an element with matching text exists, WaitForTransaction polls for a transaction with a given
 * signature, and Post and Get make blocking HTTP calls to the host. The custodial test sets up its
 * account through the backwallet endpoints and fills LocalStorage before calling Open, because the
 * page reads those entries on start.
 */
using System.Text;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Nethereum.Contracts;
using Nethereum.Hex.HexConvertors.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests;

public class DashboardTests
{
    /// <summary>
    /// Thirty seconds bounds every wait in this class, including those inside the helpers.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    [Fact]
    public void RewardClaimsToCashAndWithdrawsLp()
    {
        using var app = new AppTestContext();
        // The route ends in 0, the same value the claim below carries as PoolIndex.
        var page = app.Open("/dashboard/reward/0");
        page.WaitForAssertion(() => Assert.Contains("15 CCASH", page.Markup), Wait);

        Click(page, ".tab", "Your personal statistics");
        page.WaitForAssertion(() => Assert.Contains("Claimed reward", page.Markup), Wait);

        // Picking the cash payout raises the shown amount from 15 to 30 CCASH, and the claim then
        // goes out with PayoutMode 2.
        page.WaitForAssertion(() => page.Find("#cashPayoutMethod").Click(), Wait);
        page.WaitForAssertion(() => Assert.Contains("30 CCASH", page.Markup), Wait);
        Click(page, "button", "Claim");
        var claim = WaitForTransaction(page, app, "claim(uint256,uint8)");
        Assert.Equal("2", claim["arguments"]!["PayoutMode"]!.ToString());
        Assert.Equal("0", claim["arguments"]!["PoolIndex"]!.ToString());

        // The USDC LP max button turns the move button into withdraw; the unstake it sends has
        // PoolIndex 1, unlike the claim's 0.
        Click(page, "button.btn_max", "USDC LP");
        page.WaitForAssertion(() => Assert.Contains("withdraw", page.Find("button.btn-move").TextContent), Wait);
        // Input fires the change event on #allowance, so the bound value is 1000 before withdraw
        // is clicked.
        page.WaitForAssertion(() => page.Find("#allowance").Input("1000"), Wait);
        Click(page, "button.btn-move", "withdraw");
        // RoundNumber 3 is never entered on the page, so it must come from the seeded state.
        var unstake = WaitForTransaction(page, app, "unstakeLp(uint16,uint256,uint256)");
        Assert.Equal("3", unstake["arguments"]!["RoundNumber"]!.ToString());
        Assert.Equal("1", unstake["arguments"]!["PoolIndex"]!.ToString());
        Assert.Equal("1000", unstake["arguments"]!["Amount"]!.ToString());
    }

    [Fact]
    public void ProfileSavesNameBioAndAvatarWithTheSignedNonce()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/profile");
        page.WaitForAssertion(() => Assert.Equal("Player One", page.Find("input.form-control-profile").GetAttribute("value")), Wait);

        page.WaitForAssertion(() => page.Find("input.form-control-profile").Input("Boss"), Wait);
        page.WaitForAssertion(() => page.Find("textarea").Input("Runs the town"), Wait);
        // UploadFiles feeds the InputFile component directly; three bytes sit far below the size
        // limit.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 1, 2, 3 }, "me.png"));
        Click(page, "button.btn-profile", "save");

        page.WaitForAssertion(() => Assert.Contains("Info successfully updated", page.Markup), Wait);
        // The record is read back through the API, so the test checks what the server stored
        // rather than what the page shows.
        var stored = app.Api($"userinfo/{Seed.Player}");
        Assert.Equal("Boss", stored["Name"]!.ToString());
        Assert.Equal("Runs the town", stored["Description"]!.ToString());
        // The avatar is uploaded as me.png and must be served as the player's .jpeg with the same
        // three bytes.
        Assert.Equal(new byte[] { 1, 2, 3 }, Get(app, $"api/images/{Seed.Player}.jpeg"));
    }

    [Fact]
    public void ProfileRefusesAnAvatarOverTheSizeLimit()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/profile");
        page.WaitForAssertion(() => Assert.Equal("Player One", page.Find("input.form-control-profile").GetAttribute("value")), Wait);

        // 2,098,001 bytes is more than 2 MB (2,097,152 bytes), so the component must reject the
        // file.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[2_098_001], "big.png"));

        page.WaitForAssertion(() => Assert.Contains("You can upload 2 MB picture maximum!", page.Markup), Wait);
        // A disabled save button keeps the rejected file from being sent.
        Assert.True(page.Find("button.btn-profile").HasAttribute("disabled"));
    }

    [Fact]
    public void CustodialUserShowsAndConfirmsThePrivateKey()
    {
        using var app = new AppTestContext();
        // The base address ends in a slash, so relative paths such as "user/login" resolve beneath
        // backwallet/api.
        var backWallet = new HttpClient { BaseAddress = new Uri(app.HostUrl + "/backwallet/api/") };
        var login = new JObject { ["Email"] = "boss@example.com", ["Password"] = "secret" };
        // The same credentials first create the user, whose address is kept, and then log in for
        // the bearer token that later calls need.
        var address = Post(backWallet, "user", login)["Address"]!.ToString();
        var token = Post(backWallet, "user/login", login)["Token"]!.ToString();
        backWallet.DefaultRequestHeaders.Authorization = new("Bearer", token);
        // The backwallet's JSON-RPC endpoint sends createNewCrimer, so the custodial account has a
        // crimer before the page opens.
        Post(backWallet, "rpc", new JObject
        {
            ["jsonrpc"] = "2.0", ["id"] = 1, ["method"] = "eth_sendTransaction",
            ["params"] = new JArray(new JObject
            {
                ["to"] = "0xcc00000000000000000000000000000000000008",
                ["data"] = new Domain.CrimerInfo.ContractDefinition.CreateNewCrimerFunction().GetCallData().ToHex(true)
            })
        });
        // The key is fetched from the API so that the key the page shows can be compared with it.
        var privateKey = Post(backWallet, "user/privatekey", new JObject())["PrivateKey"]!.ToString();
        // Both entries are written before Open so the app starts as a backwallet client.
        app.Wallet.LocalStorage["backWalletToken"] = token;
        app.Wallet.LocalStorage["backWalletAccount"] = address;

        var page = app.Open("/dashboard/profile");
        page.WaitForAssertion(() => Assert.Contains("Export Private Key", page.Markup), Wait);
        Click(page, "button.btn-danger", "Export Private Key");
        page.WaitForAssertion(() => Assert.Contains(privateKey, page.Markup), Wait);

        // Confirming brings up a second question; answering Yes must remove both storage entries
        // and clear IsBackWalletClient.
        Click(page, "button.btn-move", "confirm");
        page.WaitForAssertion(() => Assert.Contains("Do you save the key ?", page.Markup), Wait);
        Click(page, "button", "Yes");
        // Only the token's removal is waited on; the account entry and the flag are checked
        // straight after it.
        page.WaitForAssertion(() => Assert.False(app.Wallet.LocalStorage.ContainsKey("backWalletToken")), Wait);
        Assert.False(app.Wallet.LocalStorage.ContainsKey("backWalletAccount"));
        Assert.False(app.Services.GetRequiredService<Services.AppState>().IsBackWalletClient);
    }

    [Fact]
    public void AssetsShowTheBoughtAssetsAndBoosts()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/AssetsAndNFTAssets");
        page.WaitForAssertion(() => Assert.Contains("Pistol", page.Markup), Wait);

        // Text matching is by prefix, so the "defense" heading and then the "boost" heading are
        // clicked.
        Click(page, ".asset-title", "defense");
        page.WaitForAssertion(() => Assert.Contains("Jacket", page.Markup), Wait);
        Click(page, ".asset-title", "boost");
        // The active checkbox's parent holds the boost's name, so this checks that Energy is the
        // marked boost.
        page.WaitForAssertion(() => Assert.Contains("Energy", page.Find(".asset-card-boost-checkbox.active").ParentElement!.TextContent), Wait);
    }

    [Fact]
    public void NftAssetsSaveTheChosenSlotsAndUnsetThePreviousRound()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/AssetsAndNFTAssets");
        page.WaitForAssertion(() => Assert.Contains("Pistol", page.Markup), Wait);
        Click(page, "button", "NFT assets");
        page.WaitForAssertion(() => Assert.Contains("Golden Gun", page.Markup), Wait);

        // .btn-plus only renders after the NFT tab loads, so its click is retried.
        page.WaitForAssertion(() => page.Find(".btn-plus").Click(), Wait);
        Click(page, ".nft-asset-list-item-modal", "Steel Bat");
        Click(page, ".asset-title", "perks");
        page.WaitForAssertion(() => page.Find(".btn-plus").Click(), Wait);
        Click(page, ".nft-asset-list-item-modal", "Lucky Charm");
        Click(page, "button", "save");

        // Both id arrays are compared as strings and in order.
        var setNfts = WaitForTransaction(page, app, "setNfts(uint256[],uint256[])");
        Assert.Equal(new[] { "1", "2" }, setNfts["arguments"]!["NftWeaponIds"]!.Select(i => i.ToString()));
        Assert.Equal(new[] { "3" }, setNfts["arguments"]!["NftPerkIds"]!.Select(i => i.ToString()));

        Click(page, "button", "unset from previous round");
        // The unset call shares the createNewCrimer() signature and is told apart by its target
        // address, compared without regard to case.
        var unset = WaitForTransaction(page, app, "createNewCrimer()");
        Assert.Equal("0x0811F09ED9AA1926A6BBE92E7C524CD9A568EB56", unset["to"]!.ToString(), ignoreCase: true);

        // The tab's own address opens it too.
        page = app.Open("/dashboard/nft-assets");
        page.WaitForAssertion(() => Assert.Contains("Golden Gun", page.Markup), Wait);
        Assert.EndsWith("/dashboard/nft-assets", app.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void StatisticsTabsShowTheSeededRows()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/statistics");
        page.WaitForAssertion(() => Assert.Contains("Pistol", page.Markup), Wait);

        Click(page, "button", "loot history");
        // A formatted loot-history time appears once that tab has loaded its rows.
        page.WaitForAssertion(() => Assert.Contains("14/11/2023 22:23:20", page.Markup), Wait);
        Click(page, "button", "Transfer Funds");
        // The test waits for "400" and then checks "100" without waiting, because both values are
        // expected on screen together.
        page.WaitForAssertion(() => Assert.Contains("400", page.Markup), Wait);
        Assert.Contains("100", page.Markup);
        Click(page, ".asset-title", "to cash");
        page.WaitForAssertion(() => Assert.Contains("250", page.Markup), Wait);
        Click(page, "button", "claimed rewards");
        page.WaitForAssertion(() => Assert.Contains("CCASH", page.Markup), Wait);
        Click(page, "button", "deposits & withdrawal");
        // The test expects "1,000" with a thousands separator, so an unformatted amount would not
        // match.
        page.WaitForAssertion(() => Assert.Contains("1,000", page.Markup), Wait);
    }

    [Fact]
    public void StatisticsSortsAndPagesThroughTheSubgraph()
    {
        // a narrow screen: two rows a page
        using var app = new AppTestContext();
        // Width is set on the wallet fake before Open because it decides the layout; the helpers
        // below read only .mobile-table rows.
        app.Wallet.Width = 600;
        var page = app.Open("/dashboard/statistics");
        page.WaitForAssertion(() => Assert.Contains("Pistol", page.Markup), Wait);

        // Bought assets by time: Knife (bought first), Pistol, then the other way round.
        Click(page, ".sorting-buttons .btn", "Time");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Knife", "Pistol" }, AssetNames(page)), Wait);
        // A second click on Time reverses the order.
        Click(page, ".sorting-buttons .btn", "Time");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Pistol", "Knife" }, AssetNames(page)), Wait);

        Click(page, "button", "deposits & withdrawal");
        // On page one the default order gives 1,000 and 300; sorting by Amount gives 1,000 and
        // 700, which leaves 300 alone on page two.
        page.WaitForAssertion(() => Assert.Equal(new[] { "1,000", "300" }, Amounts(page)), Wait);
        Click(page, "button.sorting-time", "Amount");
        page.WaitForAssertion(() => Assert.Equal(new[] { "1,000", "700" }, Amounts(page)), Wait);
        // The selector covers both a and button, so the page-2 control is found whichever element
        // renders it.
        Click(page, ".pagination a, .pagination button", "2");
        page.WaitForAssertion(() => Assert.Equal(new[] { "300" }, Amounts(page)), Wait);
    }

    /// <summary>
    /// Matching trimmed text by prefix lets a short label such as "save" match longer text; First
    /// takes the earliest match in the document, and the retry covers elements that have not
    /// rendered yet.
    /// </summary>
    private static void Click(IRenderedComponent<App> page, string selector, string text) =>
        page.WaitForAssertion(() => page.FindAll(selector).First(e => e.TextContent.Trim().StartsWith(text)).Click(), Wait);

    /// <summary>
    /// found is assigned inside the assertion, so it holds the match after the wait returns; a
    /// timeout throws instead of returning null.
    /// </summary>
    private static JToken WaitForTransaction(IRenderedComponent<App> page, AppTestContext app, string function)
    {
        JToken found = null;
        page.WaitForAssertion(() => Assert.NotNull(found = app.Transactions().FirstOrDefault(t => t["function"]?.ToString() == function)), Wait);
        return found;
    }

    /// <summary>
    /// The first .mobile-table-text in each row holds the asset name.
    /// </summary>
    private static string[] AssetNames(IRenderedComponent<App> page) =>
        page.FindAll(".mobile-table").Select(t => t.QuerySelector(".mobile-table-text")!.TextContent.Trim()).ToArray();

    /// <summary>
    /// The second .mobile-table-text in each row holds the amount; a row with fewer cells would
    /// throw.
    /// </summary>
    private static string[] Amounts(IRenderedComponent<App> page) =>
        page.FindAll(".mobile-table").Select(t => t.QuerySelectorAll(".mobile-table-text")[1].TextContent.Trim()).ToArray();

    /// <summary>
    /// Each async step is blocked on; EnsureSuccessStatusCode throws on a non-success status, so a
    /// failed setup call stops the test before any parsing.
    /// </summary>
    private static JToken Post(HttpClient client, string path, JToken body) =>
        JToken.Parse(client.PostAsync(path, new StringContent(body.ToString(), Encoding.UTF8, "application/json"))
            .GetAwaiter().GetResult().EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult());

    /// <summary>
    /// A separate HttpClient fetches from HostUrl directly, outside the app.
    /// </summary>
    private static byte[] Get(AppTestContext app, string path) =>
        new HttpClient().GetByteArrayAsync($"{app.HostUrl}/{path}").GetAwaiter().GetResult();
}
