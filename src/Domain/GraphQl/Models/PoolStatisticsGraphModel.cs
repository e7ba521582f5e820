/*
 * Receives one pool row per round day; TotalLocked is converted to 0x hex text.
 */
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

public class PoolStatisticsGraphModel
{
    public int RoundDay { get; set; }
    public int Members { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string TotalLocked { get; set; }
}
