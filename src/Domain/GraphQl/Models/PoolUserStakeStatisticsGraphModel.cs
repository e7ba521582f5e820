/*
 * Receives per-day locked and unlocked totals for a user in a pool, both turned into 0x hex text
 * by HexStringJsonConverter.
 */
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

public class PoolUserStakeStatisticsGraphModel
{
    public int RoundDay { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string TotalLockedByDay { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string TotalUnlockedByDay { get; set; }
}
