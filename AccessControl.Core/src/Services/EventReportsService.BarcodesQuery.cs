using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Core.Services;

public partial class EventReportsService
{
    /// <summary>
    /// Barcodes of the given events (all events when null); with an area, only the ticket types
    /// that the area's entrances admit.
    /// </summary>
    private IQueryable<Barcode> GetBarcodesQueryable(IReadOnlyCollection<long>? eventIds, long? areaId)
    {
        var query = _appDbContext.Barcodes.AsNoTracking();

        if (eventIds != null)
        {
            query = query.Where(b => eventIds.Contains(b.EventId));
        }

        if (areaId.HasValue)
        {
            query = query.Where(b => _appDbContext.EntranceRestrictions
                .Any(r => r.Entrance.AreaId == areaId.Value && r.EventId == b.EventId && r.TicketTypeId == b.TicketTypeId));
        }

        return query;
    }
}
