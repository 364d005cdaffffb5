/*
 * Declares three integer totals over given event ids, optionally narrowed by area and entrance;
 * only the validated tickets count takes a today flag.
 */
namespace AccessControl.Core.Services.Interfaces
{
	public interface IReportsTotalsService
	{
		Task<int> GetMaximumTicketScansAllowed(long[] eventIds, long? areaId, long? entranceId,
			CancellationToken cancellationToken = default);

		Task<int> GetAttendance(long[] eventIds, long? areaId, long? entranceId,
			CancellationToken cancellationToken = default);

		Task<int> GetValidatedTickets(bool today, long[] eventIds, long? areaId, long? entranceId,
			CancellationToken cancellationToken = default);
	}
}
