/*
 * Reports counts of successful scans for the access-control dashboard, returning them as
 * FluentResults values instead of throwing. Both public methods start from GetScansQueryable,
 * which builds one filtered query of successful scans that callers narrow by event, area, entrance
 * or today. The ticket-type report joins those scans in memory with barcodes grouped by ticket
 * type, while the time report buckets scans by hour. Errors, including cancellation, are caught
 * and turned into failed results carrying a message.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using Microsoft.EntityFrameworkCore;
using FluentResults;
using DorvoTia.Scanning.Models;
using System.Collections.Concurrent;
using AccessControl.Data.Model;

namespace AccessControl.Core.Services;

public partial class EventReportsService : IEventReportsService
{
    private readonly AppDbContext _appDbContext;

    public EventReportsService(AppDbContext appDbContext)
    {
        // A null context fails at construction rather than on the first query.
        _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
    }

    public async Task<Result<IReadOnlyDictionary<string, int>>> GetScansByTicketTypeAsync(
        IReadOnlyCollection<long>? eventIds = null,
        long? areaId = null,
        long? entranceId = null,
        bool todayOnly = false,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // Each (event, barcode) pair becomes one row here, so a barcode scanned several times
            // still yields a single row.
            var scansQueryable = GetScansQueryable(eventIds, areaId, entranceId, todayOnly);
            var scansByBarcodeAndEvent = await scansQueryable
                 .GroupBy(x => new { x.EventId, x.BarcodeMatched })
                  .Select(x => new
                  {
                      x.Key.EventId,
                      x.Key.BarcodeMatched,
                      scanCount = x.Count()
                  })
                  .ToListAsync(cancellationToken);

            var barcodesQueryable = GetBarcodesQueryable(eventIds, areaId);
            var eventAndTicketTypeBarcodes = await barcodesQueryable
                 .GroupBy(x => new
                 {
                     x.EventId,
                     x.TicketTypeId,
                     TicketTypeNarrative = x.TicketType.Narrative
                 })
                .Select(x => new
                {
                    x.Key.EventId,
                    x.Key.TicketTypeId,
                    x.Key.TicketTypeNarrative,
                    Barcodes = x.Select(y => y.Code)
                        .ToList()
                })
                .ToListAsync(cancellationToken);
            // A concurrent dictionary is needed because the parallel loop below writes to it from
            // several threads at once.
            var ticketTypeCounts = new ConcurrentDictionary<string, int>();

            Parallel.ForEach(eventAndTicketTypeBarcodes, eventTicketTypeBarcodeItem =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                // This counts matching (event, barcode) rows, so it is the number of distinct
                // barcodes of this ticket type scanned at the event, not the total scans. Example:
                // event 7, "VIP" barcodes A, B, C; A scanned three times and B once gives 2.
                var eventTicketTypeScansByBarcodeCount = scansByBarcodeAndEvent
                    .Where(x => x.EventId == eventTicketTypeBarcodeItem.EventId &&
                    eventTicketTypeBarcodeItem.Barcodes.Contains(x.BarcodeMatched))
                    .Count();

                // Different ticket type ids that share a narrative are summed under one key.
                ticketTypeCounts.AddOrUpdate(
                    eventTicketTypeBarcodeItem.TicketTypeNarrative,
                    eventTicketTypeScansByBarcodeCount,
                    (_, existing) => existing + eventTicketTypeScansByBarcodeCount);
            });

            // Ticket types with no scanned barcodes are dropped from the result.
            var response = ticketTypeCounts.Where(x => x.Value > 0).OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);
            return Result.Ok((IReadOnlyDictionary<string, int>)response);
        }
        catch (OperationCanceledException)
        {
            return Result.Fail<IReadOnlyDictionary<string, int>>("Operation cancelled.");
        }
        catch (Exception ex)
        {
            return Result.Fail<IReadOnlyDictionary<string, int>>(ex.Message);
        }
    }

    public Task<Result<IReadOnlyDictionary<DateTime, int>>> GetScansByTimeAsync(
        IReadOnlyCollection<long>? eventIds = null,
        long? areaId = null,
        long? entranceId = null,
        bool todayOnly = false,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // AsEnumerable pulls the matching scans into memory, so the grouping runs
            // synchronously and the method returns an already completed task. Each barcode counts
            // once per event, at its latest scan time truncated to the hour: scans at 09:10 and
            // 10:45 count once in the 10:00 bucket.
            var res = GetScansQueryable(eventIds, areaId, entranceId, todayOnly)
                .AsEnumerable()
                .GroupBy(x => new { x.EventId, x.BarcodeMatched })
                .Select(s => s.Max(a => a.RecordedDate))
                    .GroupBy(x => new DateTime(x.Year, x.Month, x.Day, x.Hour, 0, 0))
                    .ToDictionary(x => x.Key, x => x.Count());
            var response = Result.Ok((IReadOnlyDictionary<DateTime, int>)res);
            return Task.FromResult(response);
        }
        catch (OperationCanceledException)
        {
            var responseCancelled = Result.Fail<IReadOnlyDictionary<DateTime, int>>("Operation cancelled.");
            return Task.FromResult(responseCancelled);
        }
        catch (Exception ex)
        {
            var response = Result.Fail<IReadOnlyDictionary<DateTime, int>>(ex.Message);
            return Task.FromResult(response);
        }
    }

    private IQueryable<Scan> GetScansQueryable(
        IReadOnlyCollection<long>? eventIds,
        long? areaId,
        long? entranceId,
        bool todayOnly = false)
    {
        // Only scans whose result type equals the Success name are included, whatever other
        // filters apply.
        var query = _appDbContext.Scans
            .AsNoTracking()
            .Where(s => s.ScanResultType == ScanResultType.Success.Name);

        // A null list skips event filtering entirely; an empty list matches no scans, and scans
        // without an event id are excluded.
        if (eventIds != null)
        {
            query = query.Where(s => s.EventId != null && eventIds.Contains(s.EventId.Value));
        }

        if (areaId.HasValue)
        {
            query = query.Where(s => s.AreaId == areaId.Value);
        }

        if (entranceId.HasValue)
        {
            query = query.Where(s => s.EntranceId == entranceId.Value);
        }

        if (todayOnly)
        {
            // DateTime.Today is the local date of the machine running this code.
            query = query.Where(s => s.RecordedDate.Date == DateTime.Today);
        }

        return query;
    }
}
