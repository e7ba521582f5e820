/*
 * Gives typed C# access to the cash presale contract at one address through Nethereum's
 * ContractHandler. Each method either fills the matching message class from the contract
 * definitions or forwards one the caller built. Reads go through QueryAsync as an eth_call at an
 * optional block and change no chain state. Writes go through SendRequestAndWaitForReceiptAsync
 * and complete with the mined transaction's receipt, except ClaimAmountRequestAsync, which
 * completes with the transaction hash only. Beyond the web3 instance and address handed to the
 * base class, the service keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeCashPresale.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeCashPresale;

public partial class CrimeCashPresaleService : ContractWeb3ServiceBase
{
    /// <summary>
    /// The web3 instance supplies the RPC connection used for every call, and contractAddress is
    /// the target of each one.
    /// </summary>
    public CrimeCashPresaleService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// Copies the ten arguments onto a new InitializeFunction and sends it as one transaction. Each
    /// property's Parameter order number, not the assignment order below, decides its ABI position,
    /// so the values are encoded at positions 1 to 10 whatever order they are set in.
    /// cancellationToken lets the caller stop waiting for the receipt.
    /// </summary>
    public Task<TransactionReceipt> InitializeRequestAndWaitForReceiptAsync(string storage, string crimeCash, string payWithTokenAddress, string router, BigInteger pricePerTokenInStable, BigInteger minPayWithTokenAmount, BigInteger maxPayWithTokenAmount, BigInteger minCCashAmount, BigInteger maxCCashAmount, BigInteger totalSupplyAmount, CancellationTokenSource cancellationToken = null)
    {
        var initializeFunction = new InitializeFunction();
        initializeFunction.Storage = storage;
        initializeFunction.CrimeCash = crimeCash;
        initializeFunction.PayWithTokenAddress = payWithTokenAddress;
        initializeFunction.Router = router;
        initializeFunction.PricePerTokenInStable = pricePerTokenInStable;
        initializeFunction.MinPayWithTokenAmount = minPayWithTokenAmount;
        initializeFunction.MaxPayWithTokenAmount = maxPayWithTokenAmount;
        initializeFunction.MinCCashAmount = minCCashAmount;
        initializeFunction.MaxCCashAmount = maxCCashAmount;
        initializeFunction.TotalSupplyAmount = totalSupplyAmount;

        // The task completes with the mined transaction's receipt, whose Status field records
        // whether the contract call succeeded.
        return ContractHandler.SendRequestAndWaitForReceiptAsync(initializeFunction, cancellationToken);
    }

    /// <summary>
    /// All three timing values travel in one transaction, so the contract sees them change
    /// together; each is bounded by ulong, the C# mapping of uint64.
    /// </summary>
    public Task<TransactionReceipt> InitStartDurationEndTimePresaleRequestAndWaitForReceiptAsync(ulong timestampStart, ulong presaleDuration, ulong pauseAfterEndingDuration, CancellationTokenSource cancellationToken = null)
    {
        var initStartDurationEndTimePresaleFunction = new InitStartDurationEndTimePresaleFunction();
        initStartDurationEndTimePresaleFunction.TimestampStart = timestampStart;
        initStartDurationEndTimePresaleFunction.PresaleDuration = presaleDuration;
        initStartDurationEndTimePresaleFunction.PauseAfterEndingDuration = pauseAfterEndingDuration;

        return ContractHandler.SendRequestAndWaitForReceiptAsync(initStartDurationEndTimePresaleFunction, cancellationToken);
    }

    /// <summary>
    /// Takes a prebuilt message so the caller can set call fields such as FromAddress; the returned
    /// ABI address is decoded into a string.
    /// </summary>
    public Task<string> PayWithTokenAddressQueryAsync(PayWithTokenAddressFunction payWithTokenAddressFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PayWithTokenAddressFunction, string>(payWithTokenAddressFunction, blockParameter);
    }

    /// <summary>
    /// Overload with no message: the getter has no arguments, so only the block choice is left to
    /// the caller.
    /// </summary>
    public Task<string> PayWithTokenAddressQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PayWithTokenAddressFunction, string>(null, blockParameter);
    }

    /// <summary>
    /// Forwards the caller's message unchanged, so StableCoinAmount and any gas, value or sender
    /// settings must already be set on it.
    /// </summary>
    public Task<TransactionReceipt> PayWithTokenRequestAndWaitForReceiptAsync(PayWithTokenFunction payWithTokenFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(payWithTokenFunction, cancellationToken);
    }

    /// <summary>
    /// Uses SendRequestAsync instead of waiting for a receipt. The task completes with the
    /// transaction hash once the node accepts the transaction, before it is mined, so the caller
    /// must fetch the receipt separately to learn the outcome. No cancellation source is taken.
    /// </summary>
    public Task<string> ClaimAmountRequestAsync(ClaimAmountFunction claimAmountFunction)
    {
        return ContractHandler.SendRequestAsync(claimAmountFunction);
    }

    /// <summary>
    /// Passing the same BlockParameter to several getters, for example soldSupply and
    /// totalSupplyAmount, reads them from one block, so their values agree with each other.
    /// </summary>
    public Task<BigInteger> SoldSupplyQueryAsync(SoldSupplyFunction soldSupplyFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SoldSupplyFunction, BigInteger>(soldSupplyFunction, blockParameter);
    }

    public Task<BigInteger> SoldSupplyQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SoldSupplyFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> TokensBoughtQueryAsync(TokensBoughtFunction tokensBoughtFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TokensBoughtFunction, BigInteger>(tokensBoughtFunction, blockParameter);
    }

    /// <summary>
    /// Wraps the address in a TokensBoughtFunction as its only argument and returns the uint256 the
    /// contract yields for it.
    /// </summary>
    public Task<BigInteger> TokensBoughtQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var tokensBoughtFunction = new TokensBoughtFunction();
        tokensBoughtFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<TokensBoughtFunction, BigInteger>(tokensBoughtFunction, blockParameter);
    }

    /// <summary>
    /// uint64 results decode to ulong. Unless the project enables overflow checking, ulong addition
    /// is unchecked, so combining these getters, e.g. timestampStart + presaleDuration, wraps
    /// silently past 2^64 − 1.
    /// </summary>
    public Task<ulong> TimestampStartQueryAsync(TimestampStartFunction timestampStartFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TimestampStartFunction, ulong>(timestampStartFunction, blockParameter);
    }

    public Task<ulong> TimestampStartQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TimestampStartFunction, ulong>(null, blockParameter);
    }

    public Task<ulong> PresaleDurationQueryAsync(PresaleDurationFunction presaleDurationFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PresaleDurationFunction, ulong>(presaleDurationFunction, blockParameter);
    }

    public Task<ulong> PresaleDurationQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PresaleDurationFunction, ulong>(null, blockParameter);
    }

    public Task<ulong> PauseAfterEndingDurationQueryAsync(PauseAfterEndingDurationFunction pauseAfterEndingDurationFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PauseAfterEndingDurationFunction, ulong>(pauseAfterEndingDurationFunction, blockParameter);
    }

    public Task<ulong> PauseAfterEndingDurationQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PauseAfterEndingDurationFunction, ulong>(null, blockParameter);
    }

    /// <summary>
    /// The limit getters below return uint256 as BigInteger, so comparing a planned amount against
    /// them needs no conversion.
    /// </summary>
    public Task<BigInteger> MinPayWithTokenAmountQueryAsync(MinPayWithTokenAmountFunction minPayWithTokenAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MinPayWithTokenAmountFunction, BigInteger>(minPayWithTokenAmountFunction, blockParameter);
    }

    public Task<BigInteger> MinPayWithTokenAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MinPayWithTokenAmountFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> MaxPayWithTokenAmountQueryAsync(MaxPayWithTokenAmountFunction maxPayWithTokenAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxPayWithTokenAmountFunction, BigInteger>(maxPayWithTokenAmountFunction, blockParameter);
    }

    public Task<BigInteger> MaxPayWithTokenAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxPayWithTokenAmountFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> PricePerTokenInStableQueryAsync(PricePerTokenInStableFunction pricePerTokenInStableFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PricePerTokenInStableFunction, BigInteger>(pricePerTokenInStableFunction, blockParameter);
    }

    public Task<BigInteger> PricePerTokenInStableQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PricePerTokenInStableFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> MinCCashAmountQueryAsync(MinCCashAmountFunction minCCashAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MinCCashAmountFunction, BigInteger>(minCCashAmountFunction, blockParameter);
    }

    public Task<BigInteger> MinCCashAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MinCCashAmountFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> MaxCCashAmountQueryAsync(MaxCCashAmountFunction maxCCashAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxCCashAmountFunction, BigInteger>(maxCCashAmountFunction, blockParameter);
    }

    public Task<BigInteger> MaxCCashAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxCCashAmountFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> TotalSupplyAmountQueryAsync(TotalSupplyAmountFunction totalSupplyAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TotalSupplyAmountFunction, BigInteger>(totalSupplyAmountFunction, blockParameter);
    }

    public Task<BigInteger> TotalSupplyAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TotalSupplyAmountFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// The message carries no arguments, only transaction settings such as sender or gas.
    /// </summary>
    public Task<TransactionReceipt> TransferStableToOwnerRequestAndWaitForReceiptAsync(TransferStableToOwnerFunction transferStableToOwnerFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(transferStableToOwnerFunction, cancellationToken);
    }

    public Task<TransactionReceipt> TransferTokenToOwnerRequestAndWaitForReceiptAsync(TransferTokenToOwnerFunction transferTokenToOwnerFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(transferTokenToOwnerFunction, cancellationToken);
    }

    /// <summary>
    /// The caller sets StableCoinAmount and CCashAmount on the message; both reach the contract in
    /// the same transaction.
    /// </summary>
    public Task<TransactionReceipt> AddLiquidityToRouterRequestAndWaitForReceiptAsync(AddLiquidityToRouterFunction addLiquidityToRouterFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addLiquidityToRouterFunction, cancellationToken);
    }

    /// <summary>
    /// Returns a new list on each call of the nineteen function message types this service uses,
    /// matching the definitions file; the deployment message is not among them.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(InitializeFunction),
            typeof(InitStartDurationEndTimePresaleFunction),
            typeof(PayWithTokenAddressFunction),
            typeof(PayWithTokenFunction),
            typeof(ClaimAmountFunction),
            typeof(SoldSupplyFunction),
            typeof(TokensBoughtFunction),
            typeof(TimestampStartFunction),
            typeof(PresaleDurationFunction),
            typeof(PauseAfterEndingDurationFunction),
            typeof(MinPayWithTokenAmountFunction),
            typeof(MaxPayWithTokenAmountFunction),
            typeof(PricePerTokenInStableFunction),
            typeof(MinCCashAmountFunction),
            typeof(MaxCCashAmountFunction),
            typeof(TotalSupplyAmountFunction),
            typeof(TransferStableToOwnerFunction),
            typeof(TransferTokenToOwnerFunction),
            typeof(AddLiquidityToRouterFunction)
        };
    }

    /// <summary>
    /// Returns a new empty list, as no event message types are defined in the definitions file.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>();
    }

    /// <summary>
    /// Returns a new empty list, as no error types are defined in the definitions file.
    /// </summary>
    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
