namespace AccessControl.ViewModels.Sync
{
    /// <summary>
    /// This interface represents a single synchronization job, which synchronizes a piece of state (or scans)
    /// between the ticketing service and the app.
    /// </summary>
    /// <typeparam name="T">The type of result returned by the sync job.</typeparam>
    public interface ISyncJob<T>
    {
        /// <summary>
        /// The token defaults to none, so a caller that omits it cannot cancel the job.
        /// </summary>
        Task<T> SyncAsync(CancellationToken cancellationToken = default);
    }
}
