/*
 * Receives the three lists GetRewardsStatisticsByUser asks for in one request; each property is
 * filled from the response key of the same name.
 */
using System.Collections.Generic;

namespace Domain.GraphQl.Models;

public class UserRewardsStatisticsGraphModel
{
    public IEnumerable<PoolStatisticsGraphModel> PoolsStatistics { get; set; }
    public IEnumerable<ClaimRewardsStatisticsGraphModel> ClaimRewardsStatistics { get; set; }
    public IEnumerable<PoolUserStakeStatisticsGraphModel> PoolsUserStakeStatistics { get; set; }
}
