/*
 * Fetches statistics lists over HTTP and keeps only the entries for the current account. Also
 * offers static helpers that highlight one section and scale large integers down by a power of
 * ten.
 */
using Client.Services.Http;

using Domain.Models.Entities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Numerics;
using System.Threading.Tasks;

namespace Client.Services
{
	public class StatisticsService
	{
		#region Constructor

		private readonly IHttpService _http;
		private readonly AppState _appState;

		public string SelectedAccount => _appState.CurrentAccountAddress;

		public StatisticsService(IHttpService http, AppState appState)
		{
			_http = http;
			_appState = appState;
		}

		#endregion

		#region Get Request

		/// <summary>
		/// Requires SelectedAccount to be set
		/// </summary>
		private IEnumerable<T> FilterByCrimerId<T>(IEnumerable<T> list) where T : Statistics
		{
			// Uses plain string equality, which is case-sensitive, so an address that differs only
			// in hex letter case will not match.
			return list.Where(obj => obj.CrimerId == _appState.CurrentAccountAddress);
		}
		public async Task<IEnumerable<T>> GetAndFilterAsync<T>(string uri) where T : Statistics
		{
			var result = await _http.GetAsync<IEnumerable<T>>(uri);
			// A null response becomes an empty sequence. Filtering is deferred, so the account
			// address is read only when the result is enumerated.
			return FilterByCrimerId(result ?? Enumerable.Empty<T>());
		}

		#endregion

		public static bool IsActive(string input)
		{
			return input == "active";
		}

		public static void ChooseSection(Enum section, Dictionary<Enum, string> sections)
		{
			// ToArray snapshots the active entries because the loop modifies the dictionary.
			// Afterwards only the chosen section is active, and it is added if it was missing.
			foreach (var keyValuePair in sections
				.Where(keyValuePair => keyValuePair.Value == "active")
				.ToArray())
			{
				sections.Remove(keyValuePair.Key);
				sections.Add(keyValuePair.Key, "");
			}
			sections[section] = "active";
		}

		/// <summary>
		/// Examples:
		/// cost = 680000000000000000000 - 680.00
		/// cost = 6800000000000000000 - 6.80
		/// </summary>
		/// <param name="cost">Must contain 0x...</param>
		public static string GetNumberWithoutPrecision(string cost, byte decimals = 2)
		{
			// Parses the hex input, divides by 10^decimals with truncation and returns hex again.
			// For example, 0x3E8 (1000) with decimals 2 gives 10, written as hex.
			BigInteger temp = new Nethereum.Hex.HexTypes.HexBigInteger(cost).Value;
			return new Nethereum.Hex.HexTypes.HexBigInteger(BigInteger.Divide(temp, BigInteger.Pow(10, decimals))).HexValue;
		}
		public static BigInteger GetNumberWithoutPrecision(BigInteger cost, byte decimals)
		{
            // Integer division truncates, so 199 with decimals 2 gives 1.
            return cost / BigInteger.Pow(10, decimals);
        }

    }
}
