/*
 * Statistics for a pool on one day: payout mode, APY, member and locked totals, amounts staked and
 * unstaked that day, total money, the user's claimed amount, and figures carried over from the
 * previous day. Each BigInteger is explicitly initialized to zero.
 */
using System.Numerics;

namespace Client.Models.Pool
{
    public class PoolGlobalStatisticsByDay
    {
        public byte PayoutModeByDay { get; set; }
        public BigInteger Apy { get; set; } = 0;
        public BigInteger Members { get; set; } = 0;
        public BigInteger TotalLocked { get; set; } = 0;
        public BigInteger TotalStakedByDay { get; set; } = 0;
        public BigInteger TotalUnStakedByDay { get; set; } = 0;
        public BigInteger TotalMoney { get; set; } = 0;
        public BigInteger ClaimedByUser { get; set; } = 0;
        public BigInteger LockedMembersFromPreviousDay { get; set; } = 0;
        public BigInteger TotalLockedByPreviousDay { get; set; } = 0;
    }
}
