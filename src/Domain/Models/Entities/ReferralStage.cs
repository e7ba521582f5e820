/*
 * Referral stage record with click counts for three wallet states, a decimal wallet amount and a
 * transaction count.
 */
namespace Domain.Models.Entities;

public class ReferralStage
{
    public int Id { get; set; }
    public int NormalClicks { get; set; }
    public int MetamaskInstalledClicks { get; set; }
    public int MetamaskConnectedClicks { get; set; }
    public decimal MoneyOnWallet { get; set; }
    public int Transactions { get; set; }
}
