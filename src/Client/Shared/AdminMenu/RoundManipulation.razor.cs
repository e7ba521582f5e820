/*
 * An admin Blazor component that steers a game round on-chain and in the backend. It renders
 * start, update-day, finish and mint buttons whose enabled state comes from the shared AppState,
 * and every click goes through the cascaded Loader. Starting a round sends a contract transaction,
 * reads the start-round event from the receipt, updates AppState, records the round through the
 * rounds service, replaces the per-round contract services in ServiceManager and posts the new
 * round number and a toggled flag to the API. Updating the day saves weekly leaderboards on
 * certain days before advancing the contract day, and finishing submits a Merkle root built from
 * the leaderboard. OnInitializedAsync must complete first, because it creates the web3 instance,
 * reads the API key and builds the two admin services the handlers use.
 */
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Services.CrimeCashGameRounds;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Services.Leaderboard;
using Domain.CrimeCashGame.ContractDefinition;
using Domain.CrimeGold.ContractDefinition;
using Domain.GraphQl;
using Domain.Models.Entities;
using Domain.Models.HttpModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Nethereum.Contracts;
using Nethereum.UI;
using Nethereum.Web3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Client.Pages;
using Error = Client.Shared.Error;

namespace Client.Shared.AdminMenu
{
    public class RoundManipulation : StateDataChangeableBase
    {
        /// <summary>
        /// Must be supplied by an ancestor, because the click handlers dereference it with the
        /// null-forgiving operator.
        /// </summary>
        [CascadingParameter]
        public Error? Error { get; set; }
        /// <summary>
        /// Also required from an ancestor: every button click and the update and finish handlers
        /// call WaitFor on it.
        /// </summary>
        [CascadingParameter]
        public Loader? Loader { get; set; }
        [Inject]
        private SubgraphQueryService SubgraphQueryService { get; set; } = null!;
        [Inject]
        private IJSRuntime JsRuntime { get; set; } = null!;
        [Inject]
        private IConfiguration Configuration { get; set; } = null!;
        [Inject]
        private ISyncLocalStorageService LocalStorage { get; set; } = null!;
        [Inject]
        private IHttpService Http { get; set; } = null!;
        [Inject]
        private IToastService ToastService { get; set; } = null!;
        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; } = null!;
        [Inject]
        private ServiceManager ServiceManager { get; set; } = null!;
        [Inject]
        private ILogger Logger { get; set; } = null!;

        private Web3? _web3;
        /// <summary>
        /// Backend round counter, separate from the contract's round number. It is loaded at init,
        /// incremented before each new round is stored, and used as the key for weekly leaderboard
        /// saves and the Merkle root calculation.
        /// </summary>
        private int _actualRoundNumber;
        private AdminCrimeCashGameRoundsService? _adminCrimeCashGameRoundsService;
        /// <summary>
        /// Assigned in OnInitializedAsync; until then the field holds null despite its non-nullable
        /// type.
        /// </summary>
        private AdminLeaderboardService LeaderboardService = null!;
        private bool _canStart;
        private bool _crimerInfoAddressAttached;
        private bool _startBlockChainListenerFailed;
        private string? _apiKey;
        private string? _apiUrl;
        /// <summary>
        /// Starts false. ChangeIsCCashUsed posts its negation and flips it only after a non-null
        /// response, so it follows the last value the API accepted.
        /// </summary>
        private bool _isCCashUsed;
        /// <summary>
        /// The start flag is raised only while StartRound is awaited, which keeps the start button
        /// disabled during the transaction.
        /// </summary>
        private bool _isStartRoundBtnDisabled;
        private bool _isUpdateRoundBtnDisabled;
        private bool _isFinishRoundBtnDisabled;

        /// <summary>
        /// Sequence numbers are fixed constants so the renderer can match elements between renders.
        /// Each AddButton call uses sequence to sequence+5, which is why the numbers jump 7→13,
        /// 14→20, 21→27 and 30→36.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The season label is hidden only in the untouched state: round 1, not opened and not
            // finished.
            if (AppState.RoundNumber != 1 || AppState.IsRoundOpened || AppState.IsRoundFinished)
            {
                builder.OpenElement(0, "span");
                builder.AddAttribute(1, "class", "text-white");
                builder.AddMarkupContent(2, "\n        Current Season: ");
                builder.OpenElement(3, "b");
                builder.AddContent(4, AppState.RoundNumber);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mb-2");
            AddButton(builder, 7, "\n        Start round\n    ",
                _isStartRoundBtnDisabled || AppState.IsRoundOpened,
                () => OnBtnClicked(OnStartRoundBtnClick()));
            builder.AddMarkupContent(13, "\n    \n    ");
            // Day updates are allowed only while a round is open and before day 30, so a round
            // reaches day 30 one update at a time.
            AddButton(builder, 14, "\n        Update round day\n    ",
                _isUpdateRoundBtnDisabled || !AppState.IsRoundOpened || AppState.CurrentRoundDay == 30,
                () => OnBtnClicked(OnUpdateRoundBtnClick()));
            builder.AddMarkupContent(20, "\n    \n    ");
            // Finishing is possible only on exactly day 30 of an open round.
            AddButton(builder, 21, "\n        Finish round\n    ",
                _isFinishRoundBtnDisabled || !AppState.IsRoundOpened || AppState.CurrentRoundDay != 30,
                () => OnBtnClicked(OnFinishRoundBtnClick()));
            builder.CloseElement();

            builder.AddMarkupContent(27, "\n\n");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "mb-2");
            // Passing null leaves out the disabled attribute, so minting can be clicked in any
            // round state.
            AddButton(builder, 30, "\n        Mint For Reward\n    ", null,
                () => OnBtnClicked(MintForReward()));
            builder.CloseElement();

            builder.AddMarkupContent(36, "\n\n");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "mb-2 d-flex justify-content-start align-items-center");
            // Day 0 is treated as "no day yet" and shows no label.
            if (AppState.CurrentRoundDay != 0)
            {
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "mx-2 text-white");
                builder.AddContent(41, "Current day: ");
                builder.AddContent(42, AppState.CurrentRoundDay);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Uses six consecutive sequence numbers from the given start. A null disabled value omits
        /// the attribute entirely. Creating the callback with this as receiver makes the component
        /// re-render after the click task completes.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string text, bool? disabled, Func<Task> onClick)
        {
            builder.OpenElement(sequence, "button");
            builder.AddAttribute(sequence + 1, "type", "button");
            builder.AddAttribute(sequence + 2, "class", "btn btn-primary");
            if (disabled.HasValue)
                builder.AddAttribute(sequence + 3, "disabled", disabled.Value);
            builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddMarkupContent(sequence + 5, text);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            _web3 = await EthereumHostProvider.GetWeb3Async();
            // The key read here is sent as the Authorization header in every API call this
            // component makes.
            _apiKey = LocalStorage.GetItem<string>("apiKey");
            _adminCrimeCashGameRoundsService = new AdminCrimeCashGameRoundsService(Http, _apiKey);
            var round = await _adminCrimeCashGameRoundsService.GetCurrent();
            // A missing current round counts as 0, so the first StartRound records
            // ActualRoundNumber 1.
            _actualRoundNumber = round?.ActualRoundNumber ?? 0;
            LeaderboardService = new AdminLeaderboardService(SubgraphQueryService, ServiceManager.CrimeCashGameService, Http, _apiKey, _adminCrimeCashGameRoundsService);
        }

        /// <summary>
        /// The handler task has already started by the time it reaches the Loader. The update and
        /// finish handlers also call WaitFor inside themselves, so they pass through the Loader
        /// twice.
        /// </summary>
        private Task OnBtnClicked(Task task) => Loader!.WaitFor(task, true);

        /// <summary>
        /// Any failure in StartRound, including a missing start event, goes to the cascaded Error
        /// component, and the finally block re-enables the button either way.
        /// </summary>
        private async Task OnStartRoundBtnClick()
        {
            try
            {
                _isStartRoundBtnDisabled = true;
                await StartRound();
            }
            catch (Exception e)
            {
                Error!.ProcessError(e);
            }
            finally
            {
                _isStartRoundBtnDisabled = false;
            }
        }

        /// <summary>
        /// All three reward recipients are the connected account, and the three amounts are read
        /// from the game contract just before minting. Errors are only toasted and logged, not
        /// rethrown, so the Loader always sees a completed task.
        /// </summary>
        private async Task MintForReward()
        {
            try
            {
                var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();
                var mintForReward = new MintForRewardFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    CrimeCashGameAddress = ServiceManager.CrimeCashGameService.ContractHandler.ContractAddress,
                    AmountOfTokensForCrimeCashGame = await ServiceManager.CrimeCashGameService.GoldRewardForCrimerQueryAsync(),
                    DevAddress = AppState.CurrentAccountAddress,
                    AmountOfTokensForDev = await ServiceManager.CrimeCashGameService.GoldRewardForDevQueryAsync(),
                    AdvertisementAddress = AppState.CurrentAccountAddress,
                    AmountOfTokensForAdvertisement = await ServiceManager.CrimeCashGameService.GoldRewardForAdvertisementQueryAsync(),
                    GasPrice = gasPrice.Value
                };
                await ServiceManager.CrimeGoldService.MintForRewardRequestAndWaitForReceiptAsync(mintForReward);

                ToastService.ShowSuccess("MintForReward: success");
            }
            catch (Exception e)
            {
                ToastService.ShowError("MintForReward: error");
                Logger.LogError(e.Message);
            }
        }
        
        /// <summary>
        /// If either contract service is missing, no transaction is sent but AppState is still
        /// refreshed at the end. The NewCrimeCash argument is the address of the current CrimeCash
        /// service, and the event's NewCrimeCash later replaces it.
        /// </summary>
        private async Task StartRound()
        {
            if (ServiceManager.CrimeCashService != null)
            {
                var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();
                var startRoundFunction = new StartRoundFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    NewCrimeCash = ServiceManager.CrimeCashService.ContractHandler.ContractAddress,
                    GasPrice = gasPrice.Value
                };

                if (ServiceManager.CrimeCashGameService != null)
                {
                    // Single throws when the receipt holds no start-round event or more than one,
                    // and the exception reaches OnStartRoundBtnClick, which reports it.
                    var startRoundEvent = (await ServiceManager.CrimeCashGameService
                        .StartRoundRequestAndWaitForReceiptAsync(startRoundFunction))
                        .DecodeAllEvents<EventStartRoundEventDTO>().Select(e => e.Event).Single();

                    // AppState is updated from the event before the database write. The round
                    // number is narrowed to a byte for display.
                    AppState.IsRoundOpened = true;
                    AppState.RoundStartTimeStamp = startRoundEvent.RoundStartTimestamp;
                    AppState.CurrentRoundDay = startRoundEvent.RoundDay;
                    AppState.RoundNumber = (byte)startRoundEvent.RoundNumber;
                    var crimeCashGameRoundsService = _adminCrimeCashGameRoundsService;
                    // The prefix increment changes the field before use: 0 becomes 1 and is sent.
                    // The field stays incremented even if Add reports failure.
                    var isSuccess = await crimeCashGameRoundsService!.Add(
                        new CrimeCashGameRound
                        {
                            ActualRoundNumber = ++_actualRoundNumber,
                            CrimeCashGameAddress = ServiceManager.CrimeCashGameService.ContractHandler.ContractAddress,
                            ContractRoundNumber = (int)startRoundEvent.RoundNumber
                        });

                    // A failed database write only shows a toast; the remaining steps still run.
                    if (!isSuccess)
                        ToastService.ShowError("CrimeCashGameRound has not been added to db");

                    // Replaces the per-round services so later calls go to the storage and
                    // CrimeCash contracts created by this round.
                    ServiceManager.CrimerInfoStorageService = new Domain.CrimerInfoStorage.CrimerInfoStorageService(_web3,
                        startRoundEvent.NewCrimerInfoStorage);
                    ServiceManager.CrimeCashService = new Domain.CrimeCash.CrimeCashService(_web3,
                        startRoundEvent.NewCrimeCash);

                    // Failures in ChangeRoundNumber propagate to the caller, while
                    // ChangeIsCCashUsed handles its own errors.
                    await ChangeRoundNumber(startRoundEvent.RoundNumber);
                    await ChangeIsCCashUsed();
                    ToastService.ShowSuccess("Started day: " + startRoundEvent.RoundDay);
                    Logger.LogInformation("Day: " + startRoundEvent.RoundDay);
                    Logger.LogInformation("Doesn't forget add Crime for Crimers Reward");
                    Logger.LogInformation("New CCASH: " + startRoundEvent.NewCrimeCash);
                    Logger.LogInformation("New CrimerInfo storage: " + startRoundEvent.NewCrimerInfoStorage);
                }
            }

            // Runs on every path through StartRound, whether or not a transaction was sent.
            AppState.InvokeStateUpdate();
            StateHasChanged();
        }

        private async Task OnUpdateRoundBtnClick()
        {
            try
            {
                await Loader!.WaitFor(UpdateRoundDay(), true);
            }
            catch (Exception e)
            {
                Logger.LogDebug($"UpdateRound exception. {e}");
                Error!.ProcessError(e);
            }
        }

        /// <summary>
        /// Weekly leaderboards are saved before the contract day advances, keyed by round and week.
        /// </summary>
        private async Task UpdateRoundDay()
        {
            // Days 7, 15 and 23 map to weeks 1, 2 and 3, and any other day needs no save. For
            // example, on day 15 week 2 is saved, then the day becomes 16.
            var weekNumber = AppState.CurrentRoundDay switch
            {
                var day when day == 7 => 1,
                var day when day == 15 => 2,
                var day when day == 23 => 3,
                _ => 0
            };

            if (weekNumber > 0)
            {
                // Errors from both saves are collected into one variable so they are handled in
                // one place.
                var exception = (Exception?)null;
                try
                {
                    var isSuccess = await LeaderboardService.SaveLeaderboardWeeklyPower(_actualRoundNumber, weekNumber);
                    if (!isSuccess)
                    {
                        throw new Exception("Cannot save weekly power leaderboard to db. Please try again later.");
                    }
                    
                    isSuccess = await LeaderboardService.SaveLeaderboardWeeklyCash(_actualRoundNumber, weekNumber);
                    if (!isSuccess)
                    {
                        throw new Exception("Cannot save weekly cash leaderboard to db. Please try again later.");
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }

                // On any failure both weekly tables are deleted to undo a partial save, and the
                // method returns without advancing the day. The caller therefore sees a normal
                // completion, and only the toast reports the problem.
                if (exception != null)
                {
                    Logger.LogError(exception.ToString());
                    ToastService.ShowError(exception.ToString());
                    await LeaderboardService.DeleteLeaderboardWeeklyPower(_actualRoundNumber, weekNumber);
                    await LeaderboardService.DeleteLeaderboardWeeklyCash(_actualRoundNumber, weekNumber);
                    return;
                }
            }

            // The gas price is fetched even when the game service is null.
            var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();
            if (ServiceManager.CrimeCashGameService != null)
            {
                await ServiceManager.CrimeCashGameService.UpdateRoundDayRequestAndWaitForReceiptAsync(
                    new UpdateRoundDayFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        GasPrice = gasPrice.Value
                    });
            }

            // The local day advances whether or not a transaction was sent. It is not read back
            // from the contract.
            AppState.CurrentRoundDay++;
            AppState.InvokeStateUpdate();
        }

        /// <summary>
        /// The Merkle root is computed from the backend leaderboard for the current backend round
        /// number. A null root or a receipt with status 0 counts as failure. Every failure is
        /// caught here, shown as a toast and logged, and the round state is left unchanged.
        /// </summary>
        private async Task FinishRound()
        {
            try
            {
                var rootHash = await LeaderboardService.CalculateMerkleTree(_actualRoundNumber);
                if (rootHash == null)
                    throw new Exception();

                var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync();
                var finishRoundReceipt = await ServiceManager.CrimeCashGameService.FinishRoundRequestAndWaitForReceiptAsync(
                    new FinishRoundFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        WinnersFromLeaderboardMerkleTreeRoot = rootHash,
                        GasPrice = gasPrice.Value
                    });
                if (finishRoundReceipt == null || finishRoundReceipt.Status?.Value == 0)
                    throw new Exception("FinishRound transaction failed.");
            }
            catch (Exception e)
            {
                Logger.LogInformation(e.ToString());
                ToastService.ShowError("Cannot Saved correctly Merkle Tree Proofs for each crimers.");
                return;
            }

            // The round flags change only after a successful finish, and closing the round
            // re-enables the start button.
            AppState.IsRoundFinished = true;
            AppState.IsRoundOpened = false;
            AppState.InvokeStateUpdate();
        }

        private async Task OnFinishRoundBtnClick()
        {
            try
            {
                await Loader!.WaitFor(FinishRound(), true);
            }
            catch (Exception e)
            {
                Logger.LogDebug($"FinishRound exception. {e}");
                Error!.ProcessError(e);
            }
        }
        
        /// <summary>
        /// Wraps the number in an IntegerResponse body. The reply is ignored, and request
        /// exceptions propagate to StartRound.
        /// </summary>
        private async Task ChangeRoundNumber(int roundNumber)
        {
            await Http.PostAsync<IntegerResponse>("contracts/roundNumber",
                new IntegerResponse { Result = roundNumber },
                new Dictionary<string, string> { { "Authorization", _apiKey! } });
        }

        /// <summary>
        /// Sends the opposite of the current flag and flips the local copy only after a non-null
        /// reply. Every failure is caught and reported with a toast, so StartRound continues either
        /// way.
        /// </summary>
        private async Task ChangeIsCCashUsed()
        {
            try
            {
                var response = await Http.PostAsync<BooleanResponse>("contracts/isCCashUsed",
                    new BooleanResponse { Result = !_isCCashUsed },
                    new Dictionary<string, string> { { "Authorization", _apiKey! } });

                if (response == null) throw new HttpRequestException();
                _isCCashUsed = !_isCCashUsed;
                ToastService.ShowSuccess("Successfully changed!");
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
                ToastService.ShowError("Failed during changing the presale mode");
            }
        }
    }
}
