/*
 * Flags whether a user has a reward in a pool identified by name and index, and whether that pool
 * is a CrimeCash pool.
 */
namespace Domain.Models.Entities;

public class AvailableUserReward
{
    public AvailableUserReward(string poolName, bool hasReward, int indexPool, bool isCrimeCashPool)
    {
        PoolName = poolName;
        HasReward = hasReward;
        IndexPool = indexPool;
        IsCrimeCashPool = isCrimeCashPool;
    }

    public string PoolName { get; set; }
    public bool HasReward { get; set; }
    public int IndexPool { get; set; }
    public bool IsCrimeCashPool { get; set; }
}
