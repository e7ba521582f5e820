/*
 * Data for one farm or staking pool entry: the token's name, symbol, address and USD price, the
 * pool's APY, locked total, market cap, open day and user count, and the user's balance and
 * approved amount. Decimals and LpTokenDecimals give the precision of the token and its LP token,
 * and PoolIndex identifies the pool.
 */
using System.Numerics;
using Domain.Models.Entities;

namespace Client.Models
{
    public class FarmStakingBlockInfo
    {
        public string TokenName { get; set; }
        /// <summary>
        /// Nullable, so a missing price stays distinguishable from zero.
        /// </summary>
        public decimal? TokenPriceInUsdWithPrecision { get; set; }
        public BigInteger Apy { get; set; }
        public BigInteger TotalLocked { get; set; }
        public BigInteger MarketCap { get; set; }
        public uint OpenDay { get; set; }
        public uint StakingUsers { get; set; }
        public string TokenSymbol { get; set; }
        public bool IsCrimeCash { get; set; }
        public BigInteger Balance { get; set; }
        public BigInteger Approved { get; set; }
        public int Decimals { get; set; }
        public int PoolIndex { get; set; }
        public string LPTokenAddress { get; set; }
        public string TokenAddress { get; set; }
        public int LpTokenDecimals { get; set; }
    }
}
