// Stand-in for the Blazored.SessionStorage package, written from this project's callers.
namespace Blazored.SessionStorage;

public interface ISyncSessionStorageService
{
}
