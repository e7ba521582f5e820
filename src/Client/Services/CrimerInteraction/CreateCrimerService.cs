/*
 * Creates the current account's on-chain crimer and handles referral links. Creation by referral
 * first asks the server for a fee-free creation; if the server answers with a transaction hash,
 * the code polls for that receipt, and otherwise it sends the contract transaction from the
 * wallet. Referral links carry the referrer's address as base64url under the app's base URI, and
 * decoding reverses this. Before a referral is recorded, the server is asked whether the current
 * IP is banned for that referrer.
 */
using Client.Services.NethereumServiceManager;
using Client.Services.Http;
using Domain.CrimerInfo.ContractDefinition;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Models.Entities;
using Domain.Models.HttpModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Util;
using Nethereum.Web3;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;
using Nethereum.Web3.Accounts;
using Newtonsoft.Json.Linq;
using Nethereum.Hex.HexConvertors.Extensions;
using Client.Models;
using Microsoft.AspNetCore.WebUtilities;
using Convert = System.Convert;

namespace Client.Services.CrimerInteraction;

public class CreateCrimerService
{
    private readonly ServiceManager _serviceManager;
    private readonly IEthereumHostProvider _metamaskHostProvider;
    private readonly AppState _appState;
    private readonly IHttpService _http;
    private readonly NavigationManager _navManager;
    private readonly ILogger _logger;
    private readonly IConfiguration _configuration;
    private readonly Web3 _web3;

    public CreateCrimerService(ServiceManager serviceManager, IEthereumHostProvider ethereumHostProvider,
        AppState appState, IHttpService httpService, NavigationManager navManager, ILogger logger, IConfiguration configuration)
    {
        _serviceManager = serviceManager;
        _metamaskHostProvider = ethereumHostProvider;
        _appState = appState;
        _http = httpService;
        _navManager = navManager;
        _logger = logger;
        _configuration = configuration;

        // The constructor blocks once on the host provider's Web3. Every gas-price and receipt
        // query in this class uses that instance.
        _web3 = ethereumHostProvider.GetWeb3Async().GetAwaiter().GetResult();
    }

    public async Task UpdateAppState()
    {
        // Reloads the crimer for the current account from the storage contract. Criminals is then
        // incremented locally rather than reread, and listeners are notified.
        _appState.CurrentCrimer = (await _serviceManager.CrimerInfoStorageService
            .GetCrimerQueryAsync(_appState.CurrentAccountAddress)).Crimer;

        _appState.Criminals++;

        _appState.InvokeStateUpdate();
    }

    public async Task<TransactionReceipt> CreateCrimerByReferral(string referralAddress)
    {
        var result = await _http.PostAsync<object>("referral/join?userAddress="+_appState.CurrentAccountAddress+"&byReferral="+referralAddress);
        _logger.LogDebug($"CreateCrimerByReferral response: {result}");
        // Any non-blank reply is taken as the hash of a transaction the server sent. Its first two
        // characters are dropped before polling.
        if (!string.IsNullOrEmpty(result) && !string.IsNullOrWhiteSpace(result))
        {
            _logger.LogDebug("Successful no-fee creation, wait for tx mine");
            return await WaitForCrimerCreationFromTxHash(_appState.CurrentAccountAddress, result.Remove(0, 2));
        }
        _logger.LogDebug("Response is null, cannot create crimer for free");

        //Blockchain-based-crimer-creation
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

        var contractCrimerInfoCreationFunction = new CreateNewCrimerByReferralFunction();
        contractCrimerInfoCreationFunction.FromAddress = _appState.CurrentAccountAddress;
        contractCrimerInfoCreationFunction.ByReferral = referralAddress;
        contractCrimerInfoCreationFunction.GasPrice = gasPrice;

        return await _serviceManager.CrimerInfoService
            .CreateNewCrimerByReferralRequestAndWaitForReceiptAsync(contractCrimerInfoCreationFunction);
    }

    private async Task<TransactionReceipt?> WaitForCrimerCreationFromTxHash(string crimerAddress, string txHash)
    {
        TransactionReceipt txReceipt = null;
        // The loop ends only when the node returns a receipt. A 2500 ms delay follows every query,
        // including the one that succeeds.
        while (txReceipt == null)
        {
            txReceipt = await _web3.Eth.Transactions.GetTransactionReceipt.SendRequestAsync(txHash);
            await Task.Delay(2500);
        }

        return txReceipt;
    }

    public async Task<TransactionReceipt> CreateCrimer()
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

        var contractCrimerInfoCreationFunction = new CreateNewCrimerFunction();
        contractCrimerInfoCreationFunction.FromAddress = _appState.CurrentAccountAddress;
        contractCrimerInfoCreationFunction.GasPrice = gasPrice;

        return await _serviceManager.CrimerInfoService
            .CreateNewCrimerRequestAndWaitForReceiptAsync(contractCrimerInfoCreationFunction);
    }

    public string GetReferralLinkOfUser(string userAddress)
    {
        var encodedAddress = EncodeAddress(userAddress);
        return _navManager.BaseUri + $"referral/{encodedAddress}";
    }

    private string EncodeAddress(string address)
    {
        // Strips "0x", converts the hex digits to bytes and base64url-encodes them. For example,
        // "0x0aff" gives bytes 0A FF and the string "Cv8". An odd number of hex digits makes
        // FromHexString throw.
        return WebEncoders.Base64UrlEncode(Convert.FromHexString(address.Remove(0,2)));
    }

    private string DecodeAddress(string encodedAddress)
    {
        // Convert.ToHexString emits uppercase, so "Cv8" decodes to "0x0AFF". The value survives
        // the round trip, but the original letter case does not.
        return "0x"+ Convert.ToHexString(WebEncoders.Base64UrlDecode(encodedAddress));
    }

    public string GetReferralAddressFromEncoded(string encodedReferralId)
    {
        return DecodeAddress(encodedReferralId);
    }

    public async Task AddNewSecretReferral(string referralUserAccount)
    {
        try
        {
            // A true result means the IP is banned for this referrer, so the referral is posted
            // only when the result is false.
            var access = await CheckCurrentIPCrimerReferralBan(referralUserAccount);
            if(!access)
            {
                _logger.LogDebug("current user ip is ready to add referrals");
                // IsMetamaskInstalled is true for back-wallet clients as well as for users with
                // MetaMask available.
                await _http.PostAsync<AddReferralRequest>("referral", new AddReferralRequest()
                {
                    AddressAddTo = referralUserAccount,
                    AddressFrom = _appState.CurrentAccountAddress,
                    IsMetamaskInstalled = _appState.IsBackWalletClient || _appState.IsMetamaskAvailable
                });
                return;
            }
            _logger.LogDebug("current user ip is already not allowed to add referrals");
        }
        catch (Exception e)
        {
            // Every exception, including those from the ban check, is logged and swallowed here,
            // so a failed referral never reaches the caller.
            _logger.LogError("Referral ex: "+e.ToString());
        }
    }

    private async Task<bool> CheckCurrentIPCrimerReferralBan(string referralUserAccount)
    {
        var result = await _http.GetAsync<string>("referral/checkUserIPOnBan/"+referralUserAccount);
        _logger.LogDebug($"result {result}");
        // Convert.ToBoolean accepts "True" or "False" in any letter case. A null result gives
        // false, and any other text throws, which AddNewSecretReferral catches.
        return Convert.ToBoolean(result);
    }
}
