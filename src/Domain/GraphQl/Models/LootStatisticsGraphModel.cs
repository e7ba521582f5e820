/*
 * Crimer and LootedCrimer are the fields the loot filters match; only StolenCash passes through
 * HexStringJsonConverter.
 */
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

public class LootStatisticsGraphModel
{
    public int RoundDay { get; set; }
    public long Time { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string StolenCash { get; set; }
    public string Crimer { get; set; }
    public string LootedCrimer { get; set; }
}
