// Stand-in for the Blazored.Modal package, written from this project's callers.
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

public interface IModalService
{
    IModalReference Show<TComponent>(string title) where TComponent : IComponent;

    IModalReference Show<TComponent>(string title, ModalParameters parameters) where TComponent : IComponent;

    IModalReference Show<TComponent>(string title, ModalParameters parameters, ModalOptions options) where TComponent : IComponent;
}
