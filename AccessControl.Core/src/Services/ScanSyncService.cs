/*
 * Keeps a local history of sync runs in the Syncs table and answers questions about the latest
 * one. EnsureSyncIdAsync fills an empty table with one no-activity record that carries the
 * server's current sync id. SaveLastSyncInfoAsync adds a record for each sync. Before adding, it
 * either removes the oldest record once enough records with activity exist, or removes the newest
 * no-activity record so that idle syncs replace each other. The read methods take the newest
 * record by SyncDate without tracking it. A separate count reports scans not yet marked as synced.
 */
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services;

public class ScanSyncService : Interfaces.IScanSyncService
{
    private readonly AppDbContext _appDbContext;
    private readonly IAccessControlApiClient _apiClient;
    /// <summary>
    /// Number of records with activity at which one old record is removed before the next record
    /// with activity is added.
    /// </summary>
    private const int _maxSyncCount = 10;

    public ScanSyncService(AppDbContext appDbContext, IAccessControlApiClient apiClient)
    {
        _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
        _apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
    }

    public async Task<FluentResults.Result> EnsureSyncIdAsync(CancellationToken cancellationToken = default)
    {
        // Any stored record, even one with no activity, means a sync id is already known, so the
        // server is not called.
        if (_appDbContext.Syncs.Any())
            return FluentResults.Result.Ok();

        var response = await _apiClient.GetCurrentSyncIdAsync(cancellationToken);

        // All-zero counts send this record down the no-activity branch, which replaces any earlier
        // no-activity record.
        return await SaveLastSyncInfoAsync(response, 0, 0, 0, cancellationToken);
    }

    public async Task<FluentResults.Result> SaveLastSyncInfoAsync(long serverSyncId, int newTicketCount, int sentScanCount, int syncedScanCount,
        CancellationToken cancellationToken = default)
    {
        // A record counts as having activity if any count is positive, for example 3 new tickets
        // with 0 sent and 0 synced scans.
        if (newTicketCount > 0 || sentScanCount > 0 || syncedScanCount > 0)
        {
            var activeSyncCount = await _appDbContext.Syncs.Where(x =>
                    x.LastAddedTicketsCount > 0 || x.LastSentScansCount > 0 || x.LastSyncedScansCount > 0)
                .CountAsync(cancellationToken);

            // The count is taken before the new record is added. With ten records that have
            // activity already stored, one record is removed and one is added.
            if (activeSyncCount >= _maxSyncCount)
            {
                // The oldest record is chosen from all records by SyncDate, including no-activity
                // ones, so the removed record may not be one of the records that were counted.
                Data.Model.Sync? olderSync = await _appDbContext.Syncs.OrderBy(x => x.SyncDate)
                    .FirstOrDefaultAsync(cancellationToken);

                if (olderSync != null) _appDbContext.Syncs.Remove(olderSync);
            }
        }
        else
        {
            // Only the newest no-activity record is removed, so a stored server sync id stays
            // current without extra rows for each idle sync.
            Data.Model.Sync? existingEmptySync = await _appDbContext.Syncs.OrderByDescending(x => x.SyncDate)
                .FirstOrDefaultAsync(x => x.LastAddedTicketsCount == 0 && x.LastSentScansCount == 0 &&
                                          x.LastSyncedScansCount == 0, cancellationToken);

            if (existingEmptySync != null) _appDbContext.Syncs.Remove(existingEmptySync);
        }

        Data.Model.Sync sync = new()
        {
            SyncDate = DateTime.UtcNow,
            LastAddedTicketsCount = newTicketCount,
            LastSyncedScansCount = syncedScanCount,
            LastSentScansCount = sentScanCount,
            ServerSyncId = serverSyncId
        };
        await _appDbContext.Syncs.AddAsync(sync, cancellationToken);

        // One SaveChanges commits the removal and the insert together.
        await _appDbContext.SaveChangesAsync(cancellationToken);

        return FluentResults.Result.Ok();
    }

    public async Task<DateTime?> GetLastSyncDateAsync(CancellationToken cancellationToken = default)
    {
        // Returns null when no sync has been stored yet.
        Data.Model.Sync? lastSyncInfo = await _appDbContext.Syncs.AsNoTracking().OrderByDescending(x => x.SyncDate)
            .FirstOrDefaultAsync(cancellationToken);

        return lastSyncInfo?.SyncDate;
    }

    public async Task<long?> GetLastServerSyncIdAsync(CancellationToken cancellationToken = default)
    {
        Data.Model.Sync? lastSyncInfo = await _appDbContext.Syncs.AsNoTracking().OrderByDescending(x => x.SyncDate)
            .FirstOrDefaultAsync(cancellationToken);

        return lastSyncInfo?.ServerSyncId;
    }

    public Task<Sync?> GetLastSyncInfoAsync(CancellationToken cancellationToken = default) => _appDbContext.Syncs
        .AsNoTracking().OrderByDescending(x => x.SyncDate)
        .FirstOrDefaultAsync(cancellationToken);

    public async Task<IEnumerable<Sync>>
        GetAllStoredSyncsAsync(bool onlyThoseWithActivity, CancellationToken cancellationToken = default)
    {
        IQueryable<Sync> queryable = _appDbContext.Syncs.AsNoTracking();

        if (onlyThoseWithActivity)
        {
            queryable = queryable.Where(x =>
                x.LastAddedTicketsCount > 0 || x.LastSentScansCount > 0 || x.LastSyncedScansCount > 0);
        }

        // Newest first. With onlyThoseWithActivity set, records whose three counts are all zero
        // are left out.
        return await queryable.OrderByDescending(x => x.SyncDate).ToListAsync(cancellationToken);
    }

    public async Task<int> GetCurrentlyUnsyncedScansAsync(CancellationToken cancellationToken = default)
    {
        // Counts every stored scan whose Synced flag is false.
        return await _appDbContext.Scans.AsNoTracking().CountAsync(x => x.Synced == false, cancellationToken);
    }
}
