// Stand-in for the Blazored.Modal package, written from this project's callers.
namespace Blazored.Modal;

public enum ModalAnimationType
{
    None,
    FadeInOut
}
