// Stand-in for the Blazored.Modal package, written from this project's callers.
namespace Blazored.Modal;

public class ModalAnimation
{
    public ModalAnimation(ModalAnimationType type, double duration)
    {
        Type = type;
        Duration = duration;
    }

    public ModalAnimationType Type { get; }

    public double Duration { get; }

    public static ModalAnimation FadeInOut(double duration) => new(ModalAnimationType.FadeInOut, duration);
}
