/*
 * Renders an admin form for describing a new NFT asset, but only once AppState reports that
 * everything is deployed. The form holds an NFT type (weapon or perk), an asset-type select whose
 * options depend on that type, a name, a description, a boost value, a chance weight and, for
 * weapons, a PNG upload. Each field is bound two-way to a private field. The NftType and AssetType
 * setters also call StateHasChanged, so the dependent select and labels update at once.
 * OnInitializedAsync passes Initialize to the cascading Loader's WaitFor; Initialize gets a Web3
 * instance from the host provider and reads an API key from local storage.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Pages;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Metamask;
using Nethereum.UI;
using Nethereum.Web3;
using Newtonsoft.Json;

namespace Client.Shared.AdminMenu
{
    /// <summary>
    /// AppState, which BuildRenderTree checks first, comes from the StateDataChangeableBase base
    /// class, not from this class.
    /// </summary>
    public class AddNftAsset : StateDataChangeableBase
    {
        /// <summary>
        /// Error and Loader are cascading parameters, so an ancestor component must supply them.
        /// Loader is dereferenced in OnInitializedAsync.
        /// </summary>
        [CascadingParameter] public Error Error { get; set; }

        [CascadingParameter] public Loader Loader { get; set; }

        [Inject] private ISyncLocalStorageService LocalStorage { get; set; }

        [Inject] private IToastService ToastService { get; set; }

        [Inject] private ILogger Logger { get; set; }

        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

        [Inject] private ServiceManager ServiceManager { get; set; }

        [Inject] private IConfiguration Configuration { get; set; }

        [Inject] private IHttpService Http { get; set; }
        /// <summary>
        /// Set in Initialize from MetamaskHostProvider.GetWeb3Async.
        /// </summary>
        private Web3 _web3;
        /// <summary>
        /// Option values for the NFT type select. The weapon value is also the starting value for
        /// both _nftType and _assetType.
        /// </summary>
        private const string NftWeaponTypeString = "1";
        private const string NftPerkTypeString = "2";
        /// <summary>
        /// Read from local storage under the key "apiKey" during Initialize.
        /// </summary>
        private string _apiKey;
        private bool _isPostNftAssetBtnDisabled;

        private bool _isAddDefaultAssetsBtnDisabled;
        
        private string _description;
        private string _name;
        /// <summary>
        /// Stored as the raw string from the input even though the input's type is number.
        /// </summary>
        private string _chanceWeight;
        /// <summary>
        /// Bound through a ulong binder that uses the invariant culture, so only whole non-negative
        /// values fit this field.
        /// </summary>
        private ulong _power;
        /// <summary>
        /// The browser file picked through the hidden InputFile, which is rendered only for
        /// weapons.
        /// </summary>
        private IBrowserFile _file;

        private string _nftType = NftWeaponTypeString;
        private string _assetType = NftWeaponTypeString;
        /// <summary>
        /// Shows the chosen file's name next to the upload button; it stays empty until a file is
        /// picked.
        /// </summary>
        private string _imageMessage = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Before full deployment only a notice is rendered. It uses sequence 128 so it never
            // shares a number with the form's 0–127 range.
            if (!AppState.IsEverythingDeployed)
            {
                builder.AddMarkupContent(128, "<div class=\"text-white\">Deploy everything to add assets</div>");
                return;
            }

            builder.AddMarkupContent(0, "<h2 class=\"text-orange\">Add NFT asset</h2>");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "form-group mb-3");
            builder.OpenElement(3, "select");
            builder.AddAttribute(4, "class", "form-select bg-transparent text-orange mb-1");
            // Binds through the NftType property rather than the field, so a change also triggers
            // the setter's re-render.
            builder.AddAttribute(5, "value", BindConverter.FormatValue(NftType));
            builder.AddAttribute(6, "onchange",
                EventCallback.Factory.CreateBinder(this, (string value) => NftType = value, NftType));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(7, "option");
            builder.AddAttribute(8, "disabled");
            builder.AddContent(9, "Choose NFT type");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n");
            builder.OpenElement(11, "option");
            builder.AddAttribute(12, "value", NftWeaponTypeString);
            builder.AddAttribute(13, "selected");
            builder.AddContent(14, "Weapon");
            builder.CloseElement();
            builder.AddMarkupContent(15, "\n");
            builder.OpenElement(16, "option");
            builder.AddAttribute(17, "value", NftPerkTypeString);
            builder.AddContent(18, "Perk");
            builder.CloseElement();
            builder.CloseElement();

            // The second select depends on NftType. Perks offer four asset types ("1"–"4") and
            // weapons two ("1"–"2"), and both write the same AssetType. Changing NftType does not
            // reset AssetType: picking Perk, then "3", then Weapon leaves _assetType at "3".
            if (NftType == NftPerkTypeString)
            {
                builder.OpenElement(19, "select");
                builder.AddAttribute(20, "class", "form-select bg-transparent text-orange");
                builder.AddAttribute(21, "value", BindConverter.FormatValue(AssetType));
                builder.AddAttribute(22, "onchange",
                    EventCallback.Factory.CreateBinder(this, (string value) => AssetType = value, AssetType));
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(23, "option");
                builder.AddAttribute(24, "disabled");
                builder.AddContent(25, "Choose Asset type");
                builder.CloseElement();
                builder.AddMarkupContent(26, "\n");
                builder.OpenElement(27, "option");
                builder.AddAttribute(28, "value", "1");
                builder.AddAttribute(29, "selected");
                builder.AddContent(30, "Attack");
                builder.CloseElement();
                builder.AddMarkupContent(31, "\n");
                builder.OpenElement(32, "option");
                builder.AddAttribute(33, "value", "2");
                builder.AddContent(34, "Defense");
                builder.CloseElement();
                builder.AddMarkupContent(35, "\n");
                builder.OpenElement(36, "option");
                builder.AddAttribute(37, "value", "3");
                builder.AddContent(38, "Total power");
                builder.CloseElement();
                builder.AddMarkupContent(39, "\n");
                builder.OpenElement(40, "option");
                builder.AddAttribute(41, "value", "4");
                builder.AddContent(42, "Boost");
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (NftType == NftWeaponTypeString)
            {
                builder.OpenElement(43, "select");
                builder.AddAttribute(44, "class", "form-select bg-transparent text-orange");
                builder.AddAttribute(45, "value", BindConverter.FormatValue(AssetType));
                builder.AddAttribute(46, "onchange",
                    EventCallback.Factory.CreateBinder(this, (string value) => AssetType = value, AssetType));
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(47, "option");
                builder.AddAttribute(48, "disabled");
                builder.AddContent(49, "Choose Asset type");
                builder.CloseElement();
                builder.AddMarkupContent(50, "\n");
                builder.OpenElement(51, "option");
                builder.AddAttribute(52, "value", "1");
                builder.AddAttribute(53, "selected");
                builder.AddContent(54, "Attack");
                builder.CloseElement();
                builder.AddMarkupContent(55, "\n");
                builder.OpenElement(56, "option");
                builder.AddAttribute(57, "value", "2");
                builder.AddContent(58, "Defense");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "crime-group");
            builder.OpenElement(61, "input");
            builder.AddAttribute(62, "class", "crime-input");
            builder.AddAttribute(63, "id", "nft-name");
            builder.AddAttribute(64, "type", "text");
            builder.AddAttribute(65, "placeholder", "Name");
            builder.AddAttribute(66, "value", BindConverter.FormatValue(_name));
            builder.AddAttribute(67, "onchange",
                EventCallback.Factory.CreateBinder(this, (string value) => _name = value, _name));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(68, "\n");
            builder.AddMarkupContent(69, "<label class=\"crime-label\" for=\"nft-name\">Name</label>");
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "crime-group");
            builder.OpenElement(72, "textarea");
            builder.AddAttribute(73, "class", "crime-textarea");
            builder.AddAttribute(74, "id", "nft-description");
            builder.AddAttribute(75, "type", "text");
            builder.AddAttribute(76, "placeholder", "Description");
            builder.AddAttribute(77, "rows", "10");
            builder.AddAttribute(78, "cols", "45");
            builder.AddAttribute(79, "value", BindConverter.FormatValue(_description));
            builder.AddAttribute(80, "onchange",
                EventCallback.Factory.CreateBinder(this, (string value) => _description = value, _description));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n");
            builder.AddMarkupContent(82, "<label class=\"crime-label\" for=\"nft-description\">Description</label>");
            builder.CloseElement();

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "crime-group");
            builder.OpenElement(85, "input");
            builder.AddAttribute(86, "class", "crime-input");
            builder.AddAttribute(87, "id", "nft-power");
            builder.AddAttribute(88, "type", "number");
            builder.AddAttribute(89, "placeholder", "Boost %");
            // The invariant culture is used for both formatting and parsing, so the number text
            // does not depend on the browser's locale.
            builder.AddAttribute(90, "value", BindConverter.FormatValue(_power, CultureInfo.InvariantCulture));
            builder.AddAttribute(91, "onchange",
                EventCallback.Factory.CreateBinder(this, (ulong value) => _power = value, _power, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(92, "\n");
            builder.OpenElement(93, "label");
            builder.AddAttribute(94, "class", "crime-label");
            builder.AddAttribute(95, "for", "nft-power");
            builder.AddContent(96, "Boost  ");
            // A percent sign is added only for perks; weapons show just "Boost". The placeholder
            // above always reads "Boost %".
            builder.AddContent(97, _nftType == NftWeaponTypeString ? "" : "%");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "crime-group");
            builder.OpenElement(100, "input");
            builder.AddAttribute(101, "class", "crime-input");
            builder.AddAttribute(102, "id", "nft-weight");
            builder.AddAttribute(103, "type", "number");
            builder.AddAttribute(104, "placeholder", "Chance weight");
            builder.AddAttribute(105, "value", BindConverter.FormatValue(_chanceWeight, CultureInfo.InvariantCulture));
            builder.AddAttribute(106, "onchange",
                EventCallback.Factory.CreateBinder(this, (string value) => _chanceWeight = value, _chanceWeight, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(107, "\n");
            builder.AddMarkupContent(108, "<label class=\"crime-label\" for=\"nft-weight\">Chance weight</label>");
            builder.CloseElement();

            // The image upload is offered only for weapons, so _file is set only while NftType is
            // the weapon value.
            if (NftType == NftWeaponTypeString)
            {
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "crime-group");
                builder.AddMarkupContent(111, "<label class=\"btn btn-success\" for=\"nft-asset-image\">Upload image</label>\n");
                builder.OpenElement(112, "span");
                builder.AddAttribute(113, "class", "text-orange");
                builder.AddContent(114, _imageMessage);
                builder.CloseElement();
                builder.AddMarkupContent(115, "\n");
                builder.OpenComponent<InputFile>(116);
                builder.AddAttribute(117, "id", "nft-asset-image");
                // "accept" only filters the browser's file picker; the handler below stores
                // whichever file is chosen.
                builder.AddAttribute(118, "accept", ".png");
                // The input is hidden, and the label above with for="nft-asset-image" opens the
                // picker instead.
                builder.AddAttribute(119, "hidden", true);
                // Keeps the selected file and shows its name, re-rendering so the label text
                // appears straight away.
                builder.AddAttribute(120, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, (InputFileChangeEventArgs e) =>
                {
                    _file = e.File;
                    _imageMessage = e.File.Name;
                    StateHasChanged();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "form-group mt-2");
            builder.OpenElement(123, "button");
            builder.AddAttribute(124, "type", "button");
            // _isPostNftAssetBtnDisabled controls whether the Add button can be clicked.
            builder.AddAttribute(125, "disabled", _isPostNftAssetBtnDisabled);
            builder.AddAttribute(126, "class", "btn btn-warning text-white p-2");
            builder.AddMarkupContent(127, "\n            Add\n        ");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Passes the initialization task through the cascading Loader; a missing Loader would
        /// throw here before any initialization runs.
        /// </summary>
        protected override Task OnInitializedAsync() => Loader.WaitFor(Initialize());

        private async Task Initialize()
        {
            _web3 = await MetamaskHostProvider.GetWeb3Async();
            _apiKey = LocalStorage.GetItem<string>("apiKey");
        }

        /// <summary>
        /// The setter re-renders at once so the asset-type select and boost label follow the new
        /// type.
        /// </summary>
        private string NftType
        {
            get => _nftType;
            set
            {
                _nftType = value;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Shared by both asset-type selects, and its setter re-renders the same way NftType's
        /// does.
        /// </summary>
        private string AssetType
        {
            get => _assetType;
            set
            {
                _assetType = value;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Wraps AddDefaultNftAssetsFunction in Loader.WaitFor, the same way initialization is
        /// wrapped.
        /// </summary>
        private Task AddDefaultNftAssets() => Loader.WaitFor(AddDefaultNftAssetsFunction());

        /// <summary>
        /// Returns at once, leaving the flag untouched, when ServiceManager has no
        /// CrimeMarketplaceService. Otherwise the finally block clears
        /// _isAddDefaultAssetsBtnDisabled.
        /// </summary>
        private async Task AddDefaultNftAssetsFunction()
        {
            if (ServiceManager.CrimeMarketplaceService is null)
                return;
            try
            {
            }
            finally
            {
                _isAddDefaultAssetsBtnDisabled = false;
            }
        }
    }
}
