// Stand-in for the Plk.Blazor.DragDrop package, written from this project's callers.
using Microsoft.Extensions.DependencyInjection;

namespace Plk.Blazor.DragDrop;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazorDragDrop(this IServiceCollection services)
    {
        return services;
    }
}
