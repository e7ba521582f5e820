/*
 * Receives the _meta block number returned by SubgraphQueryService.GetMeta.
 */
namespace Domain.GraphQl.Models;

public class MetaGraphModel
{
    public MetaBlockGraphModel Block { get; set; }
}

public class MetaBlockGraphModel
{
    public long Number { get; set; }
}
