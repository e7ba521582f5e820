/*
 * Checks that ServiceManager, once initialized with the host's Web3, points its contract services
 * at the addresses served by the contracts API. It also checks how the manager's deployment checks
 * respond when the CrimeCash address is missing, set by hand, or cleared by Reset. The manager and
 * Web3 come from the AppTestContext's service provider. Initialize has to run before any lookup or
 * check.
 */
using Client.Services.NethereumServiceManager;
using Microsoft.Extensions.DependencyInjection;
using Nethereum.UI;
using Xunit;

namespace Client.Tests;

public class ServiceManagerTests
{
    [Fact]
    public async Task ContractServicesStandAtTheAddressesTheApiHolds()
    {
        using var app = new AppTestContext();
        var current = app.Api("contracts/current");
        var manager = app.Services.GetRequiredService<ServiceManager>();

        // Initialize is given the Web3 from the host provider and an empty string; the lookups
        // below are only valid after it.
        await manager.Initialize(await app.Services.GetRequiredService<IEthereumHostProvider>().GetWeb3Async(), "");

        Assert.Equal((string) current["CrimeCashGame"], manager.CrimeCashGameService.ContractHandler.ContractAddress);
        Assert.Equal((string) current["CrimeCashGame"], manager["CrimeCashGame"]);
        Assert.Equal((string) app.Api("contracts/ccash/current")["CrimeCash"], manager["CrimeCash"]);
        Assert.Equal((string) current["SwapRouter"], manager.SwapRouterAddress.Address);
        // An unknown name gives null rather than an exception.
        Assert.Null(manager["Set CrimerInfo addresses"]);
        Assert.True(await manager.IsEverythingDeployed());
    }

    [Fact]
    public async Task TheGameIsDeployedOnlyOnceCrimeCashIsKnown()
    {
        using var app = new AppTestContext();
        // Deleting the CrimeCash address at the host before Initialize leaves the setup contracts
        // in place but not CrimeCash.
        app.AdminApi(HttpMethod.Delete, "contracts/ccash/current");
        var manager = app.Services.GetRequiredService<ServiceManager>();
        var web3 = await app.Services.GetRequiredService<IEthereumHostProvider>().GetWeb3Async();

        await manager.Initialize(web3, "");

        Assert.True(await manager.IsEverythingOnSetupDeployed());
        Assert.False(await manager.IsEverythingDeployed());
        // Assigning a CrimeCashService by hand is enough for the full check to pass.
        manager.CrimeCashService = new Domain.CrimeCash.CrimeCashService(web3, "0xcc00000000000000000000000000000000000014");
        Assert.True(await manager.IsEverythingDeployed());
        // Reset clears the services, so even the setup check fails afterwards.
        manager.Reset();
        Assert.False(await manager.IsEverythingOnSetupDeployed());
    }
}
