/*
 * Renders a page that lists one token's contract address on three networks and a second token's on
 * two, each row with a clickable address and a copy button, plus icon buttons that open swap
 * pages. BuildRenderTree lays out the fixed markup and hands each address row to AddAddressRow and
 * each icon to AddSwapImage, which bind click handlers capturing the link or address passed in.
 * OnInitializedAsync fills the second token's first-network address and links from the injected
 * service before they are rendered. NavigateToNewTab and CopyToClipboard act through the injected
 * JS runtime and do nothing for any value containing "TBD".
 */
using System;
using System.Threading.Tasks;
using Client.Services.NethereumServiceManager;
using Client.Shared;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.Toast.Services;

namespace Client.Pages
{
    [Layout(typeof(AppLayoutWithNavbarInfo))]
    [Route("/contracts")]
    public class Contracts : StateDataChangeableBase
    {
        /// <summary>
        /// Attribute name added with no value to every element and inline markup tag this page
        /// emits, so style rules keyed on that attribute match them; elements written without it
        /// would lose those styles.
        /// </summary>
        private const string CssScope = "b-erc67dnihf";

        private string _crimeLinkFtm = "https://ftmscan.com/address/0xf378f05a51868c29d94f57e4240d7423cb526083";
        private string _crimeLinkBsc = "https://bscscan.com/address/0x5Efe0D32F7129497ccE3e371223F9aa569e023a9";
        private string _crimeLinkEth = "https://etherscan.io/address/0x2E3bE881e15e174257Ee47700eBDC9B88763DE8A";
        private string _cCashLinkBsc = "https://bscscan.com/address/TBD";
        private string _cCashLinkEth = "https://etherscan.io/address/TBD";
        private string _spookyCrimeLink = "https://spookyswap.finance/swap?inputCurrency=0xf378f05a51868c29d94f57e4240d7423cb526083&outputCurrency=0x04068da6c83afcfa0e13ba15a6696662335d5b75&exactAmount=1";
        private string _pancakeCrimeLink = "https://pancakeswap.finance/swap?inputCurrency=0x5Efe0D32F7129497ccE3e371223F9aa569e023a9&outputCurrency=0x8AC76a51cc950d9822D68b83fE1Ad97B32Cd580d&exactAmount=1";
        private string _uniCrimeLink = "https://app.sushi.com/swap?chain=mainnet&inputCurrency=0x2E3bE881e15e174257Ee47700eBDC9B88763DE8A&outputCurrency=0xA0b86991c6218b36c1d19D4a2e9Eb0cE3606eB48&exactAmount=1";
        private string _pancakeCCashLink = "https://pancakeswap.finance/swap?inputCurrency=TBD&outputCurrency=0x8AC76a51cc950d9822D68b83fE1Ad97B32Cd580d&exactAmount=1";
        private string _uniCCashLink = "https://app.uniswap.org/#/swap?chain=mainnet&inputCurrency=TBD&outputCurrency=0xA0b86991c6218b36c1d19D4a2e9Eb0cE3606eB48&exactAmount=1";
        /// <summary>
        /// Not a constant like its siblings because it is read from the service at initialization;
        /// until then it, _cCashLinkFtm and _spookyCCashLink are null.
        /// </summary>
        private string CCashAddressFtm;
        private const string CCashAddressBsc = "TBD";
        private const string CCashAddressEth = "TBD";
        private const string CrimeAddressFtm = "0xf378f05a51868c29d94f57e4240d7423cb526083";
        private const string CrimeAddressBsc = "0x5Efe0D32F7129497ccE3e371223F9aa569e023a9";
        private const string CrimeAddressEth = "0x2E3bE881e15e174257Ee47700eBDC9B88763DE8A";
        private string _cCashLinkFtm;
        private string _spookyCCashLink;

        [CascadingParameter] public Loader Loader { get; set; }
        [CascadingParameter] public Shared.Error Error { get; set; }

        /// <summary>
        /// Builds the page by hand with fixed sequence numbers. Each number must stay tied to one
        /// source position, because the renderer diffs successive renders by sequence; when adding
        /// elements, pick unused numbers rather than renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "wrapper container-fluid minus-margin");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "for_content");
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9, $"<h2 {CssScope}>Contracts' addresses</h2>\n");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "contacts");
            builder.AddAttribute(12, CssScope);
            AddAddressRow(builder, 13, "wrapper-crime-elem pt-5 pl-10", "img/fantom_smart_chain.svg", "ftm", _crimeLinkFtm, CrimeAddressFtm);
            builder.AddMarkupContent(14, "\n");
            AddAddressRow(builder, 15, "wrapper-crime-elem pl-10", "img/binance-logo.svg", "bsc", _crimeLinkBsc, CrimeAddressBsc);
            builder.AddMarkupContent(16, "\n");
            AddAddressRow(builder, 17, "wrapper-crime-elem pl-10", "img/ethereum-logo.svg", "eth", _crimeLinkEth, CrimeAddressEth);
            builder.AddMarkupContent(18, "\n");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "wrapper-crime-elem justify-content-around padding-figure");
            builder.AddAttribute(21, CssScope);
            AddSwapImage(builder, 22, "network-img-bottom swap-img pointer", "icons/spookyswap.svg", "spooky", _spookyCrimeLink);
            builder.AddMarkupContent(23, "\n");
            AddSwapImage(builder, 24, "network-img-bottom swap-img pointer marg-left", "icons/pancakeswap-cake-logo.svg", "pancake", _pancakeCrimeLink);
            builder.AddMarkupContent(25, "\n");
            AddSwapImage(builder, 26, "network-img-bottom swap-img pointer marg-left", "icons/sushiswap-sushi-logo.svg", "sushi", _uniCrimeLink);
            // Closes the swap-icon row first, then the "contacts" block opened at sequence 10.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\n");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "ccash-back");
            builder.AddAttribute(30, CssScope);
            AddAddressRow(builder, 31, "wrapper-crime-elem pt-5", "img/fantom_smart_chain.svg", "ftm", _cCashLinkFtm, CCashAddressFtm);
            builder.AddMarkupContent(32, "\n");
            AddAddressRow(builder, 33, "wrapper-crime-elem pl-10", "img/binance-logo.svg", "bsc", _cCashLinkBsc, CCashAddressBsc);
            builder.AddMarkupContent(34, "\n");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "wrapper-crime-elem justify-content-around padding-figure");
            builder.AddAttribute(37, CssScope);
            AddSwapImage(builder, 38, "network-img-bottom swap-img pointer", "icons/spookyswap.svg", "spooky", _spookyCCashLink);
            builder.AddMarkupContent(39, "\n");
            AddSwapImage(builder, 40, "network-img-bottom swap-img pointer marg-left", "icons/pancakeswap-cake-logo.svg", "pancake", _pancakeCCashLink);
            builder.CloseElement();
            builder.CloseElement();
            // Three closes: the swap-icon row, the "ccash-back" block, and the "for_content"
            // block, so the background images below become children of "container".
            builder.CloseElement();

            // Two background images, one for smaller screens and one shown only at the xl
            // breakpoint, chosen purely by the CSS display classes.
            builder.AddMarkupContent(41,
                $"\n<img src=\"/img/bg_contracts.png\" alt class=\"d-xl-none img-m\" {CssScope}>\n" +
                $"<img src=\"/img/bg_contracts_xl.svg\" alt class=\"d-none d-xl-block\" {CssScope}>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one address row inside its own region, so the inner sequence numbers 0 to 19 can
        /// repeat across calls without clashing; the caller must give each call a distinct
        /// sequence.
        /// </summary>
        private void AddAddressRow(RenderTreeBuilder builder, int sequence, string rowClass, string networkImage, string networkAlt, string link, string address)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<img class=\"network-img img-left\" src=\"{networkImage}\" alt=\"{networkAlt}\" {CssScope}>\n");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "contract-address pointer");
            // The lambda captures this call's link, so each row opens its own explorer page; a
            // null link, as for _cCashLinkFtm before initialization, would fail inside
            // NavigateToNewTab.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToNewTab(link)));
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, address);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n");
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "image-pointer");
            builder.AddAttribute(12, CssScope);
            // The static copy icon carries no handler; only the "img-active" image below reacts to
            // clicks.
            builder.AddMarkupContent(13, $"<img class=\"network-img img-right\" src=\"img/copy_contact.svg\" alt=\"copy\" {CssScope}>\n");
            builder.OpenElement(14, "img");
            builder.AddAttribute(15, "class", "network-img img-right img-active");
            builder.AddAttribute(16, "src", "img/copy.svg");
            builder.AddAttribute(17, "alt", "copy-active");
            // Copies the displayed address text itself, not the explorer link.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(address)));
            builder.AddAttribute(19, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a single clickable icon in its own region for the same sequence-isolation reason
        /// as AddAddressRow.
        /// </summary>
        private void AddSwapImage(RenderTreeBuilder builder, int sequence, string imageClass, string image, string alt, string link)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", imageClass);
            builder.AddAttribute(2, "src", image);
            builder.AddAttribute(3, "alt", alt);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToNewTab(link)));
            builder.AddAttribute(5, CssScope);
            builder.CloseElement();
            builder.CloseRegion();
        }
        
        /// <summary>
        /// The three assignments run before the first await, so the first render already sees the
        /// second token's address and links. The swap link reuses the same output token as
        /// _spookyCrimeLink, with only the input address substituted.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            CCashAddressFtm = ServiceManager.CrimeCashService.ContractHandler.ContractAddress;

            _cCashLinkFtm = "https://ftmscan.com/address/" + CCashAddressFtm;
            _spookyCCashLink = "https://spookyswap.finance/swap?inputCurrency=" + CCashAddressFtm + "&outputCurrency=0x04068da6c83afcfa0e13ba15a6696662335d5b75&exactAmount=1";

            // Hands a 500 ms delay to the cascading Loader, which the page awaits before
            // initialization completes.
            await Loader.WaitFor(Task.Delay(500), true);
        }

        private async void NavigateToNewTab(string link)
        {
            // Links containing "TBD" are skipped silently, so clicks on those rows and icons have
            // no effect.
            if (!link.Contains("TBD"))
            {
                // Calls the browser's global open with target "_blank", giving a new tab or window
                // subject to the browser's popup rules.
                await Js.InvokeVoidAsync("open", link, "_blank");    
            }
        }
        
        private async void CopyToClipboard(string address)
        {
            // Same "TBD" filter as NavigateToNewTab, so no toast appears for those addresses.
            if (!address.Contains("TBD"))
            {
                try
                {
                    // The clipboard write can be refused by the browser, for example without
                    // permission or focus; that rejection surfaces as a JSException and shows the
                    // error toast instead of the info toast.
                    await Js.InvokeVoidAsync("navigator.clipboard.writeText", address);
                    ToastService.ShowInfo("Address " + address + " was copied to clipboard");
                }
                catch (JSException)
                {
                    ToastService.ShowError("Address " + address + " could not be copied to clipboard");
                }
            }
        }

        /// <summary>
        /// Supplies CrimeCashService, whose contract handler provides the address read in
        /// OnInitializedAsync.
        /// </summary>
        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IJSRuntime Js { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
    }
}
