/*
 * Keeps an in-memory map of EventInfo by event id as a fallback for events the event management
 * service cannot find. Added entries are marked not downloaded, and a later add with the same id
 * replaces the earlier one. GetEventInfoAsync asks the service first through a fresh scope and, on
 * a hit, builds an EventInfo marked downloaded. Only when the service returns null does it read
 * the map, and it returns null when neither has the id. After Dispose the map is null, so adds are
 * skipped and lookups fall through to null.
 */
using AccessControl.Core.Models;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace AccessControl.Core.Providers
{
    public class EventInfoProvider : IEventInfoProvider, IDisposable
    {
        private bool _disposedValue;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private Dictionary<long, EventInfo> _eventInfos = new Dictionary<long, EventInfo>();

        public EventInfoProvider(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        }
        public Task AddOrUpdateInMemoryEventInfoAsync(params EventInfo[] eventInfos)
        {
            foreach (var eventInfo in eventInfos)
            {
                // Sets the flag on the caller's own object, which is also the one stored in the
                // map.
                eventInfo.Downloaded = false;
                // The null-conditional checks keep calls after Dispose from throwing.
                if (_eventInfos?.ContainsKey(eventInfo.Id) ?? false)
                {
                    _eventInfos[eventInfo.Id] = eventInfo;
                }
                else
                {
                    _eventInfos?.Add(eventInfo.Id, eventInfo);
                }
            }

            return Task.CompletedTask;
        }
        public async Task<EventInfo> GetEventInfoAsync(long id, CancellationToken cancellationToken)
        {
            // A scope per call gives each lookup its own service instance, even though this
            // provider is registered as a singleton.
            using var scope = _serviceScopeFactory.CreateScope();
            var eventManagementService = scope.ServiceProvider.GetRequiredService<IEventManagementService>();
            var eventData = await eventManagementService.GetEventByIdAsync(id, cancellationToken);
            if (eventData != null)
            {
                return new EventInfo
                {
                    Id = eventData.Id,
                    DoorsOpen = eventData.DoorsOpen,
                    Name = eventData.Name,
                    PromoterName = eventData.PromoterName,
                    StartDate = eventData.StartDate,
                    VenueName = eventData.VenueName,
                    VenueNumber = eventData.VenueNumber,
                    VenueTown = eventData.VenueTown,
                    Downloaded = true
                };
            }
            else
            {
                if (_eventInfos?.ContainsKey(id) ?? false)
                {
                    // The stored object is returned as is, with Downloaded still false.
                    return _eventInfos[id] ;
                }
                
            }

            return null;
        }

        #region IDisposable
        /// <summary>
        /// With disposing false only the flag is set; the map is left alone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _eventInfos?.Clear();
                    _eventInfos = null;
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
