/*
 * Calls the bonus-key HTTP endpoints, sending the API key given at construction as the
 * Authorization header on every request and returning the responses as BonusKey sequences.
 */
using Client.Services.Http;
using Domain.Models.Entities;
using Domain.Models.HttpModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Services;

public class BonusInteractionService
{
    private readonly IHttpService _httpService;
    private readonly IDictionary<string, string> _requestHeaders;

    public BonusInteractionService(IHttpService httpService, string apiKey)
    {
        _httpService = httpService;
        // One header dictionary is built here and passed to every call, so all requests share it.
        _requestHeaders = new Dictionary<string, string> {{"Authorization", apiKey}};
    }

    public async Task<IEnumerable<BonusKey>> GenerateBonusKeys(int amountOfKeys, decimal amountOfTokens)
    {
        // Posts both counts in the request body and returns the keys in the response.
        return await _httpService.PostAsync<IEnumerable<BonusKey>, GenerateBonusKeysRequest>(
            "Bonus/BonusKeys",
            new GenerateBonusKeysRequest
            {
                AmountOfKeys = amountOfKeys,
                AmountOfTokens = amountOfTokens
            },
            _requestHeaders
        );
    }

    public async Task<IEnumerable<BonusKey>> GetUnusedBonusKeys()
    {
        // Issues a GET with the same headers.
        return await _httpService.GetAsync<IEnumerable<BonusKey>>("Bonus/BonusKeys/Unused", _requestHeaders);
    }
}
