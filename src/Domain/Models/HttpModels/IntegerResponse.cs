/*
 * Wraps a single integer result for an HTTP response.
 */
namespace Domain.Models.HttpModels;

public class IntegerResponse
{
    public int Result { get; set; }
}
