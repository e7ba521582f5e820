/*
 * Renders a staking panel for the CRIME token: the staked amount and current tier perks, a stake
 * form, an unstake form, a countdown until fee-free unstaking, and a browsable list of staking
 * tiers. Initialize loads all of this from the staking, token and fortune wheel contract services
 * for the current account. It runs again after each stake or unstake, so the panel shows fresh
 * chain state. The amount properties' setters cap input at the top tier and recompute the flags
 * that feed the buttons' disabled attributes; the percent and max helpers prefill those inputs.
 * Staking first checks the staking contract's token allowance and approves the maximum when it is
 * short, unstaking picks the fee-free or fee-charging call from the countdown, and a one-second
 * timer ticks the countdown and reloads state when it reaches zero.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Models;
using Client.Pages;
using Client.Services.FarmService;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Domain.CCashFortuneWheel.ContractDefinition;
using Domain.CrimeGold.ContractDefinition;
using Domain.CrimeGoldStaking.ContractDefinition;
using Domain.Enums;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.ABI;
using Nethereum.Contracts;
using Nethereum.Web3;
using Timer = System.Timers.Timer;

namespace Client.Shared.Dashboard.Balance
{
    /// <summary>
    /// Builds its markup in BuildRenderTree rather than from a template. Every amount it shows is a
    /// decimal converted from the contract's integer amounts with ToDecimal(_crimeDecimals).
    /// </summary>
    public class StakingCrimeTransactionComponent : StateDataChangeableBase
    {
        /// <summary>
        /// Added as an attribute to every element and also written into the static markup strings,
        /// so styles scoped to this component match. It must stay equal to the literal used in
        /// those strings.
        /// </summary>
        private const string CssScope = "b-drpfq96as3";

        /// <summary>
        /// Both flags feed the buttons' disabled attributes, so true disables a button and false
        /// enables it. The initial true keeps both buttons off until an amount passes the setter
        /// checks.
        /// </summary>
        private bool _isBtnStakeAvailable = true;
        private bool _isBtnUnstakeAvailable = true;
        /// <summary>
        /// Every contract round-trip here is wrapped in Loader.WaitFor, so an ancestor must supply
        /// this before OnInitializedAsync runs.
        /// </summary>
        [CascadingParameter]
        public Loader Loader { get; set; }
        /// <summary>
        /// Receives exceptions from the stake and unstake flows. A failed approval only logs and
        /// does not come here.
        /// </summary>
        [CascadingParameter]
        public Error Error { get; set; }
        [ParameterAttribute]
        public string? LinkName { get; set; }
        [ParameterAttribute]
        public FarmService FarmService { get; set; }

        /// <summary>
        /// Starts empty, so BuildRenderTree shows the placeholder until Initialize fills it. Order
        /// follows the contract's tier list, and index 0 holds Id 1.
        /// </summary>
        private List<CrimeGoldStakingTierModel> _tiers = new();

        private FarmStakingBlockInfo CrimeCashPoolInfo { get; set; }

        /// <summary>
        /// Amount typed into the stake input, in whole CRIME. The setter keeps the previous amount
        /// when the new value is above the top tier's required stake, but it always recomputes the
        /// stake button flag. Example with a top tier of 1000, 300 staked and a balance of 900: 700
        /// is stored and enables the button; 800 is stored but disables it, since 300 + 800 passes
        /// 1000; 1500 is dropped. With an empty tier list the setter throws from Last().
        /// </summary>
        private decimal UserSendCrime
        {
            get => _userSendCrime;
            set
            {
                if (value <= _tiers.Last().ShouldBeStaked.ToDecimal(_crimeDecimals))
                {
                    _userSendCrime = value;
                    _userStakeChanged = value;
                }

                // True, which disables the button, when the amount is not positive, when it alone
                // or the new staked total would pass the top tier, when the top tier is already
                // reached, or when the wallet balance is zero or smaller than the amount.
                _isBtnStakeAvailable =
                    _userSendCrime <= 0 ||
                    _userSendCrime > _tiers.Last().ShouldBeStaked.ToDecimal(_crimeDecimals) ||
                    _stakeCrime + _userSendCrime > _tiers.Last().ShouldBeStaked.ToDecimal(_crimeDecimals) ||
                    _stakeCrime >= _tiers.Last().ShouldBeStaked.ToDecimal(_crimeDecimals) ||
                    _crimeBalance <= 0 ||
                    _userSendCrime > _crimeBalance;
            }
        }

        /// <summary>
        /// Amount typed into the unstake input. It uses the same top-tier cap as staking, then
        /// disables the unstake button when nothing is staked, when the amount is not positive, or
        /// when it exceeds the stake. With 300 staked, 300 enables the button and 301 disables it.
        /// </summary>
        private decimal UserUnstakeCrime
        {
            get => _userUnstakeCrime;
            set
            {
                if (value <= _tiers.Last().ShouldBeStaked.ToDecimal(_crimeDecimals))
                {
                    _userUnstakeCrime = value;
                    _userUnstakeChanged = value;
                }

                _isBtnUnstakeAvailable =
                    _stakeCrime <= 0 ||
                    _userUnstakeCrime <= 0 ||
                    _userUnstakeCrime > _stakeCrime;
            }
        }

        /// <summary>
        /// Sequence numbers let the renderer match nodes between renders, so each must stay fixed
        /// for its position. Reusing or reordering them would make updates patch the wrong nodes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning here keeps the code below from indexing _tiers or calling Last() on it.
            // That would throw while the list is empty, either before Initialize finishes or when
            // it returns early.
            if (_tiers == null || _tiers.Count == 0)
            {
                builder.AddMarkupContent(0, "<span class=\"text-white\" b-drpfq96as3>No tiers here</span>");
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "col-12 col-xl-6 for_content");
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, "<img src=\"/img/gangsters.svg\" alt class=\"bg_gangsters\" b-drpfq96as3> ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex for_tips");
            builder.AddAttribute(7, CssScope);
            builder.AddMarkupContent(8, "<p class=\"text-white-title text-saria-condense col-10 col-sm-12\" b-drpfq96as3>Current Tier Bonus</p> ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex d-sm-none col-2 text-white tips tips-button-wrapper");
            builder.AddAttribute(11, CssScope);
            // The tips button invokes TipsTogglerEventHandler, which Initialize subscribes to
            // TipToggler to flip IsTipsDisplayed.
            builder.OpenComponent<TipsButtonComponent>(12);
            builder.AddAttribute(13, "TipsTogglerEventHandler",
                new Func<MouseEventArgs, Task<bool>>(async eventArg => await TipsTogglerEventHandler!.Invoke(eventArg)));
            builder.AddAttribute(14, "TipsArray", CurrentTipsForDashboardBalanceType(DashboardBalanceType.StakingCrime));
            builder.AddAttribute(15, "OverlayClass", "overlay-wrapper-dashboard");
            builder.AddAttribute(16, "StyleTipsModal", "margin-top: 3em; height: 25%");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, " ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex justify-content-between border_bottom");
            builder.AddAttribute(20, CssScope);
            builder.AddMarkupContent(21, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-drpfq96as3>Crime Staked</p> ");
            builder.OpenElement(22, "p");
            builder.AddAttribute(23, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
            builder.AddAttribute(24, CssScope);
            builder.AddContent(25, _stakeCrime);
            builder.AddMarkupContent(26, " CRIME");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, " ");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "d-flex justify-content-between border_bottom");
            builder.AddAttribute(30, CssScope);
            builder.AddMarkupContent(31, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-drpfq96as3>Tier level</p> ");
            builder.OpenElement(32, "p");
            builder.AddAttribute(33, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
            builder.AddAttribute(34, CssScope);
            // 0 for an account on the contract's default tier, otherwise the 1-based Id of the
            // tier matched in Initialize.
            builder.AddContent(35, _tierId);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, " ");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex justify-content-between border_bottom");
            builder.AddAttribute(39, CssScope);
            builder.AddMarkupContent(40, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-drpfq96as3>Farming Boost</p> ");
            builder.OpenElement(41, "p");
            builder.AddAttribute(42, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
            builder.AddAttribute(43, CssScope);
            builder.AddContent(44, _farmingBoost);
            builder.AddMarkupContent(45, " %");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, " ");

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "d-flex justify-content-between border_bottom");
            builder.AddAttribute(49, CssScope);
            builder.AddMarkupContent(50, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-drpfq96as3>Discount in game assets</p> ");
            builder.OpenElement(51, "p");
            builder.AddAttribute(52, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
            builder.AddAttribute(53, CssScope);
            builder.AddContent(54, _assestDiscount);
            builder.AddMarkupContent(55, " %");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(56, " ");

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "d-flex justify-content-between border_bottom");
            builder.AddAttribute(59, CssScope);
            builder.AddMarkupContent(60, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-drpfq96as3>Possibility to spin every</p> ");
            builder.OpenElement(61, "p");
            builder.AddAttribute(62, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
            builder.AddAttribute(63, CssScope);
            // Initialize stores the wait time in minutes. A zero, which it sets for the default
            // tier, is shown as 5.
            builder.AddContent(64, _waitTime == 0 ? 5m : _waitTime);
            builder.AddMarkupContent(65, " Mins");
            builder.CloseElement();
            builder.CloseElement();

            // Three states follow. With no recorded stake, the cooldown length is shown. If the
            // fee-free date is still ahead, the ticking countdown is shown. Once that date has
            // passed, the date itself is shown.
            if (_lastStaked == 0)
            {
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "d-flex justify-content-between border_bottom text-white");
                builder.AddAttribute(68, CssScope);
                builder.AddMarkupContent(69, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-drpfq96as3>Unstake Without Fee</p> ");
                builder.OpenElement(70, "p");
                builder.AddAttribute(71, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
                builder.AddAttribute(72, CssScope);
                // The cooldown is held in seconds and divided as decimals, so 604800 / 3600 / 24
                // shows 7, and lengths that are not whole days show a fraction.
                builder.AddContent(73, _unstakeWithoutFeeCooldown / 3600 / 24);
                builder.AddMarkupContent(74, " Days");
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (_unstakeWithoutFeeDate > DateTime.UtcNow)
            {
                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "d-flex justify-content-between border_bottom");
                builder.AddAttribute(77, CssScope);
                builder.AddMarkupContent(78, "<p class=\"text-white text-barlow-condensed text-staking-crimecash align-items-center\" b-drpfq96as3>Unstake Without Fee</p> ");
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "flex-column text-white");
                builder.AddAttribute(81, CssScope);
                builder.AddMarkupContent(82, "<span class=\"ido-timer\" b-drpfq96as3>DAY / HOUR / MINUTE / SECOND</span> ");
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "ido-private-round");
                builder.AddAttribute(85, CssScope);
                builder.OpenElement(86, "span");
                builder.AddAttribute(87, "class", "padding-left-15px padding-right-20px");
                builder.AddAttribute(88, CssScope);
                // The offset stores the remaining seconds as a moment after 1 January 1970, so its
                // day of month minus one gives the whole days left. For example, 90061 seconds is
                // 2 January 01:01:01, shown as 1 / 1 / 1 / 1. This reading holds while under 31
                // days remain.
                builder.AddContent(89, _unstakeWithoutFeeDateTimeOffset.Day - 1);
                builder.CloseElement();
                builder.AddMarkupContent(90, " ");
                builder.OpenElement(91, "span");
                builder.AddAttribute(92, "class", "padding-right-20px");
                builder.AddAttribute(93, CssScope);
                builder.AddContent(94, _unstakeWithoutFeeDateTimeOffset.Hour);
                builder.CloseElement();
                builder.AddMarkupContent(95, " ");
                builder.OpenElement(96, "span");
                builder.AddAttribute(97, "class", "padding-right-20px");
                builder.AddAttribute(98, CssScope);
                builder.AddContent(99, _unstakeWithoutFeeDateTimeOffset.Minute);
                builder.CloseElement();
                builder.AddMarkupContent(100, " ");
                builder.OpenElement(101, "span");
                builder.AddAttribute(102, "class", "padding-left-15px");
                builder.AddAttribute(103, CssScope);
                builder.AddContent(104, _unstakeWithoutFeeDateTimeOffset.Second);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(105, "<span class=\"ido-starts-in text-white\" b-drpfq96as3>Time to unstake</span> ");
                builder.OpenElement(106, "span");
                builder.AddAttribute(107, "class", "ido-day text-white");
                builder.AddAttribute(108, CssScope);
                builder.AddContent(109, _unstakeWithoutFeeDate);
                builder.CloseElement();
            }

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "flex-row mt-mb-10 transaction-wrapper");
            builder.AddAttribute(112, CssScope);
            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "amount-wrapper");
            builder.AddAttribute(115, "style", "z-index: 1");
            builder.AddAttribute(116, CssScope);
            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "flex-row h-50");
            builder.AddAttribute(119, CssScope);
            builder.OpenElement(120, "span");
            builder.AddAttribute(121, "class", "hover-text-orange p-10 half-button-elem");
            builder.AddAttribute(122, "type", "button");
            // The half and quarter buttons take a share of _userStake, the most that can still be
            // staked, not of the raw wallet balance.
            builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentStake(0.5m)));
            builder.AddAttribute(124, CssScope);
            builder.AddMarkupContent(125, " 50% ");
            builder.CloseElement();
            builder.AddMarkupContent(126, " ");
            builder.OpenElement(127, "span");
            builder.AddAttribute(128, "class", "hover-text-orange p-10 w-50");
            builder.AddAttribute(129, "type", "button");
            builder.AddAttribute(130, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentStake(0.25m)));
            builder.AddAttribute(131, CssScope);
            builder.AddMarkupContent(132, " 25% ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(133, " ");
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "hover-text-orange flex-row p-10 max-button-elem");
            builder.AddAttribute(136, "type", "button");
            // MAX passes _userStake, already limited in Initialize so the staked total lands
            // exactly on the top tier.
            builder.AddAttribute(137, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxCashStake(_userStake)));
            builder.AddAttribute(138, CssScope);
            builder.AddMarkupContent(139, "<span b-drpfq96as3>MAX</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(140, " ");
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "w-100 text-align-center vertical-align-middle");
            builder.AddAttribute(143, CssScope);
            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "flex-row h-50 align-items-center");
            builder.AddAttribute(146, CssScope);
            builder.AddMarkupContent(147, "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-drpfq96as3>crime to stake</span> ");
            builder.OpenElement(148, "span");
            builder.AddAttribute(149, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
            builder.AddAttribute(150, CssScope);
            builder.AddContent(151, $"{_crimeBalance:#,##0.##} CRIME");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(152, " ");
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "input-group h-50 vertical-align-middle align-items-center");
            builder.AddAttribute(155, CssScope);
            builder.OpenElement(156, "input");
            builder.AddAttribute(157, "type", "number");
            builder.AddAttribute(158, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
            builder.AddAttribute(159, "placeholder", "");
            builder.AddAttribute(160, "style", "z-index: 0;");
            builder.AddAttribute(161, "min", "0");
            // Value and oninput form a two-way binding through the UserSendCrime setter. The
            // invariant culture makes a dot the decimal separator whatever the browser locale.
            builder.AddAttribute(162, "value", BindConverter.FormatValue(UserSendCrime, CultureInfo.InvariantCulture));
            builder.AddAttribute(163, "oninput", EventCallback.Factory.CreateBinder<decimal>(this, stakeValue => UserSendCrime = stakeValue, UserSendCrime, CultureInfo.InvariantCulture));
            // Tells the renderer that the input event updates value, so what the user typed is not
            // overwritten by an older rendered value.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(164, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(165, " ");
            builder.OpenElement(166, "button");
            builder.AddAttribute(167, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
            builder.AddAttribute(168, "type", "button");
            builder.AddAttribute(169, "style", "z-index: 1;");
            // The lambda reads UserSendCrime at click time, so the amount staked is whatever the
            // setter last accepted.
            builder.AddAttribute(170, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnStakeBtnClicked(UserSendCrime)));
            builder.AddAttribute(171, "disabled", _isBtnStakeAvailable);
            builder.AddAttribute(172, CssScope);
            builder.AddMarkupContent(173, " stake <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-drpfq96as3>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(174, " ");

            builder.OpenElement(175, "div");
            builder.AddAttribute(176, "class", "flex-row mt-mb-10 transaction-wrapper");
            builder.AddAttribute(177, CssScope);
            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", "amount-wrapper");
            builder.AddAttribute(180, "style", "z-index: 1");
            builder.AddAttribute(181, CssScope);
            builder.OpenElement(182, "div");
            builder.AddAttribute(183, "class", "flex-row h-50");
            builder.AddAttribute(184, CssScope);
            builder.OpenElement(185, "span");
            builder.AddAttribute(186, "class", "hover-text-orange p-10 half-button-elem");
            builder.AddAttribute(187, "type", "button");
            // Shares on the unstake side are taken of the currently staked amount.
            builder.AddAttribute(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentUnstake(0.5m)));
            builder.AddAttribute(189, CssScope);
            builder.AddMarkupContent(190, " 50% ");
            builder.CloseElement();
            builder.AddMarkupContent(191, " ");
            builder.OpenElement(192, "span");
            builder.AddAttribute(193, "class", "hover-text-orange p-10 w-50");
            builder.AddAttribute(194, "type", "button");
            builder.AddAttribute(195, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentUnstake(0.25m)));
            builder.AddAttribute(196, CssScope);
            builder.AddMarkupContent(197, " 25% ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(198, " ");
            builder.OpenElement(199, "div");
            builder.AddAttribute(200, "class", "hover-text-orange flex-row p-10 max-button-elem");
            builder.AddAttribute(201, "type", "button");
            // MAX fills the unstake field with the whole staked amount.
            builder.AddAttribute(202, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxUnstake(_stakeCrime)));
            builder.AddAttribute(203, CssScope);
            builder.AddMarkupContent(204, "<span b-drpfq96as3>MAX</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(205, " ");
            builder.OpenElement(206, "div");
            builder.AddAttribute(207, "class", "w-100 text-align-center vertical-align-middle");
            builder.AddAttribute(208, CssScope);
            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "class", "flex-row h-50 align-items-center");
            builder.AddAttribute(211, CssScope);
            builder.AddMarkupContent(212, "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-drpfq96as3>crime to unstake</span> ");
            builder.OpenElement(213, "span");
            builder.AddAttribute(214, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
            builder.AddAttribute(215, CssScope);
            builder.AddContent(216, $"{_stakeCrime:#,##0.##} CRIME");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(217, " ");
            builder.OpenElement(218, "div");
            builder.AddAttribute(219, "class", "input-group h-50 vertical-align-middle align-items-center");
            builder.AddAttribute(220, CssScope);
            builder.OpenElement(221, "input");
            builder.AddAttribute(222, "type", "number");
            builder.AddAttribute(223, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
            builder.AddAttribute(224, "placeholder", "");
            builder.AddAttribute(225, "style", "z-index: 0;");
            builder.AddAttribute(226, "min", "0");
            builder.AddAttribute(227, "value", BindConverter.FormatValue(UserUnstakeCrime, CultureInfo.InvariantCulture));
            // Same two-way binding as the stake input, routed through the UserUnstakeCrime setter
            // and its button check.
            builder.AddAttribute(228, "oninput", EventCallback.Factory.CreateBinder<decimal>(this, unstakeValue => UserUnstakeCrime = unstakeValue, UserUnstakeCrime, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(229, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(230, " ");
            builder.OpenElement(231, "button");
            builder.AddAttribute(232, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
            builder.AddAttribute(233, "type", "button");
            builder.AddAttribute(234, "style", "z-index: 1;");
            builder.AddAttribute(235, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnUnstakeBtnClicked(UserUnstakeCrime)));
            builder.AddAttribute(236, "disabled", _isBtnUnstakeAvailable);
            builder.AddAttribute(237, CssScope);
            builder.AddMarkupContent(238, " unstake <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-drpfq96as3>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(239, " ");

            builder.OpenElement(240, "div");
            builder.AddAttribute(241, "class", "d-xl-block col-xl-6 text-center align-self-center");
            builder.AddAttribute(242, CssScope);
            builder.OpenElement(243, "div");
            builder.AddAttribute(244, "class", "level-block");
            builder.AddAttribute(245, CssScope);
            builder.OpenElement(246, "div");
            builder.AddAttribute(247, "class", "first-line");
            builder.AddAttribute(248, CssScope);
            builder.OpenElement(249, "div");
            // _currentTierId is a browsing index kept apart from _tierId. The left arrow stops at
            // 0 and the right arrow at Count - 1, so the _tiers[_currentTierId] reads below stay
            // in range.
            builder.AddAttribute(250, "class", _currentTierId <= 0 ? "triangle-left-no-active" : "triangle-left-active");
            builder.AddAttribute(251, "disabled", _currentTierId <= 0);
            builder.AddAttribute(252, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                if (_currentTierId > 0)
                {
                    _currentTierId--;
                }
                StateHasChanged();
            }));
            builder.AddAttribute(253, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(254, " ");
            builder.OpenElement(255, "div");
            builder.AddAttribute(256, "class", "tier");
            builder.AddAttribute(257, CssScope);
            builder.AddContent(258, "Tier ");
            // Shows the tier's 1-based Id, one more than the browsing index.
            builder.AddContent(259, _tiers[_currentTierId].Id);
            builder.CloseElement();
            builder.AddMarkupContent(260, " ");
            builder.OpenElement(261, "div");
            builder.AddAttribute(262, "class", _tiers.Count - 1 <= _currentTierId ? "triangle-right-no-active" : "triangle-right-active");
            builder.AddAttribute(263, "disabled", _tiers.Count - 1 <= _currentTierId);
            builder.AddAttribute(264, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                if (_tiers.Count - 1 > _currentTierId)
                {
                    _currentTierId++;
                }
                StateHasChanged();
            }));
            builder.AddAttribute(265, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(266, " ");
            builder.OpenElement(267, "div");
            builder.AddAttribute(268, "class", "staking-crime");
            builder.AddAttribute(269, CssScope);
            builder.AddMarkupContent(270, " Staking ");
            // Required stake of the browsed tier, converted with the same 18 decimal places as the
            // account amounts.
            builder.AddContent(271, _tiers[_currentTierId].ShouldBeStaked.ToDecimal(_crimeDecimals));
            builder.AddMarkupContent(272, " Crime ");
            builder.CloseElement();
            builder.AddMarkupContent(273, " ");
            builder.OpenElement(274, "div");
            builder.AddAttribute(275, "class", "conditions");
            builder.AddAttribute(276, CssScope);
            builder.AddMarkupContent(277, "<span class=\"conditions-text\" b-drpfq96as3>Farming Boost</span> ");
            builder.OpenElement(278, "span");
            builder.AddAttribute(279, "class", "conditions-numbers");
            builder.AddAttribute(280, CssScope);
            builder.AddContent(281, _tiers[_currentTierId].FarmBoost);
            builder.AddContent(282, " %");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(283, " ");
            builder.OpenElement(284, "div");
            builder.AddAttribute(285, "class", "conditions");
            builder.AddAttribute(286, CssScope);
            builder.AddMarkupContent(287, "<span class=\"conditions-text\" b-drpfq96as3>Discount In Game Assets</span> ");
            builder.OpenElement(288, "span");
            builder.AddAttribute(289, "class", "conditions-numbers");
            builder.AddAttribute(290, CssScope);
            builder.AddContent(291, _tiers[_currentTierId].AssetsDiscountPercentage);
            builder.AddContent(292, " %");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(293, " ");
            builder.OpenElement(294, "div");
            builder.AddAttribute(295, "class", "conditions");
            builder.AddAttribute(296, CssScope);
            builder.AddMarkupContent(297, "<span class=\"conditions-text\" b-drpfq96as3>Possibility To Spin Every</span> ");
            builder.OpenElement(298, "span");
            builder.AddAttribute(299, "class", "conditions-numbers");
            builder.AddAttribute(300, CssScope);
            // The wheel cooldown is divided by 60 for the minutes figure, and its remainder modulo
            // 60 gives the seconds figure.
            builder.AddContent(301, _tiers[_currentTierId].CrimeCashFortuneWheelCooldown / 60);
            builder.AddContent(302, " Mins ");
            builder.AddContent(303, _tiers[_currentTierId].CrimeCashFortuneWheelCooldown % 60);
            builder.AddMarkupContent(304, " Secs ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }


        /// <summary>
        /// Prefills the stake input with a share of _userStake, so 700 stakable at 0.5 gives 350.
        /// Going through the UserSendCrime setter reapplies the tier cap and recomputes the stake
        /// button. With nothing stakable, it shows an error toast and leaves the input as it was.
        /// </summary>
        private void SetPercentStake(decimal percent)
        {
            if (_userStake <= 0)
            {
                ToastService.ShowError("Your don't have CRIME.");
                return;
            }
            _userStakeChanged = _userStake * percent;
            UserSendCrime = _userStakeChanged;
            StateHasChanged();
        }

        /// <summary>
        /// Fills the stake input with the given amount through the setter, so the cap and button
        /// checks still apply. A non-positive amount only shows an error toast.
        /// </summary>
        private void SetMaxCashStake(decimal userCrimeStake)
        {
            if (userCrimeStake <= 0)
            {
                ToastService.ShowError("Your don't have CRIME.");
                return;
            }
            _userStakeChanged = userCrimeStake;
            UserSendCrime = userCrimeStake;
            StateHasChanged();
        }
        
        
        /// <summary>
        /// Prefills the unstake input with a share of the staked amount, so 300 staked at 0.25
        /// fills in 75. It goes through the setter and its button check, and shows an error toast
        /// when nothing is staked.
        /// </summary>
        private void SetPercentUnstake(decimal percent)
        {
            if (_stakeCrime <= 0)
            {
                ToastService.ShowError("You staked nothing.");
                return;
            }
            _userUnstakeChanged = _stakeCrime * percent;
            UserUnstakeCrime = _userUnstakeChanged;
            StateHasChanged();
        }

        /// <summary>
        /// Writes the backing fields directly rather than through UserUnstakeCrime, so the tier cap
        /// and the unstake button flag are not recomputed here. The input shows the new value on
        /// the next render.
        /// </summary>
        private void SetMaxUnstake(decimal userCrimeStake)
        {
            if (userCrimeStake <= 0)
            {
                ToastService.ShowError("You staked nothing.");
                return;
            }
            _userUnstakeCrime = userCrimeStake;
            _userUnstakeChanged = userCrimeStake;
            StateHasChanged();
        }
        

        /// <summary>
        /// The whole load runs inside the loader, so the page stays in its loading state until
        /// every contract query has returned.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(Initialize(), true);
        }

        /// <summary>
        /// Loads the account's staking state in a fixed order: the stake and the tiers first, then
        /// the account's tier perks, the cooldown, the last stake time and the wallet balance. Only
        /// after all of these does it derive the prefilled amounts and the countdown. It runs again
        /// after each stake, after each unstake and when the countdown ends, so every step here has
        /// to be safe to repeat.
        /// </summary>
        private async Task Initialize()
        {
            // Before deployment, or outside an open round, nothing is queried and _tiers stays as
            // it was; on the first load it stays empty, so the render shows the placeholder.
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened)
            {
                return;
            }
            
            _web3 = await EthereumHostProvider.GetWeb3Async();
            // Removing before adding keeps repeated Initialize calls from subscribing the toggler
            // twice, which would flip the tips flag twice per click and leave it unchanged.
            TipsTogglerEventHandler -= TipToggler;
            TipsTogglerEventHandler += TipToggler;
            _stakeCrime = (await ServiceManager.CrimeGoldStakingService.StakedQueryAsync(AppState.CurrentAccountAddress)).ToDecimal(_crimeDecimals);
            List<CrimeGoldStakingTier> tiersRaw = (await ServiceManager.CrimeGoldStakingService.GetTiersQueryAsync(
                new GetTiersFunction
                {
                    FromAddress = AppState.CurrentAccountAddress
                })).Tiers;
            // Ids come from list position, so the first tier is 1. The render and the tier lookup
            // below depend on this numbering.
            _tiers = tiersRaw.Select((crimeGoldStakingTier, i) => new CrimeGoldStakingTierModel
            {
                Id = i + 1,
                FarmBoost = crimeGoldStakingTier.FarmBoost,
                AssetsDiscountPercentage = crimeGoldStakingTier.AssetsDiscountPercentage,
                ShouldBeStaked = crimeGoldStakingTier.ShouldBeStaked,
                CrimeCashFortuneWheelCooldown = crimeGoldStakingTier.CrimeCashFortuneWheelCooldown
            }).ToList();

            DefaultTierOutputDTO defaultTier = await ServiceManager.CrimeGoldStakingService.DefaultTierQueryAsync();
            GetStakerTierOutputDTO getStakerTierOutputDTO = await ServiceManager.CrimeGoldStakingService.GetStakerTierQueryAsync(AppState.CurrentAccountAddress);
            CrimeGoldStakingTier crimerTier = getStakerTierOutputDTO.Tier;
            // An account whose tier needs the same stake as the default tier counts as having no
            // tier, and all of its perks show as zero.
            if (crimerTier.ShouldBeStaked == defaultTier.ShouldBeStaked)
            {
                _waitTime = 0;
                _farmingBoost = 0;
                _assestDiscount = 0;
                _tierId = 0;
            }
            else
            {
                // The contract returns seconds, and the division below turns them into minutes, so
                // 300 becomes 5.
                _waitTime = (await ServiceManager.CCashFortuneWheelService.GetWaitTimeQueryAsync(
                    new GetWaitTimeFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress
                    })).ToDecimal(0);
                Logger.LogWarning($"wait {_waitTime}");

                _waitTime = _waitTime / 60;
                _farmingBoost = crimerTier.FarmBoost.ToDecimal(0);
                _assestDiscount = crimerTier.AssetsDiscountPercentage.ToDecimal(0);
                // The account's tier is found in the list by its discount percentage. Single
                // throws unless exactly one tier has that discount, so the tiers must each have a
                // distinct discount.
                _tierId = _tiers.Single(tierModel => tierModel.AssetsDiscountPercentage.ToDecimal(0) == _assestDiscount).Id;
            }

            _unstakeWithoutFeeCooldown = (await ServiceManager.CrimeGoldStakingService.UnstakeWithoutFeeCooldownQueryAsync(
                new UnstakeWithoutFeeCooldownFunction
                {
                    FromAddress = AppState.CurrentAccountAddress
                })).ToDecimal(0);
            // Zero means no stake has been recorded, which the render uses to show the cooldown
            // length instead of a countdown.
            _lastStaked = (await ServiceManager.CrimeGoldStakingService.LastStakeTimestampQueryAsync(AppState.CurrentAccountAddress))
                .ToDecimal(0);
            _crimeBalance = (await ServiceManager.CrimeGoldService.BalanceOfQueryAsync(AppState.CurrentAccountAddress))
                .ToDecimal(_crimeDecimals);
            
            // The top tier is the last list entry, and its required stake is the ceiling for every
            // amount in this component.
            decimal lastStakableCrimeAmount = _tiers.Last().ShouldBeStaked.ToDecimal(_crimeDecimals);
            Logger.LogError($"last = {lastStakableCrimeAmount}");
            // Sets the most the user can add without passing the top tier. With a top tier of 1000
            // and 300 staked, a 900 balance makes 1200, which is at least 1000, so the result is
            // 700. A 500 balance makes 800, under 1000, so the whole 500 is allowed.
            _userStake = _crimeBalance + _stakeCrime >= lastStakableCrimeAmount ? lastStakableCrimeAmount - _stakeCrime : _crimeBalance;
            _userStakeChanged = _userStake;
            // The unstake input starts prefilled with the whole stake.
            _userUnstakeCrime = _stakeCrime;
            _userUnstakeChanged = _userUnstakeCrime;
            // Fee-free unstaking opens at the last stake time plus the cooldown, both in Unix
            // seconds.
            _unstakeWithoutFeeDate = DateTimeOffset.FromUnixTimeSeconds((long)_lastStaked + (long)_unstakeWithoutFeeCooldown).UtcDateTime;
            // Holds the seconds left until that moment, negative once it has passed. Turning it
            // into an offset from 1970 lets the render read days, hours, minutes and seconds from
            // the date parts.
            long unixTimeNow = (long)_lastStaked + (long)_unstakeWithoutFeeCooldown - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            _unstakeWithoutFeeDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(unixTimeNow);
            // The timer starts only while time remains and it is not already running, so later
            // Initialize calls do not start a second countdown.
            if (_unstakeWithoutFeeDateTimeOffset > _defaultDateTimeOffset  && !_unstakeTimer.Enabled)
            {
                _unstakeTimer.Start();
                // Each tick, every 1000 ms, takes one second off the countdown. At zero, the timer
                // is stopped, disposed and replaced with a fresh stopped one, so a later
                // Initialize can start it again. The state is then reloaded, which moves the
                // render to the passed-date branch.
                _unstakeTimer.Elapsed += async (_, _) =>
                {
                    long timestamp = _unstakeWithoutFeeDateTimeOffset.ToUnixTimeSeconds() - 1;
                    if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                    {
                        _unstakeTimer.Stop();
                        _unstakeTimer.Dispose();
                        _unstakeTimer = new Timer(1000);
                        StateHasChanged();
                        await Initialize();
                    }
                    _unstakeWithoutFeeDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                    StateHasChanged();
                };
            }
        }
        
        /// <summary>
        /// Reads how much CRIME the staking contract may still pull from the account, in raw
        /// integer units. It returns 0 when the token service is absent, which sends staking down
        /// the approval path.
        /// </summary>
        private async Task<BigInteger> GetCrimeApprovedAmount()
        {
            BigInteger approvedAmount = 0;
            if (ServiceManager.CrimeGoldService != null)
            {
                Nethereum.Hex.HexTypes.HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
                approvedAmount = await ServiceManager.CrimeGoldService.AllowanceQueryAsync(new AllowanceFunction
                {
                    Spender = ServiceManager["CrimeGoldStaking"] ?? string.Empty,
                    Owner = AppState.CurrentAccountAddress,
                    GasPrice = gasPrice.Value
                });
            }

            return approvedAmount;
        }
        
        private async Task OnStakeBtnClicked(decimal stakeAmount)
        {
            if (stakeAmount <= 0)
            {
                ToastService.ShowError("Not enough balance to do this.");
                return;
            }
            // Compared in raw units, so the typed amount is converted with the same 18 decimals
            // the contract amounts use.
            if (await GetCrimeApprovedAmount() < stakeAmount.ToBigInteger(_crimeDecimals))
            {
                Nethereum.Hex.HexTypes.HexBigInteger approveGasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
                // Approves the largest uint256 value, so later stakes find enough allowance and
                // skip this step.
                ApproveFunction approveFunction = new()
                {
                    Amount = IntType.MAX_UINT256_VALUE,
                    Spender = ServiceManager["CrimeGoldStaking"] ?? string.Empty,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = approveGasPrice.Value
                };

                try
                {
                    await Loader.WaitFor(ServiceManager.CrimeGoldService.ApproveRequestAndWaitForReceiptAsync(approveFunction), true);
                }
                catch (Exception e)
                {
                    // A failed or rejected approval ends the click here without staking, and is
                    // only logged.
                    Logger.LogError(e.Message);
                    return;
                }
            }

            try
            {
                // Disables the button while the transaction and the reload run. The finally block
                // then sets the flag to false, so the button ends enabled whether the stake
                // succeeded or threw.
                _isBtnStakeAvailable = true;
                BigInteger amount = stakeAmount.ToBigInteger(_crimeDecimals);
                await Loader.WaitFor(StakeCrimeAmount(amount), true);
                // Resetting through the setter clears the input. Initialize then refreshes the
                // stake, balance, tier and countdown.
                UserSendCrime = 0;
                await Loader.WaitFor(Initialize(), true);
                StateHasChanged();
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
            }
            finally
            {
                _isBtnStakeAvailable = false;
            }
        }

        /// <summary>
        /// Follows the same order as staking but without the allowance step: disable the button,
        /// send the unstake, clear the input, reload state, then enable the button again in
        /// finally. Failures go to Error.
        /// </summary>
        private async Task OnUnstakeBtnClicked(decimal unstakeAmount)
        {
            try
            {
                _isBtnUnstakeAvailable = true;
                BigInteger amount = unstakeAmount.ToBigInteger(_crimeDecimals);
                await Loader.WaitFor(UnstakeCrimeAmount(amount), true);
                UserUnstakeCrime = 0;
                await Loader.WaitFor(Initialize(), true);
                StateHasChanged();
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
            }
            finally
            {
                _isBtnUnstakeAvailable = false;
            }
        }

        /// <summary>
        /// Sends one of two contract calls, chosen by the countdown, and waits for the receipt. It
        /// then decodes the first event of the expected type for the debug log. First() throws if
        /// the receipt holds no such event, and that exception reaches the caller's Error handler.
        /// </summary>
        private async Task UnstakeCrimeAmount(BigInteger amount)
        {
            Logger.LogInformation($"UNSTAKING CRIME: {amount}");
            Nethereum.Hex.HexTypes.HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            // The countdown offset holds the remaining time as a date near 1970, so the test that
            // usually decides this is the second one. It is true when the remaining time has
            // reached zero or gone below it, meaning the fee-free date has passed.
            if ((DateTimeOffset)_unstakeWithoutFeeDateTimeOffset.UtcDateTime >= DateTimeOffset.UtcNow || _unstakeWithoutFeeDateTimeOffset <= _defaultDateTimeOffset)
            {
                UnstakeWithoutFeeEventDTO eventResult = ((await ServiceManager.CrimeGoldStakingService.UnstakeWithoutFeeRequestAndWaitForReceiptAsync(new UnstakeWithoutFeeFunction
                {
                    Amount = amount,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPrice.Value
                })).DecodeAllEvents<UnstakeWithoutFeeEventDTO>()).First().Event;
                
                Logger.Log(LogLevel.Debug, "Decoded unstake event: ",
                    eventResult.Amount,
                    eventResult.StakerAddress);
            }
            else
            {
                // The fee-charging event reports the amount sent back and the amount burned as
                // separate values.
                UnstakeWithFeeEventDTO eventResult = ((await ServiceManager.CrimeGoldStakingService.UnstakeWithFeeRequestAndWaitForReceiptAsync(new UnstakeWithFeeFunction
                {
                    Amount = amount,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPrice.Value
                })).DecodeAllEvents<UnstakeWithFeeEventDTO>()).First().Event;
                
                Logger.Log(LogLevel.Debug, "Decoded unstake event: ",
                    eventResult.SendedAmount,
                    eventResult.BurnedAmount,
                    eventResult.StakerAddress);
            }
        }
        
        /// <summary>
        /// Sends the stake with the current gas price, waits for the receipt, and decodes its first
        /// stake event for the debug log. The token allowance must already cover the amount, which
        /// OnStakeBtnClicked checks before calling here.
        /// </summary>
        private async Task StakeCrimeAmount(BigInteger amount)
        {
            Logger.LogInformation($"STAKING CRIME: {amount}");
            Nethereum.Hex.HexTypes.HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            StakeEventDTO stakeEvent = ((await ServiceManager.CrimeGoldStakingService.StakeRequestAndWaitForReceiptAsync(new StakeFunction
            {
                Amount = amount,
                FromAddress = AppState.CurrentAccountAddress,
                GasPrice = gasPrice.Value
            })).DecodeAllEvents<StakeEventDTO>()).First().Event;
            
            Logger.Log(LogLevel.Debug, "Decoded stake event: ",
                stakeEvent.Amount,
                stakeEvent.StakerAddress);
        }

        #region private fields

        private Web3 _web3;

        /// <summary>
        /// Decimal places used by every conversion here between whole CRIME and the contract's
        /// integer amounts.
        /// </summary>
        private const int _crimeDecimals = 18;

        private bool _isCrimer;

        /// <summary>
        /// Staked amount in whole CRIME, refreshed by Initialize.
        /// </summary>
        private decimal _stakeCrime;

        private int _tierId;

        /// <summary>
        /// Unix seconds of the account's last stake, or 0 when none is recorded.
        /// </summary>
        private decimal _lastStaked;

        private decimal _waitTime;

        private decimal _farmingBoost;

        private decimal _assestDiscount;

        /// <summary>
        /// Seconds after the last stake during which unstaking still carries a fee.
        /// </summary>
        private decimal _unstakeWithoutFeeCooldown;

        private DateTime _unstakeWithoutFeeDate;

        /// <summary>
        /// Remaining time as an offset from the Unix epoch, counted down one second per tick by
        /// _unstakeTimer.
        /// </summary>
        private DateTimeOffset _unstakeWithoutFeeDateTimeOffset;

        /// <summary>
        /// Index into _tiers of the tier being browsed, starting at 0.
        /// </summary>
        private int _currentTierId;

        /// <summary>
        /// Most CRIME that can still be staked, set in Initialize and used by the percent and MAX
        /// buttons.
        /// </summary>
        private decimal _userStake;

        private decimal _crimeBalance;

        private decimal _userSendCrime;

        private decimal _userStakeChanged;

        private decimal _userUnstakeCrime;

        private decimal _userUnstakeChanged;

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        /// <summary>
        /// The Unix epoch, which serves as the countdown's zero point.
        /// </summary>
        private readonly DateTimeOffset _defaultDateTimeOffset = new(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Ticks every 1000 ms once started, and is replaced with a new instance each time the
        /// countdown finishes.
        /// </summary>
        private Timer _unstakeTimer = new(1000);
        #endregion

        #region tools

        private bool IsTipsDisplayed { get; set; }

        public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);
        public TipsToggled? TipsTogglerEventHandler;

        /// <summary>
        /// Flips the tips flag and returns its new value as an already completed task.
        /// </summary>
        private Task<bool> TipToggler(MouseEventArgs eventArg) => Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);

        /// <summary>
        /// Picks the tip texts by balance type. Any value not named in the switch gets the final
        /// default entry.
        /// </summary>
        private string[] CurrentTipsForDashboardBalanceType(DashboardBalanceType type)
        {
            string[] tipsList = type switch
            {
                DashboardBalanceType.BankBalance_Ccash => new string[]
                    { "Cash stored in a bank is protected by the bank.", "Other players can not loot your bank.", "You cannot loot other criminals’ bank." },
                DashboardBalanceType.CCashBalance => new string[]
                {
                    "You Cash Balance is the same as having money in your pocket. When another player attacks, he can potencially loot 10 - 50% of your current Cash Balance.",
                    "You always can increase your defense level with an armor that can be found at the store.",
                    "You can buy time-limited protection every day."
                },
                DashboardBalanceType.CrimeBalance => new string[]
                    { "You can claim your rewards only once a day. Your reward will be BURNED, if you forget to claim it.", "You cannot claim your reward the same day you staked your tokens." },
                _ => new string[]
                    { "You can withdraw your LP tokens whenever you want, but CCASH tokens staked in the CCASH pool are NOT eligible for withdraw. They are locked forever." }
            };
            return tipsList;
        }
        #endregion
    }
}
