/*
 * Receives one asset record per subgraph row; Cost, Price and Power become 0x hex text through
 * HexStringJsonConverter while AssetType and AssetIndex stay plain numbers. Paged, per-user and
 * per-day asset queries all return this shape.
 */
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

public class UserAssetsGraphModel
{
    public string Crimer { get; set; }
    public long AssetType { get; set; }
    public long AssetIndex { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string Cost { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string Price { get; set; }
    [JsonConverter(typeof(HexStringJsonConverter))]
    public string Power { get; set; }
    public int Count { get; set; }
    public int RoundDay { get; set; }
    public long Time { get; set; }
}
