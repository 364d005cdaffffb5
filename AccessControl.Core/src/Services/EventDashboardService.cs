/*
 * Reads events and ticket types from the database for dashboard display, with optional
 * case-insensitive name search and offset/limit paging. Every query uses AsNoTracking, so the
 * returned entities are not tracked by the shared context. The event methods catch failures, log
 * them and return a failed Result carrying the exception message. The ticket type methods have no
 * such handling, so their database errors reach the caller.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace AccessControl.Core.Services;

public class EventDashboardService : IEventDashboardService
{
    private readonly AppDbContext _dbContext;
    private readonly ILogger<EventDashboardService> _logger;

    public EventDashboardService(AppDbContext dbContext, ILogger<EventDashboardService> logger)
    {
        _dbContext = dbContext ?? throw new ArgumentNullException(nameof(dbContext));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<Result<IList<Event>>> GetEventsAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // Loads the whole Events table in one query, unfiltered and unordered.
            var events = await _dbContext.Events.AsNoTracking().ToListAsync(cancellationToken);
            return Result.Ok<IList<Event>>(events);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to fetch events");
            return Result.Fail<IList<Event>>(ex.Message);
        }
    }

    public async Task<Result<(int totalCount, IList<Event> data)>> GetPagedEventsAsync(int offset, int limit, string? searchTerm = null,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var query = _dbContext.Events.AsNoTracking();

            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                // Both sides are lower-cased so the match ignores case. Whitespace-only or null
                // terms skip the filter.
                query = query.Where(w => w.Name.ToLower().Contains(searchTerm.ToLower()));
            }
            
            // Ordering by Id gives paging a stable order; without it Skip/Take could return
            // overlapping or missing rows between pages.
            var events = await query.OrderBy(e => e.Id).Skip(offset).Take(limit).ToListAsync(cancellationToken);
            // The query variable still holds only the search filter, so this counts every match
            // rather than just the page. With 42 matches, offset 40 and limit 10, the result holds
            // 2 events and a total of 42.
            var total = await query.CountAsync(cancellationToken);
            
            return Result.Ok<(int, IList<Event>)>((total, events));

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to fetch events");
            return Result.Fail<(int, IList<Event>)>(ex.Message);
        }
    }

    public async Task<Result<(int totalCount, IList<TicketType> items)>> GetTicketTypesByEventIdAsync(long eventId, string? searchTerm = null,
        int? offset = null, int? limit = null, CancellationToken cancellationToken = default)
    {
        // Ordering is applied before the optional search filter; the later Where still keeps this
        // Narrative order.
        IQueryable<TicketType> query = _dbContext
            .TicketTypes
            .AsNoTracking()
            .Where(t => t.EventId == eventId).OrderBy(t => t.Narrative);


        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            query = query.Where(w => w.Narrative.ToLower().Contains(searchTerm.ToLower()));
        }

        // Counted before Skip/Take are added, so the total covers all matching ticket types, not
        // the returned slice.
        var total = await query.CountAsync(cancellationToken);
                
        // Offset and limit are independent: null for either leaves that bound off, and both null
        // returns every match.
        if (offset.HasValue)
        {
            query = query.Skip(offset.Value);
        }

        if (limit.HasValue)
        {
            query = query.Take(limit.Value);
        }
                                
        var ticketTypes = await query.ToListAsync(cancellationToken);
        return Result.Ok<(int, IList<TicketType>)>((total, ticketTypes));
    }

    public async Task<Result<IList<TicketType>>> GetTicketTypesAsync(CancellationToken cancellationToken = default)
    {
        // Sorted by event, then by narrative within each event, across all events.
        var ticketTypes = _dbContext
            .TicketTypes
            .AsNoTracking()
            .OrderBy(t => t.EventId)
            .ThenBy(t => t.Narrative);

        var list = await ticketTypes.ToListAsync(cancellationToken);
        return Result.Ok<IList<TicketType>>(list);
    }
}
