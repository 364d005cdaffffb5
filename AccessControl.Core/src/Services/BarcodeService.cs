using AccessControl.Core.Models;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using DorvoTia.Scanning.Models;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Core.Services;

/// <summary>
/// Looks barcodes up in the local database, with their event, ticket type, order and imported order.
/// </summary>
public class BarcodeService : IBarcodeService
{
    private readonly AppDbContext _appDbContext;

    public BarcodeService(AppDbContext appDbContext)
    {
        _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
    }

    /// <summary>
    /// Shared base for the lookups. Rows are read without change tracking, so edits to returned
    /// barcodes are never saved, and each barcode comes with its event, ticket type, order and
    /// imported order loaded.
    /// </summary>
    private IQueryable<Barcode> Barcodes => _appDbContext.Barcodes
        .AsNoTracking()
        .Include(b => b.Event)
        .Include(b => b.TicketType)
        .Include(b => b.Order)
        .Include(b => b.ImportedOrder);

    /// <summary>
    /// Only existence is checked, so the bare set is queried without loading related rows. A match
    /// in any event counts.
    /// </summary>
    public Task<bool> DoesBarcodeExistAsync(string barcode, CancellationToken cancellationToken = default)
        => _appDbContext.Barcodes.AnyAsync(b => b.Code == barcode, cancellationToken);

    /// <summary>
    /// The same code can be stored under more than one event, so every match is returned.
    /// </summary>
    public async Task<IEnumerable<Barcode>> GetBarcodesAsync(string barcode, CancellationToken cancellationToken = default)
        => await Barcodes.Where(b => b.Code == barcode).ToListAsync(cancellationToken);

    /// <summary>
    /// Returns null when the code has no barcode in that event.
    /// </summary>
    public Task<Barcode> GetBarcodeAsync(string barcode, long eventId, CancellationToken cancellationToken = default)
        => Barcodes.FirstOrDefaultAsync(b => b.Code == barcode && b.EventId == eventId, cancellationToken);

    public async Task<(int, int, ICollection<SearchedBarcode>)> SearchBarcodesAsync(IReadOnlyCollection<long> eventIds, long? areaId, long? entranceId, string searchTerm, int pageIndex = 0, int pageSize = 10, CancellationToken cancellationToken = default)
    {
        // An empty event id list matches nothing.
        var query = Barcodes.Where(b => eventIds.Contains(b.EventId));

        if (areaId.HasValue || entranceId.HasValue)
        {
            // Keeps a barcode only when its event and ticket type have a restriction at the given
            // entrance, or at any entrance of the given area. When both are given, one restriction
            // must satisfy both.
            query = query.Where(b => _appDbContext.EntranceRestrictions.Any(r => r.EventId == b.EventId && r.TicketTypeId == b.TicketTypeId
                && (entranceId == null || r.EntranceId == entranceId) && (areaId == null || r.Entrance.AreaId == areaId)));
        }

        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            // Code, names, postcodes, source and hold flag match on any part of the trimmed term.
            // The order reference must match the term in full.
            var term = searchTerm.Trim();
            query = query.Where(b => b.Code.Contains(term)
                || (b.Order != null && ((b.Order.FirstName + " " + b.Order.LastName).Contains(term) || b.Order.PostCode.Contains(term) || b.Order.OrderId.ToString() == term))
                || (b.ImportedOrder != null && ((b.ImportedOrder.FirstName + " " + b.ImportedOrder.LastName).Contains(term) || b.ImportedOrder.PostCode.Contains(term) || b.ImportedOrder.Source.Contains(term)))
                || (b.HoldFlag != null && b.HoldFlag.Contains(term)));
        }

        // Counted before paging, so the totals cover every match and not just this page.
        var totalCount = await query.CountAsync(cancellationToken);
        // Sorting by event and then code gives a fixed order, so pages neither overlap nor skip
        // rows. pageIndex starts at 0.
        var page = await query.OrderBy(b => b.EventId).ThenBy(b => b.Code)
            .Skip(pageIndex * pageSize).Take(pageSize)
            .ToListAsync(cancellationToken);
        var scanCounts = await CountScansAsync(page, cancellationToken);

        // An imported order wins over an order for name and postcode. A missing source falls back
        // to the hold flag.
        var items = page.Select(b => new SearchedBarcode(
            b.EventId,
            b.Event?.Name,
            SeatInfo(b),
            b.Code,
            b.TicketType?.Narrative,
            b.ImportedOrder?.Source ?? b.HoldFlag,
            b.ImportedOrder != null ? $"{b.ImportedOrder.FirstName} {b.ImportedOrder.LastName}".Trim() : b.Order != null ? $"{b.Order.FirstName} {b.Order.LastName}".Trim() : null,
            b.ImportedOrder?.PostCode ?? b.Order?.PostCode,
            b.SeeBarcodeType == BarcodeType.Imported,
            b.SeeBarcodeType == BarcodeType.OnHold,
            b.IsEnabled,
            b.IsValid)
        {
            ScanCount = scanCounts.GetValueOrDefault((b.EventId, b.Code)),
        }).ToList();

        // Page count rounds up: 25 matches at 10 per page give (25 + 9) / 10 = 3. pageSize must be
        // above 0, or this divides by zero.
        return ((totalCount + pageSize - 1) / pageSize, totalCount, items);
    }

    public async Task<RelatedBarcodes<CustomerInformation>> GetBarcodesForOrderAsync(int orderId, CancellationToken cancellationToken = default)
    {
        var barcodes = await Barcodes.Where(b => b.OrderId == orderId).OrderBy(b => b.Code).ToListAsync(cancellationToken);
        // Falls back to loading the order itself, so customer details still come back when it has
        // no barcodes. With no order at all, the name is empty and the numbers are 0.
        var order = barcodes.FirstOrDefault()?.Order ?? await _appDbContext.Orders.AsNoTracking().FirstOrDefaultAsync(o => o.Id == orderId, cancellationToken);

        return new RelatedBarcodes<CustomerInformation>
        {
            Information = new CustomerInformation
            {
                Name = $"{order?.Title} {order?.FirstName} {order?.LastName}".Trim(),
                Postcode = order?.PostCode,
                OrderRef = order?.OrderId ?? 0,
                OrderDate = order?.OrderDate ?? default,
                OrderAmount = order?.OrderAmount ?? 0,
            },
            Barcodes = await WithScanCountsAsync(barcodes, cancellationToken),
        };
    }

    public async Task<RelatedBarcodes<HoldInformation>> GetBarcodesForHoldTagAsync(string holdFlag, CancellationToken cancellationToken = default)
    {
        var barcodes = await Barcodes.Where(b => b.HoldFlag == holdFlag).OrderBy(b => b.Code).ToListAsync(cancellationToken);

        return new RelatedBarcodes<HoldInformation>
        {
            Information = new HoldInformation { HoldFlag = holdFlag },
            Barcodes = await WithScanCountsAsync(barcodes, cancellationToken),
        };
    }

    public async Task<RelatedBarcodes<ExternalBarcodeInformation>> GetBarcodesForExternalSourceAsync(string source, string firstName, string lastName, string postCode, CancellationToken cancellationToken = default)
    {
        // All four values must match exactly. The ticket type shown is that of the first barcode
        // by code, or null when there are none.
        var barcodes = await Barcodes
            .Where(b => b.ImportedOrder != null && b.ImportedOrder.Source == source && b.ImportedOrder.FirstName == firstName
                && b.ImportedOrder.LastName == lastName && b.ImportedOrder.PostCode == postCode)
            .OrderBy(b => b.Code)
            .ToListAsync(cancellationToken);

        return new RelatedBarcodes<ExternalBarcodeInformation>
        {
            Information = new ExternalBarcodeInformation
            {
                Name = $"{firstName} {lastName}".Trim(),
                Postcode = postCode,
                Source = source,
                TicketType = barcodes.FirstOrDefault()?.TicketType?.Narrative,
            },
            Barcodes = await WithScanCountsAsync(barcodes, cancellationToken),
        };
    }

    /// <summary>
    /// Pairs each barcode with its ticket type narrative and its number of successful scans.
    /// </summary>
    private async Task<IEnumerable<(Barcode, string, int)>> WithScanCountsAsync(List<Barcode> barcodes, CancellationToken cancellationToken)
    {
        var scanCounts = await CountScansAsync(barcodes, cancellationToken);
        // A barcode with no successful scan gets 0.
        return barcodes.Select(b => (b, b.TicketType?.Narrative, scanCounts.GetValueOrDefault((b.EventId, b.Code)))).ToList();
    }

    private async Task<Dictionary<(long, string), int>> CountScansAsync(List<Barcode> barcodes, CancellationToken cancellationToken)
    {
        // Distinct keeps repeated codes out of the IN list.
        var codes = barcodes.Select(b => b.Code).Distinct().ToList();
        // Only successful scans that name an event are counted. The result is stored as text,
        // hence the comparison with the Success name. Grouping per event gives a code used by
        // several events a separate count for each.
        var counts = await _appDbContext.Scans
            .Where(s => s.EventId != null && codes.Contains(s.BarcodeMatched) && s.ScanResultType == ScanResultType.Success.Name)
            .GroupBy(s => new { s.EventId, s.BarcodeMatched })
            .Select(g => new { g.Key.EventId, g.Key.BarcodeMatched, Count = g.Count() })
            .ToListAsync(cancellationToken);
        // The null filter above makes EventId! safe. Keys pair the event id with the code.
        return counts.ToDictionary(c => (c.EventId!.Value, c.BarcodeMatched), c => c.Count);
    }

    /// <summary>
    /// Null for unseated barcodes. A blank row or seat shows as "-": block "A", row "", seat "12"
    /// gives "A -/12". An empty block leaves "-/12" after trimming.
    /// </summary>
    private static string SeatInfo(Barcode barcode)
        => barcode.IsSeated ? $"{barcode.Block} {(string.IsNullOrWhiteSpace(barcode.Row) ? "-" : barcode.Row)}/{(string.IsNullOrWhiteSpace(barcode.Seat) ? "-" : barcode.Seat)}".Trim() : null;
}
