/*
 * Receives crimer and time from each row GetReferralsStatisticsByUserAndCrimerId fetches.
 */
namespace Domain.GraphQl.Models;

public class ReferralStatisticsGraphModel
{
    public string Crimer { get; set; }
    public long Time { get; set; }
}
