/*
 * Data source the validator queries for barcodes, reset options, allowed ticket types, scans,
 * events and ticket types. Null results carry meaning: no allowed-type list means no restriction,
 * no reset option means no accrual, and no scans count as zero.
 */
using DorvoTia.Scanning.Models.Abstractions;

namespace DorvoTia.Scanning.Services
{
	public interface IScanningStateProvider
	{
		Task<IBarcode?> GetBarcodeAsync(string barcode, long eventId, CancellationToken cancellationToken = default);
		Task<IResetOption?> GetBarcodeResetOptionAsync(string barcode, long eventId, CancellationToken cancellationToken = default);
		Task<IEnumerable<string>?> GetAllowedTicketTypesAsync(long eventId, long? areaId, long? entranceId, CancellationToken cancellationToken = default);
		Task<IEnumerable<IScan>?> GetScansAsync(string barcode, long eventId, long? areaId, CancellationToken cancellationToken = default);
		Task<IEvent?> GetEventAsync(long eventId, CancellationToken cancellationToken = default);
		Task<ITicketType?> GetTicketTypeAsync(string id, CancellationToken cancellationToken = default);
	}
}
