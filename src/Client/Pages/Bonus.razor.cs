/*
 * A Blazor page at /bonus where the user types a code and claims a bonus for the account held in
 * AppState. BuildRenderTree builds the markup by hand, binding the input to _inputKey and wiring
 * the button to GetBonus. GetBonus needs an account address and a non-empty key before it posts
 * both to the server through the Loader. It then reports the server's status with a toast and logs
 * failures.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Client.Services.Http;
using Domain.Models.HttpModels;
using Client.Shared.Components.Loader;
using DashboardLayout = Client.Shared.Layouts.AppLayoutWithNavbarInfo;


namespace Client.Pages
{
    [Layout(typeof(DashboardLayout))]
    [Route("/bonus")]
    public class Bonus : StateDataChangeableBase
    {
        [CascadingParameter] public Loader Loader { get; set; }

        [CascadingParameter] public Shared.Error Error { get; set; }

        /// <summary>
        /// Starts empty, so GetBonus rejects a claim until the input's onchange binder has stored a
        /// value.
        /// </summary>
        private string _inputKey = "";

        #region Injects

        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private ILogger Logger { get; set; }

        [Inject] private IToastService ToastService { get; set; }

        [Inject] private IHttpService HttpService { get; set; }

        #endregion

        #region Render

        /// <summary>
        /// Added to every element and embedded in every raw markup string, because AddMarkupContent
        /// text gets no attributes from AddAttribute and would otherwise miss this component's
        /// scoped CSS.
        /// </summary>
        private const string ScopeAttribute = "b-bq96qa7qk4";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants so the renderer can match frames between
            // renders, and each OpenElement is paired with a CloseElement.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container bonus-wrapper minus-margin");
            builder.AddAttribute(2, ScopeAttribute);
            builder.AddMarkupContent(3,
                $"<img src=\"/img/bg_bonus.svg\" alt=\"bg-bonus\" class=\"bonus-img\" {ScopeAttribute}>" +
                $"<img src=\"/img/bg_bonus_xs.svg\" alt=\"bg-bonus\" class=\"bonus-img-xs\" {ScopeAttribute}>");
            builder.AddMarkupContent(4,
                $"<h1 class=\"bonus-title\" {ScopeAttribute}>Fill in your code <br {ScopeAttribute}>To claim your gift</h1>");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "bonus-form");
            builder.AddAttribute(7, ScopeAttribute);

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "bonus-form-input");
            builder.AddAttribute(10, ScopeAttribute);
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "placeholder", "Fill your code here");
            // The value, onchange and SetUpdatesAttributeName calls together form a two-way bind,
            // so _inputKey is only updated when the input commits its change, not on each
            // keystroke.
            builder.AddAttribute(13, "value", BindConverter.FormatValue(_inputKey));
            builder.AddAttribute(14, "onchange",
                EventCallback.Factory.CreateBinder(this, value => _inputKey = value, _inputKey));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(15, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "bonus-form-button");
            builder.AddAttribute(18, ScopeAttribute);
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetBonus));
            builder.AddAttribute(21, ScopeAttribute);
            builder.AddContent(22, "Claim");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(23,
                $"<div class=\"gift\" {ScopeAttribute}><img src=\"/img/gift.svg\" alt=\"gift\" {ScopeAttribute}></div>");
            builder.CloseElement();
        }

        #endregion

        protected override async Task OnInitializedAsync()
        {
            // The 500 ms delay runs through Loader.WaitFor, the same wrapper used around the HTTP
            // call below.
            await Loader.WaitFor(Task.Delay(500));
        }

        private async Task GetBonus()
        {
            // Without an address both Metamask toasts can appear together, and the page then
            // navigates to landing without a forced reload or history replacement and sends
            // nothing.
            if(string.IsNullOrEmpty(AppState.CurrentAccountAddress)) {
                if (!AppState.IsMetamaskAvailable)
                {
                    ToastService.ShowError("Please install Metamask");
                }

                if (!AppState.IsMetamaskConnected)
                {
                    ToastService.ShowError("Please connect Metamask");
                }
                
                NavigationManager.NavigateTo("landing", false, false);
                return;
            }

            // Only null or empty input is rejected here, so whitespace-only keys still reach the
            // server.
            if (string.IsNullOrEmpty(_inputKey))
            {
                ToastService.ShowError("You are trying to use the wrong key");
                return;
            }
            
            try {

                var request = new SendBonusRequest
                {
                    Key = _inputKey,
                    Address = AppState.CurrentAccountAddress
                };

                var response = await Loader.WaitFor(HttpService.PostAsync<SendBonusResponse, SendBonusRequest>("Bonus/SendBonus", request));

                // Success is decided by a case-sensitive substring match on Status, so any status
                // containing "Success" counts.
                if (response.Status.Contains("Success")) {
                    ToastService.ShowSuccess(response.Status);
                }
                else
                {
                    // A status of 49 characters is shown as is, while one of 50 or more is
                    // replaced by "Error"; the full text still goes to the log.
                    ToastService.ShowError(response.Status.Length < 50 ? response.Status : "Error");
                    Logger.LogError("GetBonus exception: " + response.Status);
                }
                    
            }
            catch(Exception e)
            {
                // Any exception from building, sending or reading the request ends here, showing a
                // generic toast and logging only the exception message.
                ToastService.ShowError("Error");
                Logger.LogError("GetBonus exception: " + e.Message);
            }
        }
    }
}
