/*
 * Extends the staking tier contract definition with an integer Id.
 */
using Domain.CrimeGoldStaking.ContractDefinition;

namespace Client.Models
{
    public class CrimeGoldStakingTierModel : CrimeGoldStakingTier
    {
        public int Id { get; set; }
    }
}
