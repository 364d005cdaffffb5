/*
 * Answers the scanning library's questions about events, barcodes, ticket types, entrance
 * restrictions and past scans with reads from AppDbContext. Every query uses AsNoTracking, so
 * results come back detached and edits to them are not saved by this context. Barcodes are always
 * matched on both code and event id. The context comes from the constructor, so the provider works
 * on the context of the scope it was resolved from.
 */
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using DorvoTia.BaseExtensions;
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;
using DorvoTia.Scanning.Services;

namespace AccessControl.Core.Providers
{
    internal class ScanningStateProvider : IScanningStateProvider
    {
        private readonly AppDbContext _appDbContext;

        public ScanningStateProvider(AppDbContext appDbContext)
        {
            _appDbContext = appDbContext;
        }

        public Task<IEvent> GetEventAsync(long eventId, CancellationToken cancellationToken = default)
        {
            // When no event matches, the task yields null despite the non-nullable return type.
            return _appDbContext.Events.AsNoTracking().FirstOrDefaultAsync<IEvent>(e => e.Id == eventId, cancellationToken)!;
        }

        public async Task<IBarcode?> GetBarcodeAsync(string barcode, long eventId, CancellationToken cancellationToken = default)
        {
            // Ticket type is loaded with the barcode so callers can read it without another query.
            var result = await _appDbContext.Barcodes
                .Include(w => w.TicketType)
                .AsNoTracking()
                .FirstOrDefaultAsync(w => w.EventId == eventId && w.Code == barcode, cancellationToken);

            return result;
        }

        public async Task<IResetOption> GetBarcodeResetOptionAsync(string barcode, long eventId, CancellationToken cancellationToken = default)
        {
            var result = await _appDbContext.Barcodes
                .Include(x => x.BarcodeResetOptions)
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Code == barcode && x.EventId == eventId, cancellationToken);

            // Null both when the barcode is missing and when it has no reset options.
            return result?.BarcodeResetOptions;
        }

        public async Task<IEnumerable<string>> GetAllowedTicketTypesAsync(long eventId, long? areaId, long? entranceId, CancellationToken cancellationToken = default)
        {
            // The entrance path is taken only when both ids are given; with just one, the
            // event-wide configuration is used instead.
            if (areaId.HasValue && entranceId.HasValue)
            {
                var entrance = await _appDbContext.Entrances
                    .Include(x => x.Restrictions)
                    .AsNoTracking()
                    .Where(x => x.Id == entranceId && x.AreaId == areaId)
                    .FirstOrDefaultAsync(cancellationToken);

                // An entrance that is not found under that area, or whose Restrictions did not
                // load, allows no ticket types.
                if (entrance == null || entrance.Restrictions == null)
                {
                    return new List<string>();
                }

                // The ids come from a separate query on EntranceRestrictions filtered by entrance
                // alone, not from the loaded Restrictions.
                return await _appDbContext.EntranceRestrictions.Where(x => x.EntranceId == entranceId).AsNoTracking().Select(s => s.TicketTypeId).ToListAsync(cancellationToken);
            }

            var reports = await _appDbContext.UserEventConfigurations.AsNoTracking().FirstOrDefaultAsync(w => w.EventId == eventId, cancellationToken);

            // Null when the event has no user configuration.
            return reports?.TicketTypeIds;
        }

        public Task<ITicketType?> GetTicketTypeAsync(string id, CancellationToken cancellationToken = default)
        {
            return _appDbContext.TicketTypes.AsNoTracking().FirstOrDefaultAsync<ITicketType>(t => t.Id == id, cancellationToken);
        }

        public async Task<IEnumerable<IScan>> GetScansAsync(string barcode, long eventId, long? areaId, CancellationToken cancellationToken = default)
        {
            // Scans recorded later than the current time in GMT are excluded.
            var recordedDate = DateTime.Now.ConvertToGMT();
            var query = _appDbContext.Scans
               .AsNoTracking()
               .Where(w => w.EventId == eventId && w.BarcodeMatched == barcode && w.ScanResultType == ScanResultType.Success.Name && w.RecordedDate <= recordedDate);

            // Without an area id, successful scans in every area of the event count.
            if (areaId.HasValue)
            {
                query = query.Where(w => w.AreaId == areaId);
            }

            return await query.ToListAsync(cancellationToken);


        }
    }
}
