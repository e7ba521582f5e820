/*
 * Reads game rounds from the "CrimeCashGameRounds" API through the shared HTTP service: all
 * rounds, the current round, or one round by integer key.
 */
using Client.Services.Http;
using Domain.Models.Entities;

namespace Client.Services.CrimeCashGameRounds;

public class CrimeCashGameRoundsService
{
    /// <summary>
    /// Being internal lets AdminCrimeCashGameRoundsService post through the same HTTP service.
    /// </summary>
    internal readonly IHttpService _httpService;

    public CrimeCashGameRoundsService(IHttpService httpService)
    {
        _httpService = httpService;
    }

    public async Task<IEnumerable<CrimeCashGameRound>> Get()
    {
        return await _httpService.GetAsync<IEnumerable<CrimeCashGameRound>>("CrimeCashGameRounds");
    }
    
    public async Task<CrimeCashGameRound> GetCurrent()
    {
        return await _httpService.GetAsync<CrimeCashGameRound>($"CrimeCashGameRounds/current");
    }
    
    public async Task<CrimeCashGameRound> GetByKey(int key)
    {
        return await _httpService.GetAsync<CrimeCashGameRound>($"CrimeCashGameRounds/{key}");
    }
}
