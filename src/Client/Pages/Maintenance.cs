/*
 * Shows the maintenance notice at the /Maintenance-second route inside EmptyLayout, and leaves it
 * once the cached game/maintenance status reports false. BuildRenderTree opens a wrapper and a
 * header div that is hidden below the large breakpoint. It fills the header with three NavLink
 * buttons from AddNavLink, then writes the logo and the notice as one markup block.
 * OnInitializedAsync hands the Initialize task to the cascaded Loader's WaitFor.
 */
using Domain.Models.HttpModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Client.Services;
using Client.Shared.Layouts;
using Client.Shared.Components.Loader;

namespace Client.Pages;

[Layout(typeof(EmptyLayout))]
[Route("/Maintenance-second")]
public class Maintenance : ComponentBase
{
	private const string ScopeId = "b-1eu9ug4n3z";

	#region Injections

	/// <summary>
	/// Dereferenced with the null-forgiving operator in OnInitializedAsync, so rendering this page
	/// without an ancestor that cascades a Loader throws a NullReferenceException.
	/// </summary>
	[CascadingParameter]
	public Loader? Loader { get; set; }

	[Inject]
	private ICacheService Cache { get; set; } = default!;

	[Inject]
	private NavigationManager NavigationManager { get; set; } = default!;

	#endregion

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "wrapper container-fluid");
		builder.AddAttribute(2, ScopeId);

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "join-game-header d-none d-lg-flex container");
		builder.AddAttribute(5, ScopeId);
		// Sequences here run 6 to 10, 12 to 16 and 18 to 22 because AddNavLink uses five numbers
		// per call; 11 and 17 hold the whitespace between buttons and must stay outside those
		// ranges.
		AddNavLink(builder, 6, "home",
			"<button class=\"btn nav-btn\" style=\"width: 100px\" b-1eu9ug4n3z>\n                Home\n            </button>");
		builder.AddMarkupContent(11, "\n        ");
		AddNavLink(builder, 12, "faq",
			"<button class=\"btn nav-btn\" b-1eu9ug4n3z>\n                FAQ\n            </button>");
		builder.AddMarkupContent(17, "\n        ");
		AddNavLink(builder, 18, "leaderboard",
			"<button class=\"btn nav-btn\" style=\"width: 100%\" b-1eu9ug4n3z>\n                Leaderboard\n            </button>");
		builder.CloseElement();

		builder.AddMarkupContent(23, "\n\n    ");
		builder.AddMarkupContent(24, "<div class=\"fg container-fluid\" b-1eu9ug4n3z><div class=\"bg-logo text-center\" b-1eu9ug4n3z><img src=\"/icons/crimecash_game.svg\" alt b-1eu9ug4n3z></div>\n        <div class=\"fg-img text-center\" b-1eu9ug4n3z><img src=\"/img/bg_maintenance.svg\" alt b-1eu9ug4n3z>\n            <div class=\"maintenance-text-wrapper\" b-1eu9ug4n3z><div class=\"maintenance-text\" b-1eu9ug4n3z><div class=\"d-sm-flex justify-content-center\" b-1eu9ug4n3z><p b-1eu9ug4n3z>The website is under maintenance<span class=\"d-none d-sm-inline\" b-1eu9ug4n3z>.</span></p>\n                        <p b-1eu9ug4n3z>We apologize for any inconvenience<span class=\"d-none d-sm-inline\" b-1eu9ug4n3z>.</span></p></div>   \n                     <p b-1eu9ug4n3z>We will be back shortly<span class=\"d-none d-sm-inline\" b-1eu9ug4n3z>.</span></p></div></div></div></div>");

		// Only the outer wrapper is still open here; the header was closed earlier and the markup
		// block needs no closing.
		builder.CloseElement();
	}

	private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string buttonMarkup)
	{
		builder.OpenComponent<NavLink>(sequence);
		builder.AddAttribute(sequence + 1, "class", "navbar-brand me-md-4");
		builder.AddAttribute(sequence + 2, "href", href);
		// The fragment runs later, when NavLink renders, with its own builder, so sequence + 4
		// only needs to stay stable, not distinct from the parent's numbers.
		builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(child => child.AddMarkupContent(sequence + 4, buttonMarkup)));
		builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		await Loader!.WaitFor(Initialize(), true);
	}

	private async Task Initialize()
	{
		// A null status keeps the page, as a true Result does; only false triggers the forced
		// reload to the root.
		BooleanResponse? status = await Cache.GetCachedAsync<BooleanResponse>("game/maintenance", ServiceConstants.GameMaintenanceCacheExpiration)!;
		if (status is { Result: false })
		{
			NavigationManager.NavigateTo("/", true);
			return;
		}
	}
}
