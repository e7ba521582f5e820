/*
 * Invokes the JavaScript function LeaderboardSelect.activateSelect through IJSRuntime interop and
 * hands back the pending ValueTask.
 */
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace Client.Services.Leaderboard
{
	public class LeaderboardSelectService
	{
		private readonly IJSRuntime _js;

		public LeaderboardSelectService(IJSRuntime js)
		{
			_js = js;
		}

		public ValueTask activateSelect()
		{
			return _js.InvokeVoidAsync("LeaderboardSelect.activateSelect");
		}
	}
}
