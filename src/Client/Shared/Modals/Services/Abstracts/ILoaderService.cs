/*
 * Contract for showing and closing a loader, with no arguments and no result.
 */
namespace Client.Shared.Modals.Services.Abstracts;

public interface ILoaderService
{
    void Show();
    void Close();
}
