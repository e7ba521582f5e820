/*
 * Adds ToJson to any object, serializing it with JsonConvert's default settings.
 */
namespace Client.Extensions;

public static class ObjectExtensions
{
    public static string ToJson(this object value)
    {
        return JsonConvert.SerializeObject(value);
    }
}
