/*
 * Covers the leaderboard, clans, bonus and referral pages by rendering the App against the seeded
 * host. It then reads buttons and leaderboard cells through the helpers at the bottom. Game
 * actions are checked as recorded transactions: function signature, target contract and named
 * arguments. Clan and bonus actions are checked as API requests with method, path, user address
 * and body. Most tests run as the default account; those that need another role pass Seed.Owner or
 * Seed.Newcomer to AppTestContext.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests;

/// Leaderboard, clans, bonus and referral program.
public class SocialTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Contract addresses that the recorded transactions must target; they are compared ignoring
    /// case.
    /// </summary>
    private const string Game = "0xcc00000000000000000000000000000000000005";
    private const string Staking = "0xcc00000000000000000000000000000000000003";

    [Fact]
    public void LeaderboardShowsTheCurrentRoundsMonthlyWeeklyAndOverallBoardsWithNames()
    {
        using var app = new AppTestContext();
        var page = app.Open("/leaderboard");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Round 3", page.Markup);
            Assert.Equal(new[] { "Player One", "The Owner" }, Names(page));
            // The first board shows the current round, with Player One first at 270.
            Assert.Equal("270", Values(page)[0]);
        }, Wait);

        Button(page, "Weekly").Click();
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Week 2", page.Markup);
            Assert.Equal(new[] { "Player One" }, Names(page));
            // The weekly board lists only Player One, at 60.
            Assert.Equal("60", Values(page)[0]);
        }, Wait);

        Button(page, "Overall").Click();
        page.WaitForAssertion(() =>
        {
            Assert.Equal(new[] { "Player One" }, Names(page));
            Assert.Equal("100", Values(page)[0]);
        }, Wait);
    }

    [Fact]
    public void LeaderboardClaimsTheSeasonRewardWithTheMerkleProof()
    {
        using var app = new AppTestContext();
        var page = app.Open("/leaderboard");
        // The claim button is enabled only once the reward and its proof are loaded, so the test
        // waits for that first.
        page.WaitForAssertion(() => Assert.False(Button(page, "claim").HasAttribute("disabled")), Wait);

        Button(page, "claim").Click();

        page.WaitForAssertion(() =>
        {
            var tx = Assert.Single(app.Transactions());
            Assert.Equal("claimCGoldReward(uint256,uint16,bytes32[])", (string)tx["function"]);
            Assert.Equal(Game, (string)tx["to"], ignoreCase: true);
            // The reward of 200 is claimed for the previous round, 2, with a single proof hash.
            Assert.Equal("200", tx["arguments"]!["CrimerReward"]!.ToString());
            Assert.Equal("2", tx["arguments"]!["PreviousRoundNumber"]!.ToString());
            Assert.Equal(new[] { "0x165365ed5ea8c47264a17a092f987122238c071a71bca728a8c3614fe59c4fb7" },
                tx["arguments"]!["CrimerdMerkleTreeProofs"]!.Select(p => p.ToString()));
        }, Wait);
    }

    [Fact]
    public void LeaderboardUnstakesAllStakedCrimeWithoutFeeAfterTheCooldown()
    {
        using var app = new AppTestContext();
        var page = app.Open("/leaderboard");
        page.WaitForAssertion(() => Assert.False(Button(page, "unstake CRIME").HasAttribute("disabled")), Wait);

        Button(page, "unstake CRIME").Click();

        page.WaitForAssertion(() =>
        {
            var tx = Assert.Single(app.Transactions());
            Assert.Equal("unstakeWithoutFee(uint256)", (string)tx["function"]);
            Assert.Equal(Staking, (string)tx["to"], ignoreCase: true);
            // 100000000000000000000 is 100 × 10^18, so all 100 staked CRIME at 18 decimals.
            Assert.Equal("100000000000000000000", tx["arguments"]!["Amount"]!.ToString());
        }, Wait);
    }

    [Fact]
    public void ClanLeaderKicksAMemberHandsOverTheLeadAndDeletesTheClan()
    {
        using var app = new AppTestContext();
        var page = app.Open("/clans/my");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Clan ID: 1", page.Markup);
            Assert.Contains("Clan role: Leader", page.Markup);
            Assert.Contains("Members: 2/10", page.Markup);
        }, Wait);

        // Each click waits for the request count to reach 1, 2, then 3. This keeps the three
        // actions in order and separate.
        foreach (var (button, count) in new[] { ("Kick", 1), ("New leader", 2), ("Delete", 3) })
        {
            page.InvokeAsync(() => Button(page, button).Click()).GetAwaiter().GetResult();
            page.WaitForAssertion(() => Assert.Equal(count, app.ApiRequests().Count), Wait);
        }

        var requests = app.ApiRequests();
        // Every request carries the leader's address, and both the kick and the lead change target
        // the owner.
        Assert.All(requests, r => Assert.Equal(Seed.Player, (string)r["userAddress"]));
        Assert.Equal(("DELETE", "Clans/my/kick"), ((string)requests[0]["method"], (string)requests[0]["path"]));
        Assert.Equal(Seed.Owner, (string)requests[0]["body"]!["ClanMemberAddress"]);
        Assert.Equal(("PUT", "Clans/my/change-clan-leader/"), ((string)requests[1]["method"], (string)requests[1]["path"]));
        Assert.Equal(Seed.Owner, (string)requests[1]["body"]!["newClanLeaderAddress"]);
        Assert.Equal(("DELETE", "Clans/my/delete"), ((string)requests[2]["method"], (string)requests[2]["path"]));
    }

    [Fact]
    public void ClanMemberLeavesTheClan()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = app.Open("/clans/my");
        page.WaitForAssertion(() => Assert.Contains("Clan role: Member", page.Markup), Wait);

        Button(page, "Leave").Click();

        page.WaitForAssertion(() =>
        {
            var request = Assert.Single(app.ApiRequests());
            // The owner, as a member, leaves with one DELETE request.
            Assert.Equal(("DELETE", "Clans/my/leave", Seed.Owner),
                ((string)request["method"], (string)request["path"], (string)request["userAddress"]));
        }, Wait);
    }

    [Fact]
    public void NewcomerViewsAClanJoinsItAndCreatesOne()
    {
        using var app = new AppTestContext(Seed.Newcomer);
        var page = app.Open("/clans/1");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Members: 2/10", page.Markup);
            Assert.Contains(Seed.Player + " - Leader", page.Markup);
        }, Wait);

        Button(page, "Join").Click();
        // Joining makes the create button appear, and that click sends a second request.
        page.WaitForAssertion(() => Assert.Contains("Create you own clan", page.Markup), Wait);
        Button(page, "Create you own clan").Click();

        page.WaitForAssertion(() =>
        {
            var requests = app.ApiRequests();
            Assert.Equal(2, requests.Count);
            Assert.Equal(("POST", "Clans/1/join"), ((string)requests[0]["method"], (string)requests[0]["path"]));
            Assert.Equal(("POST", "Clans/my/create"), ((string)requests[1]["method"], (string)requests[1]["path"]));
            Assert.All(requests, r => Assert.Equal(Seed.Newcomer, (string)r["userAddress"]));
        }, Wait);
    }

    [Fact]
    public void BonusRedeemsAKeyForTheConnectedAddress()
    {
        using var app = new AppTestContext();
        var page = app.Open("/bonus");
        // The wait ends when the code input exists; Find throws until then.
        page.WaitForAssertion(() => page.Find("input[placeholder='Fill your code here']"), Wait);

        page.Find("input[placeholder='Fill your code here']").Change("BONUS-1111");
        Button(page, "Claim").Click();

        page.WaitForAssertion(() => Assert.Contains("Success", page.Markup), Wait);
        // The body read back from this endpoint must carry the typed key and the connected
        // address.
        var body = app.Api("Bonus/SendBonus");
        Assert.Equal("BONUS-1111", (string)body["Key"]);
        Assert.Equal(Seed.Player, (string)body["Address"]);
    }

    [Fact]
    public void BonusShowsTheApisRefusalOfAnUnknownKey()
    {
        using var app = new AppTestContext();
        var page = app.Open("/bonus");
        page.WaitForAssertion(() => page.Find("input[placeholder='Fill your code here']"), Wait);

        page.Find("input[placeholder='Fill your code here']").Change("NOPE-0000");
        Button(page, "Claim").Click();

        page.WaitForAssertion(() => Assert.Contains("Bonus key not found", page.Markup), Wait);
        // An unknown key shows the API's refusal and no success text.
        Assert.DoesNotContain("Success", page.Markup);
    }

    [Fact]
    public void ReferralProgramShowsTheLinkCopiesItAndListsReferralsAndTotals()
    {
        using var app = new AppTestContext();
        var page = app.Open("/dashboard/referralProgram");
        // Built like the referral link: the account hex without "0x", as bytes, Base64Url-encoded
        // after the site's /referral/ path.
        var link = "http://localhost/referral/" + WebEncoders.Base64UrlEncode(Convert.FromHexString(Seed.Player[2..]));
        page.WaitForAssertion(() =>
        {
            Assert.Contains(link, page.Find(".my-referrals-link-text").TextContent);
            Assert.Contains("Join The Game", page.Markup);
            Assert.Contains("By Secret Link", page.Markup);
            // Four totals, trimmed, in the order they appear.
            Assert.Equal(new[] { "1", "1", "1,000", "500" }, page.FindAll(".total-box-info .value").Select(v => v.TextContent.Trim()));
        }, Wait);

        // The copy handler sits on the element around the link text, so the parent is clicked.
        page.InvokeAsync(() => page.Find(".my-referrals-link-text").ParentElement!.Click()).GetAwaiter().GetResult();

        page.WaitForAssertion(() => Assert.Contains(app.Wallet.Calls,
            c => c.Identifier == "navigator.clipboard.writeText" && (string)c.Args[0] == link), Wait);
    }

    [Fact]
    public void ReferralProgramTellsTheOwnerItIsNotForThem()
    {
        using var app = new AppTestContext(Seed.Owner);
        var page = app.Open("/dashboard/referralProgram");
        page.WaitForAssertion(() => Assert.Contains("Owner cannot use this page", page.Markup), Wait);
    }

    /// <summary>
    /// Picks the first button whose trimmed text equals the given text exactly; First throws if
    /// there is none.
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Trim() == text);

    /// <summary>
    /// Names and Values read the leaderboard rows in display order, trimmed.
    /// </summary>
    private static string[] Names(IRenderedComponent<App> page) =>
        page.FindAll(".leaderboard-body__link").Select(n => n.TextContent.Trim()).ToArray();

    private static string[] Values(IRenderedComponent<App> page) =>
        page.FindAll(".leaderboard-body__value").Select(n => n.TextContent.Trim()).ToArray();
}
