namespace Client.Services.Clipboard;

/// <summary>
/// Both methods return ValueTask, which should be awaited only once per call.
/// </summary>
public interface IClipboardService
{
    /// <summary>
    /// Clipboard executions to read text from it
    /// </summary>
    /// <returns>Text of the clipboard</returns>
    ValueTask<string> ReadTextAsync();

    /// <summary>
    /// Clipboard executions to write text to it
    /// </summary>
    /// <param name="text">Text to write to the clipboard</param>
    ValueTask WriteTextAsync(string text);
}
