/*
 * Renders the /partnership page inside EmptyLayout as a single block of fixed markup, with no
 * parameters, injections or state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Client.Shared.Layouts;

namespace Client.Pages;

[Layout(typeof(EmptyLayout))]
[Route("/partnership")]
public class Partnership : ComponentBase
{
	/// <summary>
	/// Every element carries the scope attribute literally so the component's scoped styles apply
	/// to this raw markup; new elements added here must keep that attribute.
	/// </summary>
	private const string Markup =
		"<div class=\"container-fluid wrapper\" b-ynbdeog6vj><div class=\"wraper_for_bg\" b-ynbdeog6vj><div class=\"container\" b-ynbdeog6vj><div class=\"row\" b-ynbdeog6vj><div class=\"col-8 col-md-10 col-xl-7 for_bg\" b-ynbdeog6vj><img src=\"/img/bg_partnership.svg\" alt b-ynbdeog6vj></div>\n\t\t\t\n\t\t\t\t<div class=\"for_logo col-4 col-md-2 col-xl-5\" b-ynbdeog6vj><img src=\"/icons/crimecash_game.svg\" alt class=\"logo\" b-ynbdeog6vj>\n\t\t\t\t\t <p class=\"text-saria-condensed\" b-ynbdeog6vj>ido</p>\n\t\t\t\t\t <p class=\"text-saria-condensed\" b-ynbdeog6vj>FEB 18/19</p>\n\t\t\t\t\t <img src=\"/img/oxy_bull.svg\" class=\"oxy_bull\" b-ynbdeog6vj></div></div>\n\t\t\t<div class=\"row for_img\" b-ynbdeog6vj><img src=\"/img/corestarter.svg\" alt b-ynbdeog6vj>\n\t\t\t\t<img src=\"/img/fmk.svg\" alt b-ynbdeog6vj>\n\t\t\t\t<img src=\"/img/image_70.svg\" alt b-ynbdeog6vj>\n\t\t\t\t<img src=\"/img/fantom_starter.svg\" alt b-ynbdeog6vj></div></div></div></div>";

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// With one frame at sequence 0 and no conditional content, the tree is identical on every
		// render.
		builder.AddMarkupContent(0, Markup);
	}
}
