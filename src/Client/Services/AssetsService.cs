/*
 * Sends a buy-asset transaction through the CrimerInfo contract service and returns the first
 * BuyAsset event decoded from its receipt. It returns null when ServiceManager reports that the
 * contracts are not all deployed.
 */
using Client.Services.NethereumServiceManager;
using Domain.CrimerInfo;
using Domain.CrimerInfo.ContractDefinition;
using System.Linq;
using System.Threading.Tasks;
using Nethereum.Contracts;

namespace Client.Services;

public class AssetsService
{
    private readonly ServiceManager _serviceManager;

    public AssetsService(ServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }

    public async Task<EventBuyAssetEventDTO> BuyAsset(BuyAssetFunction buyAssetFunction)
    {
        if (!await _serviceManager.IsEverythingDeployed())
        {
            return null;
        }

        // First throws if the receipt holds no BuyAsset event.
        return (await _serviceManager.CrimerInfoService.BuyAssetRequestAndWaitForReceiptAsync(buyAssetFunction))
            .DecodeAllEvents<EventBuyAssetEventDTO>().Select(e => e.Event).First();
    }
}
