/*
 * Adds or updates several EventInfo objects in memory at once, and reads one by ID.
 */
using AccessControl.Core.Models;


namespace AccessControl.Core.Providers.Interfaces;

public interface IEventInfoProvider
{
    Task AddOrUpdateInMemoryEventInfoAsync(params EventInfo[] eventInfos);
    Task<EventInfo> GetEventInfoAsync(long id, CancellationToken cancellationToken);
}
