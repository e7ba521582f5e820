/*
 * Adds an admin write to the game-round client. Each Add request carries the given API key as its
 * Authorization header and returns the server's boolean result.
 */
using Client.Services.Http;
using Domain.Models.Entities;
using Domain.Models.HttpModels;

namespace Client.Services.CrimeCashGameRounds;

public class AdminCrimeCashGameRoundsService : CrimeCashGameRoundsService
{
    private readonly IDictionary<string, string> _authorizationHeader;
    public AdminCrimeCashGameRoundsService(IHttpService httpService, string apiKey) : base(httpService)
    {
        // The dictionary is built once and reused for every Add call. A null key becomes an empty
        // header value.
        _authorizationHeader = new Dictionary<string, string>(1)
        {
            {
                "Authorization", apiKey ?? ""
            }
        };
    }
                
    public async Task<bool> Add(CrimeCashGameRound crimeCashGameRound)
    {
        var result = await _httpService.PostAsync<BooleanResponse, CrimeCashGameRound>("CrimeCashGameRounds", crimeCashGameRound, _authorizationHeader);
        return result.Result;
    }
}
