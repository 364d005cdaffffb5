/*
 * Declares two scan-count reports, one keyed by time and one by ticket type name, both taking the
 * same optional event, area, entrance and today-only filters and returning FluentResults results.
 */
namespace AccessControl.Core.Services.Interfaces
{
	public interface IEventReportsService
	{
		Task<FluentResults.Result<IReadOnlyDictionary<DateTime, int>>> GetScansByTimeAsync(IReadOnlyCollection<long>? eventIds = null,
			long? areaId = null, long? entranceId = null, bool todayOnly = false, CancellationToken cancellationToken = default);
		Task<FluentResults.Result<IReadOnlyDictionary<string, int>>> GetScansByTicketTypeAsync(IReadOnlyCollection<long>? eventIds = null,
			long? areaId = null, long? entranceId = null, bool todayOnly = false, CancellationToken cancellationToken = default);
	}
}
