/*
 * Renders a maintenance notice at the /maintenance route inside EmptyLayout, and sends the browser
 * to the site root once the cached game/maintenance status reports false. BuildRenderTree nests
 * three divs that carry the scope attribute. It adds three NavLink buttons through AddNavLink,
 * then fixed markup for the logo and the notice. OnInitializedAsync passes the Initialize task to
 * the cascaded Loader's WaitFor, so the status check runs under that loader.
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
[Route("/maintenance")]
public class Maintenance_second : ComponentBase
{
	/// <summary>
	/// Each opened element gets this as a valueless attribute, and it is also written literally
	/// inside every markup string, so a change here must be repeated in those strings for scoped
	/// styles to keep matching.
	/// </summary>
	private const string ScopeId = "b-mxxbllklk1";

	#region Injections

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
		builder.AddAttribute(1, "class", "container-fluid wrapper");
		builder.AddAttribute(2, ScopeId);

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "container text-center");
		builder.AddAttribute(5, ScopeId);

		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "flex-row");
		builder.AddAttribute(8, ScopeId);
		// Each AddNavLink call takes five sequence numbers, so this one uses 9 to 13 and the
		// whitespace after it takes 14; the next calls start at 15 and 21 for the same reason.
		AddNavLink(builder, 9, "home",
			"<button class=\"btn nav-btn d-none d-xl-block\" b-mxxbllklk1>\n                    Home\n                </button>");
		builder.AddMarkupContent(14, "\n            ");
		AddNavLink(builder, 15, "faq",
			"<button class=\"btn nav-btn d-none d-xl-block\" b-mxxbllklk1>\n                    FAQ\n                </button>");
		builder.AddMarkupContent(20, "\n            ");
		AddNavLink(builder, 21, "leaderboard",
			"<button class=\"btn nav-btn d-none d-xl-block\" style=\"width: 100%\" b-mxxbllklk1>\n                    Leaderboard\n                </button>");
		builder.CloseElement();

		builder.AddMarkupContent(26, "\n        ");
		builder.AddMarkupContent(27, "<div class=\"bg-logo\" b-mxxbllklk1><img src=\"/icons/crimecash_game.svg\" alt b-mxxbllklk1></div>\n        ");
		builder.AddMarkupContent(28, "<div class=\"text-center striped\" b-mxxbllklk1><span class=\"striped_line\" b-mxxbllklk1>The website is under maintenance. We apologize for any inconvenience.</span></div>\n        <img src=\"/img/gangsters_2.svg\" alt class=\"gangsters\" b-mxxbllklk1>");

		// Closes the container and then the outer wrapper, matching the two OpenElement calls
		// still open after the flex row.
		builder.CloseElement();
		builder.CloseElement();
	}

	private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string buttonMarkup)
	{
		builder.OpenComponent<NavLink>(sequence);
		builder.AddAttribute(sequence + 1, "class", "navbar-brand");
		builder.AddAttribute(sequence + 2, "href", href);
		builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(child => child.AddMarkupContent(sequence + 4, buttonMarkup)));
		builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		await Loader!.WaitFor(Initialize(), true);
	}

	private async Task Initialize()
	{
		BooleanResponse? status = await Cache.GetCachedAsync<BooleanResponse>("game/maintenance", ServiceConstants.GameMaintenanceCacheExpiration)!;
		// Only a response whose Result is false redirects; a null response or a true result leaves
		// the notice shown, and the true argument forces a full page load instead of client-side
		// routing.
		if (status is { Result: false })
		{
			NavigationManager.NavigateTo("/", true);
			return;
		}
	}
}
