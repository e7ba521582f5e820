/*
 * Shows an add-liquidity dialog for a token pair on a Uniswap V2 router. It reads each token's
 * decimals and symbol from its ERC-20 contract. The second token is either the router's WETH
 * address (when isWbnb is set) or tokenToAddress. The pair is looked up through the router's
 * factory, and when it exists with both reserves non-zero, a ratio is built from the reserves
 * converted with each token's decimals. That ratio, the addresses, names and precisions go to the
 * AddLiquidity modal. A non-empty string coming back from that modal is then shown in a second
 * modal as the LP token address.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Modals;
using System;
using System.Threading.Tasks;
using Domain.Extensions;
using Domain.IERC20;
using Domain.IUniswapV2Factory;
using Domain.IUniswapV2Pair;
using Domain.UniswapV2Router02;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Services;

public class AddLiquidityService
{
    private readonly IModalService _modalService;
    private readonly ServiceManager _serviceManager;
    private readonly ILogger _logger;
    private readonly IConfiguration _configuration;
    private readonly Web3 _web3;
    /// <summary>
    /// The factory answers with this all-zero address when no pair exists, so a match skips reading
    /// reserves; it is also sent in place of a null tokenFromAddress.
    /// </summary>
    private const string ZeroAddress = "0x0000000000000000000000000000000000000000";

    public AddLiquidityService(
        IModalService modalService,
        ServiceManager serviceManager,
        ILogger logger,
        IConfiguration configuration,
        IEthereumHostProvider ethereumHostProvider)
    {
        _modalService = modalService;
        _serviceManager = serviceManager;
        _logger = logger;
        _configuration = configuration;
        // The constructor waits synchronously for the host provider's Web3, so every contract
        // service created later in this class uses that one instance.
        _web3 = ethereumHostProvider.GetWeb3Async().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Returns false whenever the first modal closes without being cancelled, whether or not an LP
    /// address came back, and true only when the user cancels it.
    /// </summary>
    public async Task<bool> AddLiqudity(string tokenFromName, string tokenFromAddress, string tokenToAddress, bool isWbnb)
    {
        var tokenFromService = new IERC20Service(_web3, tokenFromAddress);
        var tokenFromPrecision = await tokenFromService.DecimalsQueryAsync();

        // The router address comes from ServiceManager; both the WETH address and the factory
        // address are read from this router.
        var routerService = new UniswapV2Router02Service(_web3, _serviceManager.SwapRouterAddress.Address);

        string tokenAddress;

        // With isWbnb true, tokenToAddress is ignored and the router's WETH address becomes the
        // second token.
        switch(isWbnb)
        {
            case true:
                tokenAddress = await routerService.WETHQueryAsync();
                break;
            default:
                tokenAddress = tokenToAddress;
                break;
        }

        var service = new IERC20Service(_web3, tokenAddress);
        var name = await service.SymbolQueryAsync();
        var precision = await service.DecimalsQueryAsync();

        var factoryAddress = await routerService.FactoryQueryAsync();

        var factoryService = new IUniswapV2FactoryService(_web3, factoryAddress);

        // The from-token is passed first and the resolved second token second.
        var pairAddress = await factoryService.GetPairQueryAsync(tokenFromAddress ?? ZeroAddress, tokenAddress);

        _logger.LogDebug("pair: " + pairAddress);

        Ratio? ratio = null;

        if(!string.Equals(pairAddress, ZeroAddress, StringComparison.OrdinalIgnoreCase))
        {
            var pairService = new IUniswapV2PairService(_web3, pairAddress);
            var reserves = await pairService.GetReservesQueryAsync();

            // Pair reserves follow the pair's token0/token1 order rather than the caller's order,
            // so token0 is compared with the from-token, ignoring case. If token0 is the
            // from-token, Reserve0 becomes the first reserve; otherwise the two are swapped.
            var isFromIsFirstToken =
                string.Equals(await pairService.Token0QueryAsync(), tokenFromAddress, StringComparison.OrdinalIgnoreCase);

            var firstReserveValue = isFromIsFirstToken ? reserves.Reserve0 : reserves.Reserve1;
            var secondReserveValue = isFromIsFirstToken ? reserves.Reserve1 : reserves.Reserve0;
            _logger.LogInformation(tokenFromName + ": " + firstReserveValue);
            _logger.LogInformation(name + ": " + secondReserveValue);

            // A pair with an empty reserve on either side leaves ratio null, and the modal
            // receives null just as when no pair exists.
            if(!firstReserveValue.IsZero && !secondReserveValue.IsZero)
                ratio = Ratio.GetRatio(firstReserveValue.ToDecimal(tokenFromPrecision), secondReserveValue.ToDecimal(precision));
        }

        _logger.LogInformation("Ratio: " + (ratio?.ToString() ?? "no ratio"));

        _logger.LogInformation("Token address: " + tokenAddress);
        _logger.LogInformation("Token name: " + name);
        _logger.LogInformation($"Token precision: {precision}");

        var modalOption = new ModalOptions()
        {
            HideHeader = true,
            Class = "add-liquidity-modal",
            HideCloseButton = false
        };

        var modalParameters = new ModalParameters();

        // Keys use nameof on AddLiquidity's own properties, so the names match the modal's
        // parameters; decimals are cast to int below before being passed.
        modalParameters.Add(nameof(AddLiquidity.IsWbnb), isWbnb);
        modalParameters.Add(nameof(AddLiquidity.TokenFromAddress), tokenFromAddress);
        modalParameters.Add(nameof(AddLiquidity.TokenFromName), tokenFromName);
        modalParameters.Add(nameof(AddLiquidity.TokenFromPrecision), (int) tokenFromPrecision);
        modalParameters.Add(nameof(AddLiquidity.AnotherTokenAddress), tokenAddress);
        modalParameters.Add(nameof(AddLiquidity.AnotherTokenName), name);
        modalParameters.Add(nameof(AddLiquidity.AnotherTokenPrecision), (int) precision);
        modalParameters.Add(nameof(AddLiquidity.Ratio), ratio);

        // Awaiting Result suspends until the modal closes.
        var result = await _modalService.Show<AddLiquidity>("Add liquidity", modalParameters, modalOption).Result;
        if(!result.Cancelled)
        {
            // The second modal opens only when Data is a non-empty string; any other value skips
            // it.
            if(result.Data is string lpTokenAddress)
            {
                if(!string.IsNullOrEmpty(lpTokenAddress))
                {
                    var getLpTokenAddressOption = new ModalOptions
                    {
                        HideHeader = true,
                        Class = "generated-lp-token-modal",
                        HideCloseButton = false
                    };

                    var getLpTokenAddressParameters = new ModalParameters();

                    getLpTokenAddressParameters.Add(nameof(GetLpTokenAddress.TokenAName), tokenFromName);
                    getLpTokenAddressParameters.Add(nameof(GetLpTokenAddress.TokenBName), name);
                    getLpTokenAddressParameters.Add(nameof(GetLpTokenAddress.LpTokenAddress), lpTokenAddress);


                    await _modalService.Show<GetLpTokenAddress>("Generated LP Token",
                                            getLpTokenAddressParameters,
                                            getLpTokenAddressOption)
                                        .Result;
                }
            }

            return false;
        }

        return true;
    }
}
