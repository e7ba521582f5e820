/*
 * Pairs a multiplier NFT record from the fortune wheel contract with an amount.
 */
using Domain.CCashFortuneWheel.ContractDefinition;
using System.Numerics;

namespace Client.Models
{
    public class MultiplierModel
    {
        public GetMultiplierNftByIdOutputDTO Multiplier { get; set; }
        public BigInteger Amount { get; set; }
    }
}
