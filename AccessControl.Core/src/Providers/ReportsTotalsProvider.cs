/*
 * Builds scan statistics for one or more events by running three count queries at the same time.
 * Each query goes through ExecuteScopedService, which gives it its own scope and
 * IReportsTotalsService instance, so the concurrent queries do not share one resolved service. The
 * three counts are then copied into an EventScanStats.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace AccessControl.Core.Providers
{
    public class ReportsTotalsProvider : IReportsTotalsProvider
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        public ReportsTotalsProvider(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        }

        public async Task<EventScanStats> GetStats(bool todayOnly, long[] eventIds, long? areaId, long? entranceId, CancellationToken cancellationToken)
        {
            // Task.WhenAll returns results in list order, so index 0 is validated tickets, 1 is
            // attendance and 2 is the allowed scan maximum; if any query throws, this await
            // throws.
            var counts = await Task.WhenAll(new List<Task<int>>
            {
                ExecuteScopedService(async reportsCacheService => await reportsCacheService.GetValidatedTickets(todayOnly, eventIds, areaId, entranceId, cancellationToken)),
                ExecuteScopedService(async reportsCacheService => await reportsCacheService.GetAttendance(eventIds, areaId, entranceId, cancellationToken)),
                ExecuteScopedService(async reportsCacheService => await reportsCacheService.GetMaximumTicketScansAllowed(eventIds, areaId, entranceId, cancellationToken))
            });

            return new EventScanStats
            {
                ValidatedTickets = counts[0],
                Attendance = counts[1],
                MaximumTicketScansAllowed = counts[2],
            };
        }

        private async Task<int> ExecuteScopedService(Func<IReportsTotalsService, Task<int>> action)
        {
            // The scope is disposed only after the awaited action finishes, because the await sits
            // inside the using.
            using var scope = _serviceScopeFactory.CreateScope();
            var reportsCacheService = scope.ServiceProvider.GetRequiredService<IReportsTotalsService>();
            return await action(reportsCacheService);
        }
    }
}
