/*
 * Computes scan statistics for the given events, optionally narrowed to today, an area or an
 * entrance.
 */
using AccessControl.Core.Services.Interfaces;


namespace AccessControl.Core.Providers.Interfaces;

public interface IReportsTotalsProvider
{
    Task<EventScanStats> GetStats(bool todayOnly, long[] eventIds, long? areaId, long? entranceId, CancellationToken cancellationToken = default);
}
