/*
 * Answers read-only questions about downloaded events and their scans straight from the injected
 * AppDbContext, using AsNoTracking on every query so nothing read here is tracked or saved back.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Core.Services;

public class EventManagementService : IEventManagementService
{
	private readonly AppDbContext _appDbContext;

	public EventManagementService(AppDbContext appDbContext)
	{
		_appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
	}
	
	public async Task<bool> AreAllScansSynced(IEnumerable<long>? ids = null, CancellationToken cancellationToken = default)
	{
		var query = _appDbContext.Scans.AsNoTracking();
		if (ids != null)
		{
			// Scans with no EventId are excluded, and the ?? 0 only satisfies Contains on the
			// nullable type. An empty ids list matches no scans, so the method then returns true,
			// as it also does for an empty table.
			query = query.Where(w => w.EventId != null && ids.Contains(w.EventId ?? 0));
		}

		return !await query.AnyAsync(w => w.Synced == false, cancellationToken);
	}

	public async Task<IList<Event>> GetEventsAsync(CancellationToken cancellationToken = default)
	{
		return await _appDbContext.Events.AsNoTracking().ToListAsync(cancellationToken);
	}

	public async Task<bool> HasDownloadedEvents(CancellationToken cancellationToken = default)
	{
		var count = await _appDbContext.Events.AsNoTracking().CountAsync(cancellationToken);
		return count > 0;
	}

	public async Task<Event> GetEventByIdAsync(long id, CancellationToken cancellationToken = default)
	{
		return await _appDbContext.Events.AsNoTracking().FirstOrDefaultAsync(e => e.Id == id, cancellationToken);
	}
}
