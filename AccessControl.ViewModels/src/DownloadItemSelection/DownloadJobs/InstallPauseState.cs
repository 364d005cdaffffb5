namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

/// <summary>
/// Whether installing downloaded data is paused, shared by every download job.
/// </summary>
public static class InstallPauseState
{
    public static bool IsPaused { get; private set; }

    /// <summary>
    /// Raised with the job that changed the state.
    /// </summary>
    public static event EventHandler<bool>? Changed;

    public static void Change(object sender, bool isPaused)
    {
        IsPaused = isPaused;
        Changed?.Invoke(sender, isPaused);
    }
}
