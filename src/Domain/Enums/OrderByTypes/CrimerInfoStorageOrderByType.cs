/*
 * Power sorts by totalCrimerPower, CoinInHand by coinInHand; None adds no ordering.
 */
namespace Domain.Enums.OrderByTypes;

public enum CrimerInfoStorageOrderByType
{
    None,
    Power,
    CoinInHand
}
