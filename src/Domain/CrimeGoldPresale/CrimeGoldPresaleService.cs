/*
 * Gives typed C# access to the gold presale contract at one address through Nethereum's
 * ContractHandler. Getters run as eth_call through QueryAsync, optionally pinned to a block.
 * Writes go through SendRequestAndWaitForReceiptAsync and complete with the mined transaction's
 * receipt, except ClaimAmountRequestAsync, which completes with the transaction hash. Methods
 * either fill a message from plain arguments (tokensBought and whitelistedUsers take an address)
 * or forward a message the caller built. The service keeps no state of its own beyond the web3
 * instance and contract address held by the base class.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeGoldPresale.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeGoldPresale;

public partial class CrimeGoldPresaleService : ContractWeb3ServiceBase
{
    /// <summary>
    /// The web3 instance supplies the RPC connection for every call, and contractAddress is the
    /// target of each one.
    /// </summary>
    public CrimeGoldPresaleService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// Message types resolve through the using directive for
    /// Domain.CrimeGoldPresale.ContractDefinition. Importing the cash presale definitions in the
    /// same file would make names such as PayWithTokenFunction ambiguous.
    /// </summary>
    public Task<string> PayWithTokenAddressQueryAsync(PayWithTokenAddressFunction payWithTokenAddressFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PayWithTokenAddressFunction, string>(payWithTokenAddressFunction, blockParameter);
    }

    public Task<string> PayWithTokenAddressQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PayWithTokenAddressFunction, string>(null, blockParameter);
    }

    /// <summary>
    /// Forwards the caller's message unchanged, so StableCoinAmount and any gas or sender settings
    /// must already be set on it.
    /// </summary>
    public Task<TransactionReceipt> PayWithTokenRequestAndWaitForReceiptAsync(PayWithTokenFunction payWithTokenFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(payWithTokenFunction, cancellationToken);
    }

    /// <summary>
    /// Uses SendRequestAsync, so the task completes with the transaction hash once the node accepts
    /// it, before mining. The caller must fetch the receipt separately to learn whether the claim
    /// succeeded. No cancellation source is taken.
    /// </summary>
    public Task<string> ClaimAmountRequestAsync(ClaimAmountFunction claimAmountFunction)
    {
        return ContractHandler.SendRequestAsync(claimAmountFunction);
    }

    public Task<BigInteger> SoldSupplyQueryAsync(SoldSupplyFunction soldSupplyFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SoldSupplyFunction, BigInteger>(soldSupplyFunction, blockParameter);
    }

    /// <summary>
    /// Passing one BlockParameter to several getters, for example soldSupply and
    /// totalSuppplyAmount, reads them all from the same block.
    /// </summary>
    public Task<BigInteger> SoldSupplyQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SoldSupplyFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> TokensBoughtQueryAsync(TokensBoughtFunction tokensBoughtFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TokensBoughtFunction, BigInteger>(tokensBoughtFunction, blockParameter);
    }

    /// <summary>
    /// Wraps the address as the only argument of a new TokensBoughtFunction and returns the uint256
    /// the contract yields for it.
    /// </summary>
    public Task<BigInteger> TokensBoughtQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var tokensBoughtFunction = new TokensBoughtFunction();
        tokensBoughtFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<TokensBoughtFunction, BigInteger>(tokensBoughtFunction, blockParameter);
    }

    public Task<bool> WhitelistedUsersQueryAsync(WhitelistedUsersFunction whitelistedUsersFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<WhitelistedUsersFunction, bool>(whitelistedUsersFunction, blockParameter);
    }

    /// <summary>
    /// Wraps the address as the only argument of a new WhitelistedUsersFunction; the ABI bool
    /// decodes straight into a C# bool.
    /// </summary>
    public Task<bool> WhitelistedUsersQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var whitelistedUsersFunction = new WhitelistedUsersFunction();
        whitelistedUsersFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<WhitelistedUsersFunction, bool>(whitelistedUsersFunction, blockParameter);
    }

    /// <summary>
    /// uint64 results decode to ulong. Unless overflow checking is enabled, adding timing getters
    /// together, e.g. timestampStart + whitelistDurationPeriod, wraps silently past 2^64 − 1.
    /// </summary>
    public Task<ulong> TimestampStartQueryAsync(TimestampStartFunction timestampStartFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TimestampStartFunction, ulong>(timestampStartFunction, blockParameter);
    }

    public Task<ulong> TimestampStartQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TimestampStartFunction, ulong>(null, blockParameter);
    }

    public Task<ulong> WhitelistDurationPeriodQueryAsync(WhitelistDurationPeriodFunction whitelistDurationPeriodFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<WhitelistDurationPeriodFunction, ulong>(whitelistDurationPeriodFunction, blockParameter);
    }

    /// <summary>
    /// Overload with no message: the getter has no arguments, so only the block choice is left to
    /// the caller.
    /// </summary>
    public Task<ulong> WhitelistDurationPeriodQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<WhitelistDurationPeriodFunction, ulong>(null, blockParameter);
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

    public Task<BigInteger> MinCGoldAmountQueryAsync(MinCGoldAmountFunction minCGoldAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MinCGoldAmountFunction, BigInteger>(minCGoldAmountFunction, blockParameter);
    }

    public Task<BigInteger> MinCGoldAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MinCGoldAmountFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> MaxCGoldAmountQueryAsync(MaxCGoldAmountFunction maxCGoldAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxCGoldAmountFunction, BigInteger>(maxCGoldAmountFunction, blockParameter);
    }

    public Task<BigInteger> MaxCGoldAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxCGoldAmountFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> TotalSuppplyAmountQueryAsync(TotalSuppplyAmountFunction totalSuppplyAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TotalSuppplyAmountFunction, BigInteger>(totalSuppplyAmountFunction, blockParameter);
    }

    /// <summary>
    /// The method name follows the contract's function name, whose spelling is part of the selector
    /// sent with the call.
    /// </summary>
    public Task<BigInteger> TotalSuppplyAmountQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TotalSuppplyAmountFunction, BigInteger>(null, blockParameter);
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
    /// The caller sets StableCoinAmount and CGoldAmount on the message; both reach the contract in
    /// the same transaction.
    /// </summary>
    public Task<TransactionReceipt> AddLiquidityToRouterRequestAndWaitForReceiptAsync(AddLiquidityToRouterFunction addLiquidityToRouterFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addLiquidityToRouterFunction, cancellationToken);
    }

    /// <summary>
    /// Returns a new list on each call of the nineteen function message types declared in
    /// CrimeGoldPresaleDefinition.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(PayWithTokenAddressFunction),
            typeof(PayWithTokenFunction),
            typeof(ClaimAmountFunction),
            typeof(SoldSupplyFunction),
            typeof(TokensBoughtFunction),
            typeof(WhitelistedUsersFunction),
            typeof(TimestampStartFunction),
            typeof(WhitelistDurationPeriodFunction),
            typeof(PresaleDurationFunction),
            typeof(PauseAfterEndingDurationFunction),
            typeof(MinPayWithTokenAmountFunction),
            typeof(MaxPayWithTokenAmountFunction),
            typeof(PricePerTokenInStableFunction),
            typeof(MinCGoldAmountFunction),
            typeof(MaxCGoldAmountFunction),
            typeof(TotalSuppplyAmountFunction),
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
