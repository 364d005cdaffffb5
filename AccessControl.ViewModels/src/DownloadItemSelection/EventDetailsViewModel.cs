/*
 * Loads the details of one show for a page to display. Initialization takes a show code from
 * EventDetailsViewModelInitArgs and asks the event info provider for that show. It copies the
 * result into observable properties, joining venue name and town into one location and turning the
 * optional venue number into text.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.DownloadItemSelection;

public class EventDetailsViewModelInitArgs
{
    public long ShowCode { get; }

    public EventDetailsViewModelInitArgs(long showCode)
    {
        ShowCode = showCode;
    }
}

public partial class EventDetailsViewModel : PageViewModel<EventDetailsViewModelInitArgs>
{
    private readonly IEventManagementService _eventManagementService;
    private readonly IEventInfoProvider _eventInfoProvider;

    [ObservableProperty]
    private long _showCode;

    [ObservableProperty]
    private string? _eventName;

    [ObservableProperty]
    private string? _promoterName;

    [ObservableProperty]
    private string _location;

    [ObservableProperty]
    private string? _venueNumber;

    [ObservableProperty]
    private DateTime _startDate;

    [ObservableProperty]
    private TimeOnly _doorsOpen;

    public EventDetailsViewModel(IEventManagementService eventManagementService,
        IEventInfoProvider eventInfoProvider,
        IPopupManager popupManager,
        ILogger<EventDetailsViewModel> logger)
        : base(popupManager, logger)
    {
        _eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
        _eventInfoProvider = eventInfoProvider ?? throw new ArgumentNullException(nameof(eventInfoProvider));
    }

    protected override bool CanReInitialize => true;

    /// <summary>
    /// ShowCode is set before the lookup, so the code shows even when no event info comes back; the
    /// lookup then reads the backing field, which holds the same value. When the provider returns
    /// null, no other display property is assigned.
    /// </summary>
    protected async override Task HandleInitializeAsync(EventDetailsViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        ShowCode = args.ShowCode;

        var eventInfo = await _eventInfoProvider.GetEventInfoAsync(_showCode, cancellationToken);

        if (eventInfo is not null)
        {
            EventName = eventInfo.Name;
            PromoterName = eventInfo.PromoterName;
            StartDate = eventInfo.StartDate;

            DoorsOpen = eventInfo.DoorsOpen;

            // For example, "Town Hall" and "Leeds" give "Town Hall, Leeds".
            Location = eventInfo.VenueName + ", " + eventInfo.VenueTown;

            // A missing venue number becomes an empty string, and a value of 12 becomes "12".
            VenueNumber = eventInfo.VenueNumber.HasValue ? eventInfo.VenueNumber.ToString() : string.Empty;
        }
    }
}
