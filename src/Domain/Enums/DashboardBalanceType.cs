/*
 * Balance kinds numbered implicitly from zero; None takes zero, so an unset value reads as None.
 */
namespace Domain.Enums;

public enum DashboardBalanceType
{
    None,
    Bank,
    Wallet,
    StakingCrime,
    StakingCrimeCash,
    Staking,
    Cash,
    GroupBalance,
    CCashBalance,
    DailyRewards,
    Rewards,
    CrimeCashGamePool,
    Pocket,
    CashPool,
    BankBalance_Ccash,
    CrimeBalance
}
