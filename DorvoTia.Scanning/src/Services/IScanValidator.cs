/*
 * Contract for computing a barcode's scan state and for validating a single scan against event,
 * ticket type and scan-limit rules.
 */
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;

namespace DorvoTia.Scanning.Services
{
	public interface IScanValidator
	{
		/// <summary>
		/// Uses the given reset option rather than fetching one.
		/// </summary>
		BarcodeScanState GetState(IBarcode barcode, ICollection<IScan>? scans, IResetOption? resetOption);

		Task<BarcodeScanState> GetStateAsync(IBarcode barcode, ICollection<IScan>? scans, long eventId, CancellationToken cancellationToken = default);

		/// <summary>
		/// Validates a scan
		/// </summary>
		Task<ScanValidationResult> ValidateAsync(ScanType scanMode, string barcode, long eventId, long? areaId, long? entranceId, CancellationToken cancellationToken = default);
	}
}
