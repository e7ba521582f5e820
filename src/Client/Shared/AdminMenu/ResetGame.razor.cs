/*
 * Admin button that asks for confirmation in AreYouSureModal, then deletes the game through the
 * HTTP API using the API key from local storage. It then resets ServiceManager and AppState,
 * broadcasts the state change and navigates back to the admin page. All exceptions on this path
 * are logged rather than shown.
 */
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using System;
using System.Threading.Tasks;

namespace Client.Shared.AdminMenu
{
    public class ResetGame : StateDataChangeableBase
    {
        [Inject]
        private ISyncLocalStorageService LocalStorage { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [Inject]
        private IModalService _modalService { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }
        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }
        [Inject]
        private ServiceManager ServiceManager { get; set; }
        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private IHttpService Http { get; set; }
        [Inject]
        private ILogger Logger { get; set; }
        [CascadingParameter]
        public Client.Shared.Components.Loader.Loader Loader { get; set; }
        [CascadingParameter]
        public Error Error { get; set; }
        private bool _isResetBtnDisabled;
        /// <summary>
        /// Read once in OnInitialized; a key stored later is not seen until the component
        /// initializes again.
        /// </summary>
        private string _apiKey;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column");
            builder.AddAttribute(2, "style", "width: 200px");
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "btn btn-primary p-2");
            builder.AddAttribute(6, "disabled", _isResetBtnDisabled);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnHardResetBtnClick));
            builder.AddMarkupContent(8, "\n        Reset game\n    ");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            _apiKey = LocalStorage.GetItem<string>("apiKey");
        }

        /// <summary>
        /// The server delete runs first, so if it throws, no local state is reset and
        /// OnHardResetBtnClick logs the error.
        /// </summary>
        private async Task Reset()
        {
            await Http.DeleteAsync<string>("game", _apiKey);
            ServiceManager.Reset();
            ResetAppState();
            // Listeners are notified only after every AppState field below has been reset.
            AppState.InvokeStateUpdate();
            ToastService.ShowSuccess("Game successfully reset");

            RedirectToDeploymentTab();
        }

        /// <summary>
        /// Returns AppState to the values of an undeployed game with no round, owner, crimer or
        /// validated API key, so setup steps show as not done.
        /// </summary>
        private void ResetAppState()
        {
            AppState.IsEverythingOnSetupDeployed = false;
            AppState.IsEverythingDeployed = false;
            AppState.IsRoundOpened = false;
            AppState.CurrentRoundDay = 0;
            AppState.IsOwner = false;
            AppState.Criminals = 0;
            AppState.CurrentCrimer = null;
            AppState.ReferralAddress = null;
            AppState.ApiKeyValidated = false;
            AppState.IsRoundFinished = false;
            AppState.RoundStartTimeStamp = 0;
            AppState.RoundNumber = 0;
        }

        /// <summary>
        /// Reset runs only when the modal result is not cancelled; any exception from the modal or
        /// the reset is logged and not shown to the user.
        /// </summary>
        private async Task OnHardResetBtnClick()
        {
            try
            {
                ModalParameters parameters = new ModalParameters();
                parameters.Add("ModalText", "This action cannot be undone");

                var formModal = _modalService.Show<AreYouSureModal>("Are you sure?", parameters);
                var result = await formModal.Result;

                if (!result.Cancelled)
                {
                    await Reset();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("ResetGame exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Navigates to the root route before "/admin" so the admin route is entered again rather
        /// than left unchanged; passing false keeps both as client-side navigations.
        /// </summary>
        private void RedirectToDeploymentTab()
        {
            NavManager.NavigateTo("/", false);
            NavManager.NavigateTo("/admin", false);
        }
    }
}
