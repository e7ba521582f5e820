/*
 * Drives the owner's admin tabs end to end and checks what reached the host. Each test builds an
 * AppTestContext signed in as Seed.Owner. OpenTab then enters the admin API key, confirms the
 * modal, picks the tab by its number and waits until the panel shows the expected text. The Click,
 * Change and Inputs helpers look elements up inside the visible panel within one dispatcher call,
 * so the element acted on is the one rendered at that moment. Results are read back from the host
 * as recorded transactions (rendered by Calls as name(arguments)), as API writes, and as workbooks
 * passed to saveAsFile, which Saved decodes into rows of cell text.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Client.Tests;

/// Admin tabs 11-21, reached by the owner through /admin.
public class AdminToolsTests
{
    /// <summary>
    /// Upper bound for every WaitForAssertion here; the assertion is retried on each render until
    /// it passes or this time runs out.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Contract addresses expected as the to field of recorded transactions; they are compared with
    /// exact string equality, so their casing must match what the host records.
    /// </summary>
    private const string Storage = "0xcc00000000000000000000000000000000000001";
    private const string CrimeGold = "0xcc00000000000000000000000000000000000002";
    private const string CrimeGoldStaking = "0xcc00000000000000000000000000000000000003";
    private const string CrimerInfo = "0xcc00000000000000000000000000000000000008";
    private const string Wheel = "0xcc0000000000000000000000000000000000000e";
    private const string NftItem = "0xcc0000000000000000000000000000000000000f";
    /// <summary>
    /// Private key typed into the CFO and NFT sender tabs; the sender tab then shows Seed.Newcomer
    /// as its address and signs from it, so the two seeds must belong together.
    /// </summary>
    private const string NewcomerKey = "0x040304c1445261022f4657d9609dc735638adb8abed5714337832eb19ac4f93f";

    [Fact]
    public void GovernanceSetsGovernanceUnsetsControllerAndRegistersTheCfoKey()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "11", "Change CFO private key");

        Change(page, () => Inputs(page)[0], Seed.Newcomer);
        Click(page, "Set", 0);
        // Each step waits for its transaction before the next click, since Calls is compared as an
        // ordered list.
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        Change(page, () => Inputs(page)[1], Seed.Newcomer);
        // Setting the panel's second select to false makes the second Set send
        // setController(Seed.Newcomer,False).
        Change(page, () => Panel(page).QuerySelectorAll("select")[1], "false");
        Click(page, "Set", 1);
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);
        // The key is typed without its 0x prefix, yet the body posted to contracts/cfo is expected
        // to carry the full prefixed key in Address.
        Change(page, () => Inputs(page)[2], NewcomerKey[2..]);
        // Change both sends setController(...,True) and posts the key to the API, which is why
        // three transactions and one write are expected.
        Click(page, "Change");

        page.WaitForAssertion(() => Assert.Single(Writes(app)), Wait);
        Assert.All(app.Transactions(), tx => Assert.Equal((Seed.Owner, Storage), ((string)tx["from"], (string)tx["to"])));
        Assert.Equal(new[] { $"setGovernance({Seed.Newcomer},True)", $"setController({Seed.Newcomer},False)", $"setController({Seed.Newcomer},True)" },
            Calls(app), StringComparer.OrdinalIgnoreCase);
        var request = Writes(app)[0];
        Assert.Equal(("POST", "contracts/cfo", NewcomerKey), ((string)request["method"], (string)request["path"], (string)request["body"]!["Address"]));
    }

    [Fact]
    public void AssetNftShipperMintsTheChosenNftToTheAddress()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "12", "Steel Bat");

        // The second asset card (index 1) is selected; the expected call shows it as
        // mintItem(1,1,...).
        page.InvokeAsync(() => Panel(page).QuerySelectorAll(".asset-card")[1].Click()).GetAwaiter().GetResult();
        page.InvokeAsync(() => Inputs(page)[0].Input(Seed.Newcomer)).GetAwaiter().GetResult();
        Click(page, "Send NFT to Address");

        page.WaitForAssertion(() => Assert.Equal(new[] { $"mintItem(1,1,{Seed.Newcomer})" }, Calls(app), StringComparer.OrdinalIgnoreCase), Wait);
        Assert.Equal(NftItem, (string)app.Transactions()[0]["to"]);
    }

    [Fact]
    public void PairBurnIncludesAndExcludesTheAddress()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "13", "Enable Address");
        const string pair = "0xcc00000000000000000000000000000000000017";

        Change(page, () => Inputs(page)[0], pair);
        Click(page, "Enable Address");
        // The success text is awaited before Disable is pressed, so True is recorded before False.
        page.WaitForAssertion(() => Assert.Contains("Address enabled successfully.", page.Markup), Wait);
        Click(page, "Disable Address");
        page.WaitForAssertion(() => Assert.Contains("Address disabled successfully.", page.Markup), Wait);

        Assert.All(app.Transactions(), tx => Assert.Equal(CrimeGold, (string)tx["to"]));
        Assert.Equal(new[] { $"setAddressPairBurn({pair},True)", $"setAddressPairBurn({pair},False)" }, Calls(app), StringComparer.OrdinalIgnoreCase);
    }

    [Fact]
    public void BonusGeneratesKeysAndExportsThemAndTheUnusedOnesToExcel()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "15", "Get Unused Keys");

        Change(page, () => Inputs(page)[0], "3");
        Change(page, () => Inputs(page)[1], "10.5");
        Click(page, "Generate Bonus Keys");
        // The generated keys come back as a first saved workbook, which is what this waits for.
        page.WaitForAssertion(() => Assert.Single(Saved(app)), Wait);
        Click(page, "Get Unused Keys");
        page.WaitForAssertion(() => Assert.Equal(2, Saved(app).Count), Wait);

        // Fetching the unused keys adds no recorded write, so the generation request is the only
        // one after the key check.
        var request = Assert.Single(Writes(app));
        Assert.Equal(("POST", "Bonus/BonusKeys"), ((string)request["method"], (string)request["path"]));
        Assert.Equal((3, 10.5m), ((int)request["body"]!["AmountOfKeys"], (decimal)request["body"]!["AmountOfTokens"]));
        var files = Saved(app);
        Assert.StartsWith("Generated-Bonus-Keys-", files[0].Name);
        // The generated file holds a header row and the single key row the host returns for this
        // request.
        Assert.Equal(new[] { new[] { "Key", "AmountOfTokens" }, new[] { "BONUS-3333", "10" } }, files[0].Rows);
        Assert.StartsWith("Unused-Bonus-Keys-", files[1].Name);
        // Skip(1) drops the header row; the unused file lists the two seeded keys in this order.
        Assert.Equal(new[] { "BONUS-1111", "BONUS-2222" }, files[1].Rows.Skip(1).Select(r => r[0]));
    }

    [Fact]
    public void ClansSettingsShowsAndSetsTheMaxMembers()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "16", "Clan max members: <span class=\"text-orange\">10</span>");

        Change(page, () => Inputs(page)[0], "12");
        Click(page, "Set max members");

        // The label is awaited to read 12, so the panel must refresh after the write; the body
        // carries the value as Result.
        page.WaitForAssertion(() => Assert.Contains("Clan max members: <span class=\"text-orange\">12</span>", page.Markup), Wait);
        var request = Assert.Single(Writes(app));
        Assert.Equal(("POST", "Clans/max-members", 12), ((string)request["method"], (string)request["path"], (int)request["body"]!["Result"]));
    }

    [Fact]
    public void NftAutoSenderExportsHoldersMintsTheUploadedListAndWritesTheHashesBack()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "17", "Download NFT Holders File For Send");

        // The holders export is the first saved workbook: one row per NFT with its owner
        // lowercased and TxHash left empty.
        Click(page, "Download NFT Holders File For Send");
        page.WaitForAssertion(() => Assert.Single(Saved(app)), Wait);
        Assert.Equal(new[]
        {
            new[] { "Address", "NFTId", "TxHash" },
            new[] { Seed.Player.ToLowerInvariant(), "1", "" },
            new[] { Seed.Player.ToLowerInvariant(), "2", "" },
            new[] { Seed.Owner.ToLowerInvariant(), "3", "" }
        }, Saved(app)[0].Rows);

        Change(page, () => Inputs(page)[0], NewcomerKey);
        Click(page, "Save");
        page.WaitForAssertion(() => Assert.Contains("Current sender address: " + Seed.Newcomer, page.Markup, StringComparison.OrdinalIgnoreCase), Wait);
        // One row already has a TxHash and one has none, so only the second should be minted.
        var upload = Xlsx(("Address", "NFTId", "TxHash"), (Seed.Player, 1, "0xalreadysent"), (Seed.Owner, 3, null));
        page.FindComponent<Shared.AdminMenu.NFTAutoSender>().FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(upload, "send.xlsx"));
        // Button throws until a Send NFTs button exists, so this waits for the uploaded workbook
        // to be read.
        page.WaitForAssertion(() => Button(page, "Send NFTs"), Wait);
        Click(page, "Send NFTs");

        page.WaitForAssertion(() => Assert.Equal(2, Saved(app).Count), Wait);
        // Only the row without a hash is sent, its NFTId 3 as the first argument of mintItem.
        Assert.Equal(new[] { $"mintItem(3,1,{Seed.Owner})" }, Calls(app), StringComparer.OrdinalIgnoreCase);
        var tx = app.Transactions()[0];
        // The transaction comes from the saved key's address, not the owner's wallet; from is
        // lowercased before comparing.
        Assert.Equal((Seed.Newcomer, NftItem), (((string)tx["from"]).ToLowerInvariant(), (string)tx["to"]));
        // The written-back workbook keeps the existing hash and fills the empty TxHash with the
        // new transaction's hash.
        Assert.Equal(new[] { "0xalreadysent", (string)tx["hash"] }, Saved(app)[1].Rows.Skip(1).Select(r => r[2]));
    }

    [Fact]
    public void LeaderboardsOfTheRoundAreSavedAndDeletedFinalAndWeekly()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "18", "Save Leaderboards before finish round");
        // The ten paths the final save posts, in order; the delete step is expected to hit the
        // same ten.
        var final = new[] { "Overall/Crime/3", "Overall/Weapons/3", "Overall/Perks/3", "Monthly/Power/3", "Monthly/Cash/3",
            "Monthly/Referrals/3", "Monthly/Weapons/3", "Monthly/Perks/3", "Weekly/Power/3/4", "Weekly/Cash/3/4" }.Select(p => "Leaderboard/" + p);

        Change(page, () => Inputs(page)[0], "1000");
        Click(page, "Save Leaderboards before finish round");
        // Counts accumulate: the final save adds ten writes and its delete ten more, then each
        // weekly step adds two, giving 10, 20, 22 and 24.
        page.WaitForAssertion(() => Assert.Equal(10, Writes(app).Count), Wait);
        Click(page, "Delete Leaderboards before finish round");
        page.WaitForAssertion(() => Assert.Equal(20, Writes(app).Count), Wait);
        // Switching to Weekly re-renders the panel, so Inputs is looked up again; the typed 2
        // replaces the last path segment, giving Weekly/Cash/3/2 in place of Weekly/Cash/3/4.
        Change(page, () => Panel(page).QuerySelector("select")!, "Weekly");
        Change(page, () => Inputs(page)[0], "2");
        Click(page, "Save Weekly Leaderboards");
        page.WaitForAssertion(() => Assert.Equal(22, Writes(app).Count), Wait);
        Click(page, "Delete Weekly Leaderboards");
        page.WaitForAssertion(() => Assert.Equal(24, Writes(app).Count), Wait);

        var requests = Writes(app).Select(r => ((string)r["method"], (string)r["path"])).ToArray();
        // The weekly save and delete both touch Cash before Power, the reverse of the final list.
        Assert.Equal(final.Select(p => ("POST", p))
            .Concat(final.Select(p => ("DELETE", p)))
            .Concat(new[] { ("POST", "Leaderboard/Weekly/Cash/3/2"), ("POST", "Leaderboard/Weekly/Power/3/2") })
            .Concat(new[] { ("DELETE", "Leaderboard/Weekly/Cash/3/2"), ("DELETE", "Leaderboard/Weekly/Power/3/2") }), requests);
        // Writes(app)[3] is the Monthly/Power post; its body holds ten entries with lowercased
        // Crimer addresses and Value as a string.
        var monthlyPower = (JArray)Writes(app)[3]["body"]!;
        Assert.Equal(10, monthlyPower.Count);
        Assert.Equal((Seed.Player.ToLowerInvariant(), "270"), ((string)monthlyPower[0]["Crimer"], (string)monthlyPower[0]["Value"]));
        Assert.Equal((Seed.Owner.ToLowerInvariant(), "100"), ((string)monthlyPower[1]["Crimer"], (string)monthlyPower[1]["Value"]));
    }

    [Fact]
    public void CCashWheelSetsMaxSpinsPercentFormulaAndMultipliers()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "19", "CCash Fortune Wheel settings");
        // The eleven inputs load as max spins 3, max percent formula 100, percent formula 5 and
        // the eight multipliers 0 to 40.
        page.WaitForAssertion(() => Assert.Equal(new[] { "3", "100", "5", "0", "1", "2", "4", "8", "12", "20", "40" },
            Panel(page).QuerySelectorAll("#maxSpins, #maxPercentFormula, #percentFormula, .input-apy-rate").Select(i => i.GetAttribute("value"))), Wait);

        Change(page, () => Panel(page).QuerySelector("#maxSpins")!, "4");
        Click(page, "Change", 0);
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        Change(page, () => Panel(page).QuerySelector("#maxPercentFormula")!, "200");
        Change(page, () => Panel(page).QuerySelector("#percentFormula")!, "7");
        Click(page, "Change", 1);
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);
        Change(page, () => Panel(page).QuerySelectorAll(".input-apy-rate")[1], "3");
        Click(page, "Change", 2);
        page.WaitForAssertion(() => Assert.Equal(3, app.Transactions().Count), Wait);

        var txs = app.Transactions();
        Assert.All(txs, tx => Assert.Equal(Wheel, (string)tx["to"]));
        // Only the first two calls are compared as text: the third carries a list of multiplier
        // objects, checked below.
        Assert.Equal(new[] { "setMaxRollsPerDay(4)", "setPercentFormula(200,7)" }, Calls(app).Take(2));
        var multipliers = (JArray)txs[2]["arguments"]!["Multipliers"]!;
        // Each MultiplierValue is the shown multiplier times 100000, so 3 gives 300000 and 40
        // gives 4000000, while Name is the multiplier followed by x.
        Assert.Equal(new[] { "0x", "3x", "2x", "4x", "8x", "12x", "20x", "40x" }, multipliers.Select(m => (string)m["Name"]));
        Assert.Equal(new[] { "0", "300000", "200000", "400000", "800000", "1200000", "2000000", "4000000" },
            multipliers.Select(m => m["MultiplierValue"]!.ToString()));
    }

    [Fact]
    public void DailyBuyAssetLimitSchedulesTheStatusAndTheValue()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenTab(app, "20", "SetNextDailyBuyAssetLimitStatus");

        Change(page, () => Inputs(page)[1], "3");
        Click(page, "Inactive");
        Click(page, "SetNextDailyBuyAssetLimitStatus");
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        // Choosing Limit in the select swaps the panel's form; the limit box, the third input,
        // starts at 10 before 25 is typed.
        Change(page, () => Panel(page).QuerySelector("select")!, "Limit");
        Assert.Equal("10", Inputs(page)[2].GetAttribute("value"));
        Change(page, () => Inputs(page)[2], "25");
        Click(page, "SetNextDailyBuyAssetLimit");
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);

        Assert.All(app.Transactions(), tx => Assert.Equal(CrimerInfo, (string)tx["to"]));
        Assert.Equal(new[] { "setNextDailyBuyAssetLimitStatus(3,3,True)", "setNextDailyBuyAssetLimit(3,3,25)" }, Calls(app));
    }

    [Fact]
    public void CrimeStakingSetsTiersCooldownAndFee()
    {
        using var app = new AppTestContext(Seed.Owner);
        // Waiting for Tier 3 ensures all three tiers are rendered before one is deleted, leaving
        // the two that are later sent.
        var page = OpenTab(app, "21", "Tier 3:");

        Click(page, "Delete tier");
        // With four boxes per tier, index 7 lands on the last field of the second tier, which
        // tiers[1] shows as 20.
        Change(page, () => Inputs(page)[7], "20");
        Click(page, "Set tiers");
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        Change(page, () => Panel(page).QuerySelector("select")!, "SetUnstakeWithoutFeeCooldown");
        // Selecting each setting shows its current value in the first box: 604800 here, 10 for the
        // fee below.
        Assert.Equal("604800", Inputs(page)[0].GetAttribute("value"));
        Change(page, () => Inputs(page)[0], "3600");
        Click(page, "Set UnstakeWithoutFeeCooldown");
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);
        Change(page, () => Panel(page).QuerySelector("select")!, "SetFeePercentageForUnstakeWithFee");
        Assert.Equal("10", Inputs(page)[0].GetAttribute("value"));
        Change(page, () => Inputs(page)[0], "15");
        Click(page, "Set FeePercentageForUnstakeWithFee");
        page.WaitForAssertion(() => Assert.Equal(3, app.Transactions().Count), Wait);

        var txs = app.Transactions();
        Assert.All(txs, tx => Assert.Equal(CrimeGoldStaking, (string)tx["to"]));
        // Skip(1) leaves out the tier call, whose argument is a list checked below.
        Assert.Equal(new[] { "setUnstakeWithoutFeeCooldown(3600)", "setFeePercentageForUnstakeWithFee(15)" }, Calls(app).Skip(1));
        var tiers = (JArray)txs[0]["arguments"]!["Tiers"]!;
        Assert.Equal(2, tiers.Count);
        Assert.Equal(new[] { "100000000000000000000", "43200", "5", "20" }, tiers[1].Values().Select(v => v.ToString()));
    }

    private static IRenderedComponent<App> OpenTab(AppTestContext app, string tab, string shown)
    {
        var page = app.Open("/admin");
        page.WaitForAssertion(() => page.Find("#apiKey"), Wait);
        Change(page, () => page.Find("#apiKey"), Seed.AdminApiKey);
        page.InvokeAsync(() => page.Find(".blazored-modal-content button.btn-warning").Click()).GetAwaiter().GetResult();
        page.WaitForAssertion(() => page.Find(".col-lg-3 select"), Wait);
        Change(page, () => page.Find(".col-lg-3 select"), tab);
        page.WaitForAssertion(() =>
        {
            Assert.Contains(shown, Panel(page).InnerHtml);
            // The tab counts as open only when the panel contains the expected text and
            // .container-gearbox is hidden; both are retried until Wait runs out.
            Assert.Contains("display: none", page.Find(".container-gearbox").GetAttribute("style"));
        }, Wait);
        return page;
    }

    /// The API writes after the admin key's validation.
    private static List<JToken> Writes(AppTestContext app) => app.ApiRequests().Skip(1).ToList();

    /// <summary>
    /// The open tab is the div styled exactly 'display: unset'; Find throws when none matches,
    /// which makes every helper fail until a tab is shown.
    /// </summary>
    private static IElement Panel(IRenderedComponent<App> page) => page.Find("div[style='display: unset']");

    private static IElement[] Inputs(IRenderedComponent<App> page) =>
        Panel(page).QuerySelectorAll("input:not([type=radio]):not([type=checkbox])").ToArray();

    /// <summary>
    /// Matches the trimmed text exactly; index chooses among same-labelled buttons, and ElementAt
    /// throws if there are too few.
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string text, int index = 0) =>
        Panel(page).QuerySelectorAll("button").Where(b => b.TextContent.Trim() == text).ElementAt(index);

    private static void Click(IRenderedComponent<App> page, string text, int index = 0) =>
        page.InvokeAsync(() => Button(page, text, index).Click()).GetAwaiter().GetResult();

    /// <summary>
    /// The element is passed as a function so it is found inside the same dispatcher call that
    /// raises the change.
    /// </summary>
    private static void Change(IRenderedComponent<App> page, Func<IElement> element, string value) =>
        page.InvokeAsync(() => element().Change(value)).GetAwaiter().GetResult();

    /// Each recorded transaction as name(arguments).
    private static string[] Calls(AppTestContext app) => app.Transactions().Select(tx =>
        $"{((string)tx["function"])?.Split('(')[0]}({string.Join(",", tx["arguments"]!.Values().Select(v => v.ToString()))})").ToArray();


    /// The files handed to window.ExcelService.saveAsFile: name and the first sheet's cells as text.
    private static List<(string Name, string[][] Rows)> Saved(AppTestContext app) =>
        app.Wallet.Calls.Where(c => c.Identifier == "window.ExcelService.saveAsFile").Select(c =>
        {
            // Args[1] is the workbook as base64 and Args[0] its file name.
            using var package = new ExcelPackage(new MemoryStream(Convert.FromBase64String((string)c.Args[1])));
            var sheet = package.Workbook.Worksheets.First();
            // Dimension.End is the last used cell, so every row and column up to it is read, with
            // empty cells as empty text.
            var end = sheet.Dimension.End;
            return ((string)c.Args[0], Enumerable.Range(1, end.Row)
                .Select(r => Enumerable.Range(1, end.Column).Select(col => sheet.Cells[r, col].Text).ToArray()).ToArray());
        }).ToList();

    /// <summary>
    /// Builds an upload workbook with the header in row 1 and each tuple in the rows below; a null
    /// string leaves its cell empty.
    /// </summary>
    private static byte[] Xlsx((string, string, string) header, params (string, int, string)[] rows)
    {
        using var package = new ExcelPackage();
        var sheet = package.Workbook.Worksheets.Add("T");
        (sheet.Cells[1, 1].Value, sheet.Cells[1, 2].Value, sheet.Cells[1, 3].Value) = header;
        for (var i = 0; i < rows.Length; i++)
            (sheet.Cells[i + 2, 1].Value, sheet.Cells[i + 2, 2].Value, sheet.Cells[i + 2, 3].Value) = rows[i];
        return package.GetAsByteArray();
    }
}
