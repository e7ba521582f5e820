/*
 * Drives the admin page as the game's owner against a live local game host, one test per tab, and
 * checks the result on the host rather than on the page. Each test builds a fresh AppTestContext
 * and enters the admin key through OpenAdmin. It then acts through Change, Input, Click and Press,
 * each of which first waits for rendering to stop. The outcome is read back from the host's
 * recorded transactions, filtered by Sent and Args, and from its API through app.Api, so a test
 * proves which contract calls were sent, in what order and with which arguments.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests;

/// The admin page (/admin) and its tabs 0-10, as the owner uses them.
public class AdminTests
{
    /// <summary>
    /// Upper bound for every WaitForAssertion here, since the page only updates after round trips
    /// to the host and its chain stub.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    // The visible tab's panel.
    const string Panel = "div[style='display: unset'] ";

    /// <summary>
    /// A plain player gets the refusal text, and no tab selector is rendered at all.
    /// </summary>
    [Fact]
    public void NonOwnerIsRefusedOnTheDeployedGame()
    {
        using var app = new AppTestContext(Seed.Player);
        var page = Open(app);
        page.WaitForAssertion(() => Assert.Contains("You have no rights to access this page", page.Markup), Wait);
        Assert.Empty(page.FindAll("select.form-select"));
    }

    [Fact]
    public void OwnerValidatesTheApiKeyAndSeesTheTabs()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "5");
        // The key is stored JSON-serialized in the wallet's local storage, hence the quotes around
        // it in the expected value.
        Assert.Equal("\"admin-key-1\"", app.Wallet.LocalStorage.GetValueOrDefault("apiKey"));
        Assert.True(State(app).ApiKeyValidated);

        // Every tab is there; "Add NFT asset" is a form only (its Add button has no handler in the code).
        Assert.Equal(21, page.Find("select.form-select").QuerySelectorAll("option").Length);
        page.WaitForAssertion(() => Assert.Contains("Add NFT asset", page.Find(Panel + "h2").TextContent), Wait);
    }

    [Fact]
    public void SetupDeploysTheGameStepByStepAndPostsEachAddress()
    {
        using var app = new AppTestContext(Seed.Owner);
        // Deletes the host's stored contract addresses first, so that the setup tab offers the
        // deployment form instead of an already deployed game.
        app.AdminApi(HttpMethod.Delete, "contracts");
        // Tabs of other jobs that fail to load without the game's contracts (in the browser: the error bar).
        app.ComponentFactories.AddStub<Shared.AdminMenu.CrimeGoldStakingSettings>();
        app.ComponentFactories.AddStub<Shared.AdminMenu.DailyBuyAssetLimitSettings>();
        var page = OpenAdmin(app, "0");
        // Typing only starts once the deploy form exists, because the panel loads asynchronously
        // after the tab switch.
        page.WaitForAssertion(() => page.Find(Panel + "input[placeholder^='storage address']"), Wait);
        Change(page, Panel + "input[placeholder^='storage address']", Storage);
        Change(page, Panel + "input[placeholder^='Crime address']", CrimeGold);
        Change(page, Panel + "input[placeholder^='CrimeGoldPresale address']", CrimeGoldPresale);
        Click(page, Panel + "button.btn-primary");
        page.WaitForAssertion(() => Assert.Contains("Deploy successfully finished!", page.Markup), Wait);

        // Each contract deployed in its step's order, each address posted under its name.
        var deployments = app.Transactions().Where(t => t["to"].Type == JTokenType.Null).ToArray();
        // Expected deployment order; it is paired positionally with the contract-creation
        // transactions, whose "to" is null.
        var names = new[] { "CrimeGoldStaking", "CrimerInfoStorageFactory", "CrimeCashGame", "CrimeCashGamePools",
            "CrimeBankInteraction", "AssetManager", "CrimeMarketplace", "NFTAssetManager", "CrimerInfo" };
        // Exactly nine creations, so no step was skipped or repeated.
        Assert.Equal(names.Length, deployments.Length);
        var deployed = names.Zip(deployments, (name, t) => (name, (string)t["contractAddress"])).ToDictionary();
        // Addresses are compared ignoring case, because the recorded transaction addresses and the
        // posted ones may differ only in letter case.
        var addresses = (JObject)app.Api("contracts/current");
        foreach (var (name, address) in deployed)
            Assert.Equal(address, (string)addresses[name], ignoreCase: true);
        // The three addresses typed into the form are posted back unchanged, so these three are
        // compared with case.
        Assert.Equal((Storage, CrimeGold, CrimeGoldPresale), ((string)addresses["Storage"], (string)addresses["CrimeGold"], (string)addresses["CrimeGoldPresale"]));
        // An ABI address argument fills a 32-byte word: 64 hex digits, of which 24 are leading
        // zeros before the 40-digit address. So this is CrimeGold's word tail followed directly by
        // Storage's padded word, i.e. the third deployment's input carries CrimeGold then Storage
        // as consecutive arguments.
        Assert.Contains(CrimeGold[2..] + new string('0', 24) + Storage[2..], (string)deployments[2]["input"]);

        // Single also asserts that the wiring call was sent exactly once.
        var set = Sent(app, "setCrimerInfoAddress").Single();
        Assert.Equal(deployed["CrimeCashGame"], (string)set["to"], ignoreCase: true);
        Assert.Equal(deployed["CrimerInfo"], (string)set["arguments"]["CrimerInfo"], ignoreCase: true);
        Assert.Equal(deployed["CrimeGoldStaking"], (string)set["arguments"]["CrimeGoldStaking"], ignoreCase: true);
    }

    [Fact]
    public void SetupSwitchesMaintenanceAdminPaymentsAndTheReferralStage()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "0");
        page.WaitForAssertion(() => page.Find(Panel + "input[placeholder='Stage number']"), Wait);
        Change(page, Panel + "input[placeholder='Stage number']", "2");
        Press(page, "Change");
        // Each setting is polled on the host until it reflects the click, since the page writes it
        // asynchronously.
        page.WaitForAssertion(() => Assert.Equal(2, (int)app.Api("referralstages/current")["Result"]), Wait);

        // The panel has three "Switch" buttons: index 0 toggles maintenance, 1 join admin payments
        // and 2 referral admin payments, as the following assertions show.
        Press(page, "Switch");
        page.WaitForAssertion(() => Assert.True((bool)app.Api("game/maintenance")["Result"]), Wait);
        Press(page, "Switch", 1);
        page.WaitForAssertion(() => Assert.True((bool)app.Api("adminPayments/join")), Wait);
        Press(page, "Switch", 2);
        page.WaitForAssertion(() => Assert.True((bool)app.Api("adminPayments/referral")), Wait);
    }

    [Fact]
    public void DeployCCashWithPresaleAttachesDeploysMintsAndResets()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "1");
        page.WaitForAssertion(() => page.Find(Panel + "button.btn-primary"), Wait);
        Press(page, "Deploy CCash");
        // The posted CCASH address must equal the CrimeCash constant before the presale step is
        // pressed.
        page.WaitForAssertion(() => Assert.Equal(CrimeCash, (string)app.Api("contracts/ccash/current")["CrimeCash"], ignoreCase: true), Wait);

        Press(page, "Deploy CCash Presale");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "initStartDurationEndTimePresale")), Wait);
        // The presale is the only contract creation recorded in this test, so Single finds it and
        // its contractAddress is the presale.
        var presale = (string)app.Transactions().Single(t => t["to"].Type == JTokenType.Null)["contractAddress"];
        var initialize = Sent(app, "initialize").Single();
        Assert.Equal(presale, (string)initialize["to"], ignoreCase: true);
        // Only the first two initialize arguments are checked, lowercased to match the constants.
        Assert.Equal(new[] { Storage, CrimeCash }, Args(initialize).Take(2).Select(a => a.ToLower()));
        page.WaitForAssertion(() => Assert.Equal(presale, (string)app.Api("contracts/ccash/current")["CrimeCashPresale"], ignoreCase: true), Wait);

        // To the owner and to the presale, of CCASH and of the new CCASH.
        for (var i = 0; i < 4; i++)
        {
            // The loop waits for the count to reach i + 1 before the next press, so minted[i]
            // below is the i-th Mint button's transaction.
            Press(page, "Mint", i);
            page.WaitForAssertion(() => Assert.Equal(i + 1, Sent(app, "mint").Length), Wait);
        }
        var minted = Sent(app, "mint").Select(t => ((string)t["to"], (string)t["arguments"]["To"], (string)t["arguments"]["Amount"])).ToArray();
        // Lower lowercases only the two addresses, leaving the amount as sent.
        Assert.Equal(Lower((CrimeCash, Seed.Owner, "10000")), Lower(minted[0]));
        Assert.Equal(Lower((CrimeCash, presale, "5000000000")), Lower(minted[1]));
        Assert.Equal(Lower((NewCrimeCash, Seed.Owner, "10000")), Lower(minted[2]));
        // The expected constants are already lowercase, so only the recorded tuple needs Lower
        // here.
        Assert.Equal((NewCrimeCash, NewCrimeCashPresale, "5000000000"), Lower(minted[3]));

        Press(page, "Reset CCash Addresses");
        // After the reset the endpoint answers with an error status, which GetStringAsync turns
        // into an HttpRequestException.
        page.WaitForAssertion(() => Assert.ThrowsAny<HttpRequestException>(() => app.Api("contracts/ccash/current")), Wait);
    }

    [Fact]
    public void PresaleManipulationTransfersToTheOwnerAndAddsLiquidity()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "2");
        // The CCASH presale is still open (the buyers' page needs it): only the ended CRIME and new CCASH presales offer transfers.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(Panel + "button").Count(b => b.TextContent == "Transfer Stable to owner")), Wait);

        foreach (var i in new[] { 0, 1 })
            Press(page, "Transfer Stable to owner", i);
        Press(page, "Transfer CRIME to owner");
        Press(page, "Transfer New CCASH to owner");
        // Both token transfers must arrive before the recorded order is checked.
        page.WaitForAssertion(() => Assert.Equal(2, Sent(app, "transferTokenToOwner").Length), Wait);
        // Transfers are recorded in press order: the CRIME presale's first, then the new CCASH
        // presale's.
        Assert.Equal(new[] { CrimeGoldPresale, NewCrimeCashPresale }, Sent(app, "transferStableToOwner").Select(t => ((string)t["to"]).ToLower()));
        Assert.Equal(new[] { CrimeGoldPresale, NewCrimeCashPresale }, Sent(app, "transferTokenToOwner").Select(t => ((string)t["to"]).ToLower()));

        // New CCASH presale: 1 000 000 CCASH unsold.
        Settle(page);
        // The amount box is found by the label on its button, because the panel has several input
        // wrappers.
        Amount(page, "Stable New Liq. Amount").Change("1000");
        Press(page, "Add Liquidity");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "addLiquidityToRouter")), Wait);
        var added = Sent(app, "addLiquidityToRouter");
        Assert.Equal(NewCrimeCashPresale, ((string)added[0]["to"]).ToLower());
        // Args lists every argument in order: 1000 typed becomes 1000000000, and the 1 000 000
        // unsold CCASH becomes 100000000.
        Assert.Equal(new[] { "1000000000", "100000000" }, Args(added[0]));
    }

    [Fact]
    public void GameSettingsShowsAndSetsTheCrimerSettingsAndNftRolls()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "3");
        // The form shows the host's current settings before anything is changed; 100000 cash and 5
        // rolls per day are the starting values.
        page.WaitForAssertion(() => Assert.Equal("100000", page.Find(Panel + "#cash").GetAttribute("value")), Wait);
        Assert.Equal("5", page.Find(Panel + "#maximumNftRolls").GetAttribute("value"));

        Change(page, Panel + "#bank", "2500");
        Click(page, Panel + "button.btn-success");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "setGameSettings")), Wait);
        var settings = Sent(app, "setGameSettings")[0];
        Assert.Equal(CrimerInfo, ((string)settings["to"]).ToLower());
        // Only Bank was edited; Cash still carrying its loaded value shows the whole form is sent,
        // not just the changed field.
        Assert.Equal("2500", (string)settings["arguments"]["Bank"]);
        Assert.Equal("100000", (string)settings["arguments"]["Cash"]);

        Change(page, Panel + "#maximumNftRolls", "8");
        Press(page, "Change");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "setMaximumRollsPerDay")), Wait);
        // The rolls limit goes out as its own transaction, separate from setGameSettings.
        Assert.Equal("8", (string)Sent(app, "setMaximumRollsPerDay")[0]["arguments"]["RollsPerDay"]);
    }

    [Fact]
    public void ASeasonIsPlayedToItsEndAssetsAreAddedAndTheNextSeasonStarts()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "6");
        // The round is on day 8, so 22 presses (days 9 through 30) follow.
        page.WaitForAssertion(() => Assert.Contains("Current day: 8", page.Find(Panel + "div.mb-2.d-flex").TextContent), Wait);

        // Day by day to day 30; the weekly leaderboards are saved on days 15 and 23.
        for (var day = 9; day <= 30; day++)
        {
            Press(page, "Update round day");
            // Each press waits for the page to show the new day before pressing again, so the
            // presses cannot overlap.
            page.WaitForAssertion(() => Assert.Contains($"Current day: {day}", page.Find(Panel + "div.mb-2.d-flex").TextContent), Wait);
        }
        Assert.Equal(22, Sent(app, "updateRoundDay").Length);
        foreach (var week in new[] { 2, 3 })
        {
            // Leaderboards are fetched for round 3, weeks 2 and 3.
            Assert.NotEmpty(app.Api($"Leaderboard/Weekly/Power/3/{week}"));
            Assert.NotEmpty(app.Api($"Leaderboard/Weekly/Cash/3/{week}"));
        }

        Press(page, "Finish round");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "finishRound")), Wait);
        var proofs = JArray.Parse(app.Api("Leaderboard/CrimerMerkleProofs").ToString());
        // The finished round yields three Merkle proofs on the host.
        Assert.Equal(3, proofs.Count);
        Assert.StartsWith("0x", (string)Sent(app, "finishRound")[0]["arguments"]["WinnersFromLeaderboardMerkleTreeRoot"]);

        Press(page, "Mint For Reward");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "mintForReward")), Wait);
        var mint = Sent(app, "mintForReward")[0];
        Assert.Equal(CrimeGold, ((string)mint["to"]).ToLower());
        // 10^21 base units, posted to the CrimeGold contract.
        Assert.Equal("1000000000000000000000", (string)mint["arguments"]["AmountOfTokensForCrimeCashGame"]);

        // The round is closed: assets can be added.
        Change(page, "select.form-select", "4");
        // Tab 4 (assets) is opened through the tab selector; the warning button there adds the
        // default assets.
        page.WaitForAssertion(() => page.Find(Panel + "button.btn-warning.mb-2"), Wait);
        Click(page, Panel + "button.btn-warning.mb-2");
        page.WaitForAssertion(() => Assert.True((bool)app.Api("assets/default")), Wait);
        // The default assets are added with two decimals, which is why the cost of 30 typed below
        // is sent as 3000.
        Assert.Equal("2", (string)Sent(app, "addDefaultAssets").Single()["arguments"]["Decimals"]);
        Assert.True((bool)app.Api("images/assets/default"));

        Change(page, Panel + "#name", "Shotgun");
        Change(page, Panel + "#power", "50");
        Change(page, Panel + "#cost", "30");
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 0x89, 0x50, 0x4e, 0x47 }, "shotgun.png", contentType: "image/png"));
        // The name, power, cost and the uploaded image are sent together by this button.
        Click(page, Panel + "button.btn-warning.text-white");
        page.WaitForAssertion(() => Assert.Equal("Shotgun", (string)app.Api("assets").Last!["Name"]), Wait);
        var asset = Sent(app, "addAssetToGame").Single()["arguments"];
        // Type is "1", Value is the typed power, and Cost is 30 × 10^2 at the two decimals above.
        Assert.Equal(("1", "50", "3000"), ((string)asset["Type"], (string)asset["Value"], (string)asset["Cost"]));
        Assert.Equal((string)asset["Index"], (string)app.Api("assets").Last!["Index"]);
        // The uploaded image is served under the new asset's type and index, as 1-{Index}.png; a
        // missing file would throw here.
        Assert.NotNull(new HttpClient().GetStringAsync($"{app.HostUrl}/api/images/1-{asset["Index"]}.png").Result);

        Change(page, "select.form-select", "6");
        Press(page, "Start round");
        // Starting the next round moves the host's round number from 3 to 4.
        page.WaitForAssertion(() => Assert.Equal(4, (int)app.Api("contracts/roundNumber")["Result"]), Wait);
        // The new round is started with the CrimeCash constant as its CCASH token.
        Assert.Equal(CrimeCash, ((string)Sent(app, "startRound").Single()["arguments"]["NewCrimeCash"]).ToLower());
        Assert.Equal(4, (int)app.Api("CrimeCashGameRounds").Last!["ActualRoundNumber"]);
        Assert.True((bool)app.Api("contracts/isCCashUsed")["Result"]);
    }

    [Fact]
    public void ResetGameAfterConfirmation()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "7");
        page.WaitForAssertion(() => page.Find(Panel + "button.btn-primary"), Wait);
        // The primary button only opens a confirmation modal; nothing is reset until the modal's
        // orange button is clicked.
        Click(page, Panel + "button.btn-primary");
        page.WaitForAssertion(() => Assert.Contains("This action cannot be undone", page.Markup), Wait);
        Click(page, ".blazored-modal-content button.btn-border-orange");

        // After the reset the maintenance endpoint fails, meaning the game's data is gone.
        page.WaitForAssertion(() => Assert.ThrowsAny<HttpRequestException>(() => app.Api("game/maintenance")), Wait);
        // The app drops its deployed and owner flags, so the admin page renders no tab selector
        // either.
        page.WaitForAssertion(() => Assert.False(State(app).IsEverythingDeployed), Wait);
        Assert.False(State(app).IsOwner);
        Assert.Empty(page.FindAll("select.form-select"));
    }

    [Fact]
    public void AddLiquidityOpensTheDialogAndAddsCCashWithAToken()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "8");
        // Input fires oninput, which the Add button's enabled state follows, so the button is
        // awaited before being clicked.
        Input(page, Panel + "#tokenAddress", UsdToken);
        page.WaitForAssertion(() => Assert.False(page.Find(Panel + "button.btn-warning").HasAttribute("disabled")), Wait);
        Click(page, Panel + "button.btn-warning");

        page.WaitForAssertion(() => Assert.Contains("create lp token", page.Markup), Wait);
        Input(page, "input[placeholder='CrimeCash amount']", "100");
        Click(page, ".blazored-modal-content button.btn-profile");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "addLiquidity")), Wait);
        var added = Sent(app, "addLiquidity")[0]["arguments"];
        Assert.Equal((CrimeCash, UsdToken), (((string)added["TokenA"]).ToLower(), ((string)added["TokenB"]).ToLower()));
        // 100 CCASH at the pair's 1 000 000 CCASH : 2 000 USDC.
        Assert.Equal(("10000", "200000"), ((string)added["AmountADesired"], (string)added["AmountBDesired"]));

        // With WBNB too, each amount may come out 2% short at the most: 100 CCASH and 0.0004 WBNB.
        page.WaitForAssertion(() => Assert.Contains("Pair LP token address", page.Markup), Wait);
        // The first dialog is closed and the page left to settle before the WBNB box is ticked, so
        // the second dialog opens fresh.
        Click(page, "button.blazored-modal-close");
        Settle(page);
        page.Find(Panel + "#isWbnb").Change(true);
        Click(page, Panel + "button.btn-warning");
        page.WaitForAssertion(() => Assert.Contains("create lp token", page.Markup), Wait);
        Input(page, "input[placeholder='CrimeCash amount']", "100");
        Click(page, ".blazored-modal-content button.btn-profile");
        page.WaitForAssertion(() => Assert.Single(Sent(app, "addLiquidityETH")), Wait);
        added = Sent(app, "addLiquidityETH")[0]["arguments"];
        // The minimums allow 2% less: 100 CCASH is 10000 base units and 10000 × 0.98 = 9800;
        // 0.0004 WBNB is 4 × 10^14 wei and × 0.98 = 392000000000000.
        Assert.Equal(("9800", "392000000000000"), ((string)added["AmountTokenMin"], (string)added["AmountETHMin"]));
    }

    [Fact]
    public void AddPoolCreatesThePairForACustomTokenAndAddsItsPool()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "9");
        // The custom pool type is selected before the address, so the typed address is taken as a
        // token to pair with CCASH.
        Click(page, Panel + "#poolTypeCustom");
        Input(page, Panel + "#lpAddress", CustomToken);
        page.WaitForAssertion(() => Assert.False(page.Find(Panel + "button.btn-interaction").HasAttribute("disabled")), Wait);
        Change(page, Panel + "#openDay", "5");
        Click(page, Panel + "button.btn-interaction");

        page.WaitForAssertion(() => Assert.Single(Sent(app, "addPool")), Wait);
        // The pair is created first, with CCASH as TokenA and the custom token as TokenB.
        var pair = Sent(app, "createPair").Single()["arguments"];
        Assert.Equal((CrimeCash, CustomToken), (((string)pair["TokenA"]).ToLower(), ((string)pair["TokenB"]).ToLower()));
        var pool = Sent(app, "addPool")[0];
        Assert.Equal(CrimeCashGamePools, ((string)pool["to"]).ToLower());
        // The pool is added to CrimeCashGamePools with the typed open day, and is not marked as a
        // CrimeCash pool.
        Assert.Equal(("0xcc0000000000000000000000000000000000001b", "5", "False"),
            (((string)pool["arguments"]["LpToken"]).ToLower(), (string)pool["arguments"]["OpenDay"], (string)pool["arguments"]["IsCrimeCash"]));
    }

    [Fact]
    public void UpdateApyRateSetsAPoolsDailyRates()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = OpenAdmin(app, "10");
        // Thirty rate inputs, one per day of the round.
        page.WaitForAssertion(() => Assert.Equal(30, page.FindAll(Panel + "input.input-apy-rate").Count), Wait);
        // Pool 1's label names a liquidity pool, confirming the selector switched pools before any
        // rate is edited.
        Change(page, Panel + "#poolIndex", "1");
        page.WaitForAssertion(() => Assert.Contains("Liquidity Pool", page.Find(Panel + "label[for='poolIndex']").TextContent), Wait);
        // Change acts on the first matching input only, so just the first day's rate is edited.
        Change(page, Panel + "input.input-apy-rate", "2.5");
        Click(page, Panel + "button.btn-interaction");

        page.WaitForAssertion(() => Assert.Single(Sent(app, "setApyRate")), Wait);
        var rates = Sent(app, "setApyRate")[0]["arguments"];
        Assert.Equal("1", (string)rates["PoolIndex"]);
        // Rates go out multiplied by 100: the edited 2.5 becomes 250, and the other 29 days keep
        // their loaded value of 100.
        Assert.Equal(new[] { "250" }.Concat(Enumerable.Repeat("100", 29)), rates["Rates"].Values<string>());
    }

    /// <summary>
    /// Lowercase addresses that the host reports for its contracts; assertions lowercase the
    /// recorded values before comparing with them.
    /// </summary>
    const string Storage = "0xcc00000000000000000000000000000000000001";
    const string CrimeGold = "0xcc00000000000000000000000000000000000002";
    const string CrimeGoldPresale = "0xcc00000000000000000000000000000000000004";
    const string CrimeCashGamePools = "0xcc00000000000000000000000000000000000006";
    const string CrimerInfo = "0xcc00000000000000000000000000000000000008";
    const string UsdToken = "0xcc00000000000000000000000000000000000011";
    const string CrimeCash = "0xcc00000000000000000000000000000000000014";
    const string CrimeCashPresale = "0xcc00000000000000000000000000000000000015";
    const string NewCrimeCash = "0xcc00000000000000000000000000000000000018";
    const string NewCrimeCashPresale = "0xcc00000000000000000000000000000000000019";
    const string CustomToken = "0xcc0000000000000000000000000000000000001a";

    static IRenderedComponent<App> Open(AppTestContext app) => app.Open("/admin");

    // The owner on a first visit: types the admin key in the modal, then opens the given tab.
    static IRenderedComponent<App> OpenAdmin(AppTestContext app, string tab)
    {
        var page = Open(app);
        // The key modal appears first on a visit, before any tab exists.
        page.WaitForAssertion(() => page.Find("#apiKey"), Wait);
        Change(page, "#apiKey", Seed.AdminApiKey);
        Click(page, ".blazored-modal-content button.btn-warning");
        // The tab selector appears only after the key is accepted.
        page.WaitForAssertion(() => page.Find("select.form-select"), Wait);
        // The tab is chosen by its option value, the tab's index as a string.
        Change(page, "select.form-select", tab);
        return page;
    }

    // The page re-renders while the tabs load (all at once) and whenever the loader shows or hides: an event
    // dispatched from an older render is dropped, so act only once it has stopped.
    static void Settle(IRenderedComponent<App> page)
    {
        // Samples RenderCount every 500 ms until two samples agree; count starts at -1 so at least
        // one sample is taken. Counts of 3, then 5, then 5 end the loop after two sleeps, once a
        // full half-second has passed with no render.
        for (var count = -1; count != page.RenderCount; Thread.Sleep(500))
            count = page.RenderCount;
    }

    static void Change(IRenderedComponent<App> page, string css, string value)
    {
        Settle(page);
        // Change raises the element's onchange event.
        page.Find(css).Change(value);
    }

    static void Input(IRenderedComponent<App> page, string css, string value)
    {
        Settle(page);
        // Input raises oninput instead, for fields bound per keystroke.
        page.Find(css).Input(value);
    }

    static void Click(IRenderedComponent<App> page, string css)
    {
        Settle(page);
        page.Find(css).Click();
    }

    // The visible tab's index-th button of that text, once enabled.
    static void Press(IRenderedComponent<App> page, string text, int index = 0)
    {
        // Re-queried on each call, because a re-render replaces the element; ElementAt throws
        // while fewer matching buttons exist, which WaitForAssertion retries.
        AngleSharp.Dom.IElement Button() => page.FindAll(Panel + "button").Where(b => b.TextContent.Trim() == text).ElementAt(index);
        page.WaitForAssertion(() => Assert.False(Button().HasAttribute("disabled")), Wait);
        Settle(page);
        // The button is found again after settling, so the click reaches the latest render.
        Button().Click();
    }

    /// <summary>
    /// The first input wrapper whose button text equals the label supplies its input; the button is
    /// assumed present in every wrapper.
    /// </summary>
    static AngleSharp.Dom.IElement Amount(IRenderedComponent<App> page, string label) =>
        page.FindAll(Panel + "div.input-wrapper").First(d => d.QuerySelector("button")!.TextContent == label).QuerySelector("input");

    /// <summary>
    /// The name must be followed by "(", so "mint" does not also match "mintForReward(...)";
    /// transactions without a function are skipped. Matches keep the host's recorded order.
    /// </summary>
    static JObject[] Sent(AppTestContext app, string function) =>
        app.Transactions().Cast<JObject>().Where(t => ((string)t["function"])?.StartsWith(function + "(") == true).ToArray();

    /// <summary>
    /// All argument values in their recorded order, as strings.
    /// </summary>
    static IEnumerable<string> Args(JObject transaction) =>
        ((JObject)transaction["arguments"]).Properties().Select(p => p.Value.ToString());

    /// <summary>
    /// Lowercases the two addresses and leaves the amount unchanged.
    /// </summary>
    static (string, string, string) Lower((string, string, string) t) => (t.Item1.ToLower(), t.Item2.ToLower(), t.Item3);

    /// <summary>
    /// The app's AppState singleton, read for the flags set by key validation and reset.
    /// </summary>
    static Services.AppState State(AppTestContext app) => (Services.AppState)app.Services.GetService(typeof(Services.AppState));
}
