/*
 * Pulls event and ticket-type configuration from the access-control API for every event stored
 * locally and writes it onto the local rows. It loads all events, sends their Ids as show codes,
 * maps each returned event and ticket type onto its matching entity, and bulk-updates each table.
 * Failed saves are only logged, so SyncAsync returns true whenever the loads and the API call
 * succeed.
 */
using AccessControl.Data.Access.DatabaseContext;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;
using Z.EntityFramework.Extensions;

namespace AccessControl.ViewModels.Sync
{
    public class EventConfigurationSyncJob : ISyncJob<bool>
    {
        private readonly IAccessControlApiClient _accessControlApiClient;
        private readonly ILogger _logger;
        private readonly AppDbContext _appDbContext;
        private readonly IMapper _mapper;

        public EventConfigurationSyncJob(
            IAccessControlApiClient accessControlApiClient,
            AppDbContext appDbContext,
            IMapper mapper,
            ILogger<EventConfigurationSyncJob> logger)
        {
            _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
            _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

        }
        public async Task<bool> SyncAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Syncing event configuration...");
            var events = await _appDbContext.Events.ToArrayAsync(cancellationToken);

            var request = new EventConfigurationRequestDto
            {
                ShowCodes = [.. events.Select(e => e.Id)]
            };
            var result = await _accessControlApiClient.GetEventConfigurationsAsync(request, cancellationToken);

            if (result.Events != null)
            {
                // Inner join on entity Id and DTO Code, with a null Code read as 0. DTOs with no
                // local event are ignored, and events with no DTO keep their values.
                foreach (var (entity, dto) in events.Join(
                             result.Events,
                             e => e.Id,
                             e => e.Code.GetValueOrDefault(),
                             (e, dto) => (Event: e, Dto: dto)))
                {
                    _mapper.Map(dto, entity);
                }

                try
                {
                    // Updates every loaded event, whether or not a DTO matched it.
                    await _appDbContext.BulkUpdateAsync(events, options => options.AutoMapOutputDirection = false, cancellationToken);
                }
                catch (Exception e)
                {
                    // A save failure is logged with the requested show codes and not rethrown, so
                    // the ticket-type step still runs.
                    _logger.LogError(e, "Error saving events when syncing event configuration for shows " + string.Join(", ", request.ShowCodes));
                }
            }
            if (result.TicketTypes != null)
            {
                // Only ticket types of the events sent in the request are loaded.
                var ticketTypes = await _appDbContext.TicketTypes
                    .Where(tt => request.ShowCodes.Contains(tt.EventId))
                    .ToArrayAsync(cancellationToken);

                // Matches the pair (EventId, Id) against (ShowCode, Id), so the same ticket type
                // Id under two events stays apart.
                foreach (var (entity, dto) in ticketTypes.Join(
                             result.TicketTypes,
                             tt => (tt.EventId, tt.Id),
                             tt => (ShowCode: tt.ShowCode.GetValueOrDefault(), tt.Id!),
                             (tt, dto) => (TicketType: tt, Dto: dto)))
                {
                    _mapper.Map(dto, entity);
                }

                try
                {
                    await _appDbContext.BulkUpdateAsync(ticketTypes, options => options.AutoMapOutputDirection = false, cancellationToken);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error saving ticket types when syncing event configuration for shows " + string.Join(", ", request.ShowCodes));
                }
            }
            _logger.LogInformation("Syncing event configuration finished.");

            // Exceptions from loading events, the API call or loading ticket types propagate;
            // otherwise the result is always true.
            return true;
        }
    }

    public class EventConfigurationSyncResult : SyncResult
    {
    }
}
