/*
 * Drives the dashboard's balance tabs as a player against a live local game host and checks the
 * transactions they send. Each test opens a tab's address, waits for the seeded balances to
 * render, and then types and presses through Type and Press. Both helpers do their find and their
 * event inside one dispatcher call, because the page re-renders on its own. Results are read from
 * the host's recorded transactions, whose amounts are in base units: two decimals for CCASH and
 * eighteen for CRIME, as the asserted numbers show.
 */
using System.Globalization;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Nethereum.ABI;
using Xunit;

namespace Client.Tests;

/// Dashboard > Balance: the bank, wallet, CRIME staking, CCASH staking and LP pool tabs.
public class BalanceTests
{
    /// <summary>
    /// Upper bound for each WaitForAssertion, since balances arrive through the host.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public void BankTabMovesCashBothWaysUntilTheDaysTransactionsAreUsed()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/balance/Bank");
        // Bank shows 5,000 and cash 1,200 CCASH; "(3)" is the count of bank moves left today,
        // which falls with each move below.
        page.WaitForAssertion(() => Assert.Contains("5,000 CCASH", page.Markup), Wait);
        Assert.Contains("1,200 CCASH", page.Markup);
        page.WaitForAssertion(() => Assert.Contains("(3)", page.Markup), Wait);

        // Input 1 is the amount to move to the bank, input 0 the amount to move to cash.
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
        // 150.25 CCASH at two decimals is 15025.
        Assert.Equal("15025", txs[0]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("moveToCash(uint256)", txs[1]["function"]);
        Assert.Equal("4000", txs[1]["arguments"]!["Amount"]!.ToString());

        Type(page, 0, "1");
        // With no moves left, both buttons stay disabled and no fourth transaction is sent.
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
        // 5000.01 exceeds the 5,000 bank balance, while exactly 5000 is allowed.
        Assert.True(Button(page, "move to cash").HasAttribute("disabled"));
        Type(page, 0, "5000");
        Assert.False(Button(page, "move to cash").HasAttribute("disabled"));
        Assert.Empty(app.Transactions());

        // The percent buttons take their part of the bank balance, not of the amount already in the box.
        foreach (var percent in new[] { "50%", "25%" })
            page.InvokeAsync(() => page.FindAll("span[type=button]").First(s => s.TextContent.Trim() == percent).Click()).GetAwaiter().GetResult();
        // 50% and then 25% of the 5,000 bank balance leaves 1250 in the box, not 25% of the 2500
        // set by the first click.
        Assert.Equal(1250m, decimal.Parse(page.FindAll("input[type=number]")[0].GetAttribute("value")!, CultureInfo.InvariantCulture));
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
        // A deposit from the wallet sends two transactions: an approve on the CCASH token, then
        // the deposit.
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);
        // The bank grows from 5,000 to 5,120.5 once the deposit lands.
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
        // 300 CCASH is 30000 at two decimals.
        Assert.Equal("30000", txs[2]["arguments"]!["Amount"]!.ToString());
    }

    [Fact]
    public void CrimeStakingTabShowsTiersAndStakesAndUnstakesByTheCooldown()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/balance/StakingCrime");
        page.WaitForAssertion(() => Assert.Equal("2", Value(page, "Tier level")), Wait);
        Assert.Equal("5 %", Value(page, "Farming Boost"));
        Assert.Equal("5 %", Value(page, "Discount in game assets"));
        Assert.Contains("1,000 CRIME", page.Markup);
        Assert.Equal("Tier 1", page.Find("div.tier").TextContent);
        // The right arrow moves the tier display from Tier 1 to Tier 2.
        page.InvokeAsync(() => page.Find("div.triangle-right-active").Click()).GetAwaiter().GetResult();
        Assert.Equal("Tier 2", page.Find("div.tier").TextContent);
        Assert.Contains("Staking 100 Crime", page.Markup);
        Assert.Contains("Time to unstake", page.Markup);

        // The player staked long ago: the cooldown is over, no fee.
        Type(page, 1, "40");
        // 40 CRIME at eighteen decimals is 40 × 10^18.
        Press(page, "unstake");
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        // Staking restarts the cooldown: the next unstake pays the fee.
        Type(page, 0, "50.5");
        Press(page, "stake");
        // Staking sends an approve followed by the stake, so the count reaches 3.
        page.WaitForAssertion(() => Assert.Equal(3, app.Transactions().Count), Wait);
        // The countdown is back, showing the cooldown has restarted.
        page.WaitForAssertion(() => Assert.Contains("DAY / HOUR / MINUTE / SECOND", page.Markup), Wait);
        Type(page, 1, "10");
        Press(page, "unstake");
        page.WaitForAssertion(() => Assert.Equal(4, app.Transactions().Count), Wait);

        var txs = app.Transactions();
        Assert.Equal("unstakeWithoutFee(uint256)", txs[0]["function"]);
        Assert.Equal("40000000000000000000", txs[0]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("approve(address,uint256)", txs[1]["function"]);
        Assert.Equal("0xcc00000000000000000000000000000000000002", txs[1]["to"]);
        // The staking approval is for the maximum uint256, not for the staked amount.
        Assert.Equal(IntType.MAX_UINT256_VALUE.ToString(), txs[1]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("stake(uint256)", txs[2]["function"]);
        Assert.Equal("50500000000000000000", txs[2]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("unstakeWithFee(uint256)", txs[3]["function"]);
        Assert.Equal("10000000000000000000", txs[3]["arguments"]!["Amount"]!.ToString());
    }

    [Fact]
    public void CCashStakingTabReachedFromHomeAndNavBarStakesBankCash()
    {
        using var app = new AppTestContext();
        var page = app.Open("/");
        page.WaitForAssertion(() => Assert.Contains("Farm", page.Markup), Wait);
        Assert.Contains("Welcome", page.Markup);
        var links = page.FindAll("a").Select(a => (a.GetAttribute("href") ?? "").TrimStart('/'))
            .Where(href => href.StartsWith("dashboard/balance/Staking")).ToList();
        // The CCASH staking tab is linked twice, from the home page and from the navbar.
        Assert.Equal(2, links.Count(href => href == "dashboard/balance/StakingCrimeCash")); // home page and navbar
        // No staking link may contain "DorteVik".
        Assert.DoesNotContain(links, href => href.Contains("DorteVik"));

        // Navigating inside the dispatcher keeps the same rendered App, as a link click would.
        page.InvokeAsync(() => app.Services.GetRequiredService<NavigationManager>().NavigateTo("/dashboard/balance/StakingCrimeCash"))
            .GetAwaiter().GetResult();
        page.WaitForAssertion(() => Assert.Equal("1,000 CCASH", Value(page, "personal locked")), Wait);
        Assert.Equal("100 %", Value(page, "APY"));
        Assert.Equal("25,000 CCASH", Value(page, "total locked"));
        Assert.Contains("5,000 CCASH", page.Markup); // bank cash to stake

        Type(page, 0, "1234.56");
        Press(page, "stake ccash");
        page.WaitForAssertion(() => Assert.Single(app.Transactions()), Wait);
        var tx = app.Transactions()[0];
        Assert.Equal("stakeCash(uint256,uint256)", tx["function"]);
        Assert.Equal("0xcc00000000000000000000000000000000000006", tx["to"]);
        // 1234.56 CCASH is 123456 at two decimals, staked into pool 0.
        Assert.Equal("123456", tx["arguments"]!["Amount"]!.ToString());
        Assert.Equal("0", tx["arguments"]!["PoolIndex"]!.ToString());
    }

    [Fact]
    public void PoolTabShowsThePoolApprovesAndStakesLpAndAddsLiquidityThroughTheRouter()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/balance/Bank");
        // Retried until the pool's tab button exists, since the pools load after the bank tab.
        page.WaitForAssertion(() => Press(page, "USD Coin LP"), Wait);
        Assert.EndsWith("/dashboard/balance/pool/1", app.Services.GetRequiredService<NavigationManager>().Uri);
        // Back to the tab and Forward to the pool again: one tab highlighted each time.
        foreach (var (uri, tab) in new[] { ("/dashboard/balance/Bank", "Bank"), ("/dashboard/balance/pool/1", "USD Coin LP") })
        {
            page.InvokeAsync(() => app.Services.GetRequiredService<NavigationManager>().NavigateTo(uri)).GetAwaiter().GetResult();
            // Exactly one active tab, and it is the one matching the address.
            page.WaitForAssertion(() => Assert.Equal(new[] { tab }, page.FindAll(".btn-group button.active").Select(b => b.TextContent.Trim())), Wait);
        }
        // The pool's own address opens the pool, as on a reload.
        page = app.Open("/dashboard/balance/pool/1");
        page.WaitForAssertion(() => Assert.Equal("1 CCASH", Value(page, "APY")), Wait);
        Assert.Equal("0 USD", Value(page, "USDC"));
        Assert.Equal("5", Value(page, "staking users"));
        // Large raw LP amounts are shown unscaled, in the token's smallest units.
        Assert.Equal("40,000,000,000,000,000,000 USDC", Value(page, "total locked"));
        Assert.Equal("10,000,000,000,000,000,000", Value(page, "balance"));

        // Approve, then stake the typed LP amount (in the token's smallest units, as the balance shows it).
        Press(page, "add liquidity");
        Type(page, 0, "4000000000000000000");
        // The scope restricts the search to the modal's buttons, because the page has buttons with
        // the same text.
        Press(page, "approve", ".input-modal");
        // Retried until the modal's stake button can be found and clicked after the approval.
        page.WaitForAssertion(() => Press(page, "add liquidity", ".input-modal"), Wait);
        page.WaitForAssertion(() => Assert.Equal(2, app.Transactions().Count), Wait);
        var txs = app.Transactions();
        Assert.Equal("approve(address,uint256)", txs[0]["function"]);
        Assert.Equal("0xcc00000000000000000000000000000000000016", txs[0]["to"]);
        Assert.Equal("0xcc00000000000000000000000000000000000006", txs[0]["arguments"]!["Spender"]!.ToString().ToLowerInvariant());
        Assert.Equal("stakeLp(uint256,uint256)", txs[1]["function"]);
        Assert.Equal("4000000000000000000", txs[1]["arguments"]!["Amount"]!.ToString());
        Assert.Equal("1", txs[1]["arguments"]!["PoolIndex"]!.ToString());

        // Add liquidity CCASH + USDC at the pair's ratio, then add the LP token to the wallet.
        Press(page, "create lp token");
        page.WaitForAssertion(() => Assert.Contains("you have to pay", page.Markup), Wait);
        Type(page, 0, "25");
        Press(page, "create", ".add-liquidity-modal");
        page.WaitForAssertion(() => Assert.Contains("Pair LP token address", page.Markup), Wait);
        Assert.Contains("0xcc00000000000000000000000000000000000016", page.Markup.ToLowerInvariant());
        var add = app.Transactions()[2];
        Assert.Equal("addLiquidity(address,address,uint256,uint256,uint256,uint256,address,uint256)", add["function"]);
        Assert.Equal("0xcc00000000000000000000000000000000000012", add["to"]);
        // 25 CCASH is 2500; at the pair's 1 000 000 : 2 000 ratio it needs 0.05 USDC, sent as
        // 50000.
        Assert.Equal("2500", add["arguments"]!["AmountADesired"]!.ToString());
        Assert.Equal("50000", add["arguments"]!["AmountBDesired"]!.ToString());
        Press(page, "Add to wallet");
        page.WaitForAssertion(() => Assert.True(app.Wallet.Called("WalletService.addTokenToWallet")), Wait);
        var call = app.Wallet.Calls.Single(c => c.Identifier == "WalletService.addTokenToWallet");
        Assert.Equal("0xcc00000000000000000000000000000000000016", call.Args[0].ToString()!.ToLowerInvariant());
        // The wallet is asked to add the pair's LP token under the symbol "CCA-USD LP".
        Assert.Equal("CCA-USD LP", call.Args[1]);

        // The CCASH/USDC pair cannot be read: the price comes through the router instead.
        app.Configuration["PairTradingCrimeCashUSDC"] = "0xcc000000000000000000000000000000000000ff";
        page = app.Open("/dashboard/balance/pool/1");
        page.WaitForAssertion(() => Assert.Equal("2.5 USD", Value(page, "USDC")), Wait);
    }

    /// <summary>
    /// A value row's first child holds the label and its second child the value.
    /// </summary>
    private static string Value(IRenderedComponent<App> page, string label) =>
        page.FindAll("div.border_bottom").First(row => row.FirstElementChild!.TextContent.Trim() == label)
            .Children[1].TextContent.Trim();

    // Found and used in one step: the page re-renders on its own (timers, state changes).
    private static void Type(IRenderedComponent<App> page, int input, string value) =>
        page.InvokeAsync(() => page.FindAll("input[type=number]")[input].Input(value)).GetAwaiter().GetResult();

    /// <summary>
    /// Found and clicked in one dispatcher call, as Type does; First throws when no button matches,
    /// which callers inside WaitForAssertion retry.
    /// </summary>
    private static void Press(IRenderedComponent<App> page, string text, string scope = null) =>
        page.InvokeAsync(() => Button(page, text, scope).Click()).GetAwaiter().GetResult();

    /// <summary>
    /// Button text is matched trimmed and case-insensitively, so "approve" also matches "Approve".
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string text, string scope = null) =>
        page.FindAll(scope == null ? "button" : scope + " button").First(b => string.Equals(b.TextContent.Trim(), text, StringComparison.OrdinalIgnoreCase));
}
