/*
 * Common outcome of a sync run: a success flag and a UTC completion time.
 */
namespace AccessControl.ViewModels.Sync;

public abstract class SyncResult
{
    public bool IsSuccess { get; set; }

    public DateTime Timestamp { get; set; }
}
