/*
 * Layout that shows the top navigation menu, the routed page with a footer below it, and a toast
 * host, and that may send the user to /join when it starts. It renders inside MainLayout, passes
 * itself down to the page through a CascadingValue, and reads the injected AppState once on
 * initialization to decide whether to redirect.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

using Blazored.Toast.Configuration;
using Blazored.Toast;
using Client.Services;
using Timer = System.Threading.Timer;

namespace Client.Shared.Layouts;

/// <summary>
/// Because of this attribute, this whole layout is itself rendered as the Body of MainLayout.
/// </summary>
[Layout(typeof(MainLayout))]
public class AppLayoutWithNavbarInfo : LayoutComponentBase
{
    [Inject]
    AppState AppState { get; set; }
    [Inject] NavigationManager NavigationManager { get; set; }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "page h-100");
        __builder.OpenComponent<Client.Shared.NavMenuInfo>(2);
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\n    ");
        // Cascading this instance lets any descendant take the layout through a
        // [CascadingParameter] of type AppLayoutWithNavbarInfo.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<AppLayoutWithNavbarInfo>>(4);
        __builder.AddAttribute(5, "Value", this);
        __builder.AddAttribute(6, "ChildContent", 
        (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "main");
            __builder2.OpenElement(9, "div");
            __builder2.AddAttribute(10, "class", "content");
            // Body is the routed page's content, placed inside the content div just before the
            // Footer.
            __builder2.AddContent(11, Body);
            __builder2.AddMarkupContent(12, "\n                ");
            __builder2.OpenComponent<Client.Shared.Footer>(13);
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(14, "\n\n    ");
        __builder.OpenComponent<global::Blazored.Toast.BlazoredToasts>(15);
        __builder.AddAttribute(16, "Position", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Blazored.Toast.Configuration.ToastPosition>(global::Blazored.Toast.Configuration.ToastPosition.BottomRight));
        __builder.AddAttribute(17, "Timeout", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(10));
        __builder.AddAttribute(18, "IconType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Blazored.Toast.Configuration.IconType>(global::Blazored.Toast.Configuration.IconType.FontAwesome));
        // The per-level CSS classes and Font Awesome icon classes replace the toast library's
        // default look; IconType.FontAwesome makes the icon strings be read as Font Awesome
        // classes.
        __builder.AddAttribute(19, "InfoClass", "info-toast-override");
        __builder.AddAttribute(20, "SuccessClass", "success-toast-override");
        __builder.AddAttribute(21, "WarningClass", "warning-toast-override");
        __builder.AddAttribute(22, "ErrorClass", "error-toast-override");
        __builder.AddAttribute(23, "InfoIcon", "fas fa-info");
        __builder.AddAttribute(24, "SuccessIcon", "fas fa-thumbs-up");
        __builder.AddAttribute(25, "WarningIcon", "fas fa-exclamation-triangle");
        __builder.AddAttribute(26, "ErrorIcon", "fas fa-bug");
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // The network and owner check only runs once everything is deployed. Example: deployed,
        // wrong network and not owner redirects; deployed, wrong network but owner stays.
        if (AppState.IsEverythingDeployed)
        {
            if (!AppState.RightNetworkUsing && !AppState.IsOwner)
            {
                // forceLoad false navigates within the app without a full page reload; replace
                // false adds a new history entry.
                NavigationManager.NavigateTo("/join", false,false);
            }
        }
    }
}
