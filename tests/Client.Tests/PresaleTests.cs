/*
 * Tests the two presale pages by rendering the App through bUnit against the seeded host. The
 * CCASH presale tests open /crimecashpresale and wait for its BUY button. They then check the
 * displayed windows, limits and progress, or type an amount and inspect the recorded transactions.
 * The CRIME presale test starts past the pause and claims. It verifies both the claim transaction
 * and the wallet call that adds the token. Addresses are compared case-insensitively against the
 * recorded transactions.
 */
using Bunit;
using Xunit;

namespace Client.Tests;

/// The CRIME presale (/crimepresale, past its pause in the seed) and the CCASH presale (/crimecashpresale, open from a day before the host's
/// start for two days).
public class PresaleTests
{
    /// <summary>
    /// Contract addresses as the tests expect them in the recorded transactions; they are only ever
    /// compared, ignoring case.
    /// </summary>
    private const string CrimeCashPresale = "0xcc00000000000000000000000000000000000015";
    private const string CrimeGoldPresale = "0xcc00000000000000000000000000000000000004";
    private const string UsdToken = "0xcc00000000000000000000000000000000000011";

    /// <summary>
    /// Returns once the BUY button is rendered, which these tests take as the page having read the
    /// presale state.
    /// </summary>
    private static IRenderedComponent<App> OpenCCashPresale(AppTestContext app)
    {
        var page = app.Open("/crimecashpresale");
        page.WaitForAssertion(() => Assert.Contains("BUY", page.Find("button.ido-btn").TextContent), TimeSpan.FromSeconds(20));
        return page;
    }

    [Fact]
    public void CCashPresaleShowsSupplyWindowsLimitsAndTheUsersTokens()
    {
        using var app = new AppTestContext();
        var page = OpenCCashPresale(app);

        Assert.Contains("All users are able to buy", page.Markup);
        Assert.Contains("ENDS IN", page.Markup);
        Assert.Contains("CLAIM AVAILABLE IN", page.Markup);
        Assert.Contains("Min. 10 USDC - Max 1000 USDC", page.Markup);
        var progress = page.Find(".ido-progress-bar").TextContent;
        // 1250 raised out of a 50000 cap is 1250 / 50000 = 2.5%, shown with two decimals.
        Assert.Contains("2.50%", progress);
        Assert.Contains("1250.00/50000.00 USDC", progress);

        // Opens the investment view that lists what the seeded player already bought.
        page.FindAll("button.btn-border-orange").Single(b => b.TextContent.Contains("Your investment")).Click();
        page.WaitForAssertion(() => Assert.Contains("Expected claim amount", page.Markup));
        var bought = page.Find(".ido-table .ido-table-row:nth-child(2)").TextContent;
        // The row's text is split on newlines, dropping empty pieces, which yields four cells:
        // currency and amount paid, then token and amount expected.
        Assert.Equal(new[] { "USDC", "0.25", "CCASH", "5" }, bought.Split('\n', StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void BuyingCCashApprovesTheStableCoinAndPaysTheTypedAmount()
    {
        using var app = new AppTestContext();
        var page = OpenCCashPresale(app);

        page.InvokeAsync(() => page.Find("input.crime-input").Input("25"));
        page.InvokeAsync(() => page.Find("button.ido-btn").Click());

        // The wait ends once the pay call appears; the approve is expected to come before it.
        page.WaitForAssertion(() => Assert.Contains(app.Transactions(), t => (string)t["function"] == "payWithToken(uint256)"),
            TimeSpan.FromSeconds(20));
        var transactions = app.Transactions();
        // Exactly two transactions: approve on the stable coin for the presale contract, then the
        // payment itself.
        Assert.Equal(2, transactions.Count);
        var approve = transactions[0];
        Assert.Equal("approve(address,uint256)", (string)approve["function"]);
        Assert.Equal(UsdToken, (string)approve["to"], ignoreCase: true);
        Assert.Equal(CrimeCashPresale, (string)approve["arguments"]["Spender"], ignoreCase: true);
        var pay = transactions[1];
        Assert.Equal(CrimeCashPresale, (string)pay["to"], ignoreCase: true);
        Assert.Equal(Seed.Player, (string)pay["from"], ignoreCase: true);
        // The typed 25 is sent as 25000000, which is 25 × 10^6, so the amount is scaled by six
        // decimal places.
        Assert.Equal("25000000", pay["arguments"]["StableCoinAmount"].ToString());
    }

    [Fact]
    public void AnAmountUnderTheMinimumIsRefusedOnThePage()
    {
        using var app = new AppTestContext();
        var page = OpenCCashPresale(app);

        page.InvokeAsync(() => page.Find("input.crime-input").Input("5"));
        page.InvokeAsync(() => page.Find("button.ido-btn").Click());

        // 5 is below the minimum of 10, so the page refuses it with a message.
        page.WaitForAssertion(() => Assert.Contains("is lower than minimal buying amount [10]", page.Markup), TimeSpan.FromSeconds(10));
        // The refusal happens before any transaction is sent.
        Assert.Empty(app.Transactions());
    }

    [Fact]
    public void AfterThePauseTheCrimeBuyerClaimsAndTheTokenIsAddedToTheWallet()
    {
        using var app = new AppTestContext();
        var page = app.Open("/crimepresale");
        page.WaitForAssertion(() => Assert.Contains("CLAIM EVERYTHING", page.Markup), TimeSpan.FromSeconds(20));
        Assert.Contains("Presale is finished", page.Markup);
        Assert.Contains("Claim is available", page.Markup);

        // The claim button is found by its text among the ido buttons.
        page.FindAll("button.ido-btn").Single(b => b.TextContent.Contains("CLAIM EVERYTHING")).Click();

        // Adding the token to the wallet follows the claim, so waiting for that call also covers
        // the transaction.
        page.WaitForAssertion(() => Assert.True(app.Wallet.Called("WalletService.addTokenToWallet")), TimeSpan.FromSeconds(20));
        var claim = Assert.Single(app.Transactions());
        Assert.Equal("claimAmount()", (string)claim["function"]);
        Assert.Equal(CrimeGoldPresale, (string)claim["to"], ignoreCase: true);
        var added = app.Wallet.Calls.Single(c => c.Identifier == "WalletService.addTokenToWallet").Args;
        // The wallet receives the token address, the symbol CRIME and 18 decimals, in that order.
        Assert.Equal("0xcc00000000000000000000000000000000000002", (string)added[0], ignoreCase: true);
        Assert.Equal("CRIME", added[1]);
        Assert.Equal(18, added[2]);
    }
}
