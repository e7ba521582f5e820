/*
 * Renders a simpler navigation bar with a logo link, a toggler button and a collapsible section
 * holding NavBarInfo. The toggler flips the collapse state and asks the captured NavBarInfo to
 * close its windows. Navigation collapses the section again, and the subscription is removed on
 * dispose.
 */
using System;
using Domain.GraphQl;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Client.Pages;
using Client.Services.NethereumServiceManager;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Client.Shared
{
    public class NavMenuInfo : StateDataChangeableBase, IDisposable
    {
        #region Injections

        [Inject] private IJSRuntime Js { get; set; }

        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }

        [Inject] private ServiceManager ServiceManager { get; set; }


        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private ILogger Logger { get; set; }

        #endregion

        #region Variables

        /// <summary>
        /// Added to every element so scoped CSS matches; it is also repeated literally inside the
        /// markup strings.
        /// </summary>
        private const string CssScope = "b-9butnkpgo3";

        /// <summary>
        /// True renders the section with "show", false with "transition-collapsed".
        /// </summary>
        private bool _collapseNavMenu;

        /// <summary>
        /// Set by the component reference capture during rendering, so it is only populated after
        /// the first render.
        /// </summary>
        private NavBarInfo _navBarInfo;

        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "navbar sticky-top navbar-expand-lg navbar-dark bg-darkbrown p-2");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.AddAttribute(5, CssScope);

            builder.OpenComponent<NavLink>(6);
            builder.AddAttribute(7, "class", "navbar-brand me-md-4");
            builder.AddAttribute(8, "href", "/home");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(logo =>
                logo.AddMarkupContent(10,
                    "<img src=\"/icons/crimecash_game.svg\" alt width=\"60\" height=\"40\" b-9butnkpgo3>")));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\n        ");

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
            builder.AddAttribute(14, "class", "navbar-toggler menu-btn");
            builder.AddAttribute(15, "type", "button");
            builder.AddAttribute(16, "data-bs-toggle", "collapse");
            builder.AddAttribute(17, "data-bs-target", "#navbarSupportedContent");
            builder.AddAttribute(18, "aria-controls", "navbarSupportedContent");
            builder.AddAttribute(19, "aria-expanded", "false");
            builder.AddAttribute(20, "aria-label", "Toggle navigation");
            builder.AddAttribute(21, CssScope);
            builder.AddMarkupContent(22, "<span b-9butnkpgo3></span>");
            builder.CloseElement();
            builder.AddMarkupContent(23, "\n        ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class",
                "navbar-collapse transition-visible " + (_collapseNavMenu ? "show" : "transition-collapsed"));
            builder.AddAttribute(26, "id", "navbarSupportedContent");
            builder.AddAttribute(27, CssScope);
            builder.OpenComponent<NavBarInfo>(28);
            builder.AddAttribute(29, "Visible", true);
            // Stores the rendered NavBarInfo instance so ToggleNavMenu can call CloseWindows on
            // it.
            builder.AddComponentReferenceCapture(30, component => _navBarInfo = (NavBarInfo)component);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        
        /// <summary>
        /// The button exists only after a render, and that same render captures _navBarInfo. Each
        /// toggle also closes NavBarInfo's windows, then re-renders explicitly.
        /// </summary>
        private void ToggleNavMenu()
        {
            _collapseNavMenu = !_collapseNavMenu;
            _navBarInfo.CloseWindows();
            StateHasChanged();
        }
        
        /// <summary>
        /// The menu starts collapsed, and navigation events are watched so it can collapse again.
        /// </summary>
        protected override void OnInitialized()
        {
            _collapseNavMenu = false;
            NavigationManager.LocationChanged += LocationChanged;
        }

        /// <summary>
        /// Collapses the section after every navigation and re-renders.
        /// </summary>
        private void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            _collapseNavMenu = false;
            StateHasChanged();
        }

        /// <summary>
        /// Detaches the navigation handler added in OnInitialized.
        /// </summary>
        void IDisposable.Dispose()
        {
            NavigationManager.LocationChanged -= LocationChanged;
        }
    }
}
