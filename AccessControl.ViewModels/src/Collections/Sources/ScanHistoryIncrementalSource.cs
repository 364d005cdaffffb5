/*
 * Loads pages of barcode scan history from the local scan store and shows each scan's GMT time in
 * its event's venue time zone. The downloaded events are fetched first on every call, so the
 * deferred projection can look up each scan's venue time zone. The store's total is returned
 * together with the page.
 */
using AccessControl.Core.Models;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Scan;
using Microsoft.Extensions.Logging;
using DorvoTia.BaseExtensions;

namespace AccessControl.ViewModels.Collections.Sources;

public class ScanHistoryIncrementalSource : IIncrementalSource<BarcodeScanHistoryItemViewModel>
{
	private readonly ILocalScanService _localScanService;
	private readonly IEventManagementService _eventManagementService;
	private readonly ILogger<ScanHistoryIncrementalSource> _logger;

	public string Barcode { get; set; }

	public ScanHistoryIncrementalSource(ILocalScanService localScanService, IEventManagementService eventManagementService, ILogger<ScanHistoryIncrementalSource> logger)
	{
		_localScanService = localScanService ?? throw new ArgumentNullException(nameof(localScanService));
		_eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<(int totalCount, IEnumerable<BarcodeScanHistoryItemViewModel> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
	{
		_logger.LogDebug("Loading scans {pageIndex} with size {pageSize}", pageIndex, pageSize);

		var downloadedEvents = await _eventManagementService.GetEventsAsync(cancellationToken);
		// The page index is passed as it is rather than as an offset, and the current Barcode is
		// the only filter set; the other flags are false and the remaining filters are null.
		var scansResult = await _localScanService.GetLastScansAsync(pageIndex, pageSize, Barcode, false, false, null, null, null, null, cancellationToken: cancellationToken);

		// The projection is deferred, so a scan with no EventId gets the default id and no venue time zone.
		var data = scansResult.Item2.Select(x => new BarcodeScanHistoryItemViewModel
		{
			Barcode = x.Barcode,
			EventId = x.EventId.GetValueOrDefault(),
			ScanDate = x.ScanDate.ConvertGMTDateToTimeZone(downloadedEvents?.FirstOrDefault(e => e.Id == x.EventId)?.VenueTimeZone ?? string.Empty),
			ScanResult = x.ScanResultType,
			Area = x.AreaName,
			Entrance = x.EntranceName,
			Device = x.DeviceDisplay,
			ActionText = x.ActionText
		});

		// Item1 of the store result is the total count.
		return (scansResult.Item1, data);
	}
}
