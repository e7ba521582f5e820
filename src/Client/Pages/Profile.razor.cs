/*
 * Renders the dashboard profile page with a hand-built render tree, where the connected wallet
 * owner edits a display name, a bio and an avatar. Until Metamask is connected, everything is
 * deployed, a round is open and the current crimer exists, it shows a single notice instead of the
 * form. On initialization it loads the stored profile from the API, or falls back to the default
 * user info, and snapshots the name and bio so the Cancel and Save buttons can tell whether
 * anything changed. A chosen avatar is checked and previewed locally as a data URL and is uploaded
 * only on Save. Save validates the text, signs a server nonce through Metamask, creates or updates
 * the profile, and then uploads any pending image with the same signature headers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Client.Shared.Modals;
using Domain.Helpers;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;

namespace Client.Pages;

[Layout(typeof(Dashboard))]
[Route("/dashboard/profile")]
public class Profile : StateDataChangeableBase
{
    /// <summary>
    /// Used both to reject larger files in AvatarChanged and as the read limit when the preview
    /// stream is opened.
    /// </summary>
    private const int MaxImageSize = 2_098_000; // approximately 2 MB
    /// <summary>
    /// Same limit as the name input's maxlength attribute; UpdateInfo checks it again after
    /// trimming.
    /// </summary>
    private const int AvailableSymbolsLengthUsername = 18;
    /// <summary>
    /// Scoped-CSS attribute name; it is added to every element and embedded in the markup strings
    /// so that isolated style selectors match this page's elements.
    /// </summary>
    private const string CssScope = "b-dv0l7n6khg";

    /// <summary>
    /// Needs at least two characters from letters, digits, '_' or '-', with at most one whitespace
    /// or hyphen in between: "Neo_1" and "a b" match, while "a" and "a  b" do not.
    /// </summary>
    private static readonly Regex UserNameRegex = new("^[a-zA-Z0-9_-]+[\\s\\-]?[a-zA-Z0-9_-]+$");
    /// <summary>
    /// Zero or more letters, digits, whitespace and , . ; - _ ! ? so an empty bio also matches.
    /// </summary>
    private static readonly Regex DescriptionRegex = new("^[,.;\\-_!? A-Za-z\\s0-9]*$");

    private string _apiUrl = "";
    private UserInfo _info = new();
    /// <summary>
    /// Name and description as last loaded or saved; the render compares them with _info to enable
    /// or disable the buttons.
    /// </summary>
    private (string, string) _tempInfo;
    /// <summary>
    /// Avatar picked but not yet uploaded; while non-null it enables the buttons, and Save uploads
    /// it.
    /// </summary>
    private IBrowserFile _tempUserImage;
    /// <summary>
    /// Either a server image URL or a local base64 data URL preview; null or empty shows the
    /// default silhouette.
    /// </summary>
    private string _imageUrl;
    private bool _isShowUserAccountKey;

    [Inject]
    private ServiceManager ServiceManager { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private ILogger Logger { get; set; }

    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private IHttpService Http { get; set; }


    [CascadingParameter]
    public Loader Loader { get; set; }

    [Inject]
    private IEthereumHostProvider MetamaskHostProvider { get; set; }

    [CascadingParameter]
    private MainLayout MainLayout { get; set; } = new();


    /// <summary>
    /// Each gate returns early, so only one notice or the full page is ever emitted; notices use
    /// sequence numbers 0–3 and the page uses 4 onward, keeping sequence numbers fixed per source
    /// location for diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!AppState.IsMetamaskConnected)
        {
            RenderNotice(builder, 0, "Connect Metamask before using this page");
            return;
        }

        if (!AppState.IsEverythingDeployed)
        {
            RenderNotice(builder, 1, "Deploy everything before using this page");
            return;
        }

        if (!AppState.IsRoundOpened)
        {
            RenderNotice(builder, 2, "Round is not opened yet");
            return;
        }

        if (AppState.CurrentCrimer is null || !AppState.CurrentCrimer.Exist)
        {
            RenderNotice(builder, 3, "Please Join the Game.");
            return;
        }

        // Buttons stay disabled until something differs from the snapshot: after loading
        // "Bob"/"hi", typing "Bobby" makes Name differ and enables both buttons on the next
        // render.
        var isUnchanged = _info.Name == _tempInfo.Item1
                          && _info.Description == _tempInfo.Item2
                          && _tempUserImage == null;

        // wallet address and private key export
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row xxs-s-pub-key xs-s-pub-key md-s-pub-key");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col p-0");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "class", " form-label text-saria-condensed text-title-profile");
        builder.AddAttribute(12, CssScope);
        builder.AddContent(13, "Wallet Address: ");
        builder.AddContent(14, AppState.CurrentAccountAddress);
        builder.CloseElement();
        builder.CloseElement();

        // The private-key export button appears only for the back-wallet client.
        if (AppState.IsBackWalletClient)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col");
            builder.AddAttribute(17, CssScope);
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "btn btn-danger");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAccountKey));
            builder.AddAttribute(22, CssScope);
            builder.AddContent(23, "Export Private Key");
            builder.CloseElement();
            builder.CloseElement();

            if (_isShowUserAccountKey)
            {
                // The key dialog is shown while the flag is set; its IsClose callback calls
                // ShowAccountKey, which toggles the flag back off.
                builder.OpenComponent<UserAccountKey>(24);
                builder.AddAttribute(25, "IsClose", EventCallback.Factory.Create<bool>(this, ShowAccountKey));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
        builder.AddMarkupContent(26, "\n    ");

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "row wrapper");
        builder.AddAttribute(29, CssScope);

        // mobile title with avatar
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "mobile-title-wraper");
        builder.AddAttribute(32, CssScope);
        builder.AddMarkupContent(33, $"<div class=\"mobile-title-text\" {CssScope}>Profile</div>\n            ");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "mobile-title-img");
        builder.AddAttribute(36, CssScope);
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "dashboard-profile-photo-background");
        builder.AddAttribute(39, CssScope);

        // Mobile avatar: without an image URL a static default SVG is rendered as markup,
        // otherwise an img bound to _imageUrl.
        if (string.IsNullOrEmpty(_imageUrl))
        {
            builder.AddMarkupContent(40, $"<img alt=\"default\" src=\"/img/profile-black.svg\" {CssScope}>");
        }
        else
        {
            builder.OpenElement(41, "img");
            builder.AddAttribute(42, "alt", "bg-picture");
            builder.AddAttribute(43, "class", "dashboard-profile-photo-background");
            builder.AddAttribute(44, "src", BindConverter.FormatValue(_imageUrl));
            builder.AddAttribute(45, "onchange", EventCallback.Factory.CreateBinder(this, value => _imageUrl = value, _imageUrl));
            builder.SetUpdatesAttributeName("src");
            builder.AddAttribute(46, CssScope);
            builder.CloseElement();
        }

        // The file input is hidden; the label below with for="uploadAvatar" opens it, and a change
        // runs AvatarChanged under the loader overlay.
        builder.OpenComponent<InputFile>(47);
        builder.AddAttribute(48, "id", "uploadAvatar");
        builder.AddAttribute(49, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(
            this,
            async e => await Loader.WaitFor(AvatarChanged(e), true)));
        builder.AddAttribute(50, "accept", ".jpg, .jpeg, .png, .svg, .tiff, .tif, .gif");
        builder.AddAttribute(51, "hidden", true);
        builder.CloseComponent();
        builder.AddMarkupContent(52, "\n                    ");
        builder.AddMarkupContent(53,
            $"<label type=\"button\" for=\"uploadAvatar\" class=\"btn btn-upload btn-upload-photo text-saria-condensed\" {CssScope}>\n                        upload profile photo\n                    </label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(54, "\n        ");

        // profile form
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "col-8 col-md-6 col-xl-7 form");
        builder.AddAttribute(57, CssScope);
        builder.OpenElement(58, "form");
        builder.AddAttribute(59, "action", "#");
        builder.AddAttribute(60, CssScope);

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, CssScope);
        builder.AddMarkupContent(63,
            $"<label class=\"form-label text-saria-condensed text-title-profile\" {CssScope}>Your Name</label>\n                    ");
        builder.OpenElement(64, "input");
        builder.AddAttribute(65, "class", "form-control form-control-profile");
        // Browser-side limit matching AvailableSymbolsLengthUsername.
        builder.AddAttribute(66, "maxlength", "18");
        builder.AddAttribute(67, "value", BindConverter.FormatValue(_info.Name));
        // Binding on every input event updates _info.Name immediately, so isUnchanged is
        // recomputed on each keystroke re-render.
        builder.AddAttribute(68, "oninput", EventCallback.Factory.CreateBinder(this, value => _info.Name = value, _info.Name));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(69, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(70, "\n                ");

        builder.OpenElement(71, "div");
        builder.AddAttribute(72, CssScope);
        builder.AddMarkupContent(73,
            $"<label class=\"form-label text-saria-condensed text-title-profile\" {CssScope}>Your Bio</label>\n                    ");
        builder.OpenElement(74, "textarea");
        builder.AddAttribute(75, "class", "form-control form-control-profile-textarea");
        builder.AddAttribute(76, "placeholder",
            "A few words about yourself to let other criminals know it's a bad idea to mess with you.");
        // Browser-side length cap for the bio; UpdateInfo checks only the character set.
        builder.AddAttribute(77, "maxlength", "200");
        builder.AddAttribute(78, "value", BindConverter.FormatValue(_info.Description));
        builder.AddAttribute(79, "oninput",
            EventCallback.Factory.CreateBinder(this, value => _info.Description = value, _info.Description));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(80, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(81, "\n            ");

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "for_button d-flex");
        builder.AddAttribute(84, CssScope);

        builder.OpenElement(85, "button");
        builder.AddAttribute(86, "class", "btn btn-profile-cancel btn-profile-text text-saria-condensed");
        builder.AddAttribute(87, "type", "button");
        // Cancel reloads from the server without the loader overlay.
        builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(
            this,
            async () => await CancelNewUserDataInfo()));
        builder.AddAttribute(89, "disabled", isUnchanged);
        builder.AddAttribute(90, CssScope);
        builder.AddMarkupContent(91, "\n                    cancel\n                ");
        builder.CloseElement();
        builder.AddMarkupContent(92, "\n                ");

        builder.OpenElement(93, "button");
        builder.AddAttribute(94, "class", "btn btn-profile btn-profile-text text-saria-condensed fingerprint");
        builder.AddAttribute(95, "type", "button");
        // Save runs UpdateInfo with a success toast under the loader overlay.
        builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(
            this,
            async () => await Loader.WaitFor(UpdateInfo(true), true)));
        builder.AddAttribute(97, "disabled", isUnchanged);
        builder.AddAttribute(98, CssScope);
        builder.AddMarkupContent(99,
            $"\n                    save <img alt=\"fingerprint\" class=\"finger-print-profile\" src=\"/icons/fingerprint.svg\" {CssScope}>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(100, "\n        ");

        // desktop avatar
        builder.OpenElement(101, "div");
        builder.AddAttribute(102, "class", "col-4 col-md-6 col-xl-5 dashboard-profile-photo-upload d-flex");
        builder.AddAttribute(103, CssScope);
        builder.OpenElement(104, "div");
        builder.AddAttribute(105, "class", "dashboard-profile-photo-background d-flex");
        builder.AddAttribute(106, CssScope);

        if (string.IsNullOrEmpty(_imageUrl))
        {
            builder.AddMarkupContent(107,
                $"<img alt=\"default\" src=\"/img/profile-black.svg\" class=\" dashboard-profile-photo-upload-image\" {CssScope}>");
        }
        else
        {
            builder.OpenElement(108, "img");
            builder.AddAttribute(109, "alt", "bg-picture");
            builder.AddAttribute(110, "class", "dashboard-profile-photo-upload-image dashboard-profile-photo-background");
            builder.AddAttribute(111, "src", BindConverter.FormatValue(_imageUrl));
            builder.AddAttribute(112, "onchange", EventCallback.Factory.CreateBinder(this, value => _imageUrl = value, _imageUrl));
            builder.SetUpdatesAttributeName("src");
            builder.AddAttribute(113, CssScope);
            builder.CloseElement();
        }

        builder.OpenComponent<InputFile>(114);
        builder.AddAttribute(115, "id", "uploadAvatar");
        builder.AddAttribute(116, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(
            this,
            async e => await Loader.WaitFor(AvatarChanged(e), true)));
        builder.AddAttribute(117, "accept", ".jpg, .jpeg, .png, .svg, .tiff, .tif, .gif");
        builder.AddAttribute(118, "hidden", true);
        builder.CloseComponent();
        builder.AddMarkupContent(119, "\n                ");
        builder.AddMarkupContent(120,
            $"<label type=\"button\" for=\"uploadAvatar\" class=\"btn btn-upload btn-upload-photo text-saria-condensed\" {CssScope}>\n                    upload profile photo\n                </label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Puts the message inside a white heading in a centered row, with the scope attribute on both
    /// elements.
    /// </summary>
    private static void RenderNotice(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.AddMarkupContent(
            sequence,
            $"<div class=\"row justify-content-around\" {CssScope}><h2 class=\"text-white\" {CssScope}>{text}</h2></div>");
    }

    protected override async Task OnInitializedAsync()
    {
        // The loader overlay stays visible until the profile fetch in Initialize completes.
        await Loader.WaitFor(Initialize());
    }

    private async Task Initialize()
    {
        // Base address used to build absolute avatar URLs.
        _apiUrl = Configuration["apiUrl"];

        var fetchedInfo = await GetUserInfoAsync();
        // A null result (no stored profile or a failed fetch) falls back to a clone of the
        // service's default user info.
        _info = fetchedInfo ?? ServiceManager.DefaultUserInfo.Clone();
        // This snapshot makes isUnchanged true right after loading.
        _tempInfo = (_info.Name, _info.Description);

        Logger.LogDebug("default user info: " + ServiceManager.DefaultUserInfo.Name);

        StateHasChanged();
    }

    private async Task AvatarChanged(InputFileChangeEventArgs args)
    {
        try
        {
            var browseFile = args.File;

            // Takes the text from the last dot and lowercases it, so "Photo.JPG" becomes ".jpg"; a
            // name with no dot makes LastIndexOf return -1, Substring throws, and the catch shows
            // "Image update failed".
            var imageExtension = browseFile.Name.Substring(browseFile.Name.LastIndexOf('.')).ToLowerInvariant();

            if (imageExtension is not (".jpg" or ".jpeg" or ".png" or ".gif" or ".tiff" or ".tif" or ".svg"))
            {
                ToastService.ShowError(
                    "Please upload an image! File extension should be: .jpg, .jpeg, .png, .svg, .gif, .tiff, .tif !");

                return;
            }


            // Size is checked before any bytes are read.
            if (browseFile.Size > MaxImageSize)
            {
                ToastService.ShowError("You can upload 2 MB picture maximum!");
                return;
            }

            // The file is kept for upload on Save, and the preview comes from the local bytes.
            _tempUserImage = browseFile;
            _imageUrl = await DisplayImageWithoutUploadToServer(browseFile);
        }
        catch (Exception e)
        {
            Logger.LogError(e.Message);
            ToastService.ShowError("Image update failed");
        }

        // Re-render after success or failure; the early returns after the error toasts skip it.
        StateHasChanged();
    }

    private async Task<UserInfo> GetUserInfoAsync()
    {
        // An unknown address is sent as the literal "null" path segment.
        var user = await Http.GetAsync<UserInfo>($"userinfo/{AppState.CurrentAccountAddress ?? "null"}");

        if (user is null)
        {
            return null;
        }

        // UpdateInfo sends spaces as %20 in the query, so they are turned back into spaces here;
        // Description may be null, Name is not checked.
        user.Name = user.Name.Replace("%20", " ");
        user.Description = user.Description?.Replace("%20", " ");

        // Requests the avatar to find out whether one exists; a non-empty response yields a URL
        // with a fresh random prefix query, so each load uses a different URL rather than a cached
        // one.
        var img = await Http.GetAsync($"images/{user.ContractId}.jpeg?prefix={StringHelper.GenerateName(5)}");

        _imageUrl = string.IsNullOrEmpty(img)
            ? null
            : $"{_apiUrl}/images/{user.ContractId}.jpeg?prefix={StringHelper.GenerateName(5)}";

        return user;
    }

    private async Task UpdateInfo(bool showToast = true)
    {
        try
        {
            // Example: "  Neo_1 " trims to "Neo_1" and passes; "Neo!" fails the regex; a
            // 19-character name fails the length check.
            var userName = _info.Name.Trim();

            if (string.IsNullOrEmpty(userName)
                || userName.Length > AvailableSymbolsLengthUsername
                || !UserNameRegex.IsMatch(userName.Trim()))
            {
                ToastService.ShowError("Only latin symbols, '-', '_' available in username!");
                return;
            }

            var desc = _info.Description?.Trim();
            // An empty or whitespace-only bio skips the character check and is sent as is.
            if (!string.IsNullOrWhiteSpace(desc) && !DescriptionRegex.IsMatch(desc))
            {
                ToastService.ShowError(
                    "Only latin symbols, '-', '_', '.', ',', '!', '?', ';' available in description!");

                return;
            }

            var userAddress = AppState.CurrentAccountAddress;
            // The server-issued nonce is signed through Metamask, and the signature goes with the
            // address in the request headers as proof of wallet ownership.
            var nonce = await Http.GetAsync($"nonce?address={userAddress}");

            if (string.IsNullOrEmpty(nonce))
            {
                ToastService.ShowError("Failed to auth");

                return;
            }

            var signedNonce = await MetamaskHostProvider.SignMessageAsync(nonce);
            var name = _info.Name.Trim();

            // Only spaces are encoded, as %20, which GetUserInfoAsync reverses when reading.
            var query = $"?id={AppState.CurrentAccountAddress}";
            query += $"&name={name.Replace(" ", "%20")}";
            query += $"&desc={desc?.Replace(" ", "%20")}";


            // Re-fetching decides between POST (no stored profile) and PUT (existing one); as a
            // side effect it also resets _imageUrl to the server copy before any pending upload
            // replaces it.
            if (await GetUserInfoAsync() is null)
            {
                await Http.PostAsync<string>(
                    $"userinfo{query}",
                    null,
                    new Dictionary<string, string>()
                    {
                        { "UserAddress", AppState.CurrentAccountAddress }, { "SignedNonce", signedNonce }
                    });
            }
            else
            {
                await Http.PutAsync<string>(
                    $"userinfo{query}",
                    null,
                    new Dictionary<string, string>()
                    {
                        { "UserAddress", AppState.CurrentAccountAddress }, { "SignedNonce", signedNonce }
                    });
            }

            // The image upload follows the profile save and reuses the same signed nonce.
            if (_tempUserImage is not null)
            {
                _imageUrl = await SaveImageOnServer(AppState.CurrentAccountAddress, signedNonce, _tempUserImage);
            }

            // The new snapshot plus the cleared pending image make isUnchanged true, disabling
            // both buttons again.
            _tempInfo = (userName, desc);

            ResetStateButtons();
            // The shared app state gets the new name, and InvokeStateUpdate notifies its
            // listeners.
            AppState.CurrentAccountName = name;

            if (showToast)
            {
                ToastService.ShowSuccess("Info successfully updated");
            }

            AppState.InvokeStateUpdate();
        }
        catch (Exception e)
        {
            // Any failure, including a rejected Metamask signature, is logged and shown as a
            // single error toast.
            Logger.LogError(e.Message);
            ToastService.ShowError("Info update failed");
        }

        StateHasChanged();
    }

    /// <summary>
    /// Throws away unsaved edits by reloading the stored profile (or the default) and dropping any
    /// pending avatar; the preview URL is reset inside GetUserInfoAsync.
    /// </summary>
    private async Task CancelNewUserDataInfo()
    {
        var fetchedInfo = await GetUserInfoAsync();
        _info = fetchedInfo ?? ServiceManager.DefaultUserInfo.Clone();
        ResetStateButtons();
    }

    /// <summary>
    /// Clearing the pending image re-enables isUnchanged once the text matches the snapshot.
    /// </summary>
    private void ResetStateButtons()
    {
        _tempUserImage = null;
        StateHasChanged();
    }

    private async Task<string> DisplayImageWithoutUploadToServer(IBrowserFile browseFile)
    {
        // Reading is capped at MaxImageSize, matching the earlier size check; the bytes are
        // base64-encoded into a data URL labelled image/png whatever the actual format.
        var content = new StreamContent(browseFile.OpenReadStream(MaxImageSize));
        var imageBits = await content.ReadAsByteArrayAsync();
        var imgUrl = "data:image/png;base64, " + Convert.ToBase64String(imageBits);

        return imgUrl;
    }

    private async Task<string> SaveImageOnServer(
        string userAddress,
        string signedNonce,
        IBrowserFile newAvatar)
    {
        // The file goes to a path keyed by wallet address with the same address and signature
        // headers as the profile save.
        await Http.PostAsync(
            $"images/user/{userAddress}.jpeg",
            newAvatar,
            new Dictionary<string, string>()
            {
                { "UserAddress", userAddress },
                { "SignedNonce", signedNonce }
            });

        // The returned URL gets a new random prefix query so the newly uploaded image is
        // displayed.
        return $"{_apiUrl}/images/{userAddress}.jpeg?prefix={StringHelper.GenerateName(5)}";
    }

    /// <summary>
    /// Shared by the export button and the key dialog's IsClose callback; each call flips
    /// visibility.
    /// </summary>
    private void ShowAccountKey()
    {
        _isShowUserAccountKey = !_isShowUserAccountKey;
    }
}
