/*
 * Shows a modal announcing a newly generated LP token for a token pair, with the two token names
 * and the LP token address, and offers to add that token to the user's wallet. The render tree is
 * built by hand. The cross button only closes the modal, while the Add to wallet button runs
 * AddToWallet through the cascaded Loader's WaitFor. AddToWallet derives a short symbol from the
 * two names, closes the modal, and then hands the address and symbol to the injected wallet
 * service.
 */
using Blazored.Modal;
using Client.Pages;
using Client.Services.WalletService;
using Client.Shared.Components.Loader;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Client.Shared.Modals;

public class GetLpTokenAddress : StateDataChangeableBase
{
    /// <summary>
    /// Bound to the disabled attribute of the Add to wallet button. Blazor omits the attribute
    /// entirely while the value is false.
    /// </summary>
    private bool _isAddToWalletButtonDisabled = false;

    /// <summary>
    /// Provided by an ancestor component. The Add to wallet click passes the AddToWallet task to
    /// its WaitFor.
    /// </summary>
    [CascadingParameter] public Loader Loader { get; set; }
    [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }
    [Parameter] public string TokenAName { get; set; }
    [Parameter] public string TokenBName { get; set; }

    [Parameter] public string LpTokenAddress { get; set; }
    [Inject] private IWalletService WalletService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col d-flex justify-content-end");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "type", "button");
        builder.AddAttribute(6, "class", "btn-cross");
        // Closes the modal with no result data, unlike cancelling.
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ModalInstance.CloseAsync()));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n");

        // A static heading emitted as raw markup, because it contains no parameter values.
        builder.AddMarkupContent(9, "<div class=\"row mt-17\"><div class=\"col text-barlow-condensed add-liquidity-modal-title\">\n        Generated LP Token\n    </div></div>\n");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row mt-30px");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col text-barlow-condensed generated-lp-token-modal-text");
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "text-orange");
        // The pair is shown as "A - B", in the same order the wallet symbol is built later.
        builder.AddContent(16, TokenAName);
        builder.AddContent(17, " - ");
        builder.AddContent(18, TokenBName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "row mt-15px");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "col text-center text-barlow-condensed generated-lp-token-modal-text");
        builder.AddMarkupContent(24, "\n        Pair LP token address: ");
        builder.OpenElement(25, "span");
        builder.AddAttribute(26, "class", "text-orange");
        builder.AddContent(27, LpTokenAddress);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "row mt-30px");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "col text-center");
        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "type", "button");
        builder.AddAttribute(35, "class", "btn btn-profile btn-profile-text text-saria-condensed");
        builder.AddAttribute(36, "disabled", _isAddToWalletButtonDisabled);
        // AddToWallet() starts as soon as the click fires, and its task is handed to
        // Loader.WaitFor, which awaits it.
        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(AddToWallet(), true)));
        builder.AddMarkupContent(38, "\n            Add to wallet\n        ");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
    
    protected override void OnInitialized()
    {
    }
    
    private async Task AddToWallet()
    {
        _isAddToWalletButtonDisabled = true;

        // Each symbol takes at most the first three characters, and capping the length avoids an
        // out-of-range Substring on short names. For example, "Ethereum" gives "Eth" and "AB"
        // stays "AB". A null name would throw here.
        var symbol1 = TokenAName.Substring(0, TokenAName.Length > 3 ? 3 : TokenAName.Length);
        var symbol2 = TokenBName.Substring(0, TokenBName.Length > 3 ? 3 : TokenBName.Length);
        
        _isAddToWalletButtonDisabled = false;
        
        // The modal is closed before the wallet call, so the wallet's own prompt appears after the
        // dialog is gone.
        await ModalInstance.CloseAsync();
        

        // With TokenAName "Ethereum" and TokenBName "USDC", the symbol becomes "Eth-USD LP". It is
        // passed with the LP address and the fixed value 18.
        await WalletService.AddToWallet(LpTokenAddress, symbol1 + "-" + symbol2 + " LP", 18);
    }
}
