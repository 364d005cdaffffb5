/*
 * Reads events, or one by ID, reports whether any are downloaded, and checks whether all scans are
 * synced; the ID list defaults to null.
 */
using AccessControl.Data.Model;


namespace AccessControl.Core.Services.Interfaces;

public interface IEventManagementService
{
    Task<IList<Event>> GetEventsAsync(CancellationToken cancellationToken = default);
    Task<Event> GetEventByIdAsync(long id, CancellationToken cancellationToken = default);
    Task<bool> AreAllScansSynced(IEnumerable<long> ids = null, CancellationToken cancellationToken = default);
    Task<bool> HasDownloadedEvents(CancellationToken cancellationToken = default);
}
