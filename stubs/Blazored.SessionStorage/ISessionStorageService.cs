// Stand-in for the Blazored.SessionStorage package, written from this project's callers.
using System.Threading.Tasks;

namespace Blazored.SessionStorage;

public interface ISessionStorageService
{
    ValueTask SetItemAsync<T>(string key, T data);

    ValueTask<T> GetItemAsync<T>(string key);

    ValueTask RemoveItemAsync(string key);
}
