/*
 * Wraps fixed calls to the page's JavaScript Landing object, which reset scroll positions and
 * toggle the windows of multi-step guides. No method passes arguments, and each returns the
 * interop ValueTask. Awaiting that ValueTask is how a missing or failing JavaScript function
 * surfaces as a JSException.
 */
using Microsoft.JSInterop;
using System.Numerics;
using System.Threading.Tasks;

namespace Client.Services
{
    public class LandingService
    {
        private readonly IJSRuntime _js;

        public LandingService(IJSRuntime js)
        {
            _js = js;
        }

        #region GetStarted_1

        /// <summary>
        /// The C# names spell the group and page as words, while the JavaScript names use
        /// _group_page suffixes. For example, ToggleWindowGetStartedFirstPage calls
        /// ToggleWindowGetStarted_1_1. Renaming either side breaks the link only at run time.
        /// </summary>
        public ValueTask ResetScrollGetStartedFirst() => _js.InvokeVoidAsync("Landing.ResetScrollGetStarted_1");
        public ValueTask ToggleWindowGetStartedFirstPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_1_1");
        public ValueTask ToggleWindowGetStartedSecondPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_1_2");

        #endregion

        #region GetStarted_2

        /// <summary>
        /// Group 2 has five pages, _2_1 to _2_5, each with its own method. Adding a page needs both
        /// a method here and a matching JavaScript function.
        /// </summary>
        public ValueTask ResetScrollGetStartedSecond() => _js.InvokeVoidAsync("Landing.ResetScrollGetStarted_2");
        public ValueTask ToggleWindowGetStartedSecondFirstPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_2_1");
        public ValueTask ToggleWindowGetStartedSecondSecondPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_2_2");
        public ValueTask ToggleWindowGetStartedSecondThirdPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_2_3");
        public ValueTask ToggleWindowGetStartedSecondFourthPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_2_4");
        public ValueTask ToggleWindowGetStartedSecondFifthPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_2_5");

        #endregion

        #region GetStarted_3

        /// <summary>
        /// Group 3 has a single window, _3_1, and no scroll reset.
        /// </summary>
        public ValueTask ToggleWindowGetStartedThird() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_3_1");

        #endregion

        #region GetStarted_4

        /// <summary>
        /// Group 4 again pairs one scroll reset with two page toggles.
        /// </summary>
        public ValueTask ResetScrollGetStartedFourth() => _js.InvokeVoidAsync("Landing.ResetScrollGetStarted_4");
        public ValueTask ToggleWindowGetStartedFourthFirstPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_4_1");
        public ValueTask ToggleWindowGetStartedFourthSecondPage() => _js.InvokeVoidAsync("Landing.ToggleWindowGetStarted_4_2");

        #endregion

        #region ConnectMetamaskToFantom

        /// <summary>
        /// This region has only two toggles, suffixed _1 and _2, and no reset call.
        /// </summary>
        public ValueTask ToggleConnectMetamaskToFantomFirst() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToFantom_1");
        public ValueTask ToggleConnectMetamaskToFantomSecond() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToFantom_2");

        #endregion

        #region ConnectMetamaskToCrimeCash_1

        /// <summary>
        /// In this region the names put the page before its number, so FirstPageSecond maps to
        /// _1_2.
        /// </summary>
        public ValueTask ResetConnectMetamaskToCrimeCashFirst() => _js.InvokeVoidAsync("Landing.ResetConnectMetamaskToCrimeCash_1");
        public ValueTask ToggleConnectMetamaskToCrimeCashFirstPageFirst() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToCrimeCash_1_1");
        public ValueTask ToggleConnectMetamaskToCrimeCashFirstPageSecond() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToCrimeCash_1_2");

        #endregion

        #region ConnectMetamaskToCrimeCash_2

        /// <summary>
        /// This group has three pages, with SecondPageThird mapping to _2_3.
        /// </summary>
        public ValueTask ResetConnectMetamaskToCrimeCashSecond() => _js.InvokeVoidAsync("Landing.ResetConnectMetamaskToCrimeCash_2");
        public ValueTask ToggleConnectMetamaskToCrimeCashSecondPageFirst() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToCrimeCash_2_1");
        public ValueTask ToggleConnectMetamaskToCrimeCashSecondPageSecond() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToCrimeCash_2_2");
        public ValueTask ToggleConnectMetamaskToCrimeCashSecondPageThird() => _js.InvokeVoidAsync("Landing.ToggleConnectMetamaskToCrimeCash_2_3");
        #endregion

    }
}
