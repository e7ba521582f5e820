/*
 * A modal built with a hand-written render tree that shows the user's private key. On init, the
 * key is fetched from the "BackWallet" HTTP client using the token kept in local storage. The key
 * can be copied by clicking its row or the copy button. Closing takes two steps: the cross and
 * confirm buttons toggle a warning panel, and its Yes button clears the stored back-wallet token
 * and account, clears AppState.IsBackWalletClient, and invokes IsClose.
 */
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.Clipboard;
using Client.Shared.Components.Loader;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Client.Shared.Modals;

public class UserAccountKey : StateDataChangeableBase
{
    /// <summary>
    /// Raw markup appended to the confirm, Yes and No button labels.
    /// </summary>
    private const string FingerprintIcon =
        "<img alt=\"fingerprint\" class=\"finger-print-user-account-key\" src=\"/icons/fingerprint.svg\">";

    private const string ButtonClass = "btn btn-move btn-interaction text-barlow-condensed btn-text";

    [CascadingParameter]
    public Loader Loader { get; set; }
    
    [Parameter]
    public EventCallback<bool> IsClose { get; set; }
    
    [Inject]
    private IClipboardService ClipboardService { get; set; }
    
    [Inject]
    private ILocalStorageService LocalStorage { get; set; }
    
    [Inject]
    private IHttpClientFactory HttpFactory { get; set; }
    
    [Inject]
    private IToastService ToastService { get; set; }
    
    [Inject]
    private ILogger Logger { get; set; }

    public string PrivateKey { get; set; }
    
    /// <summary>
    /// When true, the warning panel is rendered and the confirm button is disabled; every toggle
    /// flips it.
    /// </summary>
    private bool isSureToCloseModal;
    /// <summary>
    /// Set true after a copy and reset 1500 ms later by a timer.
    /// </summary>
    private bool isCopied;

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches elements by them. The
    /// warning panel uses 40–56 so they do not clash with the main content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "user-account-key-modal ");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "user-account-content-modal text-white container pe-10px");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col d-flex justify-content-end p-0");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "type", "button");
        builder.AddAttribute(10, "class", "btn-cross");
        // The cross button only toggles the warning; it never closes the modal itself.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBeforeCloseModal));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12,
            "<div class=\"row\"><h3 class=\"text-saria-condensed text-danger text-center\">Save this key</h3></div>");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "row cursor-pointer");
        // The whole key row copies the key, just like the button below it.
        builder.AddAttribute(15, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCopyReferralBtnClick(PrivateKey)));
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-11 text-break");
        builder.AddContent(18, PrivateKey);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row mt-3");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col d-flex justify-content-center");
        builder.OpenElement(23, "button");
        builder.AddAttribute(24, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCopyReferralBtnClick(PrivateKey)));
        builder.AddAttribute(25, "class", ButtonClass + " copy-btn");
        builder.AddMarkupContent(26, "Copy private key");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(27,
            "<div class=\"row mt-3\"><label class=\"text-saria-condensed\">* Import this key in <a href=\"/landing\" target=\"_blank\">MetaMask</a></label></div>");
        builder.AddMarkupContent(28,
            "<div class=\"row\"><label class=\"text-saria-condensed\">* You continue game with current progress</label></div>");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "row mt-3 mb-3");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "col d-flex justify-content-center");
        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBeforeCloseModal));
        // Disabled while the warning is open, so only the warning's Yes or No buttons act.
        builder.AddAttribute(35, "disabled", isSureToCloseModal);
        builder.AddAttribute(36, "class", ButtonClass);
        builder.AddMarkupContent(37, "confirm " + FingerprintIcon);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // The warning is placed inside the outer modal div, after the content container.
        if (isSureToCloseModal)
        {
            BuildWarning(builder);
        }

        builder.CloseElement();
    }

    private void BuildWarning(RenderTreeBuilder builder)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "user-account-warning-modal container");
        builder.AddMarkupContent(42,
            "<div class=\"row\"><div class=\"col\"><h4 class=\"text-saria-condensed text-danger text-center\">Do you save the key ?</h4>" +
            "<p class=\"text-white text-saria-condensed\">* If you didn't save key<br>* You lose all progress and admin cannot restore your result 😭</p></div></div>");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "row justify-content-evenly");

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "col-4");
        builder.OpenElement(47, "button");
        builder.AddAttribute(48, "class", ButtonClass + " user-account-key-btn-no");
        // No toggles the flag back and hides the warning, returning to the key view.
        builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBeforeCloseModal));
        builder.AddMarkupContent(50, "No " + FingerprintIcon);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "col-4");
        builder.OpenElement(53, "button");
        builder.AddAttribute(54, "class", ButtonClass);
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmSaveKey));
        builder.AddMarkupContent(56, "Yes " + FingerprintIcon);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
    
    private void ShowBeforeCloseModal()
    {
        isSureToCloseModal = !isSureToCloseModal;
    }

    /// <summary>
    /// Loading runs through the cascading Loader, so this component needs a Loader cascaded from an
    /// ancestor.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Loader.WaitFor(Initialize(), true);
    }

    private async Task Initialize()
    {
        // The placeholder stays if no token is stored or the request fails.
        PrivateKey = "Loading...";
        var authToken = await LocalStorage.GetItemAsStringAsync("backWalletToken");

        if (!string.IsNullOrEmpty(authToken))
        {
            // The path is relative, so it is resolved against the named client's base address; the
            // stored token is sent as a Bearer token.
            var request = new HttpRequestMessage(HttpMethod.Post, "api/user/privatekey")
            {
                Headers = {Authorization = new AuthenticationHeaderValue("Bearer", authToken)}
            };

            var response = await HttpFactory.CreateClient("BackWallet")
                .SendAsync(request, HttpCompletionOption.ResponseContentRead);

            // A non-success status throws here before the body is read, leaving the placeholder in
            // place.
            response.EnsureSuccessStatusCode();

            var textReponse = await response.Content.ReadAsStringAsync();
            Logger.LogInformation("Private key response received");
            // The anonymous template tells Json.NET the shape, and only its PrivateKey property is
            // read from the response.
            PrivateKey = JsonConvert.DeserializeAnonymousType(textReponse, new
            {
                PrivateKey = string.Empty
            }).PrivateKey;
        }
    }

    /// <summary>
    /// Despite the parameter name, both callers pass PrivateKey. The timer stops itself inside its
    /// handler, so isCopied resets once, 1500 ms after the copy.
    /// </summary>
    private async Task OnCopyReferralBtnClick(string userReferralLink)
    {
        await ClipboardService.WriteTextAsync(userReferralLink);
        isCopied = true;
        ToastService.ShowSuccess("You private key copied successfully");

        var timer = new System.Timers.Timer(1500);
        timer.Elapsed += (_, _) =>
            {
                isCopied = false;
                StateHasChanged();
                timer.Stop();
            };
        timer.Start();
    }
    
    /// <summary>
    /// The flag is cleared and both storage items are removed before re-rendering. The parent is
    /// notified through IsClose last, after the back-wallet credentials are gone.
    /// </summary>
    private async Task ConfirmSaveKey()
    {
        AppState.IsBackWalletClient = false;
        await LocalStorage.RemoveItemsAsync(new []
        {
            "backWalletToken",
            "backWalletAccount"
        });
        
        StateHasChanged();
        
        await IsClose.InvokeAsync();
    }
}
