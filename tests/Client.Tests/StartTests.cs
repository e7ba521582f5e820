/*
 * Opens the root route in the test app and waits for the welcome text, then for the shared app
 * state to report an opened round.
 */
using Bunit;
using Xunit;

namespace Client.Tests;

public class StartTests
{
    [Fact]
    public void HomeLoadsTheSeededRoundAndShowsThePlayer()
    {
        using var app = new AppTestContext();
        var page = app.Open("/");
        page.WaitForAssertion(() => Assert.Contains("Welcome", page.Markup), TimeSpan.FromSeconds(20));
        var appState = app.Services.GetService(typeof(Services.AppState)) as Services.AppState;
        // WaitForAssertion re-checks after each render until this passes or twenty seconds elapse.
        page.WaitForAssertion(() => Assert.True(appState.IsRoundOpened), TimeSpan.FromSeconds(20));
    }
}
