/*
 * Starts the Blazor WebAssembly client, with the global usings making these namespaces visible
 * across the project. Main creates the default host builder, mounts the root components and passes
 * its service collection, configuration and logging builder to AddServices. AddServices registers
 * logging, clipboard, UI, GraphQL, MetaMask wallet, contract, HTTP, cache and RPC balancing
 * services. All of these must be registered before Build runs, because the container is fixed once
 * built.
 */
global using System;
global using System.IO;
global using System.Net.Http;
global using System.Numerics;
global using System.Reflection;
global using System.Runtime.CompilerServices;
global using System.Text;
global using System.Threading.Tasks;

global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
global using Microsoft.Extensions.Logging;
global using Microsoft.JSInterop;

global using Newtonsoft.Json;

global using Nethereum.Metamask;
global using Nethereum.Hex.HexTypes;

global using Blazored.Modal;

global using Client;
global using Client.Extensions;
global using Client.Models;
global using Client.Services;
global using Client.Services.BlazorInterop;
global using Client.Services.CrimerInteraction;
global using Client.Services.WalletService;
global using Client.Shared.FromChildRefresh;


using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nethereum.UI;
using Plk.Blazor.DragDrop;

namespace Client;

public class Program
{
    public static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        // App renders into the page element matching the "#app" selector, and HeadOutlet is placed
        // after the existing head content.
        builder.RootComponents.Add<App>("#app");
        builder.RootComponents.Add<HeadOutlet>("head::after");

        AddServices(builder.Services, builder.Configuration, builder.Logging);

        await builder.Build().RunAsync();
    }

    public static void AddServices(IServiceCollection services, IConfiguration configuration, ILoggingBuilder logging)
    {
        // The anonymous object gives the three arguments the Services/Configuration/Logging shape
        // of the host builder, so the registrations below read as they would against it.
        var builder = new { Services = services, Configuration = configuration, Logging = logging };

        builder.Services.AddScoped<Microsoft.Extensions.Logging.ILogger, Services.Logger.ConsoleLogger>();

        builder.Services.AddScoped<Services.Clipboard.IClipboardService, Services.Clipboard.ClipboardService>();

        builder.Services.AddBlazored();
        builder.Services.AddBlazorDragDrop();
        builder.Services.AddGraphQlServices(builder.Configuration);

        builder.Services.AddSingleton<IMetamaskInterop, MetamaskBlazorInterop>();
        builder.Services.AddSingleton<MetamaskInterceptor>();
        builder.Services.AddSingleton<MetamaskHostProvider>();
        // The factory returns the MetamaskHostProvider singleton, so both service types resolve to
        // one shared instance rather than two providers.
        builder.Services.AddSingleton<IEthereumHostProvider>(serviceProvider =>
            serviceProvider.GetService<MetamaskHostProvider>()!);
        builder.Services.AddSingleton<NethereumAuthenticator>();

        builder.Services.AddSingleton<IWalletService, WalletService>();
        builder.Services.AddSingleton<IFromChildRefreshService, FromChildRefreshService>();
        builder.Services.AddSingleton<Services.NethereumServiceManager.ServiceManager>();
        builder.Services.AddSingleton<AssetsService>();
        builder.Services.AddSingleton<BrowserService>();
        builder.Services.AddContracts(builder.Configuration);
        builder.Services.AddScoped<CreateCrimerService>();
        builder.Services.AddScoped<AddLiquidityService>();

        // Logging levels are taken from the "Logging" configuration section.
        builder.Logging.AddConfiguration(builder.Configuration.GetSection("Logging"));

        builder.Services.AddHttpService(builder.Configuration);
        builder.Services.AddCache();
        builder.Services.AddRpcBalancing(builder.Configuration);

        // The instance is built here and registered as is, so every consumer receives this same
        // object.
        var appState = new AppState(5000);
        builder.Services.AddSingleton(appState);
    }
}
