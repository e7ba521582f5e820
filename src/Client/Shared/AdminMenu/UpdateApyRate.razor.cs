/*
 * Admin component that loads the current round's existing game pools, shows the first one's
 * default APY rates as decimals and writes edited rates back to the pools contract. Initialize
 * fills AllPools, SelectedPool and PoolsValues behind the Loader at initialization and again
 * whenever the base class reports an app-state change. SetApyRate maps the selected position back
 * to the contract's pool index, converts the decimals back to integers with the same precision
 * rule and sends a transaction at the current gas price. Errors are shown as a toast.
 */
using System.Numerics;
using System.Text;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.AdminMenu;

public partial class UpdateApyRate : StateDataChangeableBase
{
    private IEnumerable<PoolInfoData> AllPools { get; set; }
    private PoolInfoData SelectedPool { get; set; }
    private List<decimal> PoolsValues { get; set; }
    /// <summary>
    /// Decimal places for rates of pools that are not CrimeCash; set to 2 in Initialize.
    /// </summary>
    private int _cCashPrecision;
    private Web3 _web3;
    private bool _isComponentLoaded;
    private bool _isUpdateApyRateBtnDisabled;
    /// <summary>
    /// Position among existing pools only, not the contract index; stays null when no pool exists.
    /// </summary>
    private int? _selectedPoolIndex;
    
    [CascadingParameter]
    public Loader Loader { get; set; }
    
    [Inject]
    private ILogger _logger { get; set; }

    [Inject]
    private IToastService _toast { get; set; }

    [Inject]
    private IConfiguration _configuration { get; set; }
    
    [Inject]
    private ServiceManager _serviceManager { get; set; }

    [Inject] 
    IEthereumHostProvider _metamaskProvider { get; set; }

    private string ApiKey { get; set; }
    
    private async Task<IEnumerable<PoolInfoData>> GetAllPools()
    {
        var allPools = await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(AppState.RoundNumber);
        // Pools with Exists false are dropped, so positions here can differ from contract indexes.
        return allPools.ReturnValue1.Where(v => v.Exists);
    }

    protected override Task OnAppStateChange(object sender, AppState newAccount)
    {
        // Reloads everything, which resets the selection to the first pool.
        return OnInitializedAsync();
    }

    protected override Task OnInitializedAsync()
    {
        return Loader.WaitFor(Initialize(), true);
    }

    private async Task Initialize()
    {
        _logger.LogDebug("Before get pool indexes");

        AllPools = await GetAllPools();
        _cCashPrecision = 2;

        _web3 = await EthereumHostProvider.GetWeb3Async();
        _logger.LogDebug("After get pool indexes");

        if (AllPools.Any())
        {
            _logger.LogDebug("In any block");
            _selectedPoolIndex = 0;
            _logger.LogDebug($"Selected pool index: {_selectedPoolIndex}");
            SelectedPool = AllPools.ToList()[_selectedPoolIndex.Value];
            PoolsValues = ConvertpoolApyRates(SelectedPool.DefaultApyRates, SelectedPool.IsCrimeCash); 
        }

        _isComponentLoaded = true;
    }
    
    private List<decimal> ConvertpoolApyRates(IEnumerable<BigInteger> apyRates, bool isCrimeCash)
    {
        // CrimeCash pool rates are read with no decimal places, all other pools with
        // _cCashPrecision places.
        return apyRates.Select(x => isCrimeCash ? x.ToDecimal(0) : x.ToDecimal(_cCashPrecision)).ToList();
    }
    
    private async Task SetApyRate()
    {
        try
        {
            var currentGasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            var allPoolInfos = await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(AppState.RoundNumber);
            // Rebuilds the contract index from a fresh query: for pools [exists, missing, exists]
            // and position 1, the result is index 2.
            var contractPoolIndex = allPoolInfos.ReturnValue1
                .Select((pool, index) => (pool, index))
                .Where(t => t.pool.Exists)
                .ElementAt(_selectedPoolIndex.Value).index;
            // Rates reverse ConvertpoolApyRates' precision choice; SelectedPool always passed the
            // Exists filter, so only IsCrimeCash decides it.
            await Loader.WaitFor(_serviceManager.CrimeCashGamePoolsService.SetApyRateRequestAndWaitForReceiptAsync(
                new SetApyRateFunction
                {
                    PoolIndex = contractPoolIndex,
                    Rates = PoolsValues.Select(v => SelectedPool.Exists && !SelectedPool.IsCrimeCash ? v.ToBigInteger(_cCashPrecision) : v.ToBigInteger(0)).ToList(),
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = currentGasPrice.Value
                }), true);
            _toast.ShowSuccess("APY rate updated");
        }
        catch (Exception e)
        {
            _toast.ShowError($"Cannot update APY rates: {e}");
        }
        finally
        {
            // Re-enables the button after both success and failure.
            _isUpdateApyRateBtnDisabled = false;
        }
    }
    
    private decimal ConvertStringToDecimal(string str)
    {
        // The ASCII round trip turns non-ASCII characters into '?' and then removes them; with the
        // invariant culture, "1,234.5" parses to 1234.5.
        if (!decimal.TryParse(Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(str)).Replace("?", String.Empty),
              System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var result))
        {
            // Unparsable input becomes 0 instead of throwing.
            return 0;
        }
        
        return result;
    }
}
