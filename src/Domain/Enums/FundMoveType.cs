/*
 * Four fund movement kinds numbered explicitly 1 to 4; zero matches none.
 */
namespace Domain.Enums;

public enum FundMoveType
{
    Withdraw = 1,
    Deposit = 2,
    MoveToBank = 3,
    MoveToCash = 4
}
