/*
 * Opens the app, waits until the nav shows the referral icon as the sign that the crimer has
 * loaded, then clicks the icons in ul.no-see to open each modal. Assertions read the modal text
 * and the fake wallet's recorded calls, such as appScroll Disable and Enable and clipboard writes.
 * SendFromPlayer changes chain state partway through a test by posting eth_sendTransaction from
 * the player to the host's RPC endpoint, and the open info modal shows the change on a later tick.
 * The tooltip test opens the fortune wheel page instead, since only the state bars and tips button
 * are needed.
 */
using System.Text;
using Bunit;
using Domain.CrimerInfo.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Nethereum.Contracts;
using Nethereum.Hex.HexConvertors.Extensions;
using Newtonsoft.Json;
using Xunit;

namespace Client.Tests;

/// The nav icons' modals (info, reward list, referral invite) and the small shared components.
public class NavModalsTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// The target for SendFromPlayer below.
    /// </summary>
    private const string CrimerInfo = "0xcc00000000000000000000000000000000000008";

    [Fact]
    public void InfoModalShowsTheCrimerAndRefreshesWhileOpen()
    {
        using var app = new AppTestContext();
        var page = OpenWithCrimer(app, "/");

        page.Find("ul.no-see li.nav-info a").Click();

        page.WaitForAssertion(() => Assert.Contains("Attack: 150", page.Find(".info-modal-wrapper").TextContent), Wait);
        var modal = page.Find(".info-modal-wrapper");
        Assert.Contains("Defense: 120", modal.TextContent);
        Assert.Contains("In bank: (5,000)", modal.TextContent);
        Assert.Contains("In cash: (1,200)", modal.TextContent);
        // The time row carries text-red, like the timer in the user state bar.
        Assert.Contains("text-red", modal.QuerySelector(".row-time .text")!.ClassName);
        // Only the latest appScroll call matters: with the modal open, page scrolling must be left
        // disabled.
        Assert.Equal("appScroll.Disable", app.Wallet.Calls.Last(c => c.Identifier.StartsWith("appScroll")).Identifier);

        // The crimer changes on the chain while the modal is open: the next tick shows it.
        SendFromPlayer(app, CrimerInfo, new CreateNewCrimerFunction().GetCallData().ToHex(true));
        page.WaitForAssertion(() => Assert.Contains("In cash: (1,000)", page.Find(".info-modal-wrapper").TextContent), Wait);
        Assert.Contains("Attack: 10", page.Find(".info-modal-wrapper").TextContent);

        page.Find(".info-modal-button").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".info-modal-wrapper")), Wait);
        Assert.Equal("appScroll.Enable", app.Wallet.Calls.Last(c => c.Identifier.StartsWith("appScroll")).Identifier);

        // Closed, the modal reads no more: opened and closed twice again, a tick reads as much as before.
        var readsPerTick = app.GameReadsPerTick();
        for (var i = 0; i < 2; i++)
        {
            page.Find("ul.no-see li.nav-info a").Click();
            // The close button appears only after the modal renders, so its click is retried.
            page.WaitForAssertion(() => page.Find(".info-modal-button").Click(), Wait);
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".info-modal-wrapper")), Wait);
        }
        // An unchanged count shows that each closed modal stopped its reads.
        Assert.Equal(readsPerTick, app.GameReadsPerTick());
    }

    [Fact]
    public void RewardListLeadsFromTheBlinkingCupToThePoolReward()
    {
        using var app = new AppTestContext();
        var page = OpenWithCrimer(app, "/");
        // The test waits for blink_me on the cup before clicking, which marks a reward as
        // available.
        page.WaitForAssertion(() => Assert.Contains("blink_me", page.Find("ul.no-see li.nav-reward img").ClassName), Wait);

        page.Find("ul.no-see li.nav-reward a").Click();

        // Four entries are expected: the first two clickable and the rest marked disabled.
        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll(".reward-list-modal-text").Count), Wait);
        var entries = page.FindAll(".reward-list-modal-text");
        Assert.Equal("season reward", entries[0].TextContent.Trim());
        Assert.DoesNotContain("disabled", entries[0].ClassName);
        Assert.Equal("crimecash stacking Reward", entries[1].TextContent.Trim());
        Assert.DoesNotContain("disabled", entries[1].ClassName);
        Assert.All(entries.Skip(2), e => Assert.Contains("disabled", e.ClassName));

        // Clicking the staking entry must both navigate to the reward page for pool 0 and close
        // the modal.
        entries[1].Click();
        var navigation = app.Services.GetService(typeof(NavigationManager)) as NavigationManager;
        page.WaitForAssertion(() =>
        {
            Assert.EndsWith("/dashboard/reward/0", navigation!.Uri);
            Assert.Empty(page.FindAll(".reward-list-modal-content"));
        }, Wait);
    }

    [Fact]
    public void ReferralInviteShowsTheLinkAndCopiesIt()
    {
        using var app = new AppTestContext();
        var page = OpenWithCrimer(app, "/");

        page.Find("ul.no-see li.nav-referral a").Click();

        // The link is built by stripping 0x from the player address, decoding the hex to bytes and
        // Base64Url-encoding them after localhost/referral/.
        var expected = "http://localhost/referral/" + WebEncoders.Base64UrlEncode(Convert.FromHexString(Seed.Player[2..]));
        page.WaitForAssertion(() => Assert.Equal(expected, page.Find(".referral-invite-modal-link").TextContent.Trim()), Wait);
        Assert.Contains("Click To Copy", page.Find(".referral-invite-modal .tooltip-wrapper").TextContent);

        page.Find(".referral-invite-modal-link").Click();
        // After the click, the clipboard-check icon shows the copy happened.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".referral-invite-modal-link .bi-clipboard-check")), Wait);
        // The latest writeText call must carry exactly the link shown.
        var copy = app.Wallet.Calls.Last(c => c.Identifier == "navigator.clipboard.writeText");
        Assert.Equal(expected, copy.Args[0]);
    }

    [Fact]
    public void TooltipsAndTipsButtonShowTheirText()
    {
        using var app = new AppTestContext();
        var page = app.Open("/fortune-wheel");
        // The swiper init call marks the fortune wheel page as rendered before the bars are read.
        page.WaitForAssertion(() => Assert.True(app.Wallet.Called("CommonSwiper.InitializeSwiper")), Wait);

        var tooltips = page.FindAll(".game-state-bar .tooltip-wrapper").Select(t => t.TextContent).ToList();
        Assert.Contains(tooltips, t => t.Contains("Protection Time"));
        Assert.Contains(tooltips, t => t.Contains("Attack: 150") && t.Contains("Defense: 120"));

        // Of the btn-tips buttons, the one whose text contains Tips is clicked.
        page.FindAll("button.btn-tips").First(b => b.TextContent.Contains("Tips")).Click();

        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".modal-tips")), Wait);
        var tips = page.Find(".modal-tips");
        Assert.Equal("attack & defense", tips.QuerySelector(".modal-title")!.TextContent);
        Assert.Contains("Price to spin NFT weapons is 0.1% of circulating liquidity.",
            tips.QuerySelectorAll("li").Select(li => li.TextContent));
        // The tips modal disables page scrolling too.
        Assert.True(app.Wallet.Called("appScroll.Disable"));
    }

    /// <summary>
    /// Returns only once the nav-referral item exists, so callers can click the nav icons at once.
    /// </summary>
    private static IRenderedComponent<App> OpenWithCrimer(AppTestContext app, string path)
    {
        var page = app.Open(path);
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("ul.no-see li.nav-referral")), Wait);
        return page;
    }

    private static void SendFromPlayer(AppTestContext app, string to, string data)
    {
        var request = JsonConvert.SerializeObject(new
            { jsonrpc = "2.0", id = 1, method = "eth_sendTransaction", @params = new[] { new { from = Seed.Player, to, data } } });
        // EnsureSuccessStatusCode throws on an HTTP failure; the body of the RPC response is not
        // read.
        new HttpClient().PostAsync(app.HostUrl + "/rpc", new StringContent(request, Encoding.UTF8, "application/json"))
            .GetAwaiter().GetResult().EnsureSuccessStatusCode();
    }
}
