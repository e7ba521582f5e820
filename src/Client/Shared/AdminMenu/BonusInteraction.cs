/*
 * A hand-built Blazor component lets an admin enter a key count and a CCash amount, then either
 * generate bonus keys or fetch unused ones and download the result as an .xlsx file.
 * Initialization reads the API key from local storage through the cascaded Loader. Each button
 * handler runs its work through Loader.WaitFor and builds a BonusInteractionService with the
 * stored key. It turns the returned collection into bytes with ExcelService and hands them,
 * base64-encoded, to a JavaScript save function. Any exception in that chain is logged and shown
 * as an error toast instead of the success toast.
 */
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.Http;
using Client.Shared.Components.Loader;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Client.Shared.AdminMenu
{
    public class BonusInteraction : StateDataChangeableBase
    {
        [Inject] private ISyncLocalStorageService LocalStorage { get; set; }

        [Inject] private IToastService ToastService { get; set; }

        [Inject] private ILogger Logger { get; set; }

        [Inject] private IJSRuntime jsRuntime { get; set; }

        [Inject] private IHttpService httpService { get; set; }

        /// <summary>
        /// Must be cascaded by an ancestor, because OnInitializedAsync and both handlers call it
        /// directly.
        /// </summary>
        [CascadingParameter] public Loader Loader { get; set; }

        /// <summary>
        /// Read once during initialization and shared by both handlers, so it stays empty if a
        /// handler runs before initialization finishes.
        /// </summary>
        private string _apiKey = string.Empty;
        private int _inputAmountOfKeys = 0;
        private decimal _inputAmountOfTokens = 0;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><output class=\"text-white\">Input Amount Of Keys and Amount Of CCash To Generate:</output></div>\n");

            builder.OpenElement(1, "div");

            builder.OpenElement(2, "input");
            // Each input keeps a fixed sequence number so the render diff matches it across
            // renders; the value is formatted from the field, and the onchange binder parses the
            // text back into that field.
            builder.AddAttribute(3, "value", BindConverter.FormatValue(_inputAmountOfKeys));
            builder.AddAttribute<ChangeEventArgs>(4, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => _inputAmountOfKeys = value, _inputAmountOfKeys));
            // Marks value as updated by the onchange event, so the renderer keeps the browser's
            // value in step with the field.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.AddMarkupContent(5, "\n    ");

            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "value", BindConverter.FormatValue(_inputAmountOfTokens));
            builder.AddAttribute<ChangeEventArgs>(8, "onchange", EventCallback.Factory.CreateBinder(this, (decimal value) => _inputAmountOfTokens = value, _inputAmountOfTokens));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(9, "\n");

            builder.OpenElement(10, "div");
            builder.OpenElement(11, "button");
            builder.AddAttribute<MouseEventArgs>(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateBonusKeys));
            builder.AddContent(13, "Generate Bonus Keys");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, " \n");

            builder.OpenElement(15, "div");
            builder.OpenElement(16, "button");
            builder.AddAttribute<MouseEventArgs>(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetUnusedBonusKeys));
            builder.AddContent(18, "Get Unused Keys");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override Task OnInitializedAsync()
        {
            // The whole of Initialize, including its delay, is awaited through the Loader before
            // initialization completes.
            return Loader.WaitFor(Initialize());
        }

        private async Task Initialize()
        {
            _apiKey = LocalStorage.GetItem<string>("apiKey");
            // Adds a fixed 500 ms to initialization after the key has been read.
            await Task.Delay(500);
        }

        public async Task GenerateBonusKeys()
        {
            try
            {
                // Uses the field values current at click time; the success toast shows only if the
                // request, conversion and download all finish without throwing.
                await Loader.WaitFor(_tryGenerateBonusKeys(_inputAmountOfKeys, _inputAmountOfTokens, _apiKey));
                ToastService.ShowSuccess("GenerateBonusKeys: Success");
            }
            catch (Exception ex)
            {
                Logger.LogError($"GenerateBonusKeys exception: {ex.Message}");
                ToastService.ShowError("GenerateBonusKeys: Error");
            }
        }


        private async Task _tryGenerateBonusKeys(int amountOfKeys, decimal amountOfTokens, string apiKey)
        {
            Logger.LogInformation($"BonusInteraction| amount of Keys: {amountOfKeys}");
            Logger.LogInformation($"BonusInteraction| amount of Tokens: {amountOfTokens}");

            // A new service is created on every call with the key passed in, so it always uses the
            // key stored on the component.
            var bonusInteractionService = new BonusInteractionService(httpService, apiKey);
            var getGeneratedBonusKeys = await bonusInteractionService.GenerateBonusKeys(amountOfKeys, amountOfTokens);

            var bytes = ExcelService.ConvertIEnumerableToBytes(getGeneratedBonusKeys);
            // The file name uses local time in yyyyMMdd_HHmmss form, so downloads get distinct
            // names down to the second. The bytes travel as a base64 string because interop
            // arguments are serialized as JSON.
            await jsRuntime.InvokeVoidAsync("window.ExcelService.saveAsFile", $"Generated-Bonus-Keys-{DateTime.Now:yyyyMMdd_HHmmss}.xlsx", Convert.ToBase64String(bytes));
        }


        public async Task GetUnusedBonusKeys()
        {
            try
            {
                // Follows the same pattern as GenerateBonusKeys, but needs only the API key.
                await Loader.WaitFor(_tryGetUnusedBonusKeys(_apiKey));
                ToastService.ShowSuccess("GetUnusedBonusKeys: Success");
            }
            catch (Exception ex)
            {
                Logger.LogError($"GetUnusedBonusKeys exception: {ex.Message}");
                ToastService.ShowError("GetUnusedBonusKeys: Error");
            }
        }

        private async Task _tryGetUnusedBonusKeys(string apiKey)
        {
            var bonusInteractionService = new BonusInteractionService(httpService, apiKey);
            var getUnusedBonusKeys = await bonusInteractionService.GetUnusedBonusKeys();

            // The same conversion and download steps as generation, with a different file-name
            // prefix.
            var bytes = ExcelService.ConvertIEnumerableToBytes(getUnusedBonusKeys);
            await jsRuntime.InvokeVoidAsync("window.ExcelService.saveAsFile", $"Unused-Bonus-Keys-{DateTime.Now:yyyyMMdd_HHmmss}.xlsx", Convert.ToBase64String(bytes));
        }
    }
}
