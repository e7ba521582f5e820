/*
 * Receives one fund move record per subgraph row, with Amount turned into 0x hex text by
 * HexStringJsonConverter.
 */
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

public class FundMoveStatisticsGraphModel
{
    public int RoundDay { get; set; }
    public long Time { get; set; }
    public int Type { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string Amount { get; set; }
}
