/*
 * Downloads one event's data from the access control API into a DownloadSnapshot, which carries
 * the counts, page sizes and progress increments that later steps read. DownloadTotalsAsync must
 * run first on a snapshot, because the paged downloads take their totals, page sizes and per-page
 * increments from it. DownloadEventAsync runs totals, event info, ticket types, reset options,
 * orders, SEE barcodes and external barcodes in that order, reporting a progress increment after
 * each step or page. The scans overload runs totals and then only scans, turning failures into a
 * Result. The remaining methods pass single lookups straight through to the API client.
 */
using AutoMapper;
using AccessControl.Core.Models;
using DorvoTia.ApiClient.AccessControl;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using FluentResults;
using Microsoft.Extensions.Logging;

namespace AccessControl.Core.Services;

public class EventDownloadService : IEventDownloadService
{
    private readonly IAccessControlApiClient _accessControlApiClient;
    private readonly IPercentageProgressProvider _progressProvider;
    private readonly IMapper _mapper;
    private readonly ILogger _logger;

    public EventDownloadService( IAccessControlApiClient accessControlApiClient, IPercentageProgressProvider progressProvider, IMapper mapper, ILogger<EventDownloadService> logger)
    {
        _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
        _progressProvider = progressProvider ?? throw new ArgumentNullException(nameof(progressProvider));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<Result<ICollection<ScanDto>>> DownloadUnknownBarcodeScansAsync(IEnumerable<int> eventIds, CancellationToken cancellationToken = default)
    {
        try
        {
            // Any failure, including cancellation, is logged and returned as an
            // UnknownBarcodeScansSyncError holding the requested event ids rather than the
            // exception message.
            var unknownBarcodeScans = await _accessControlApiClient.UnknownBarcodeScansAsync(eventIds, cancellationToken);
            return Result.Ok(unknownBarcodeScans);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to download unknown barcode scans for {eventIds}", eventIds);
            return Result.Fail(new UnknownBarcodeScansSyncError(eventIds));
        }
    }

    public async Task DownloadTotalsAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        // Counts come from the API; each page size is chosen by the progress provider from its
        // count.
        var (orders, ordersPageSize, seeCount, seePageSize, externalCount, externalPageSize, scans, scansPageSize) =
            await RetrieveTotalsAsync(id, cancellationToken);

        // The page sizes are stored alongside the increments so the paged downloads request pages
        // of the same size the increments were computed for.
        downloadSnapshot.TotalOrders = orders;
        downloadSnapshot.OrdersPageSize = ordersPageSize;
        downloadSnapshot.SeeBarcodes = seeCount;
        downloadSnapshot.SeeBarcodesPageSize = seePageSize;
        downloadSnapshot.ExternalBarcodes = externalCount;
        downloadSnapshot.ExternalBarcodesPageSize = externalPageSize;
        downloadSnapshot.TotalScans = scans;
        downloadSnapshot.ScansPageSize = scansPageSize;

        // Per-page increments depend on both the counts and the page sizes, i.e. on how many pages
        // each kind will take.
        var (startingPercentage, eventMetaDataIncrement, orderIncrement, seeIncrement, externalIncrement,
            scansIncrement) = _progressProvider.DecideIncrements(orders, seeCount, externalCount,
                scans, ordersPageSize, seePageSize, externalPageSize, scansPageSize);

        downloadSnapshot.StartPercentage = startingPercentage;
        downloadSnapshot.EventMetaDataIncrement = eventMetaDataIncrement;
        downloadSnapshot.OrderIncrement = orderIncrement;
        downloadSnapshot.SeeBarcodeIncrement = seeIncrement;
        downloadSnapshot.ExternalBarcodeIncrement = externalIncrement;
        downloadSnapshot.ScanIncrement = scansIncrement;
    }

    public async Task DownloadEventInfoAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        // DownloadedEvent must already be set on the snapshot; this step and the two after it
        // write their result into it and let API errors propagate.
        var downloadedEvent = downloadSnapshot.DownloadedEvent;
        var eventInfo = await _accessControlApiClient.GetEventByIdAsync(id, cancellationToken);
        downloadedEvent.EventInfo = eventInfo;


    }

    public async Task DownloadTicketTypesAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        var downloadedEvent = downloadSnapshot.DownloadedEvent;
        var ticketTypes = await _accessControlApiClient.GetEventTicketTypesAsync(id, cancellationToken);
        downloadedEvent.TicketTypes = ticketTypes;

    }

    public async Task DownloadBarcodeResetOptionsAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        var downloadedEvent = downloadSnapshot.DownloadedEvent;
        var options = await _accessControlApiClient.GetEventBarcodeResetOptionsAsync(id, cancellationToken);
        downloadedEvent.BarcodesResetOptions = options;
    }

    public async Task DownloadOrdersAsync(int id, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        var orders = new List<OrderDto>();

        // Orders is assigned only after every page completes, so a cancellation or error thrown
        // mid-way leaves the snapshot's Orders unset.
        await DownloadPagedItems(downloadSnapshot.TotalOrders, downloadSnapshot.OrdersPageSize,
            async (offset, limit, ct) =>
            {
                var eventOrders = await _accessControlApiClient.GetEventOrdersAsync(id, offset, limit, ct);

                // A missing page or missing item list adds nothing, but progress is still reported
                // for that page.
                if (eventOrders?.Items != null)
                {
                    orders.AddRange(eventOrders.Items);
                }

                progressCallback(downloadSnapshot.OrderIncrement);

                // Checked after the page is stored and reported, so cancellation surfaces as an
                // OperationCanceledException from the page callback rather than only stopping the
                // loop.
                ct.ThrowIfCancellationRequested();

            }, cancellationToken);

        downloadSnapshot.DownloadedEvent.Orders = orders;
    }

    public async Task DownloadSeeBarcodesAsync(int id, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        var barcodes = new List<BarcodeDto>();

        await DownloadPagedItems(downloadSnapshot.SeeBarcodes, downloadSnapshot.SeeBarcodesPageSize,
            async (offset, limit, ct) =>
            {
                var eventBarcodes = await _accessControlApiClient.GetSeeBarcodesAsync(id, offset, limit, ct);
                if (eventBarcodes?.Items != null)
                {
                    // Items are converted to BarcodeDto through the mapper before being collected,
                    // unlike orders and scans, which are added as returned.
                    barcodes.AddRange(_mapper.Map<IList<BarcodeDto>>(eventBarcodes.Items));
                }

                progressCallback(downloadSnapshot.SeeBarcodeIncrement);
                ct.ThrowIfCancellationRequested();

            }, cancellationToken);

        downloadSnapshot.DownloadedEvent.SeeBarcodes = barcodes;
    }

    public async Task DownloadExternalBarcodesAsync(int id, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        var barcodes = new List<BarcodeDto>();

        await DownloadPagedItems(downloadSnapshot.ExternalBarcodes, downloadSnapshot.ExternalBarcodesPageSize,
            async (offset, limit, ct) =>
            {
                var eventBarcodes = await _accessControlApiClient.GetExternalBarcodesAsync(id, offset, limit, ct);
                if (eventBarcodes?.Items != null)
                {
                    barcodes.AddRange(_mapper.Map<IList<BarcodeDto>>(eventBarcodes.Items));
                }

                progressCallback(downloadSnapshot.ExternalBarcodeIncrement);
                ct.ThrowIfCancellationRequested();

            }, cancellationToken);

        downloadSnapshot.DownloadedEvent.ExternalBarcodes = barcodes;
    }

    public async Task DownloadScansAsync(int id, int? areaConfigurationId, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default)
    {
        var scans = new List<ScanDto>();

        await DownloadPagedItems(downloadSnapshot.TotalScans, downloadSnapshot.ScansPageSize,
            async (offset, limit, ct) =>
            {
                // The same area configuration id is sent with every page request.
                var eventScans = await _accessControlApiClient.GetEventScansAsync(id, offset, limit, areaConfigurationId, ct);

                if (eventScans?.Items != null)
                {
                    scans.AddRange(eventScans.Items);
                }

                progressCallback(downloadSnapshot.ScanIncrement);
                ct.ThrowIfCancellationRequested();

            }, cancellationToken);

        downloadSnapshot.DownloadedEvent.Scans = scans;
    }

    /// <summary>
    /// The ticket types a device configuration names are not part of the download; every ticket
    /// type of the event is downloaded.
    /// </summary>
    public async Task<DownloadedEventDto> DownloadEventAsync(long eventId, ICollection<string> ticketTypes, Action<double> progressCallback, CancellationToken cancellationToken = default)
    {
        // The API client takes int ids.
        var id = (int)eventId;
        // The snapshot is created fresh per call, so nothing carries over between downloads.
        var downloadSnapshot = new DownloadSnapshot { DownloadedEvent = new DownloadedEventDto(), Token = cancellationToken };

        await DownloadTotalsAsync(id, downloadSnapshot, cancellationToken);
        // The start percentage is reported first; every later callback passes an increment to add
        // to it.
        progressCallback(downloadSnapshot.StartPercentage);

        // The three fixed steps of the progress provider.
        await DownloadEventInfoAsync(id, downloadSnapshot, cancellationToken);
        progressCallback(downloadSnapshot.EventMetaDataIncrement);
        await DownloadTicketTypesAsync(id, downloadSnapshot, cancellationToken);
        progressCallback(downloadSnapshot.EventMetaDataIncrement);
        await DownloadBarcodeResetOptionsAsync(id, downloadSnapshot, cancellationToken);
        progressCallback(downloadSnapshot.EventMetaDataIncrement);

        // Scans are not downloaded here; each of these three steps reports its own per-page
        // increment.
        await DownloadOrdersAsync(id, progressCallback, downloadSnapshot, cancellationToken);
        await DownloadSeeBarcodesAsync(id, progressCallback, downloadSnapshot, cancellationToken);
        await DownloadExternalBarcodesAsync(id, progressCallback, downloadSnapshot, cancellationToken);

        return downloadSnapshot.DownloadedEvent;
    }

    /// <summary>
    /// A retry downloads every page again. The scans' increments are their share of the event's
    /// whole download, as DownloadEventAsync counts it. Failures are logged and returned, not thrown.
    /// </summary>
    public async Task<Result<DownloadedEventDto>> DownloadScansAsync(long eventId, long? areaConfigurationId, bool retry, Action<double> progressCallback, CancellationToken cancellationToken = default)
    {
        try
        {
            var id = (int)eventId;
            var downloadSnapshot = new DownloadSnapshot { DownloadedEvent = new DownloadedEventDto(), Token = cancellationToken };
            // Totals for every kind are fetched, but only the scan count, scan page size and scan
            // increment are used afterwards.
            await DownloadTotalsAsync(id, downloadSnapshot, cancellationToken);

            await DownloadScansAsync(id, (int?)areaConfigurationId, progressCallback, downloadSnapshot, cancellationToken);
            return Result.Ok(downloadSnapshot.DownloadedEvent);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // The retry flag is used only in this log message.
            _logger.LogError(ex, "Failed to download scans for {EventId} (retry: {Retry})", eventId, retry);
            return Result.Fail(ex.Message);
        }
    }

    #region PrivateMethods

    private async Task<(int orders, int ordersPageSize, int seeBarcodeCount,
            int seeBarcodePageSize, int externalBarcodeCount, int externalBarcodePageSize,
            int scans, int scansPageSize)
        > RetrieveTotalsAsync(int id, CancellationToken cancellationToken)
    {
        // The three count requests run one after another, not concurrently.
        var totalOrders = await _accessControlApiClient.GetEventOrderCountAsync(id, cancellationToken);
        var ordersPageSize = _progressProvider.DecidePageSize(totalOrders);

        var barCounts = await _accessControlApiClient.GetBarcodesCountAsync(id, cancellationToken);
        // A missing SEE or external count becomes 0, which still gets a page size from the
        // provider.
        var seeCount = barCounts.SeeBarcodes.GetValueOrDefault();
        var seePageSize = _progressProvider.DecidePageSize(seeCount);
        var externalCount = barCounts.ExternalBarcodes.GetValueOrDefault();
        var externalPageSize = _progressProvider.DecidePageSize(externalCount);

        var totalScans = await _accessControlApiClient.GetEventScanCountAsync(id, cancellationToken);
        var scansPageSize = _progressProvider.DecidePageSize(totalScans);

        return (totalOrders, ordersPageSize, seeCount, seePageSize, externalCount, externalPageSize,
            totalScans, scansPageSize);
    }

    private static async Task DownloadPagedItems(int totalCount, int pageSize,
        Func<int, int, CancellationToken, Task> pagedCall, CancellationToken cancellationToken = default)
    {
        var currentOffset = 0;

        // Because the bound is inclusive, a total of 0 still makes one call at offset 0. With a
        // total of 250 and page size 100, calls go to offsets 0, 100 and 200; with a total of 200
        // the same three calls are made, the last starting at offset 200.
        while (currentOffset <= totalCount && !cancellationToken.IsCancellationRequested)
        {
            await pagedCall(currentOffset, pageSize, cancellationToken);
            currentOffset += pageSize;
        }
    }

    public async Task<AreaConfigurationDto> GetAreaConfigurationAsync(long id, CancellationToken cancellationToken = default)
    {
        // No error handling; API failures reach the caller.
        return await _accessControlApiClient.GetAreaConfigurationAsync(id, cancellationToken);
    }

    public async Task<Result<ICollection<AreaDto>>> GetAreasAsync(long id, CancellationToken cancellationToken = default)
    {
        try
        {
            var areas = await _accessControlApiClient.GetAreaConfigurationAreasAsync(id, cancellationToken);
            return Result.Ok(areas);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to download areas for {id}", id);
            // The failed Result carries a fixed message; the exception detail appears only in the
            // log.
            return Result.Fail("Failed to download areas");
        }
    }

    #endregion
}
