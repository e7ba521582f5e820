// Stand-in for the Blazored.Modal package, written from this project's callers.
using Blazored.Modal.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredModal(this IServiceCollection services)
    {
        return services.AddScoped<IModalService, ModalService>();
    }
}
