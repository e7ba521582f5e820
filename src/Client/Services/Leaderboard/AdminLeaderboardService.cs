/*
 * Computes leaderboards for a round through the inherited calculation methods, writes them to or
 * removes them from an HTTP API, and publishes Merkle proofs of season rewards. Each Save method
 * looks up the round record by key, runs the matching base calculation on that record's
 * ContractRoundNumber and POSTs the rows. Each Delete method sends a DELETE with no body to the
 * same path. All writes carry the one Authorization header built in the constructor, and each Save
 * and Delete reports its outcome only through the Result flag of the BooleanResponse the API
 * returns. CalculateMerkleTree fetches the rewards, generates proofs and uploads them, and returns
 * tree data only after the upload succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.Services.CrimeCashGameRounds;
using Client.Services.Http;
using Domain.CrimeCashGame;
using Domain.GraphQl;
using Domain.Leaderboard;
using Domain.Models.Entities;

namespace Client.Services.Leaderboard
{
    /// <summary>
    /// Inherits the leaderboard calculations from LeaderboardServiceBase and adds only the admin
    /// writes, so every ranking it posts comes from the same base code that LeaderboardService uses
    /// for its live view.
    /// </summary>
    public class AdminLeaderboardService : LeaderboardServiceBase
    {
        private readonly IHttpService _httpService;
        /// <summary>
        /// Built once in the constructor and passed to every POST and DELETE, so all writes share
        /// one Authorization value.
        /// </summary>
        private readonly IDictionary<string, string> _authorizationHeader;
        private readonly CrimeCashGameRoundsService _crimeCashGameRoundsService;

        public AdminLeaderboardService(SubgraphQueryService subgraphQueryService, CrimeCashGameService crimeCashGameService, IHttpService httpService, string apiKey, CrimeCashGameRoundsService crimeCashGameRoundsService) 
            : base(subgraphQueryService, crimeCashGameService)
        {
            _httpService = httpService;
            // A null apiKey becomes an empty string, so the header entry always exists and each
            // request still sends an Authorization key; the capacity of 1 matches the single
            // entry.
            _authorizationHeader = new Dictionary<string, string>(1) { { "Authorization", apiKey ?? "" } };
            _crimeCashGameRoundsService = crimeCashGameRoundsService;
        }
        
        /// <summary>
        /// The URL carries the caller's round key, while the calculation runs on the round record's
        /// ContractRoundNumber; for example, if key 3 resolves to contract round 7, round 7's crime
        /// rows are posted to Leaderboard/Overall/Crime/3.
        /// </summary>
        public async Task<bool> SaveLeaderboardOverallCrime(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Overall/Crime/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            // block goes to the calculation unchanged and never reaches the URL, so the path does
            // not show which block the rows were computed at.
            var body = await CalculateLeaderboardCrimeOverall(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            // The caller learns the outcome only from this flag, which is true when the API's
            // BooleanResponse reports success.
            return response.Result;
        }

        /// <summary>
        /// Same lookup, calculate and POST sequence as the crime save, but with the weapons
        /// calculation and path; DeleteLeaderboardOverallWeapons with the same round key addresses
        /// what this writes.
        /// </summary>
        public async Task<bool> SaveLeaderboardOverallWeapons(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Overall/Weapons/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardWeaponsOverall(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> SaveLeaderboardOverallPerks(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Overall/Perks/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardPerksOverall(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        /// <summary>
        /// Monthly saves follow the same sequence; the route has no month segment, so each round
        /// key addresses one monthly path, and a second save for the same round posts to the same
        /// URL.
        /// </summary>
        public async Task<bool> SaveLeaderboardMonthlyPower(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Power/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardPowerMonthly(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> SaveLeaderboardMonthlyCash(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Cash/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardCashMonthly(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> SaveLeaderboardMonthlyReferrals(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Referrals/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardReferralsMonthly(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> SaveLeaderboardMonthlyWeapons(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Weapons/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardWeaponsMonthly(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> SaveLeaderboardMonthlyPerks(int round, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Perks/{round}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardPerksMonthly(currentRound.ContractRoundNumber, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        /// <summary>
        /// Weekly saves use week both as the last URL segment and as a calculation argument; for
        /// round key 3 and week 2 the rows go to Leaderboard/Weekly/Power/3/2 and the calculation
        /// gets the contract round, 2 and block.
        /// </summary>
        public async Task<bool> SaveLeaderboardWeeklyPower(int round, int week, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Weekly/Power/{round}/{week}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardPowerWeekly(currentRound.ContractRoundNumber, week, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> SaveLeaderboardWeeklyCash(int round, int week, int? block = null)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Weekly/Cash/{round}/{week}";
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            var body = await CalculateLeaderboardCashWeekly(currentRound.ContractRoundNumber, week, block);
            var response = await apiPath.PostAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>(url, body, _authorizationHeader);
            return response.Result;
        }

        /// <summary>
        /// Deletes skip the round lookup and put the round key straight into the URL, so they
        /// address exactly the path that the save with the same key posted to.
        /// </summary>
        public async Task<bool> DeleteLeaderboardOverallCrime(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Overall/Crime/{round}";
            // The body is null, so only the URL and the Authorization header identify what to
            // remove.
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardOverallWeapons(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Overall/Weapons/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardOverallPerks(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Overall/Perks/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardMonthlyPower(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Power/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardMonthlyCash(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Cash/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardMonthlyReferrals(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Referrals/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardMonthlyWeapons(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Weapons/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardMonthlyPerks(int round)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Monthly/Perks/{round}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        /// <summary>
        /// Needs the same round and week as the matching save, since only that one round and week
        /// path is sent.
        /// </summary>
        public async Task<bool> DeleteLeaderboardWeeklyPower(int round, int week)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Weekly/Power/{round}/{week}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        public async Task<bool> DeleteLeaderboardWeeklyCash(int round, int week)
        {
            var apiPath = _httpService;
            var url = $"Leaderboard/Weekly/Cash/{round}/{week}";
            var response = await apiPath.DeleteAsync<Domain.Models.HttpModels.BooleanResponse, IEnumerable<CrimerWithValueAndReward>>
                (url, null, _authorizationHeader);
            return response.Result;
        }

        /// <summary>
        /// Fetches the season's reward map (string keys, int values), builds Merkle proofs from it
        /// and stores them, then returns the tree entry at index 1 only if the store succeeded; a
        /// null result therefore means the proof upload failed.
        /// </summary>
        public async Task<byte[]?> CalculateMerkleTree(int seasonNumber)
        {
            var resultsFromApi = await _httpService.GetAsync<Dictionary<string, int>>($"Leaderboard/Rewards/{seasonNumber}");
            // Nothing besides construction is called on the tools object, so building it from the
            // reward map is what fills the _proofs and _tree read next.
            var merkleTools = new LeaderboardMerkleTools(resultsFromApi);
            // Proofs are saved before any tree data is handed back, so a caller never receives
            // tree data for a season whose proofs the API did not accept.
            var proofsSaved = await SaveMerkleTreeProofs(seasonNumber, merkleTools._proofs);

            return proofsSaved ? merkleTools._tree[1] : null;
        }

        /// <summary>
        /// Maps each ProofInfo one-to-one to a CrimerMerkleProof tagged with the season number and
        /// posts the whole list in one request.
        /// </summary>
        private async Task<bool> SaveMerkleTreeProofs(int seasonNumber, List<ProofInfo> proofs)
        {
            var crimerMerkleProofs = proofs.Select(proof => new CrimerMerkleProof(seasonNumber, proof.Address, proof.Reward, proof.Proof)).ToList();
            // The list is serialized to a JSON string with ToJson first, which is why this
            // PostAsync uses string as its body type rather than the list type.
            return (await _httpService.PostAsync<Domain.Models.HttpModels.BooleanResponse, string>($"Leaderboard/CrimerMerkleProofs", crimerMerkleProofs.ToJson(), _authorizationHeader)).Result;
        }
    }
}
