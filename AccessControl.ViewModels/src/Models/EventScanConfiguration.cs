/*
 * Holds which downloaded events the scanner applies to; a null selection means all downloaded
 * events. ReloadAsync refreshes the downloaded list from the dashboard service, then either clears
 * the selection or keeps only the selected events whose Ids are still present. EventsTitle and
 * IsPassOutAvailable both read the selection and fall back to the downloaded list when it is null.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources.Scanning;
using System.Collections.Immutable;

namespace AccessControl.ViewModels.Models;

public class EventScanConfiguration : ScanConfiguration
{
    /// <summary>
    /// Treats events as equal when their Ids match, so two nulls also compare equal.
    /// </summary>
    private sealed class EventEqualityComparer : IEqualityComparer<Event>
    {
        public bool Equals(Event x, Event y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(Event obj)
        {
            return obj.Id.GetHashCode();
        }
    }

    private readonly IEventDashboardService _eventDashboardService;

    /// <summary>
    /// Replaced with an empty array when a reload fails or returns no events.
    /// </summary>
    private IList<Event> _downloadedEvents = Array.Empty<Event>();

    private IReadOnlyCollection<Event> _events;

    public IReadOnlyCollection<Event>? Events
    {
        get => _events;
        set
        {
            SetProperty(ref _events, value);
            OnPropertyChanged(nameof(EventsTitle));
        }
    }

    /// <summary>
    /// Builds a new immutable copy on every read.
    /// </summary>
    public IReadOnlyList<Event> DownloadedEvents => _downloadedEvents.ToImmutableList();

    public string? EventsTitle
    {
        get
        {
            // hh and tt give a 12-hour clock with an AM/PM designator.
            var dateLongFormat = "dd/MM/yyyy hh:mm tt";

            if (_events == null)
            {
                if (_downloadedEvents.Count() == 1)
                {
                    return $"{_downloadedEvents.Single().Name}\r\n{_downloadedEvents.Single().StartDate.ToString(dateLongFormat)}";
                }
                
                return ScanningHub.AllEvents;
            }
            
            if (_events.Count == 1)
            {
                return $"{_events?.FirstOrDefault()?.Name}\r\n{_events?.FirstOrDefault()?.StartDate.ToString(dateLongFormat)}";
            }
            else if (_events != null && _events.Count > 0 && _events.Count != _downloadedEvents.Count())
            {
                return $"{_events?.FirstOrDefault()?.Name} ({_events.Count}/{_downloadedEvents.Count()})\r\n{_events?.FirstOrDefault()?.StartDate.ToString(dateLongFormat)}";
            }
            else
            {
                return ScanningHub.AllEvents;
            }
        }
    }

    /// <summary>
    /// With no selection, pass-out is available when any downloaded event enables it.
    /// </summary>
    public override bool IsPassOutAvailable => (Events?.ToList() ?? _downloadedEvents).Any(e => e.PassOutEnabled);

    public EventScanConfiguration(
        IEventDashboardService eventDashboardService,
        IUserProvider userProvider,
        IUserConfigurationService userConfigurationService) : base(userProvider, userConfigurationService)
    {
        _eventDashboardService = eventDashboardService ?? throw new ArgumentNullException(nameof(eventDashboardService));
    }

    public override async Task ReloadAsync(bool clearSelection = true)
    {
        await base.ReloadAsync(clearSelection);

        var eventsResult = await _eventDashboardService.GetEventsAsync(CancellationToken.None);
        // A failed call and an empty result are handled alike, leaving no downloads and no
        // selection.
        if (eventsResult.IsSuccess && eventsResult.Value.Count > 0)
        {
            _downloadedEvents = eventsResult.Value.ToArray();
            if (clearSelection)
            {
                Events = null;
            }
            else
            {
                var eventIds = Events?.Select(e => e.Id);
                // Keeps only selected Ids that are still downloaded. An empty result falls back to null,
                // so all downloaded events apply.
                var keptEvents = eventIds == null ? null : _downloadedEvents.Where(e => eventIds.Contains(e.Id)).ToList();
                Events = keptEvents?.Count > 0 ? keptEvents : null;
            }
        }
        else
        {
            _downloadedEvents = Array.Empty<Event>();
            Events = null;
        }
    }

    public override bool IsValid(bool reports = false)
    {
        // Every state is valid, since a null selection still stands for all downloaded events.
        return true;
    }
}
