// Stand-in for the Blazored.Modal package, written from this project's callers.
namespace Blazored.Modal.Services;

public class ModalResult
{
    private ModalResult(object data, bool cancelled)
    {
        Data = data;
        Cancelled = cancelled;
    }

    public object Data { get; }

    public bool Cancelled { get; }

    public static ModalResult Ok<T>(T result) => new(result, false);

    public static ModalResult Cancel() => new(null, true);
}
