using AccessControl.Data.Model;

namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Tracks sync batches between local scans and the server. Newly recorded data is tied to the
	/// current sync ID, so EnsureSyncIdAsync must succeed before scans are stored.
	/// </summary>
	public interface IScanSyncService
	{
		/// <summary>
		/// Records the outcome of a finished sync. The serverSyncId is the ID the server issued.
		/// The counts record tickets received and scans sent and accepted, which lets
		/// GetAllStoredSyncsAsync tell apart syncs that had activity.
		/// </summary>
		Task<FluentResults.Result> SaveLastSyncInfoAsync(long serverSyncId, int newTicketCount, int sentScanCount,
			int syncedScanCount, CancellationToken cancellationToken = default);

		/// <summary>
		/// Gets the last date and time of manual sync processed.
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<DateTime?> GetLastSyncDateAsync(CancellationToken cancellationToken = default);

		/// <summary>
		/// Gets ID originated from server of the last sync completed.
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<long?> GetLastServerSyncIdAsync(CancellationToken cancellationToken = default);

		/// <summary>
		/// Gets local <see cref="Sync"/> from the database for the last sync done
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<Sync?> GetLastSyncInfoAsync(CancellationToken cancellationToken = default);

		/// <summary>
		/// Return a list of all syncs stored in the sqlite db.
		/// </summary>
		/// <param name="onlyThoseWithActivity">True to only return syncs that had any data changes.</param>
		/// <param name="cancellationToken">Cancellation token</param>
		Task<IEnumerable<Sync>> GetAllStoredSyncsAsync(bool onlyThoseWithActivity, CancellationToken cancellationToken = default);

		/// <summary>
		/// Attempts to count scans that are currently unsynced.
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<int> GetCurrentlyUnsyncedScansAsync(CancellationToken cancellationToken = default);

		/// <summary>
		/// Ensures we have an SyncId all newly recorded data will be assigned to
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<FluentResults.Result> EnsureSyncIdAsync(CancellationToken cancellationToken = default);
	}
}
