/*
 * Renders the referral program dashboard page for the current player. It shows a copyable referral
 * link with share buttons and tips, four totals boxes, and a referral history table.
 * InitializePage runs on first load and again whenever app state changes. It builds the link,
 * loads history through AttachInfo from the subgraph and two HTTP endpoints, and reads the
 * referral counts; BuildRenderTree draws nothing until _isLoaded is set. Below a width of 992 the
 * history is paged through GetPaginatedInfos and a pager whose OnPageChanged refetches the list,
 * while wider screens show the whole list at once.
 */
using Blazored.Toast.Services;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Client.Pages;
using Client.Services;
using Client.Services.Clipboard;
using Client.Services.CrimerInteraction;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Client.Shared.Components.Tooltip;
using Domain.GraphQl;
using Nethereum.UI;
using System.Numerics;
using System.Timers;
using System.Web;
using BlazorPagination;
using Domain.GraphQl.Models;


namespace Client.Shared.Statistics
{
    /// <summary>
    /// Reached at the referral program route and rendered inside the dashboard layout;
    /// OnAppStateChange is overridden here to reload all data.
    /// </summary>
    [Route("/dashboard/referralProgram")]
    [Layout(typeof(Pages.Dashboard))]
    public class MyReferrals : StateDataChangeableBase
    {
        /// <summary>
        /// One-based page index of the mobile history list; GetPaginatedInfos skips (_currentPage -
        /// 1) * _elementsOnPage entries.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// Set by UpdatePaginationData from the total count and passed both to the pager and to the
        /// page-of-pages text.
        /// </summary>
        private int _pagesCount = 1;
        /// <summary>
        /// Rows per mobile page: 4 above 640 px wide, 2 at 640 or below. It is set only on narrow
        /// screens, so it stays 0 on desktop, where no paging happens.
        /// </summary>
        private int _elementsOnPage;
        /// <summary>
        /// Number of history entries before paging, recorded by GetPaginatedInfos; the mobile
        /// footer appears only when it exceeds _elementsOnPage.
        /// </summary>
        private int _overallCount;

        /// <summary>
        /// Rows being displayed: the current page on narrow screens, the full newest-first list on
        /// wide ones.
        /// </summary>
        private List<(string ReferralAddress, string BonusType, DateTime Date)> _referralsStatistics =
            new List<(string ReferralAddress, string BonusType, DateTime Date)>();

        /// <summary>
        /// Built on each initialization from the current account address, then shown, copied and
        /// put into the share links.
        /// </summary>
        private string _userReferralLink = "";
        /// <summary>
        /// Switches the clipboard icon to its checked form until the timer in
        /// OnCopyReferralBtnClick resets it.
        /// </summary>
        private bool _isCopied;
        /// <summary>
        /// Referral counts read from the subgraph crimer storage record for this account and round.
        /// </summary>
        private BigInteger _amountOfReferrals = 0;
        private BigInteger _amountOfVerifiedReferrals = 0;
        /// <summary>
        /// Per-referral multipliers for the Attack and CCASH totals, e.g. 3 referrals show 1500
        /// Attack and 3000 CCASH.
        /// </summary>
        private BigInteger AttackReferralBonus = new(500);
        private BigInteger CashReferralBonus =  new(1000);
        /// <summary>
        /// Guards BuildRenderTree. It is cleared at the start of InitializePage and set again in
        /// its finally block, so the page renders even after a failed load.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Appended to the referral link in the Twitter and Telegram share URLs.
        /// </summary>
        private const string ShareText = "Let`s play CrimeCash together! Join via my referral link and get some juicy game bonuses :)";

        /// <summary>
        /// Passed unchanged to TipsButtonComponent as its list of tips.
        /// </summary>
        private string[] TipsReferralProgram = new[]
        {
            "You will get a reward of some CCASH and Attack Power (depends on day number) when someone clicks on the link.",
            "You will gain a referral if the user joins the game.",
            "If you have more than 2 referrals you get 50% farming bonus. ",
            "The referral bonus is valid only during the current season."
        };
        
        [Inject] private ServiceManager ServiceManager { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IClipboardService ClipboardService{ get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }
        [Inject] private IHttpService Http { get; set; }
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

        public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

        /// <summary>
        /// Invoked by the tips button through a wrapping Func; InitializePage subscribes TipToggler
        /// to it.
        /// </summary>
        public TipsToggled TipsTogglerEventHandler;

        /// <summary>
        /// Supplied by an ancestor component; the first load and every reload are awaited through
        /// its WaitFor.
        /// </summary>
        [CascadingParameter]
        public Loader Loader { get; set; }

        /// <summary>
        /// Draws nothing until loading finishes. It then draws either a single availability
        /// message, or the link, the totals and a table chosen by the 992 px width breakpoint. Each
        /// section sits in its own region so its inner sequence numbers stay independent of the
        /// others.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!_isLoaded)
            {
                return;
            }

            var unavailabilityMessage = GetUnavailabilityMessage();
            if (unavailabilityMessage != null)
            {
                builder.OpenElement(0, "h2");
                builder.AddAttribute(1, "class", "text-white");
                builder.AddContent(2, unavailabilityMessage);
                builder.CloseElement();
                return;
            }

            builder.OpenRegion(3);
            RenderReferralLinks(builder);
            builder.CloseRegion();

            builder.OpenRegion(4);
            RenderTotals(builder);
            builder.CloseRegion();

            // Matches the breakpoint InitializePage uses to decide whether the list is loaded as
            // one page or in full.
            if (AppState.Dimension.Width < 992)
            {
                builder.OpenRegion(5);
                RenderMobileTable(builder);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(6);
                RenderDesktopTable(builder);
                builder.CloseRegion();
            }
        }

        /// <summary>
        /// Checks run in order and the first failing one wins, e.g. a closed round reports the
        /// round message even if the player has not joined. Returns null when the page may be
        /// shown. InitializePage checks the same conditions except ownership before loading
        /// anything.
        /// </summary>
        private string GetUnavailabilityMessage()
        {
            if (!AppState.IsEverythingDeployed)
            {
                return "Deploy everything to access this page";
            }

            if (!AppState.IsRoundOpened)
            {
                return "Round is not opened yet";
            }

            if (AppState.IsOwner)
            {
                return "Owner cannot use this page";
            }

            if (AppState.CurrentCrimer is null || !AppState.CurrentCrimer.Exist)
            {
                return "Please Join the game";
            }

            return null;
        }

        /// <summary>
        /// Builds the link box, whose click copies the link, followed by the Twitter and Telegram
        /// share links and the tips button, all inside one outer div.
        /// </summary>
        private void RenderReferralLinks(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex margins referal-links");

            builder.OpenComponent<Tooltip>(2);
            builder.AddAttribute(3, "Text", "Click To Copy");
            builder.AddAttribute(4, "Style", "width: 120px; bottom: -45px; right: 0;");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(linkBuilder =>
            {
                linkBuilder.OpenElement(6, "div");
                linkBuilder.AddAttribute(7, "class", "rounded-box-10 info-box px-3");
                // Created with this component as receiver, so the switch to the checked icon is
                // rendered once the async copy handler returns.
                linkBuilder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCopyReferralBtnClick));
                linkBuilder.OpenElement(9, "span");
                linkBuilder.AddAttribute(10, "class", "text-saria-condensed my-referrals-link-text");
                linkBuilder.AddContent(11, _userReferralLink);
                linkBuilder.CloseElement();
                linkBuilder.AddMarkupContent(12, "\n");
                linkBuilder.OpenElement(13, "i");
                linkBuilder.AddAttribute(14, "class", _isCopied ? "bi bi-clipboard-check" : "bi bi-clipboard");
                linkBuilder.AddAttribute(15, "style", "margin-left: 10px;");
                linkBuilder.CloseElement();
                linkBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(16, "\n");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "referal-links-bottom");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "soc-links");

            builder.OpenComponent<NavLink>(21);
            // The link, two newlines and ShareText go URL-encoded into Twitter's single text
            // parameter.
            builder.AddAttribute(22, "href", "https://twitter.com/intent/tweet?text=" + HttpUtility.UrlEncode(_userReferralLink + "\n\n" + ShareText));
            builder.AddAttribute(23, "target", "_blank");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(linkBuilder =>
                linkBuilder.AddMarkupContent(25, "<div class=\"rounded-box-10 info-box\" style=\"margin-left:40px;padding: 7px;\"><img src=\"/img/twitter.svg\" alt class=\"svg-filter-white\" style=\"height: 20px; width: 20px;\"></div>")));
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\n");

            builder.OpenComponent<NavLink>(27);
            // Telegram takes the link and the text as separate URL-encoded parameters.
            builder.AddAttribute(28, "href", "https://t.me/share/url?url=" + HttpUtility.UrlEncode(_userReferralLink) + "&text=" + HttpUtility.UrlEncode(ShareText));
            builder.AddAttribute(29, "target", "_blank");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(linkBuilder =>
                linkBuilder.AddMarkupContent(31, "<div class=\"rounded-box-10 info-box info-box-second mx-3\"><img src=\"/img/telegram.svg\" alt class=\"svg-filter-white\" style=\"height: 20px; width: 20px;\"></div>")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.AddMarkupContent(32, "\n");

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "ms-auto tips-wrap");
            builder.OpenComponent<TipsButtonComponent>(35);
            // Wrapped in a lambda so the delegate field is read at click time, after
            // InitializePage has attached TipToggler.
            builder.AddAttribute(36, "TipsTogglerEventHandler", new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
            builder.AddAttribute(37, "TipsArray", TipsReferralProgram);
            builder.AddAttribute(38, "StyleTipsModal", "margin-top: 3em; height: 45%;");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Four boxes in fixed order. The CCASH and Attack values multiply the total referral
        /// count, not the verified count, by the per-referral bonuses.
        /// </summary>
        private void RenderTotals(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "total-info margins");

            RenderTotalBox(builder, 2, "rounded-box-10 text-saria-condensed total-box-info", "margin-right:5px;",
                "Total", " Referrals", _amountOfReferrals.ToString());
            builder.AddMarkupContent(3, "\n\n");
            RenderTotalBox(builder, 4, "rounded-box-10 text-saria-condensed total-box-info", null,
                "Verified", " Referrals", _amountOfVerifiedReferrals.ToString());
            builder.AddMarkupContent(5, "\n\n");
            RenderTotalBox(builder, 6, "rounded-box-10 text-saria-condensed total-box-info", null,
                "Total", " CCASH", $"{_amountOfReferrals * CashReferralBonus:#,##0.##}");
            builder.AddMarkupContent(7, "\n\n");
            RenderTotalBox(builder, 8, "rounded-box-10 text-saria-condensed total-box-info total-box-info-last", null,
                "Total ", " Attack", $"{_amountOfReferrals * AttackReferralBonus:#,##0.##}");

            builder.CloseElement();
        }

        /// <summary>
        /// Shared by all four total boxes. Opening a region at the caller's sequence lets every
        /// call reuse frame numbers 0 to 14 without clashing. A null style leaves the style
        /// attribute out.
        /// </summary>
        private static void RenderTotalBox(RenderTreeBuilder builder, int sequence, string cssClass, string style,
            string title, string accent, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "style", style);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "total h-100");
            builder.AddContent(5, title);
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "text-orange");
            builder.AddContent(8, accent);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "value");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "text-white bold");
            builder.AddContent(14, value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one card per row of the current page, with fixed labels beside the values. A
        /// footer with counts and a pager follows when more entries exist than fit on one page.
        /// Dates here use the default ToString format, unlike the desktop table.
        /// </summary>
        private void RenderMobileTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table-wrapper");

            foreach (var (name, bonusType, date) in _referralsStatistics)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "mobile-table");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "mobile-table-content");
                builder.AddMarkupContent(6,
                    "<div class=\"mobile-table-col-left\"><div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Name</span></div>\n" +
                    "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">bonus type</span></div>\n" +
                    "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">date</span></div></div>\n");

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "mobile-table-col-right");
                RenderMobileRow(builder, 9, name);
                builder.AddMarkupContent(10, "\n");
                RenderMobileRow(builder, 11, bonusType);
                builder.AddMarkupContent(12, "\n\n");
                RenderMobileRow(builder, 13, date.ToString());
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            // Example: 9 entries at 4 per page show "4 transactions from 9" and "page 1 from 3".
            if (_overallCount > _elementsOnPage)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "tables-footer");
                builder.AddAttribute(16, "style", "flex-direction: " + (AppState.Dimension.Width < 992 ? "column" : "row"));

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "tables-footer__left");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "tables-footer__left--up");

                builder.OpenElement(21, "div");
                builder.OpenElement(22, "span");
                builder.AddAttribute(23, "class", "text-orange");
                // Rows on the current page, not the overall total.
                builder.AddContent(24, _referralsStatistics.Count());
                builder.CloseElement();
                builder.AddContent(25, " transactions from ");
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "class", "text-orange");
                builder.AddContent(28, _overallCount);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(29, "\n");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "m-1");
                builder.AddContent(32, "page ");
                builder.OpenElement(33, "span");
                builder.AddAttribute(34, "class", "text-orange");
                builder.AddContent(35, _currentPage);
                builder.CloseElement();
                builder.AddContent(36, " from ");
                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "class", "text-orange");
                builder.AddContent(39, _pagesCount);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(40, "\n");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "paginator");
                builder.OpenComponent<BlazorPager>(43);
                builder.AddAttribute(44, "CurrentPage", _currentPage);
                builder.AddAttribute(45, "PageCount", _pagesCount);
                // Selecting a page calls OnPageChanged, which refetches and reslices the list.
                builder.AddAttribute(46, "OnPageChanged", new Func<int, Task>(OnPageChanged));
                builder.AddAttribute(47, "ShowFirstLast", false);
                builder.AddAttribute(48, "ShowPageNumbers", true);
                builder.AddAttribute(49, "VisiblePages", 3);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        /// <summary>
        /// The region lets each row reuse sequence numbers 0 to 4 at whichever position the caller
        /// passes.
        /// </summary>
        private static void RenderMobileRow(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table-row");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "mobile-table-text");
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static header markup, then either a single empty-history row or one row per entry, with
        /// the date as day/month/year and 24-hour time.
        /// </summary>
        private void RenderDesktopTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "asset-scroll mt-30px referrals-table");
            builder.AddMarkupContent(2,
                "<div class=\"container-fluid p-0 my-referrals-table-border mb-15px\"><div class=\"row text-saria-condensed my-referrals-table-title\">" +
                "<div class=\"col my-referrals-table-border-right\">Name</div>\n" +
                "<div class=\"col my-referrals-table-border-right\">Bonus Type</div>\n" +
                "<div class=\"col\">Date</div></div></div>\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container-fluid p-0");

            if (_referralsStatistics.Count == 0)
            {
                builder.AddMarkupContent(5,
                    "<div class=\"row text-saria-condensed my-referrals-table-body m-0\"><div class=\"col text-center\">\n" +
                    "Referrals history is empty\n" +
                    "</div></div>");
            }
            else
            {
                foreach (var (name, bonusType, date) in _referralsStatistics)
                {
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "row text-saria-condensed my-referrals-table-body border-top-bottom m-0");

                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "col d-flex justify-content-center");
                    builder.OpenElement(10, "span");
                    builder.AddContent(11, name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(12, "\n");

                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", "col");
                    builder.OpenElement(15, "span");
                    builder.AddContent(16, bonusType);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(17, "\n");

                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "col d-flex justify-content-center");
                    builder.OpenElement(20, "span");
                    builder.AddContent(21, date.ToString("dd/MM/yyyy HH:mm:ss"));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Fetches the complete history again on every call, stores its length in _overallCount and
        /// returns one page. Example: page 3 at 4 per page skips 8 entries and takes entries 9 to
        /// 12; a short last page just returns fewer rows.
        /// </summary>
        private async Task<List<(string ReferralAddress, string BonusType, DateTime Date)>>
            GetPaginatedInfos()
        {
            var referrals = await AttachInfo();
            _overallCount = referrals.Count;
            var paginatedrReferrals = referrals.Skip((_currentPage - 1) * _elementsOnPage)
                .Take(_elementsOnPage)
                .ToList();

            return paginatedrReferrals;
        }

        /// <summary>
        /// Rounds up so a partial last page counts, e.g. 9 entries at 4 per page give 2.25, hence 3
        /// pages. It is called only on the narrow-screen path, where _elementsOnPage has just been
        /// set to 2 or 4.
        /// </summary>
        private void UpdatePaginationData(int totalCount)
        {
            double pagination = (double) totalCount / _elementsOnPage;
            _pagesCount = (int) Math.Ceiling(pagination);
        }

        /// <summary>
        /// Sets the page first because GetPaginatedInfos reads _currentPage, then replaces the
        /// displayed rows and requests a re-render.
        /// </summary>
        private async Task OnPageChanged(int newPage)
        {
            Logger.LogInformation($"new page: {newPage}");
            _currentPage = newPage;

            var results = await GetPaginatedInfos();
            _referralsStatistics = results.ToList();
            StateHasChanged();
        }

        /// <summary>
        /// The loader stays active while InitializePage runs and is awaited until it finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(InitializePage());
        }

        /// <summary>
        /// Merges two sources into one newest-first list. Subgraph referral records for this
        /// account and round are labelled "Join The Game", and secret-link referrals from the
        /// "referral" endpoint are labelled "By Secret Link". Subgraph records take the name of the
        /// user whose ContractId matches the record's Crimer, or "Unnamed", and their Time is read
        /// as Unix seconds and converted to UTC. A null response from either HTTP call is treated
        /// as an empty list.
        /// </summary>
        private async Task<List<(string ReferralAddress, string BonusType, DateTime Date)>> AttachInfo()
        {
            var roundNumber = AppState.RoundNumber;
            var referralsStatistics =
                await SubgraphQueryService.GetReferralsStatisticsByUserAndCrimerId(AppState.CurrentAccountAddress,
                    roundNumber);
            var result = await Http.GetAsync<List<UserInfo>>("userinfo");
            var users = result ?? new List<UserInfo>();

            var res = referralsStatistics.Select(
                    referral => new
                    {
                        referral,
                        byReferralName = users.FirstOrDefault(user => user.ContractId == referral.Crimer)
                            ?.Name ?? "Unnamed"
                    })
                .Select(
                    a => new
                    {
                        a,
                        dateTimeUtc = DateTimeOffset.FromUnixTimeSeconds((long) a.referral.Time).UtcDateTime
                    })
                .Select(a =>
                    (a.a.byReferralName, "Join The Game", a.dateTimeUtc)).ToList();
            
            var result1 = await Http.GetAsync<IEnumerable<UserReferral>>("referral");
            var refUsers = result1 ?? Enumerable.Empty<UserReferral>();
            
            res.AddRange(
                refUsers.Where(referral => string.Equals(referral.UserAddress, AppState.CurrentAccountAddress, StringComparison.OrdinalIgnoreCase))
                    .Select(referral => ("Unnamed", "By Secret Link", referral.DateTime))
            );

            // Arguments are swapped so that later dates sort first.
            res.Sort((x, y) => DateTime.Compare(y.Item3, x.Item3));
            
            return res;
        }
        
        /// <summary>
        /// Clears the rows and the loading flag and re-renders, then loads the link, the history
        /// and the counts in that order. When the page is unavailable it returns early and leaves
        /// the link and totals as they were. Any exception is only logged at debug level; the
        /// finally block still marks the page loaded, so BuildRenderTree shows whatever was set
        /// before the failure.
        /// </summary>
        private async Task InitializePage()
        {
            // Removing before adding keeps a single TipToggler subscription when InitializePage
            // runs again after app state changes. Without it each reload would add another
            // handler, and one click would flip the flag several times.
            TipsTogglerEventHandler -= TipToggler;
            TipsTogglerEventHandler += TipToggler;

            try
            {
                _isLoaded = false;
                _referralsStatistics.Clear();
                StateHasChanged();

                if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened ||
                    AppState.CurrentCrimer is null || !AppState.CurrentCrimer.Exist)
                {
                    return;
                }

                // Constructed on each initialization, and used here only to build the referral
                // link for the current account.
                var referralProgramService = new CreateCrimerService(ServiceManager, EthereumHostProvider, AppState,
                    Http,
                    NavigationManager, Logger, Configuration);

                _userReferralLink = referralProgramService.GetReferralLinkOfUser(AppState.CurrentAccountAddress);
                Logger.LogDebug("user referral link: " + _userReferralLink);

                if (AppState.Dimension.Width < 992)
                {
                    // A width above 640 gives 4 rows per page and 640 or less gives 2; the
                    // fallback arm keeps the previous value.
                    int TmpElementsOnPage = (AppState.Dimension.Width) switch
                    {
                        > 640 and < 992 => 4,
                        <= 640 => 2,
                        _ => _elementsOnPage
                    };
                    _elementsOnPage = TmpElementsOnPage;

                    _referralsStatistics = await GetPaginatedInfos();
                    // The page count is computed once here from the total; later page changes
                    // reuse it.
                    UpdatePaginationData(_overallCount);
                }
                else
                {
                    // Wide screens load the full list without paging.
                    _referralsStatistics = await AttachInfo();
                }

                // The storage record id joins the account address and the round number with an
                // underscore.
                var data = await SubgraphQueryService.GetCrimerInfoStorageById((string) $"{AppState.CurrentAccountAddress}_{AppState.RoundNumber}");
                _amountOfReferrals = data.AmountReferral;
                _amountOfVerifiedReferrals = data.AmountOfVerifiedReferrals;

                _isLoaded = true;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                Logger.LogDebug($"MyReferral component exception: {ex}");
            }
            finally
            {
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Any app state change reruns the whole initialization under the loader.
        /// </summary>
        protected override async Task OnAppStateChange(object sender, AppState newAccount)
        {
            await Loader.WaitFor(InitializePage());
        }

        /// <summary>
        /// Copies the link and shows the checked icon, then a 1.5 second timer clears the icon and
        /// re-renders. System.Timers.Timer repeats by default, so its handler stops it after the
        /// first tick; each click starts a new timer.
        /// </summary>
        private async Task OnCopyReferralBtnClick()
        {
            await ClipboardService.WriteTextAsync(_userReferralLink);
            _isCopied = true;

            var changeToOriginal = new System.Timers.Timer(1500);
            changeToOriginal.Elapsed += (_, _) =>
            {
                _isCopied = false;
                StateHasChanged();
                changeToOriginal.Stop();
            };
            changeToOriginal.Start();
        }

        private bool IsTipsDisplayed { get; set; }

        /// <summary>
        /// Flips the visibility flag and returns the new value as an already completed task.
        /// </summary>
        private Task<bool> TipToggler(MouseEventArgs eventArg) =>
            Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);
    }
}
