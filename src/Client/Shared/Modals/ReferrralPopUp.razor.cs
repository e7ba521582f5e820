/*
 * Pop-up shown after a referral link is followed; it names the referring account and counts down
 * to its own close. A timer started at initialization decrements PopUpCloseTime each second and
 * re-renders, so the shown number and the closing share one counter.
 */
using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.Modal;

namespace Client.Shared.Modals
{
    public class ReferrralPopUp : ComponentBase
    {
        [CascadingParameter]
        private BlazoredModalInstance ModalInstance { get; set; }
        
        [Inject]
        private NavigationManager NavManager { get; set; }

        [Parameter]
        public int PopUpCloseTime { get; set; } = 5;

        [Parameter]
        public string AccountName { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 d-flex justify-content-center align-items-center");
            builder.AddAttribute(2, "style", "height: 60%");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "text-center text-white");
            builder.OpenElement(5, "p");
            builder.AddMarkupContent(6, "You just clicked the secret link from ");
            // AddContent writes the account name as encoded text, unlike the raw markup strings
            // around it.
            builder.AddContent(7, AccountName);
            builder.AddMarkupContent(8,
                ".<br>He or she recieved 500 free attack power and 1000$ crimecash<br>" +
                "This pop-up will close automatically in ");
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "text-orange");
            builder.AddContent(11, PopUpCloseTime);
            builder.CloseElement();
            builder.AddMarkupContent(12, " seconds.");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            StartCloseModalTimer();
        }

        private void StartCloseModalTimer()
        {
            var timer = new System.Timers.Timer();
            timer.Interval = 1000;
            // Runs once per second on the timer's thread until the count reaches zero.
            timer.Elapsed += (_, _) =>
            {
                PopUpCloseTime--;

                if (PopUpCloseTime <= 0)
                {
                    // Stopped before closing, so no later tick decrements the count again or
                    // repeats the close.
                    timer.Stop();
                    ModalInstance.CloseAsync();
                }
                
                StateHasChanged();
            };
            
            timer.Start();
        }
    }
}
