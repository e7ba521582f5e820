/*
 * Per-user view of a game pool: the amount the user locked, the boost and the reward, next to the
 * pool's total locked and raw contract pool data, with the token symbol and decimals for
 * formatting amounts.
 */
using Domain.CrimeCashGamePools.ContractDefinition;
using System.Numerics;

namespace Client.Models.Pool
{
    public class PoolBaseInfo
    {
        public BigInteger LockedByUser { get; set; }
        public BigInteger Boost { get; set; }
        public BigInteger AwailableReward { get; set; }
        public BigInteger TotalLocked { get; set; }
        public PoolInfoData PoolInfoRaw { get; set; }
        public string TokenSymbol { get; set; }
        public int TokenDecimals { get; set; }
    }
}
