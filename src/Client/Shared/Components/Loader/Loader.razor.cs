/*
 * Overlay component that wraps an awaited task: it shows itself before awaiting, hides in a
 * finally block, and logs and rethrows any exception so that callers still see the failure.
 * WaitForAll combines tasks with Task.WhenAll and always uses the default of disabling the
 * background.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Client.Shared.Components.Loader;

public partial class Loader
{
    //
    // ==================
    // PRIVATE PROPERTIES
    // ==================
    //
    private bool _show;

    [Inject]
    private ILogger<Loader> Logger { get; set; } = null!;
    //
    // ==================
    // PUBLIC PROPERTIES
    // ==================
    //

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? Message { get; set; } = "Loading...";

    /// <summary>
    /// A new GUID is generated for each component instance.
    /// </summary>
    public string DragProviderId { get; } = Guid.NewGuid().ToString();


    [Parameter]
    public bool DisabledBackgroundBehindLoader {
        get;
        set;
    }

    //
    // =================
    // PRIVATE METHODS =
    // =================
    //

    private void Show()
    {
        _show = true;
        StateHasChanged();
    }

    private void Hide()
    {
        _show = false;
        StateHasChanged();
    }

    private async Task Process(Task task, bool disableBackground = true)
    {
        try
        {
            // Set before Show so that the render triggered by StateHasChanged already uses this
            // background setting.
            DisabledBackgroundBehindLoader = disableBackground;
            Show();
            await task;
        }
        catch (Exception e)
        {
            Logger.LogDebug($"Close loader because of exception. Ex message: {e.Message}");
            // A bare throw keeps the original stack trace for the caller.
            throw;
        }
        finally
        {
            // Runs on success or failure, and the background flag is reset to false whatever value
            // was passed in.
            Hide();
            DisabledBackgroundBehindLoader = false;
        }
    }

    private async Task<T> Process<T>(Task<T> task, bool disableBackground = true)
    {
        try
        {
            DisabledBackgroundBehindLoader = disableBackground;
            Show();

            // The task's result passes straight through to the caller once the overlay has hidden.
            return await task;
        }
        catch (Exception e)
        {
            Logger.LogDebug($"Close loader because of exception. Ex message: {e.Message}");
            throw;
        }
        finally
        {
            Hide();
            DisabledBackgroundBehindLoader = false;
        }
    }

    //
    // ================
    // PUBLIC METHODS =
    // ================
    //
    public Task<T[]> WaitForAll<T>(params Task<T>[] tasks)
    {
        // Awaiting WhenAll throws the first failed task's exception after all tasks complete.
        return Process(Task.WhenAll(tasks));
    }

    public Task WaitForAll(params Task[] tasks)
    {
        return Process(Task.WhenAll(tasks));
    }

    public Task<T> WaitFor<T>(Task<T> task, bool disableBackground = true)
    {
        return Process(task, disableBackground);
    }

    public Task WaitFor(Task task, bool disableBackground = true)
    {
        return Process(task, disableBackground);
    }
}
