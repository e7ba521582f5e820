/*
 * Links a round number to its contract round number and game address.
 */
namespace Domain.Models.Entities;

public class CrimeCashGameRound
{
    public int ActualRoundNumber { get; set; }
    public int ContractRoundNumber { get; set; }
    public string CrimeCashGameAddress { get; set; }
}
