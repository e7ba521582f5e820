/*
 * Receives a claim-rewards record; HexStringJsonConverter turns decimal PoolIndex and Amount text
 * into 0x hex strings.
 */
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

public class ClaimRewardsStatisticsGraphModel
{
    public int RoundDay { get; set; }
    public long Time { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string PoolIndex { get; set; }
    public byte PayoutMode { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string Amount { get; set; }
}
