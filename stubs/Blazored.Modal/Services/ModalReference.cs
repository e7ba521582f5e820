// Stand-in for the Blazored.Modal package, written from this project's callers.
using System;
using System.Threading.Tasks;

namespace Blazored.Modal.Services;

internal class ModalReference : IModalReference
{
    private readonly TaskCompletionSource<ModalResult> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public ModalReference(string title, Type componentType, ModalParameters parameters, ModalOptions options)
    {
        Title = title;
        ComponentType = componentType;
        Parameters = parameters;
        Options = options;
    }

    public string Title { get; }

    public Type ComponentType { get; }

    public ModalParameters Parameters { get; }

    public ModalOptions Options { get; }

    public Task<ModalResult> Result => _result.Task;

    public void Complete(ModalResult result) => _result.TrySetResult(result);
}
