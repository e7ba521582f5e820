using AngleSharp.Dom;
using Bunit;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests;

/// Dashboard > Balance: the bank, wallet, CRIME staking, CCASH staking and LP pool tabs (issue 15).
public class BalanceTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public void BankTabMovesCashBothWaysUntilTheDaysTransactionsAreUsed()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/balance/Bank");
        page.WaitForAssertion(() => Assert.Contains("5,000 CCASH", page.Markup), Wait);
        Assert.Contains("1,200 CCASH", page.Markup);
        page.WaitForAssertion(() => Assert.Contains("(3)", page.Markup), Wait);

        Type(page, 1, "150.25");
        Press(page, "move to bank");
        page.WaitForAssertion(() => Assert.Contains("(2)", page.Markup), Wait);
        Type(page, 0, "40");
        Press(page, "move to cash");
        page.WaitForAssertion(() => Assert.Contains("(1)", page.Markup), Wait);
        Type(page, 0, "1");
        Press(page, "move to cash");
        page.WaitForAssertion(() => Assert.Contains("(0)", page.Markup), Wait);

        var txs = app.Transactions();
        Assert.Equal("moveToBank(uint256)", txs[0]["function"]);
        Assert.Equal("15025", txs[0]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("moveToCash(uint256)", txs[1]["function"]);
        Assert.Equal("4000", txs[1]["arguments"]!["Amount"]!.ToString());

        Type(page, 0, "1");
        Assert.True(Button(page, "move to cash").HasAttribute("disabled"));
        Type(page, 1, "1");
        Assert.True(Button(page, "move to bank").HasAttribute("disabled"));
        Assert.Equal(3, app.Transactions().Count);
    }

    [Fact]
    public void BankTabRefusesAnAmountOverTheBalance()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/balance/Bank");
        page.WaitForAssertion(() => Assert.Contains("5,000 CCASH", page.Markup), Wait);
        page.WaitForAssertion(() => Assert.Contains("(3)", page.Markup), Wait);

        Type(page, 0, "5000.01");
        Assert.True(Button(page, "move to cash").HasAttribute("disabled"));
        Type(page, 0, "5000");
        Assert.False(Button(page, "move to cash").HasAttribute("disabled"));
        Assert.Empty(app.Transactions());
    }

    [Fact]
    public void WalletTabApprovesAndDepositsWalletCashThenWithdrawsToTheWallet()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/balance/Wallet");
        page.WaitForAssertion(() => Assert.Contains("25,000 CCASH", page.Markup), Wait);
        Assert.Contains("5,000 CCASH", page.Markup);

        Type(page, 1, "120.5");
        Press(page, "move to bank");
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);
        page.WaitForAssertion(() => Assert.Contains("5,120.5 CCASH", page.Markup), Wait);
        Type(page, 0, "300");
        Press(page, "move to wallet");
        page.WaitForAssertion(() => Assert.Equal(3, app.Transactions().Count), Wait);

        var txs = app.Transactions();
        Assert.Equal("approve(address,uint256)", txs[0]["function"]);
        Assert.Equal("0xcc00000000000000000000000000000000000014", txs[0]["to"]);
        Assert.Equal("0xcc00000000000000000000000000000000000007", txs[0]["arguments"]!["Spender"]!.ToString().ToLowerInvariant());
        Assert.Equal("depositTokenInGame(uint256)", txs[1]["function"]);
        Assert.Equal("12050", txs[1]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("withdrawTokenFromGame(uint256)", txs[2]["function"]);
        Assert.Equal("30000", txs[2]["arguments"]!["Amount"]!.ToString());
    }

    // Found and used in one step: the page re-renders on its own (timers, state changes).
    private static void Type(IRenderedComponent<App> page, int input, string value) =>
        page.InvokeAsync(() => page.FindAll("input[type=number]")[input].Input(value)).GetAwaiter().GetResult();

    private static void Press(IRenderedComponent<App> page, string text) =>
        page.InvokeAsync(() => Button(page, text).Click()).GetAwaiter().GetResult();

    private static IElement Button(IRenderedComponent<App> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Contains(text, StringComparison.OrdinalIgnoreCase));
}
