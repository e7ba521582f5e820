/*
 * Renders the landing page under the navbar layout: a first screen with a title, a play link and a
 * "Watch Video" button, then the roadmap and partner sections, and, while toggled on, a full video
 * overlay. Most of the page is fixed markup held in string constants and written out as-is. The
 * only changing state is a flag flipped by the button and the overlay. That flag decides whether
 * the overlay is built on the next render. On first load the page holds the shared loader for half
 * a second.
 */
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Client.Shared.Components.Loader;
using Client.Services;

namespace Client.Pages
{
    [Layout(typeof(AppLayoutWithNavbarInfo))]
    [Route("/home")]
    public class Home : StateDataChangeableBase
    {
        /// <summary>
        /// Scope attribute for isolated CSS; scoped style rules only match elements carrying it, so
        /// every element built here gets it with no value.
        /// </summary>
        private const string CssScope = "b-qkqvtk7xtj";

        /// <summary>
        /// Markup constants are inserted verbatim by AddMarkupContent and are not parsed into
        /// render frames, so each tag inside them carries the scope attribute written out by hand;
        /// a new tag without it loses the page's scoped styles.
        /// </summary>
        private const string TextImageMarkup =
            "<div class=\"first-screen__text-image\" b-qkqvtk7xtj><img src=\"/img/bullet2.svg\" alt=\"bullet\" b-qkqvtk7xtj></div>\n            ";

        private const string TitleMarkup =
            "<h1 class=\"first-screen__text-title\" b-qkqvtk7xtj>\n                Enter the game and become the richest criminal in <span b-qkqvtk7xtj>DorteVik</span> World.\n            </h1>\n            ";

        private const string PlayButtonMarkup =
            "<div b-qkqvtk7xtj><a class=\"first-screen__game-btn\" href=\"/\" b-qkqvtk7xtj>Play game</a></div>\n                ";

        private const string ScreenImageMarkup =
            "<div class=\"first-screen__image\" b-qkqvtk7xtj><img src=\"/img/mafia.svg\" alt=\"mafia\" b-qkqvtk7xtj></div>";

        private const string RoadmapMarkup =
            "<div class=\"roadmap\" b-qkqvtk7xtj><h2 class=\"section__title\" b-qkqvtk7xtj>Roadmap</h2>\n        <div class=\"roadmap__image\" b-qkqvtk7xtj><img src=\"/img/crime_board.png\" alt=\"roadmap\" class=\"crime_board\" b-qkqvtk7xtj>\n            <img src=\"/img/crime_board_s.png\" alt=\"roadmap\" class=\"crime_board_s\" b-qkqvtk7xtj>\n            <img src=\"/img/crime_board_xs.png\" alt=\"roadmap\" class=\"crime_board_xs\" b-qkqvtk7xtj></div></div>\n    ";

        private const string PartnersMarkup =
            "<div class=\"partner\" b-qkqvtk7xtj><h2 class=\"partner__title section__title\" b-qkqvtk7xtj>partner</h2>\n        <ul class=\"partner__list\" b-qkqvtk7xtj><li class=\"partner__list-item item1\" b-qkqvtk7xtj><a href=\"https://fantom.foundation/\" target=\"_blank\" class=\"partner__list-item__link text-link fantom-link\" b-qkqvtk7xtj><img src=\"/img/fantom_smart_chain.svg\" alt=\"Fantom smart chain\" b-qkqvtk7xtj>\n                    Fantom smart chain\n                </a></li>\n            <li class=\"partner__list-item item2\" b-qkqvtk7xtj><a href=\"https://www.certik.com/\" target=\"_blank\" class=\"partner__list-item__link text-link certik-link\" b-qkqvtk7xtj><img src=\"/img/certik.svg\" alt=\"CertiK\" b-qkqvtk7xtj>\n                    CertiK\n                </a></li>\n            <li class=\"partner__list-item item3\" b-qkqvtk7xtj><a href=\"https://www.skymanventures.com/\" target=\"_blank\" class=\"partner__list-item__link\" b-qkqvtk7xtj><img src=\"/img/skyman.svg\" alt=\"skyman\" b-qkqvtk7xtj></a></li>\n            <li class=\"partner__list-item item4\" b-qkqvtk7xtj><a href=\"https://www.kabaal.io/\" target=\"_blank\" class=\"partner__list-item__link\" b-qkqvtk7xtj><img src=\"/img/kabaal.svg\" alt=\"kabaal\" b-qkqvtk7xtj></a></li>           \n            <li class=\"partner__list-item item5\" b-qkqvtk7xtj><a href=\"https://www.binance.com/\" target=\"_blank\" class=\"partner__list-item__link\" b-qkqvtk7xtj><img src=\"/img/binance.svg\" alt=\"binance\" b-qkqvtk7xtj></a></li>         \n            <li class=\"partner__list-item item6\" b-qkqvtk7xtj><a href=\"https://www.oxbull.tech/#/home\" target=\"_blank\" class=\"partner__list-item__link text-link oxbull-link\" b-qkqvtk7xtj>\n                    OxBull\n                </a></li>\n            <li class=\"partner__list-item item7\" b-qkqvtk7xtj><a href=\"https://jallelix.io/\" target=\"_blank\" class=\"partner__list-item__link\" b-qkqvtk7xtj><img src=\"/img/jallelix.svg\" alt=\"jallelix\" b-qkqvtk7xtj></a></li>\n            <li class=\"partner__list-item item8\" b-qkqvtk7xtj><a href=\"https://corestarter.com/\" target=\"_blank\" class=\"partner__list-item__link text-link corestarter-link\" b-qkqvtk7xtj><img src=\"/img/corestarter.svg\" alt=\"Corestarter\" b-qkqvtk7xtj>\n                    Corestarter\n                </a></li></ul></div>";

        /// <summary>
        /// Built only while the overlay is shown, so hiding the overlay takes the iframe out of the
        /// DOM and unloads the player, and showing it again starts the embed afresh.
        /// </summary>
        private const string VideoMarkup =
            "<iframe id=\"video\" width=\"480\" height=\"360\" class=\"landing-video\" src=\"https://www.youtube.com/embed/3xNf8iic5oE?&playlist=3xNf8iic5oE&autoplay=1&loop=1&mute=1\" allow=\"accelerometer; autoplay; clipboard-write; encrypted-media; gyroscope; muted; picture-in-picture\" allowfullscreen b-qkqvtk7xtj></iframe>";

        /// <summary>
        /// Read by BuildRenderTree and flipped only by VideoButtonClick; false keeps the overlay
        /// out of the tree.
        /// </summary>
        private bool _isVideoShowed = false;

        /// <summary>
        /// Supplied by an ancestor that cascades a Loader; OnInitializedAsync calls it without a
        /// null check, so the page must sit under such an ancestor.
        /// </summary>
        [CascadingParameter] public Loader Loader { get; set; }
        [CascadingParameter] public Shared.Error Error { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Sequence numbers are literal constants tied to their source position so the renderer can
        /// diff one render against the next; giving two calls the same number or computing them
        /// would break that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container minus-margin");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "first-screen");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "first-screen__text");
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9, TextImageMarkup);
            builder.AddMarkupContent(10, TitleMarkup);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "first-screen__text-buttons");
            builder.AddAttribute(13, CssScope);
            builder.AddMarkupContent(14, PlayButtonMarkup);

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "first-screen__video");
            builder.AddAttribute(17, CssScope);

            builder.OpenElement(18, "a");
            builder.AddAttribute(19, "class", "first-screen__video-btn");
            // Passing this as receiver routes the click through the component, so the flipped flag
            // shows up in the render that follows the handler.
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, VideoButtonClick));
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, "Watch Video");
            builder.CloseElement();

            // These three closes end, in order, first-screen__video, first-screen__text-buttons
            // and first-screen__text; the image below therefore sits beside the text column inside
            // first-screen.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(23, "\n        ");
            builder.AddMarkupContent(24, ScreenImageMarkup);
            // Closes first-screen, so the roadmap and partners follow it as siblings inside the
            // container.
            builder.CloseElement();

            builder.AddMarkupContent(25, "\n    ");
            builder.AddMarkupContent(26, RoadmapMarkup);
            builder.AddMarkupContent(27, PartnersMarkup);
            // Closes the outer container; the overlay below is built as its sibling, outside the
            // container.
            builder.CloseElement();

            if (_isVideoShowed)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "video-wrapper");
                // Same handler as the button, so a click anywhere on the overlay, including over
                // the iframe area it wraps, flips the flag back and removes the overlay.
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, VideoButtonClick));
                builder.AddAttribute(31, CssScope);
                builder.AddMarkupContent(32, VideoMarkup);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Toggle rather than set: the button opens the overlay and the overlay click closes it,
        /// e.g. false → true on "Watch Video", true → false on the overlay.
        /// </summary>
        private void VideoButtonClick()
        {
            _isVideoShowed = !_isVideoShowed;
        }

        /// <summary>
        /// Keeps the loader shown for a fixed 500 ms while the page initializes; the delay does no
        /// other work.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(Task.Delay(TimeSpan.FromMilliseconds(500)), true);
        }
    }
}
