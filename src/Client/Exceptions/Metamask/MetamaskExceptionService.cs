/*
 * Turns a MetaMask error model into a MetamaskExceptionType and a message to show. Known provider
 * error codes map straight to a type and return the model's own message. Any other code goes to
 * text matching: the top-level message is lowercased, along with any messages in the nested Data
 * token, whether it is an object or an array. An ordered chain of phrase checks then picks the
 * first matching type. If deserializing the nested data fails, the exception text is written to
 * the console and the result is UnknownException.
 */
using Client.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Client.Exceptions.Metamask
{
    /// <summary>
    /// Holds no state; its only public member is static, so callers use it without an instance.
    /// </summary>
    public class MetamaskExceptionService
    {
        /// <summary>
        /// Builds a predicate that is true when any non-empty candidate contains the given phrase.
        /// The phrase is the argument of the returned function, and the candidates are captured
        /// here. Null or empty candidates are skipped, so a predicate built from only nulls is
        /// always false. Candidates are lowercased by the callers and every phrase below is
        /// lowercase, so matching ignores case in effect.
        /// </summary>
        private static Func<string, bool> ContainsInArray(params string?[] strings) => s => strings.Any(str => !string.IsNullOrEmpty(str) && str.Contains(s));

        /// <summary>
        /// Returns the matched type together with the message to display. That message is the
        /// model's own, or text taken from the nested data when any is found.
        /// </summary>
        public static (MetamaskExceptionType, string) GetType(MetamaskExceptionModelBase model)
        {
            // This is the fallback message; the nested-data branches may replace it.
            string returnMessage = model.Message;
            // Only these four codes are recognised directly; every other code, including zero,
            // falls through to text matching.
            MetamaskExceptionType exceptionType = model.Code switch
            {
                4001 => MetamaskExceptionType.UserRejectedRequest,
                4100 => MetamaskExceptionType.RequestedAccountOrMethodNotAuthorizedByUser,
                4900 => MetamaskExceptionType.ProviderDisconnectedFromAllChains,
                4901 => MetamaskExceptionType.ProviderDisconnectedFromSpecifiedChain,
                _ => MetamaskExceptionType.UnknownException
            };

            // A recognised code returns at once, so its message text is never searched for
            // contract revert phrases.
            if (exceptionType != MetamaskExceptionType.UnknownException)
                return (exceptionType, returnMessage);

            // This is the default predicate, used when DataNested is null or is neither an object
            // nor an array. It searches only the top-level message.
            Func<string, bool> containsFunc = ContainsInArray(model.Message?.ToLower());

            try
            {
                // For an object, the nested message and the top-level message are both searched.
                // The displayed message becomes the nested message when it is non-null, keeping
                // its original casing.
                if (model.DataNested?.Type == JTokenType.Object)
                {
                    var result = model.DataNested.ToObject<Data>();
                    containsFunc = ContainsInArray(result?.Message?.ToLower(), model.Message?.ToLower());
                    returnMessage = result?.Message ?? returnMessage;
                }
                else if (model.DataNested?.Type == JTokenType.Array)
                {
                    // For an array, each entry with a non-empty message contributes its lowercased
                    // text. The top-level message, which may be null, is appended last, so it is
                    // always the final element.
                    var masicContains = model.DataNested.ToObject<Data[]>()
                            .Where(x => !string.IsNullOrEmpty(x?.Message))
                            .Select(x => x.Message.ToLower())
                            .Append(model?.Message?.ToLower()).ToArray();

                    containsFunc = ContainsInArray(masicContains);

                    // The length check skips the case where only the appended top-level message is
                    // present. Example: nested messages "A" and "B" with top-level "C" give
                    // ["a","b","c"], and the displayed message becomes "a;b". With no nested
                    // messages the length is 1 and the original message is kept. Unlike the object
                    // branch, this message is lowercased.
                    if (masicContains.Length > 1)
                        returnMessage = string.Join(';', masicContains.Take(masicContains.Length - 1));
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged; no exception reaches the caller.
                Console.WriteLine(ex.Message);
                // The returned message is whatever returnMessage held when deserialization failed,
                // which is normally the top-level message.
                return (MetamaskExceptionType.UnknownException, returnMessage);
            }

            // The first matching check wins, so order matters wherever one phrase contains
            // another. For example, "not an opened round" must come before "an opened round", "too
            // big amount to buy" before "too big amount", and "not enough balance to distribute"
            // before "not enough balance". Several phrases can map to one type, as
            // NotEnoughBalance does here and again later for "exceeds balance". The generic
            // "execution reverted" is checked late, so a more specific revert reason takes
            // precedence.
            if (containsFunc("invalid value \"0x\" supplied to : rpccallrequest/to: address | undefined"))
                exceptionType = MetamaskExceptionType.UndefinedAddress;
            else if (containsFunc("nonce too high"))
                exceptionType = MetamaskExceptionType.NonceIsTooHigh;
            else if (containsFunc("you were looted during transaction"))
                exceptionType = MetamaskExceptionType.WereLooted;
            else if (containsFunc("not governance"))
                exceptionType = MetamaskExceptionType.NotGovernance;
            else if (containsFunc("new governance shouldn't be empty"))
                exceptionType = MetamaskExceptionType.NewGovernanceShouldNotBeEmpty;
            else if (containsFunc("minterrole"))
                exceptionType = MetamaskExceptionType.OnlyMinter;
            else if (containsFunc("invalid referral user") || containsFunc("nonexist crimer"))
                exceptionType = MetamaskExceptionType.InvalidReferralUser;
            else if (containsFunc("self referral") || containsFunc("sender==byref"))
                exceptionType = MetamaskExceptionType.SelfReferralUser;
            else if (containsFunc("invalid crimer"))
                exceptionType = MetamaskExceptionType.InvalidCrimer;
            else if (containsFunc("not enough balance to distribute"))
                exceptionType = MetamaskExceptionType.NotEnoughBalanceToDistribute;
            else if (containsFunc("insufficient balance") || containsFunc("not enough balance") || containsFunc("lack balance") || containsFunc("lack ccash"))
                exceptionType = MetamaskExceptionType.NotEnoughBalance;
            else if (containsFunc("unallocated crimer"))
                exceptionType = MetamaskExceptionType.UnallocatedCrimer;
            else if (containsFunc("boost is already exist") || containsFunc("boost already exists"))
                exceptionType = MetamaskExceptionType.BoostAlreadyExists;
            else if (containsFunc("protected now"))
                exceptionType = MetamaskExceptionType.CrimerIsProtected;
            else if (containsFunc("no longer steal this player") || containsFunc("hit max stolen for this player"))
                exceptionType = MetamaskExceptionType.MaxStolenCount;
            else if (containsFunc("cash is not enough to steal"))
                exceptionType = MetamaskExceptionType.NotEnoughCashToSteal;
            else if (containsFunc("power lower") || containsFunc("your attack is less than or equals crimer's defense"))
                exceptionType = MetamaskExceptionType.NotEnoughPowerToSteal;
            else if (containsFunc("pool doesn't open") || containsFunc("pool not open"))
                exceptionType = MetamaskExceptionType.PoolDoesNotOpen;
            else if (containsFunc("nothing to claim"))
                exceptionType = MetamaskExceptionType.NothingToClaim;
            else if (containsFunc("invalid amount"))
                exceptionType = MetamaskExceptionType.InvalidAmountToSend;
            else if (containsFunc("zero address"))
                exceptionType = MetamaskExceptionType.ZeroAddress;
            else if (containsFunc("owner doesn't allow") || containsFunc("owner doens't allow") || containsFunc("owner not allowed"))
                exceptionType = MetamaskExceptionType.OwnerDoesNotAllow;
            else if (containsFunc("not an opened round"))
                exceptionType = MetamaskExceptionType.RoundNotOpened;
            else if (containsFunc("an opened round"))
                exceptionType = MetamaskExceptionType.RoundOpened;
            else if (containsFunc("pool doesn't exist"))
                exceptionType = MetamaskExceptionType.PoolDoesNotExists;
            else if (containsFunc("not allowed lp staking"))
                exceptionType = MetamaskExceptionType.InvalidLpStaking;
            else if (containsFunc("not allowed cash staking"))
                exceptionType = MetamaskExceptionType.InvalidCrimeCashStaking;
            else if (containsFunc("invalid unstaking"))
                exceptionType = MetamaskExceptionType.InvalidUnstaking;
            else if (containsFunc("invalid round day") || containsFunc("invalid opend day"))
                exceptionType = MetamaskExceptionType.InvalidRoundDay;
            else if (containsFunc("not allowed."))
                exceptionType = MetamaskExceptionType.NotAllowed;
            else if (containsFunc("value was zero"))
                exceptionType = MetamaskExceptionType.ValueWasZero;
            else if (containsFunc("not the owner"))
                exceptionType = MetamaskExceptionType.OnlyOwner;
            else if (containsFunc("new storage shouldn't be empty"))
                exceptionType = MetamaskExceptionType.NewStorageShouldNotBeEmpty;
            else if (containsFunc("crimer is already exists"))
                exceptionType = MetamaskExceptionType.CrimerExists;
            else if (containsFunc("user denied transaction signature"))
                exceptionType = MetamaskExceptionType.UserDenied;
            else if (containsFunc("unable to send value"))
                exceptionType = MetamaskExceptionType.UnableToSendValue;
            else if (containsFunc("low-level call"))
                exceptionType = MetamaskExceptionType.LowLevelCallFailed;
            else if (containsFunc("non-contract"))
                exceptionType = MetamaskExceptionType.NonContract;
            else if (containsFunc("provide addresses count > 0"))
                exceptionType = MetamaskExceptionType.NoCrimers;
            else if (containsFunc("invalid lptoken"))
                exceptionType = MetamaskExceptionType.InvalidLpToken;
            else if (containsFunc("invalid pool index"))
                exceptionType = MetamaskExceptionType.InvalidPool;
            else if (containsFunc("reward is already claimed"))
                exceptionType = MetamaskExceptionType.RewardAlreadyTaken;
            else if (containsFunc("new round day is not available"))
                exceptionType = MetamaskExceptionType.NewRoundDayIsNotAvailable;
            else if (containsFunc("current round day isn`t the last one"))
                exceptionType = MetamaskExceptionType.NotLastDay;
            else if (containsFunc("you exceeded transactions amount"))
                exceptionType = MetamaskExceptionType.ExceededTransactionAmount;
            else if (containsFunc("count>maxbuy"))
                exceptionType = MetamaskExceptionType.InvalidAssetsAmount;
            else if (containsFunc("staked balance 0"))
                exceptionType = MetamaskExceptionType.InvalidStakedBalance;
            else if (containsFunc("provide a correct 'by' string"))
                exceptionType = MetamaskExceptionType.InvalidSortString;
            else if (containsFunc("exceeds allowance") || containsFunc("allowance below"))
                exceptionType = MetamaskExceptionType.InvalidAllowance;
            else if (containsFunc("exceeds balance"))
                exceptionType = MetamaskExceptionType.NotEnoughBalance;
            else if (containsFunc("account already has role"))
                exceptionType = MetamaskExceptionType.AlreadyHasRole;
            else if (containsFunc("account does not have role"))
                exceptionType = MetamaskExceptionType.DoesNotHaveRole;
            else if (containsFunc("approve from non-zero"))
                exceptionType = MetamaskExceptionType.InvalidApprove;
            else if (containsFunc("erc20 operation did not succeed"))
                exceptionType = MetamaskExceptionType.Erc20OperationDidNotSucceed;
            else if (containsFunc("safemath"))
                exceptionType = MetamaskExceptionType.SafeMathException;
            else if (containsFunc("new controller shouldn't be empty"))
                exceptionType = MetamaskExceptionType.NewControllerShouldNotBeEmpty;
            else if (containsFunc("insufficient_a_amount"))
                exceptionType = MetamaskExceptionType.InsufficientAAmount;
            else if (containsFunc("ds-math-sub-underflow"))
                exceptionType = MetamaskExceptionType.DsMathSubUnderflow;
            else if (containsFunc("insufficient_liquidity"))
                exceptionType = MetamaskExceptionType.InsufficientLiquidity;
            else if (containsFunc("transaction ran out of gas"))
                exceptionType = MetamaskExceptionType.TransactionRanOutOfGas;
            else if (containsFunc("gold owner insufficient emission"))
                exceptionType = MetamaskExceptionType.GoldInsufficientEmission;

            #region Presale Smart Contract

            else if (containsFunc("presale is not started"))
                exceptionType = MetamaskExceptionType.PresaleIsNotStarted;

            else if (containsFunc("presale is finished"))
                exceptionType = MetamaskExceptionType.PresaleIsFinished;

            else if (containsFunc("presale is paused"))
                exceptionType = MetamaskExceptionType.PresaleIsPaused;

            else if (containsFunc("user is not whitelisted"))
                exceptionType = MetamaskExceptionType.UserIsNotWhitelisted;

            else if (containsFunc("too small amount"))
                exceptionType = MetamaskExceptionType.PresaleTooSmallAmount;

            else if (containsFunc("too big amount to buy"))
                exceptionType = MetamaskExceptionType.PresaleTooBigAmountToBuy;

            else if (containsFunc("too big amount"))
                exceptionType = MetamaskExceptionType.PresaleTooBigAmount;

            else if (containsFunc("amount is <= 0"))
                exceptionType = MetamaskExceptionType.PresaleAmountIsLowerOrEqualsZero;

            else if (containsFunc("too big stable amount"))
                exceptionType = MetamaskExceptionType.PresaleTooBigStableAmount;
            #endregion

            else if (containsFunc("execution reverted"))
                exceptionType = MetamaskExceptionType.ExecutionReverted;
            else if (containsFunc("header not found"))
                exceptionType = MetamaskExceptionType.HeaderNotFound;
            else if (containsFunc("no items to roll"))
                exceptionType = MetamaskExceptionType.NoItemsToRoll;
            else if (containsFunc("no spins left"))
                exceptionType = MetamaskExceptionType.NoSpinsLeft;
            else if (containsFunc("wait more time"))
                exceptionType = MetamaskExceptionType.WaitMoreTime;
            else
                exceptionType = MetamaskExceptionType.UnknownException;

            // When no phrase matched, the type is UnknownException, but the message gathered from
            // the nested data is still returned.
            return (exceptionType, returnMessage);
        }
    }
}
