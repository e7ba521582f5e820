/*
 * Wraps a single boolean result for an HTTP response.
 */
namespace Domain.Models.HttpModels;

public class BooleanResponse
{
    public bool Result { get; set; }
}
