using AccessControl.Core.Models;
using DorvoTia.Scanning.Models.Abstractions;

namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Records scans on the device and reads them back for display and for ticket scan limits.
	/// </summary>
	public interface ILocalScanService
	{
		/// <summary>
		/// Adds a new scan result.
		/// </summary>
		/// <param name="barcode">Barcode.</param>
		/// <param name="eventId">ID of the event. If null, then it's a closed gate check.</param>
		/// <param name="areaId">ID of the scanned area.</param>
		/// <param name="entranceId">ID of the scanned entrance.</param>
		/// <param name="scannedOn">Date and time it was scanned in UTC time.</param>
		/// <param name="passIn">When true, add pass-in scan to limit number of scans.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Created scan result.</returns>
		Task<FluentResults.Result<ScanResult>> AddScanAsync(string barcode, long? eventId, long? areaId, long? entranceId, DateTime scannedOn, bool passIn,
			CancellationToken cancellationToken = default);
		/// <summary>
		/// Gets all scans from the database.
		/// </summary>
		/// <param name="pageIndex">Index of the page to get starting from zero.</param>
		/// <param name="pageSize">Size of each page.</param>
		/// <param name="barcode">Optional barcode to search for.</param>
		/// <param name="justMyDevice">True to only return scans from this device.</param>
		/// <param name="includeUnknown">True to include all scans that has not been resolved into a result</param>
		/// <param name="eventIds">Collection of event ids if restricted to.</param>
		/// <param name="areaId">ID of the area, if the scanning is restricted to that area.</param>
		/// <param name="entranceId">ID of the entrance, if the scanning is restricted to that entrance.</param>
		/// <param name="afterDate">Only return scans after this date (used for polling).</param>
		/// <param name="cancellationToken">Cancellation token</param>
		/// <returns>Tuple of total count & results based on paging requested.</returns>
		Task<(int count, IEnumerable<Scan> scans)> GetLastScansAsync(int pageIndex = 0, int pageSize = 10,
			string? barcode = null, bool justMyDevice = false, bool includeUnknown = false, IReadOnlyCollection<long>? eventIds = null,
			long? areaId = null, long? entranceId = null, DateTime? afterDate = null, bool distinctedBarcodes = false, bool distinctedEventInBarcode = false,
			CancellationToken cancellationToken = default);
		/// <summary>
		/// Gets all scans from the database.
		/// </summary>
		/// <param name="barcode">Barcode to calculate</param>
		/// <param name="eventId">ID of the event.</param>
		/// <param name="areaId">ID of the area.</param>
		/// <param name="atTimeOf">Time of scan if 2-person check requested on the same device (can be null).</param>
		/// <param name="cancellationToken">Cancellation token</param>
		/// <returns>Tuple of max scans of the ticket at the time the 2-person second scan was submitted, pass-in scans, maximum number of scans for the tickets (based on barcode & event settings) and how to 'reset' count (this is used to disable the pass-in button if the count for this device is 0, based on the last scan reset).</returns>
		Task<(int BaseMaxScans, int CurrentAttendance, int MaximumScansAllowed, IResetOption ResetOptionApplied)> CalculateMaxScansAsync(string barcode, long eventId,
			long? areaId, DateTime atTimeOf, CancellationToken cancellationToken = default);
	}
}
