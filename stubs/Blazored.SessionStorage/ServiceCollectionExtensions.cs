// Stand-in for the Blazored.SessionStorage package, written from this project's callers.
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.SessionStorage;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services)
    {
        return services
            .AddScoped<ISessionStorageService, SessionStorageService>()
            .AddScoped<ISyncSessionStorageService, SessionStorageService>();
    }
}
