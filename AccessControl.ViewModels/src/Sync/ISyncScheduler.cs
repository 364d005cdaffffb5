/*
 * Declares a sync scheduler contract: events signal syncing and deliver its SyncResult, while
 * async methods restart, sync immediately or stop.
 */
namespace AccessControl.ViewModels.Sync
{
    public interface ISyncScheduler
    {
        event EventHandler Syncing;
        event EventHandler<SyncResult> Synced;
        Task Restart();
        Task SyncImmediately(CancellationToken cancellationToken = default);
        Task Stop(CancellationToken cancellationToken = default);
    }
}
