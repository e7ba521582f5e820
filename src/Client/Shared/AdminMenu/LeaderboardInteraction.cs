/*
 * Renders an admin panel that saves or deletes leaderboard snapshots for the current game round,
 * in one of two modes picked from a dropdown. OnInitializedAsync builds the leaderboard and round
 * services from the injected ones and reads the round number that every later action uses.
 * BuildRenderTree shows either the block-number controls or the week-number controls, depending on
 * _select. Each button runs its task through the cascaded loader. Each save method writes its
 * leaderboards in a fixed order and turns the first false result into an exception, so one catch
 * block can report the error and delete that set for the round.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.CrimeCashGameRounds;
using Client.Services.Http;
using Client.Services.Leaderboard;
using Client.Services.NethereumServiceManager;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Domain.GraphQl;

namespace Client.Shared.AdminMenu
{
    /// <summary>
    /// Admin menu component whose markup is built by hand in BuildRenderTree rather than from a
    /// template; StateDataChangeableBase supplies the component plumbing.
    /// </summary>
    public class LeaderboardInteraction : StateDataChangeableBase
    {
        [Inject] private ILogger _logger { get; set; }
        [Inject] private IToastService _toastService { get; set; }
        [Inject] private IHttpService _httpService { get; set; }
        [Inject] private ServiceManager _serviceManager { get; set; }
        [Inject] private SubgraphQueryService _subgraphQueryService { get; set; }
        /// <summary>
        /// Read synchronously during initialisation to fetch the stored API key for the leaderboard
        /// service.
        /// </summary>
        [Inject] private ISyncLocalStorageService _localStorage { get; set; }
        /// <summary>
        /// Every button routes its task through this loader, so an ancestor has to cascade a Loader
        /// down; otherwise the property stays null.
        /// </summary>
        [CascadingParameter]
        public Components.Loader.Loader _loader { get; set; }

        /// <summary>
        /// Starts at BeforeFinishRound, the enum's first member (value 0), so the first render
        /// shows the block-number controls.
        /// </summary>
        private Select _select;
        /// <summary>
        /// Created in OnInitializedAsync rather than injected, because it needs the API key from
        /// local storage; null until initialisation has run.
        /// </summary>
        private AdminLeaderboardService _leaderboardService;
        private CrimeCashGameRoundsService _crimeCashGameRoundsService;
        /// <summary>
        /// Bound two-way through the onchange binder below and read only when a button is clicked;
        /// defaults to 0.
        /// </summary>
        private int _inputBlockNumber;
        private int _inputWeekNumber;
        /// <summary>
        /// Set once during initialisation and never refreshed, so a round change after the page
        /// loads is not picked up until the component is created again.
        /// </summary>
        private int _actualRoundNumber;

        /// <summary>
        /// Sequence numbers passed to the builder identify each source position for Blazor's
        /// diffing and must stay constant. The two branches below use separate ranges, 11–24 and
        /// 25–38, so switching modes replaces content rather than patching mismatched nodes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "select");
            // The value attribute is formatted from _select, and the binder writes the chosen
            // option back into _select, which triggers a re-render that swaps the visible branch.
            builder.AddAttribute(2, "value", BindConverter.FormatValue(_select));
            builder.AddAttribute(3, "onchange",
                EventCallback.Factory.CreateBinder<Select>(this, value => _select = value, _select));
            // Tells the renderer that onchange updates the value attribute, so the DOM value and
            // the stored field stay in step.
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(4, "option");
            // The binder converts the chosen option's value back into a Select, so these option
            // values must stay matching enum members.
            builder.AddAttribute(5, "value", (object)Select.BeforeFinishRound);
            builder.AddContent(6, "Before Finish Round");
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n        ");
            builder.OpenElement(8, "option");
            builder.AddAttribute(9, "value", (object)Select.Weekly);
            builder.AddContent(10, "Weekly");
            builder.CloseElement();
            builder.CloseElement();

            if (_select == Select.BeforeFinishRound)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "text-white");
                builder.AddMarkupContent(13, "\n            Enter block number: \n            ");
                builder.OpenElement(14, "input");
                // Same two-way binding pattern as the dropdown, here converting the input text to
                // an int.
                builder.AddAttribute(15, "value", BindConverter.FormatValue(_inputBlockNumber));
                builder.AddAttribute(16, "onchange",
                    EventCallback.Factory.CreateBinder(this, value => _inputBlockNumber = value, _inputBlockNumber));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.OpenElement(18, "button");
                // The lambda reads _inputBlockNumber when the click happens, not when the tree is
                // built, so the latest bound value is used.
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await _loader.WaitFor(SaveLeaderboardsBeforeFinishRound(_inputBlockNumber), true)));
                builder.AddContent(20, "Save Leaderboards before finish round");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(21, "div");
                builder.OpenElement(22, "button");
                // Deletion takes no block number: it removes the round's leaderboards by round
                // alone, and the weekly ones as week 4.
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await _loader.WaitFor(DeleteLeaderboardsBeforeFinishRound(), true)));
                builder.AddContent(24, "Delete Leaderboards before finish round");
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (_select == Select.Weekly)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "text-white");
                builder.AddMarkupContent(27, "\n            Enter week number:\n            ");
                builder.OpenElement(28, "input");
                builder.AddAttribute(29, "value", BindConverter.FormatValue(_inputWeekNumber));
                builder.AddAttribute(30, "onchange",
                    EventCallback.Factory.CreateBinder(this, value => _inputWeekNumber = value, _inputWeekNumber));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(31, "div");
                builder.OpenElement(32, "button");
                // Saves only the weekly cash and power leaderboards for the entered week, with no
                // block number.
                builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await _loader.WaitFor(SaveWeeklyLeaderboards(_inputWeekNumber), true)));
                builder.AddContent(34, "Save Weekly Leaderboards");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(35, "div");
                builder.OpenElement(36, "button");
                builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await _loader.WaitFor(DeleteWeeklyLeaderboards(_inputWeekNumber), true)));
                builder.AddContent(38, "Delete Weekly Leaderboards");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Services have to exist before GetCurrent is awaited, since the round service is used for
        /// that call; the API key is passed as read, even if nothing was stored under it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var apiKey = _localStorage.GetItem<string>("apiKey");
            _crimeCashGameRoundsService = new CrimeCashGameRoundsService(_httpService);
            _leaderboardService = new AdminLeaderboardService(_subgraphQueryService,
                _serviceManager.CrimeCashGameService,
                _httpService,
                apiKey,
                _crimeCashGameRoundsService);
            var round = await _crimeCashGameRoundsService.GetCurrent();
            // If no current round comes back, the round number falls back to 0 and every action
            // targets round 0.
            _actualRoundNumber = round?.ActualRoundNumber ?? 0;
        }

        /// <summary>
        /// Ten saves run strictly in sequence, and each must return true before the next starts. A
        /// false result becomes an exception, so a failure at any step lands in the single catch
        /// below.
        /// </summary>
        private async Task SaveLeaderboardsBeforeFinishRound(int block)
        {
            try
            {
                var isSaveCrimeSuccess = await _leaderboardService.SaveLeaderboardOverallCrime(_actualRoundNumber, block);
                if (!isSaveCrimeSuccess)
                {
                    throw new Exception("Cannot save overall crime leaderboard to db.");
                }
                var isSaveWeaponsSuccess = await _leaderboardService.SaveLeaderboardOverallWeapons(_actualRoundNumber, block);
                if (!isSaveWeaponsSuccess)
                {
                    throw new Exception("Cannot save overall weapons leaderboard to db.");
                }
                var isSavePerksSuccess = await _leaderboardService.SaveLeaderboardOverallPerks(_actualRoundNumber, block);
                if (!isSavePerksSuccess)
                {
                    throw new Exception("Cannot save overall perks leaderboard to db.");
                }
                var isSaveMonthlyPowerSuccess = await _leaderboardService.SaveLeaderboardMonthlyPower(_actualRoundNumber, block);
                if (!isSaveMonthlyPowerSuccess)
                {
                    throw new Exception("Cannot save monthly power leaderboard to db.");
                }
                var isSaveMonthlyCashSuccess = await _leaderboardService.SaveLeaderboardMonthlyCash(_actualRoundNumber, block);
                if (!isSaveMonthlyCashSuccess)
                {
                    throw new Exception("Cannot save monthly cash leaderboard to db.");
                }
                var isSaveMonthlyReferralsSuccess = await _leaderboardService.SaveLeaderboardMonthlyReferrals(_actualRoundNumber, block);
                if (!isSaveMonthlyReferralsSuccess)
                {
                    throw new Exception("Cannot save monthly referrals leaderboard to db.");
                }
                var isSaveMonthlyWeaponsSuccess = await _leaderboardService.SaveLeaderboardMonthlyWeapons(_actualRoundNumber, block);
                if (!isSaveMonthlyWeaponsSuccess)
                {
                    throw new Exception("Cannot save monthly weapons leaderboard to db.");
                }
                var isSaveMonthlyPerksSuccess = await _leaderboardService.SaveLeaderboardMonthlyPerks(_actualRoundNumber, block);
                if (!isSaveMonthlyPerksSuccess)
                {
                    throw new Exception("Cannot save monthly perks leaderboard to db.");
                }
                // In this path the weekly leaderboards are saved as week 4 at the given block,
                // alongside the overall and monthly ones.
                var isSaveWeeklyPowerSuccess = await _leaderboardService.SaveLeaderboardWeeklyPower(_actualRoundNumber, 4, block);
                if (!isSaveWeeklyPowerSuccess)
                {
                    throw new Exception("Cannot save weekly power leaderboard to db.");
                }
                var isSaveWeeklyCashSuccess = await _leaderboardService.SaveLeaderboardWeeklyCash(_actualRoundNumber, 4, block);
                if (!isSaveWeeklyCashSuccess)
                {
                    throw new Exception("Cannot save weekly cash leaderboard to db.");
                }
                // Shown only after all ten saves have returned true.
                _toastService.ShowSuccess("Success");
            }
            catch (Exception e)
            {
                // The catch deletes all ten leaderboards for the round, including ones never
                // written, and ignores their results. For example, if the weapons save fails, the
                // crime entry just saved is removed, along with the eight that were never reached.
                _logger.LogInformation(e.ToString());
                _toastService.ShowError("Cannot save leaderboards to db.");
                await _leaderboardService.DeleteLeaderboardOverallCrime(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardOverallWeapons(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardOverallPerks(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardMonthlyPower(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardMonthlyCash(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardMonthlyReferrals(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardMonthlyWeapons(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardMonthlyPerks(_actualRoundNumber);
                await _leaderboardService.DeleteLeaderboardWeeklyPower(_actualRoundNumber, 4);
                await _leaderboardService.DeleteLeaderboardWeeklyCash(_actualRoundNumber, 4);
            }
        }

        /// <summary>
        /// Uses &amp;= rather than stopping early, so every delete runs even after one returns
        /// false. For example, if the third delete returns false, success stays false, the
        /// remaining seven still run, and then the exception is thrown. An exception thrown by a
        /// delete does skip the ones after it.
        /// </summary>
        private async Task DeleteLeaderboardsBeforeFinishRound()
        {
            try
            {
                var success = await _leaderboardService.DeleteLeaderboardOverallCrime(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardOverallWeapons(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardOverallPerks(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardMonthlyPower(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardMonthlyCash(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardMonthlyReferrals(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardMonthlyWeapons(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardMonthlyPerks(_actualRoundNumber);
                success &= await _leaderboardService.DeleteLeaderboardWeeklyPower(_actualRoundNumber, 4);
                success &= await _leaderboardService.DeleteLeaderboardWeeklyCash(_actualRoundNumber, 4);
                // A single false anywhere in the chain yields one generic error; the result does
                // not record which leaderboard failed.
                if (!success)
                {
                    throw new Exception("Cannot delete leaderboards from db.");
                }
                _toastService.ShowSuccess("Success");
            }
            catch (Exception e)
            {
                _logger.LogInformation(e.ToString());
                _toastService.ShowError("Cannot delete leaderboards from db.");
            }
        }

        /// <summary>
        /// Saves cash before power for the given week; a null block is passed, unlike the fixed
        /// block used in the before-finish-round path.
        /// </summary>
        private async Task SaveWeeklyLeaderboards(int weekNumber)
        {
            try
            {
                // A false result is turned into an exception so the catch can remove partial data.
                var success = await _leaderboardService.SaveLeaderboardWeeklyCash(_actualRoundNumber, weekNumber, null);
                if (!success)
                {
                    throw new Exception("Cannot save weekly cash leaderboard to db.");
                }

                success = await _leaderboardService.SaveLeaderboardWeeklyPower(_actualRoundNumber, weekNumber, null);
                if (!success)
                {
                    throw new Exception("Cannot save weekly power leaderboard to db.");
                }
                
                _toastService.ShowSuccess("Success");
            }
            catch (Exception e)
            {
                // Deletes both weekly leaderboards for this week before logging, whichever save
                // failed, so a saved cash board is not left without its power board.
                await _leaderboardService.DeleteLeaderboardWeeklyCash(_actualRoundNumber, weekNumber);
                await _leaderboardService.DeleteLeaderboardWeeklyPower(_actualRoundNumber, weekNumber);
                _logger.LogInformation(e.ToString());
                _toastService.ShowError("Cannot save weekly leaderboards to db.");
            }
        }
        
        /// <summary>
        /// Stops at the first false result, unlike DeleteLeaderboardsBeforeFinishRound. If the cash
        /// delete fails, the power delete is never attempted.
        /// </summary>
        private async Task DeleteWeeklyLeaderboards(int weekNumber)
        {
            try
            {
                var success = await _leaderboardService.DeleteLeaderboardWeeklyCash(_actualRoundNumber, weekNumber);
                if (!success)
                {
                    throw new Exception("Cannot delete weekly cash leaderboard from db.");
                }

                success = await _leaderboardService.DeleteLeaderboardWeeklyPower(_actualRoundNumber, weekNumber);
                if (!success)
                {
                    throw new Exception("Cannot delete weekly power leaderboard from db.");
                }
                
                _toastService.ShowSuccess("Success");
            }
            catch (Exception e)
            {
                _logger.LogInformation(e.ToString());
                _toastService.ShowError("Cannot delete weekly leaderboards from db.");
            }
        }

        /// <summary>
        /// Drives which branch BuildRenderTree shows. The order of the members matters, because the
        /// default value of _select is the first member.
        /// </summary>
        private enum Select
        {
            BeforeFinishRound,
            Weekly
        }
    }
}
