// Stand-in for the Blazored.Modal package, written from this project's callers.
using System;
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

internal class ModalService : IModalService
{
    public event Action<ModalReference> Shown;

    public IModalReference Show<TComponent>(string title) where TComponent : IComponent =>
        Show<TComponent>(title, new ModalParameters());

    public IModalReference Show<TComponent>(string title, ModalParameters parameters) where TComponent : IComponent =>
        Show<TComponent>(title, parameters, new ModalOptions());

    public IModalReference Show<TComponent>(string title, ModalParameters parameters, ModalOptions options) where TComponent : IComponent
    {
        var reference = new ModalReference(title, typeof(TComponent), parameters, options);
        Shown?.Invoke(reference);
        return reference;
    }
}
