/*
 * Renders a two-panel MetaMask widget that moves CCASH between the player's in-game bank and the
 * connected wallet, and runs the matching contract transactions. OnInitializedAsync takes the bank
 * figure from AppState.CurrentCrimer and the wallet figure from the token contract, and it sets
 * _web3, which every transaction method uses to read the gas price. Typing, the 25%/50%/MAX
 * buttons and the move buttons all go through the two amount properties, whose setters keep the
 * button-disabled flags current. After a transaction, local balances, AppState and the input are
 * updated and AppState.InvokeStateUpdate is raised.
 */
using Blazored.Toast.Services;
using Client.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;
using System.Globalization;
using System.Numerics;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Enums;
using Client.Shared.Components.Loader;
using Client.Services.NethereumServiceManager;
using Domain.CrimeBankInteraction.ContractDefinition;
using Client.Shared.Components.Button;
using Domain.CrimeBankInteraction;
using Nethereum.Web3.Accounts;
using Domain.CrimeCash.ContractDefinition;
using Domain.CrimeCash;
using Domain.Extensions;

namespace Client.Shared.Dashboard.Balance;

public class MetaMaskTransactionComponent : StateDataChangeableBase
{
	[Inject] private ServiceManager ServiceManager { get; set; }
	[Inject] private IToastService ToastService { get; set; }

	/// <summary>
	/// Cascading and nullable, yet every transaction call awaits through Loader.WaitFor, so the
	/// component expects an ancestor to cascade one.
	/// </summary>
	[CascadingParameter] public Loader? Loader { get; set; }
	[Parameter] public string LinkName { get; set; }

	/// <summary>
	/// Decimal places CCASH uses on-chain: Web3.Convert.ToWei(amount, 2) turns 12.34 into the
	/// integer 1234 sent to the contracts, and the same count converts bank values back.
	/// </summary>
	private const int CrimeCashDecimals = 2;
	/// <summary>
	/// Scope attribute added to every element so scoped CSS rules match; the literal markup strings
	/// below carry the same attribute, so both must change together.
	/// </summary>
	private const string CssScope = "b-p4j7g82cru";
	/// <summary>
	/// Set in OnInitializedAsync; each transaction method reads the current gas price through it.
	/// </summary>
	private Web3? _web3;

	/// <summary>
	/// Bank balance in CCASH (2 decimals), adjusted by hand after each transfer instead of being
	/// re-read.
	/// </summary>
	private decimal _userCashInBank;
	/// <summary>
	/// Wallet token balance, re-read from the token contract after each successful transaction.
	/// </summary>
	private decimal _userCCashBalanceMetamask;

	private decimal _userSendCCashFromMetamaskToBank;
	private decimal _userSendCCashFromMetamaskToBankChanged;

	private decimal _cashToWithdraw;
	private decimal _cashToWithdrawChanged;

	/// <summary>
	/// Both start disabled and are recomputed only inside the amount setters, so changing a balance
	/// alone does not flip a button.
	/// </summary>
	private bool _isMoveToWalletButtonDisabled = true;
	private bool _isMoveToBankButtonDisabled = true;

	/// <summary>
	/// Bound to the deposit input; the setter disables "move to bank" when the amount is zero or
	/// negative, the wallet balance is not positive, or the amount exceeds the wallet balance. With
	/// a balance of 100, input 150 disables it and input 60 enables it.
	/// </summary>
	private decimal UserSendCCashFromMetamaskToBank
	{
		get => _userSendCCashFromMetamaskToBank;
		set {
            _userSendCCashFromMetamaskToBank = value;
            _userSendCCashFromMetamaskToBankChanged = value;
            _isMoveToBankButtonDisabled = (UserSendCCashFromMetamaskToBank <= 0 || _userCCashBalanceMetamask <= 0 || UserSendCCashFromMetamaskToBank > _userCCashBalanceMetamask);
        }
	}

	/// <summary>
	/// Same rule for withdrawal against _userCashInBank: with a bank of 40, input 40 enables the
	/// button and 40.01 disables it.
	/// </summary>
	private decimal CashToWithdraw
	{
		get => _cashToWithdraw;
		set {
            _cashToWithdraw = value;
            _cashToWithdrawChanged = value;
            _isMoveToWalletButtonDisabled = CashToWithdraw <= 0 || _userCashInBank <= 0 || (CashToWithdraw > _userCashInBank);
        }
		
	}

	/// <summary>
	/// Sequence numbers must stay literal and keep their positions, because Blazor's diffing
	/// matches elements by them; new elements need new numbers.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// header with the wallet title and the tips button
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "col-12 col-xl-6 for_content");
		builder.AddAttribute(2, CssScope);
		builder.AddMarkupContent(3, "<img src=\"/img/gangsters.svg\" alt class=\"bg_gangsters\" b-p4j7g82cru>\n    ");
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "d-flex");
		builder.AddAttribute(6, CssScope);
		builder.AddMarkupContent(7, "<div class=\"col-10 col-sm-12\" b-p4j7g82cru><p class=\"text-white-title text-saria-condensed\" b-p4j7g82cru><img alt=\"wallet\" src=\"/logo/metamask-logo 1.png\" b-p4j7g82cru> MetaMask</p>\n            <p class=\"text-white text-barlow-condensed\" b-p4j7g82cru>Deposits and withdraw will process with your bank account only.</p></div>\n        ");
		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "d-flex d-sm-none col-2 text-swhite tips-button-wrapper");
		builder.AddAttribute(10, CssScope);
		builder.OpenComponent<TipsButtonComponent>(11);
		// The lambda reads TipsTogglerEventHandler at click time, so it uses the TipToggler
		// subscription added in OnInitializedAsync.
		builder.AddAttribute(12, "TipsTogglerEventHandler", new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
		// This panel shows the Wallet tip set.
		builder.AddAttribute(13, "TipsArray", CurrentTipsForDashboardBalanceType(DashboardBalanceType.Wallet));
		builder.AddAttribute(14, "OverlayClass", "overlay-wrapper-dashboard");
		builder.AddAttribute(15, "StyleTipsModal", "margin-top: 3em; height: 40%");
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(16, "\n    ");

		// bank -> wallet
		builder.OpenElement(17, "div");
		builder.AddAttribute(18, "class", "flex-row mt-mb-10 transaction-wrapper");
		builder.AddAttribute(19, CssScope);
		builder.OpenElement(20, "div");
		builder.AddAttribute(21, "class", "amount-wrapper");
		builder.AddAttribute(22, "style", "z-index: 1");
		builder.AddAttribute(23, CssScope);
		builder.OpenElement(24, "div");
		builder.AddAttribute(25, "class", "flex-row h-50");
		builder.AddAttribute(26, CssScope);
		builder.OpenElement(27, "span");
		builder.AddAttribute(28, "class", "hover-text-orange p-10 half-button-elem");
		builder.AddAttribute(29, "type", "button");
		// Quick-fill buttons pass a fraction of the bank balance; the property setter then
		// validates the result.
		builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentBankForWithdrawal(0.5m)));
		builder.AddAttribute(31, CssScope);
		builder.AddMarkupContent(32, "\n                    50%\n                ");
		builder.CloseElement();
		builder.AddMarkupContent(33, "\n                ");
		builder.OpenElement(34, "span");
		builder.AddAttribute(35, "class", "hover-text-orange p-10 w-50");
		builder.AddAttribute(36, "type", "button");
		builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentBankForWithdrawal(0.25m)));
		builder.AddAttribute(38, CssScope);
		builder.AddMarkupContent(39, "\n                    25%\n                ");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(40, "\n            ");
		builder.OpenElement(41, "div");
		builder.AddAttribute(42, "class", "hover-text-orange flex-row p-10 max-button-elem");
		builder.AddAttribute(43, "type", "button");
		// MAX copies the full bank balance into the input; on a zero bank it only shows a warning.
		builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxCashAvailableInBankForWithdrawal(_userCashInBank)));
		builder.AddAttribute(45, CssScope);
		builder.AddMarkupContent(46, "<span b-p4j7g82cru>MAX</span>");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(47, "\n        ");
		builder.OpenElement(48, "div");
		builder.AddAttribute(49, "class", "w-100 text-align-center vertical-align-middle");
		builder.AddAttribute(50, CssScope);
		builder.OpenElement(51, "div");
		builder.AddAttribute(52, "class", "flex-row h-50 align-items-center");
		builder.AddAttribute(53, CssScope);
		builder.AddMarkupContent(54, "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-p4j7g82cru>\n                    Bank\n                </span>\n                ");
		builder.OpenElement(55, "span");
		builder.AddAttribute(56, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
		builder.AddAttribute(57, CssScope);
		// "#,##0.##" shows up to two decimals with group separators, so 1234.5 renders as "1,234.5
		// CCASH" with separators from the current culture.
		builder.AddContent(58, $"{_userCashInBank:#,##0.##} CCASH");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(59, "\n            ");
		builder.OpenElement(60, "div");
		builder.AddAttribute(61, "class", "input-group h-50 vertical-align-middle align-items-center");
		builder.AddAttribute(62, CssScope);
		builder.OpenElement(63, "input");
		builder.AddAttribute(64, "type", "number");
		builder.AddAttribute(65, "class", "form-control input-interaction text-center half-button-elem h-100 margin-left-minus-15px");
		builder.AddAttribute(66, "placeholder", "");
		builder.AddAttribute(67, "style", "z-index: 0;");
		builder.AddAttribute(68, "min", "0");
		// Formatted and parsed with the invariant culture so the number input uses "." as decimal
		// separator whatever the user's locale.
		builder.AddAttribute(69, "value", BindConverter.FormatValue(CashToWithdraw, CultureInfo.InvariantCulture));
		builder.AddAttribute(70, "oninput", EventCallback.Factory.CreateBinder(this, (decimal value) => CashToWithdraw = value, CashToWithdraw, CultureInfo.InvariantCulture));
		// Tells the renderer the oninput binder changes "value", so its copy of the attribute
		// stays in step with what the browser holds.
		builder.SetUpdatesAttributeName("value");
		builder.AddAttribute(71, CssScope);
		builder.CloseElement();
		builder.AddMarkupContent(72, "\n                ");
		builder.OpenElement(73, "button");
		builder.AddAttribute(74, "class", "btn btn-move-wallet btn-move btn-interaction text-barlow-condensed btn-text");
		builder.AddAttribute(75, "type", "button");
		builder.AddAttribute(76, "style", "z-index: 1;");
		// Sends the property's current value; the disabled flag from the setter keeps invalid
		// amounts from being clicked.
		builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => WithdrawalBankCash(CashToWithdraw))));
		builder.AddAttribute(78, "disabled", _isMoveToWalletButtonDisabled);
		builder.AddAttribute(79, CssScope);
		builder.AddMarkupContent(80, "\n                    move to wallet\n                    <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-p4j7g82cru>");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(81, "\n    ");

		// wallet -> bank
		builder.OpenElement(82, "div");
		builder.AddAttribute(83, "class", "flex-row mt-mb-10 transaction-wrapper");
		builder.AddAttribute(84, CssScope);
		builder.OpenElement(85, "div");
		builder.AddAttribute(86, "class", "amount-wrapper");
		builder.AddAttribute(87, "style", "z-index: 1");
		builder.AddAttribute(88, CssScope);
		builder.OpenElement(89, "div");
		builder.AddAttribute(90, "class", "flex-row h-50");
		builder.AddAttribute(91, CssScope);
		builder.OpenElement(92, "span");
		builder.AddAttribute(93, "class", "hover-text-orange p-10 half-button-elem");
		builder.AddAttribute(94, "type", "button");
		builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentForDeposit(0.5m)));
		builder.AddAttribute(96, CssScope);
		builder.AddMarkupContent(97, "\n                    50%\n                ");
		builder.CloseElement();
		builder.AddMarkupContent(98, "\n                ");
		builder.OpenElement(99, "span");
		builder.AddAttribute(100, "class", "hover-text-orange p-10 w-50");
		builder.AddAttribute(101, "type", "button");
		builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentForDeposit(0.25m)));
		builder.AddAttribute(103, CssScope);
		builder.AddMarkupContent(104, "\n                    25%\n                ");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(105, "\n            ");
		builder.OpenElement(106, "div");
		builder.AddAttribute(107, "class", "hover-text-orange flex-row p-10 max-button-elem");
		builder.AddAttribute(108, "type", "button");
		// Uses the last fetched wallet balance, not a fresh contract query.
		builder.AddAttribute(109, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxCashAvailableForDeposit(_userCCashBalanceMetamask)));
		builder.AddAttribute(110, CssScope);
		builder.AddMarkupContent(111, "<span b-p4j7g82cru>MAX</span>");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(112, "\n        ");
		builder.OpenElement(113, "div");
		builder.AddAttribute(114, "class", "w-100 text-align-center vertical-align-middle");
		builder.AddAttribute(115, CssScope);
		builder.OpenElement(116, "div");
		builder.AddAttribute(117, "class", "flex-row h-50 align-items-center");
		builder.AddAttribute(118, CssScope);
		builder.AddMarkupContent(119, "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-p4j7g82cru>\n                    Metamask CCASH\n                </span>\n                ");
		builder.OpenElement(120, "span");
		builder.AddAttribute(121, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
		builder.AddAttribute(122, CssScope);
		builder.AddContent(123, $"{_userCCashBalanceMetamask:#,##0.##} CCASH");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(124, "\n            ");
		builder.OpenElement(125, "div");
		builder.AddAttribute(126, "class", "input-group h-50 vertical-align-middle align-items-center");
		builder.AddAttribute(127, CssScope);
		builder.OpenElement(128, "input");
		builder.AddAttribute(129, "type", "number");
		builder.AddAttribute(130, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
		builder.AddAttribute(131, "placeholder", "");
		builder.AddAttribute(132, "style", "z-index: 0;");
		builder.AddAttribute(133, "min", "0");
		builder.AddAttribute(134, "value", BindConverter.FormatValue(UserSendCCashFromMetamaskToBank, CultureInfo.InvariantCulture));
		builder.AddAttribute(135, "oninput", EventCallback.Factory.CreateBinder(this, (decimal value) => UserSendCCashFromMetamaskToBank = value, UserSendCCashFromMetamaskToBank, CultureInfo.InvariantCulture));
		builder.SetUpdatesAttributeName("value");
		builder.AddAttribute(136, CssScope);
		builder.CloseElement();
		builder.AddMarkupContent(137, "\n                ");
		builder.OpenElement(138, "button");
		builder.AddAttribute(139, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
		builder.AddAttribute(140, "type", "button");
		builder.AddAttribute(141, "style", "z-index: 1;");
		// Same pattern as withdrawal, but the deposit may first trigger an approval transaction.
		builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => DepositMetamaskCCashToBank(UserSendCCashFromMetamaskToBank))));
		builder.AddAttribute(143, "disabled", _isMoveToBankButtonDisabled);
		builder.AddAttribute(144, CssScope);
		builder.AddMarkupContent(145, "\n                    move to bank\n                    <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-p4j7g82cru>");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(146, "\n");
		builder.AddMarkupContent(147, "<div class=\"d-none d-xl-block col-xl-6 text-center align-self-center\" b-p4j7g82cru><img alt=\"union\" src=\"/logo/Union.svg\" b-p4j7g82cru></div>");
	}

	/// <summary>
	/// The bank figure is set before the first await so the first render shows it; the wallet
	/// balance arrives after two awaits and appears on the render that follows completion.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		if (AppState.CurrentCrimer != null)
		{
			// Bank is held in token base units; ToDecimal with 2 places turns 1234 into 12.34.
			_userCashInBank = ((CrimerBase)AppState.CurrentCrimer).Bank.ToDecimal(CrimeCashDecimals);
			_cashToWithdrawChanged = _userCashInBank;
		}

        _web3 = await EthereumHostProvider.GetWeb3Async();
        // The tips button invokes this delegate, so TipToggler must be attached for clicks to
        // toggle anything.
        TipsTogglerEventHandler += TipToggler;
		_userCCashBalanceMetamask = await GetCCashBalanceCurrentAccount() ;
        _userSendCCashFromMetamaskToBankChanged = _userCCashBalanceMetamask;
	}

	/// <summary>
	/// Moves CCASH from the in-game bank to the wallet: validates the amount, converts it to base
	/// units, sends the contract call with the current gas price and waits for the receipt, then
	/// updates local and shared state. Any exception is caught with no message, so state stays as
	/// it was when the exception was raised.
	/// </summary>
	private async Task WithdrawalBankCash(decimal amount)
	{
		if (IsAmountLowOrEqualZero(amount))
		{
			return;
		}

		// For example 5.5 CCASH becomes 550 base units.
		var sendAmount = TransformAmountToValidForContract(amount);

		try
		{
			HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
			if (ServiceManager.CrimeBankInteractionService != null)
			{
				// Sends the withdrawal and waits for its receipt; when the service is null nothing
				// is sent and the local updates below still run.
				await Loader.WaitFor(
                    ServiceManager.CrimeBankInteractionService.WithdrawTokenFromGameRequestAndWaitForReceiptAsync(
                        new WithdrawTokenFromGameFunction
                        {
                            Amount = sendAmount,
                            FromAddress = AppState.CurrentAccountAddress,
                            GasPrice = gasPrice.Value,
                        }));

			}
			if (AppState.CurrentCrimer != null)
				{
					// Subtracts the same base-unit amount from the shared crimer record so other
					// components see the new bank value.
					AppState.CurrentCrimer.Bank -= Web3.Convert.ToWei(amount, CrimeCashDecimals);
				}

			// Re-read after the receipt so the wallet figure includes the withdrawn tokens.
			_userCCashBalanceMetamask = await GetCCashBalanceCurrentAccount();

			// Keeps the displayed bank figure from going negative when the amount exceeds it.
			if (_userCashInBank >= amount)
			{
				_userCashInBank -= amount;
			}

            // Resetting through the property also disables the button again, since 0 fails the
            // setter's check.
            CashToWithdraw = 0;
            
            // Tells AppState subscribers that the crimer's bank changed.
            AppState.InvokeStateUpdate();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Moves wallet CCASH into the bank. If the bank contract's allowance reads zero, an approval
	/// is sent first and the deposit stops if that fails; any nonzero allowance, even one below the
	/// amount, skips approval. A rejected deposit shows a toast.
	/// </summary>
	private async Task DepositMetamaskCCashToBank(decimal amount)
	{
		if (IsAmountLowOrEqualZero(amount))
		{
			return;
		}

		
		// The && short-circuits, so IsApproveUserCCashMetamask runs only when the allowance is
		// zero.
		if (await GetApprovedAmount() == 0 && !await IsApproveUserCCashMetamask(amount))
		{
			return;
		}

		BigInteger sendAmount = TransformAmountToValidForContract(amount);

		try
		{
			HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

			if (ServiceManager.CrimeBankInteractionService != null)
			{
				await Loader.WaitFor(
					ServiceManager.CrimeBankInteractionService.DepositTokenInGameRequestAndWaitForReceiptAsync(
						new DepositTokenInGameFunction
						{
							Amount = sendAmount,
							FromAddress = AppState.CurrentAccountAddress,
							GasPrice = gasPrice.Value,
						}));

			}

            if (AppState.CurrentCrimer != null)
                {
                    // Adds the base-unit amount to the shared crimer bank, mirroring the
                    // subtraction in WithdrawalBankCash.
                    AppState.CurrentCrimer.Bank += Web3.Convert.ToWei(amount, CrimeCashDecimals);
                }

			decimal userCCashMetamask = await GetCCashBalanceCurrentAccount();
			_userCCashBalanceMetamask = userCCashMetamask;

			UserSendCCashFromMetamaskToBank = 0;

			if (UserSendCCashFromMetamaskToBank >= amount)
			{
				UserSendCCashFromMetamaskToBank -= amount;
			}

			// The displayed bank figure rises by the deposit, e.g. 10 plus 2.5 shows 12.5.
			_userCashInBank += amount;

			UserSendCCashFromMetamaskToBank = 0;
            
            AppState.InvokeStateUpdate();
		}
		catch
		{
			ToastService.ShowError("Transaction was rejected");
		}
	}

	/// <summary>
	/// Lets the bank contract spend the current account's tokens. It rejects non-positive amounts
	/// and amounts above the wallet balance with a toast, then sends one approval for a fixed large
	/// allowance, so later deposits skip this step while the allowance stays nonzero. Returns true
	/// whenever no exception is thrown, including when a service is null and nothing was sent.
	/// </summary>
	private async Task<bool> IsApproveUserCCashMetamask(decimal inputUserCCashMetamask)
	{
		if (IsAmountLowOrEqualZero(inputUserCCashMetamask))
		{
			return false;
		}

		if (inputUserCCashMetamask > _userCCashBalanceMetamask)
		{
			ToastService.ShowError("You don't have enough money on Metamask");
			return false;
		}

		var sendAmount = TransformAmountToValidForContract(inputUserCCashMetamask);

		try
		{
			HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            
			if (ServiceManager.CrimeCashService != null && ServiceManager.CrimeBankInteractionService != null)
			{
				await Loader.WaitFor(
					ServiceManager.CrimeCashService.ApproveRequestAndWaitForReceiptAsync(
						new ApproveFunction
						{
							Spender = ServiceManager.CrimeBankInteractionService.ContractHandler.ContractAddress,
							Amount = new BigInteger(9223372036854775807L),
							FromAddress = AppState.CurrentAccountAddress,
							GasPrice = gasPrice.Value,
						}));

			}

            // Re-renders after the approval receipt, before the deposit transaction starts.
            StateHasChanged();

			return true;
		}
		catch
		{
			ToastService.ShowError("Approve Transaction was rejected");
			return false;
		}
	}

	/// <summary>
	/// Fills the deposit input with the given wallet balance; zero or negative shows an error toast
	/// instead.
	/// </summary>
	private void SetMaxCashAvailableForDeposit(decimal userCCashMetamask)
	{
		if (userCCashMetamask <= 0)
		{
			ToastService.ShowError("Your MetaMask wallet hasn't CCash currency.");
			return;
		}

		_userSendCCashFromMetamaskToBankChanged = userCCashMetamask;
		UserSendCCashFromMetamaskToBank = userCCashMetamask;
		StateHasChanged();
	}

	/// <summary>
	/// Fills the withdrawal input with the given bank balance; zero or negative shows a warning
	/// toast instead.
	/// </summary>
	private void SetMaxCashAvailableInBankForWithdrawal(decimal cashInBank)
	{
		if (cashInBank <= 0)
		{
			ToastService.ShowWarning("You have insufficient funds in Bank.");
			return;
		}

		_cashToWithdrawChanged = cashInBank;
		CashToWithdraw = cashInBank;
		StateHasChanged();
	}

	/// <summary>
	/// Sets the withdrawal to a fraction of the bank balance, e.g. 0.25 of 80.40 gives 20.10. An
	/// empty bank makes IsAmountLowOrEqualZero show its error toast.
	/// </summary>
	private void SetPercentBankForWithdrawal(decimal percent)
	{
		if (IsAmountLowOrEqualZero(_userCashInBank))
		{
			return;
		}

		_cashToWithdrawChanged = _userCashInBank * percent;
		CashToWithdraw = _cashToWithdrawChanged;
		StateHasChanged();
	}

	/// <summary>
	/// Deposit counterpart; results are not rounded here, so 0.5 of 33.33 puts 16.665 in the input.
	/// </summary>
	private void SetPercentForDeposit(decimal percent)
	{
		if (IsAmountLowOrEqualZero(_userCCashBalanceMetamask))
		{
			return;
		}

		_userSendCCashFromMetamaskToBankChanged = _userCCashBalanceMetamask * percent;
		UserSendCCashFromMetamaskToBank = _userSendCCashFromMetamaskToBankChanged;
		StateHasChanged();
	}

	/// <summary>
	/// Every true result also shows an error toast, so callers do not toast again.
	/// </summary>
	private bool IsAmountLowOrEqualZero(decimal amount)
	{
		if (amount <= 0)
		{
			ToastService.ShowError("Not available amount.");
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads the bank contract's allowance over the current account's tokens as a 2-decimal value,
	/// so 1 base unit reads 0.01 and counts as nonzero. Returns 0 when either service is missing,
	/// which sends DepositMetamaskCCashToBank into the approval step.
	/// </summary>
	private async Task<decimal> GetApprovedAmount()
	{
		if (ServiceManager.CrimeCashService != null && ServiceManager.CrimeBankInteractionService != null)
		{
			// Gas price is fetched and attached to the read-only allowance query.
			HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

			var getApprovedAmount = await ServiceManager.CrimeCashService.AllowanceQueryAsync(
				new AllowanceFunction
				{
					Spender = ServiceManager.CrimeBankInteractionService.ContractHandler.ContractAddress,
					Owner = AppState.CurrentAccountAddress,
					GasPrice = gasPrice.Value,
				});

			return getApprovedAmount.ToDecimal(2);
		}

		return default;
	}

	/// <summary>
	/// Current account's token balance in CCASH, e.g. 250075 base units becomes 2500.75; 0 when the
	/// token service is missing.
	/// </summary>
	private async Task<decimal> GetCCashBalanceCurrentAccount()
	{
		decimal result = 0;
        
		if (ServiceManager.CrimeCashService != null)
		{
			BigInteger balance =
				await ServiceManager.CrimeCashService.BalanceOfQueryAsync(AppState.CurrentAccountAddress);

			result = balance.ToDecimal(2);
		}

        return result;
	}

	/// <summary>
	/// Scales by 10^2 with Nethereum's unit conversion: 3.07 becomes 307.
	/// </summary>
	private BigInteger TransformAmountToValidForContract(decimal amount)
	{
		var returnResult = Web3.Convert.ToWei(amount, CrimeCashDecimals);
		return returnResult;
	}

	private bool IsTipsDisplayed { get; set; }
	/// <summary>
	/// Flips IsTipsDisplayed and returns the new value as a completed task.
	/// </summary>
	private Task<bool> TipToggler(MouseEventArgs eventArg)
	{
		return Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);
	}
    public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

    /// <summary>
    /// OnInitializedAsync adds TipToggler to this public delegate and the tips button's callback
    /// invokes it.
    /// </summary>
    public TipsToggled TipsTogglerEventHandler;
	
	/// <summary>
	/// Maps a balance type to its tip texts; any type other than Bank, Wallet and Rewards gets the
	/// staking note.
	/// </summary>
	private string[] CurrentTipsForDashboardBalanceType(DashboardBalanceType type)
	{
		switch (type)
		{
			case DashboardBalanceType.Bank:
				return new[]
				{
					"Cash stored in a bank is protected by the bank.",
					"Other players can not loot your bank.",
					"You cannot loot other criminals’ bank."
				};
			case DashboardBalanceType.Wallet:
				return new[]
				{
					"You Cash Balance is the same as having money in your pocket. When another player attacks, he can potencially loot 10 - 50% of your current Cash Balance.",
					"You always can increase your defense level with an armor that can be found at the store.",
					"You can buy time-limited protection every day."
				};
			case DashboardBalanceType.Rewards:
				return new[]
				{
					"You can claim your rewards only once a day. Your reward will be BURNED, if you forget to claim it.",
					"You cannot claim your reward the same day you staked your tokens."
				};
			default:
				return new[]
				{
					"You can withdraw your LP tokens whenever you want, but CCASH tokens staked in the CCASH pool are NOT eligible for withdraw. They are locked forever."
				};
		}
	}
}
