// Stand-in for the Blazored.Modal package, written from this project's callers.
namespace Blazored.Modal;

public class ModalOptions
{
    public string Class { get; set; }

    public bool? HideHeader { get; set; }

    public bool? HideCloseButton { get; set; }

    public ModalAnimation Animation { get; set; }
}
