/*
 * Modal that asks for an API key and checks it against the server. If the key is accepted, it
 * keeps the key in local storage and marks the shared AppState as validated. The text box is
 * two-way bound to ApiKey, and both pressing Enter in it and clicking Validate run Validate.
 * Cancel dismisses the modal and returns to the root page.
 */
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Client.Services.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Pages;

namespace Client.Shared.Modals
{
    public class ValidateApiKey : StateDataChangeableBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private ILogger Logger { get; set; }
        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private IHttpService Http { get; set; }
        [Inject]
        private ISyncLocalStorageService LocalStorage { get; set; }
        
        [CascadingParameter]
        private BlazoredModalInstance ModalInstance { get; set; }
        /// <summary>
        /// Starts empty, so Validate refuses to submit until something has been typed.
        /// </summary>
        private string ApiKey { get; set; } = "";
        
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "crime-group");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "class", "crime-input");
            builder.AddAttribute(4, "id", "apiKey");
            builder.AddAttribute(5, "placeholder", "Api Key");
            builder.AddAttribute(6, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyUp));
            // Value and onchange together form a two-way binding with ApiKey.
            // SetUpdatesAttributeName below tells the renderer that the browser changes value
            // itself, so the diff compares against what the user typed.
            builder.AddAttribute(7, "value", BindConverter.FormatValue(ApiKey));
            builder.AddAttribute(8, "onchange",
                EventCallback.Factory.CreateBinder(this, (string value) => ApiKey = value, ApiKey));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(9, "<label class=\"crime-label\" for=\"apiKey\">Api Key</label>");
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex flex-row mb-2 w-100");

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "type", "button");
            builder.AddAttribute(14, "class", "btn btn-danger w-50");
            builder.AddAttribute(15, "style", "margin-right: 5px");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(17, "Cancel");
            builder.CloseElement();

            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "btn btn-warning w-50");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Validate));
            builder.AddContent(22, "Validate");
            builder.CloseElement();

            builder.CloseElement();
        }
        
        private async Task Cancel()
        {
            await ModalInstance.CancelAsync();
            // Client-side navigation, with no full reload and a new history entry, done only after
            // the modal is cancelled.
            NavigationManager.NavigateTo("/", false, false);
        }
        
        private async Task KeyUp(KeyboardEventArgs e)
        {
            // Only Enter submits; any other key does nothing here.
            if (e.Key == "Enter")
            {
                await Validate();
            }
        }
        
        private async Task Validate()
        {
            // Null or empty keys are refused without sending a request.
            if (string.IsNullOrEmpty(ApiKey))
            {
                ShowValidationError();
                return;
            }

            //simple validation
            var result = await Http.PostAsync<string>("contracts/validate", null, new Dictionary<string, string>()
            {
                { "Authorization", ApiKey }
            });
            
            // The key is sent as the raw Authorization header with no body, and a null result from
            // the POST is treated as a rejected key.
            if (result == null)
            {
                ShowValidationError();
                return;
            }
            
            // Stored under the name apiKey, and only after the server has accepted it.
            LocalStorage.SetItem("apiKey", ApiKey);
            
            // The flag is set before InvokeStateUpdate so that listeners notified by it already
            // see the validated state.
            AppState.ApiKeyValidated = true;
            AppState.InvokeStateUpdate();
            
            // Closes with Ok(true), which the opener can await as the success result.
            await ModalInstance.CloseAsync(ModalResult.Ok(true));
        }

        /// <summary>
        /// Used for both the empty-key and the rejected-key cases, with the same text in the toast
        /// and the log.
        /// </summary>
        private void ShowValidationError()
        {
            const string message = "Enter a valid API key";
            ToastService.ShowError(message);
            Logger.LogError(message);
        }

        
    }
}
