/*
 * Lists events and ticket types for the dashboard, with paged forms that return a total count
 * alongside one page, filtered by an optional search term.
 */
using AccessControl.Data.Model;
using FluentResults;

namespace AccessControl.Core.Services.Interfaces;

public interface IEventDashboardService
{
    Task<Result<IList<Event>>> GetEventsAsync(CancellationToken cancellationToken = default);
    Task<Result<(int totalCount, IList<Event> data)>> GetPagedEventsAsync(int offset, int limit, string searchTerm = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike GetPagedEventsAsync, this method's offset and limit are nullable and both default to
    /// null.
    /// </summary>
    Task<Result<(int totalCount, IList<TicketType> items)>> GetTicketTypesByEventIdAsync(long eventId, string searchTerm = null, int? offset = null, int? limit = null, CancellationToken cancellationToken = default);
    Task<Result<IList<TicketType>>> GetTicketTypesAsync(CancellationToken cancellationToken = default);
}
