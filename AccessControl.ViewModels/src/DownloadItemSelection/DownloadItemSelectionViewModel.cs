/*
 * Keeps the list of items chosen for download: either a set of events or one area configuration,
 * with each new selection first clearing the previous one from the list and from storage.
 * Selections arrive through the two AddToSelection overloads, the list is rebuilt from storage on
 * initialization, and removals go through the removal service after a sync check; all of these
 * change the shared _events collection that Items exposes read-only. A one-slot semaphore keeps a
 * new selection and the storage refresh from overlapping. After each change the button flags are
 * recomputed and an EventConfigurationChanged notification is published, while navigation to the
 * search, details and download views is requested by publishing mediator notifications, including
 * after a scanned device-configuration QR code is saved.
 */
namespace AccessControl.ViewModels.DownloadItemSelection;

using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using AccessControl.ViewModels.DownloadItemSelection.Model;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Infrastructure.Scanning;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentResults;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Text.Json;

/// <summary>
/// ViewModel to manage the selection of events to be downloaded.
/// </summary>
public partial class DownloadItemSelectionViewModel
    : PageViewModel<Empty>
{
    private readonly IMediator _mediator;
    private readonly IEventDownloadService _eventDownloadService;
    private readonly IAreaConfigurationService _areaConfigurationService;
    private readonly IEventManagementService _eventManagementService;
    private readonly IEventRemovalService _eventRemovalService;
    private readonly IDeviceConfigurationService _deviceConfigurationService;

    /// <summary>
    /// The sync scheduler so the events can be synced now.
    /// </summary>
    private readonly ISyncScheduler _syncScheduler;

    /// <summary>
    /// The event info provider used to update in-memory event info when adding events.
    /// </summary>
    private readonly IEventInfoProvider _eventInfoProvider;

    /// <summary>
    /// Played only after a scanned configuration is saved and yields at least one event.
    /// </summary>
    private readonly IScanAudioFeedback _scanAudioFeedback;

    /// <summary>
    /// Holds EventSelectionItemViewModel and AreaConfigurationSelectionItemViewModel objects; code
    /// below tells them apart with OfType.
    /// </summary>
    private readonly ObservableCollection<object> _events;

    /// <summary>
    /// One slot, so only one configuration scan is processed at a time; scans arriving meanwhile
    /// are dropped, not queued.
    /// </summary>
    private SemaphoreSlim _configScanSemaphore = new(1, 1);

    /// <summary>
    /// A single-slot gate that keeps a new selection and the refresh from storage apart, as both
    /// use the services' one database context.
    /// </summary>
    private readonly SemaphoreSlim _selectionSemaphore = new(1, 1);

    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadItemSelectionViewModel" /> class.
    /// </summary>
    /// <param name="mediator">The mediator.</param>
    /// <param name="areaConfigurationManagementService">The area configuration management service.</param>
    /// <param name="eventDownloadService">The event service for downloading.</param>
    /// <param name="eventManagementService">The event service for getting downloaded events.</param>
    /// <param name="eventRemovalService">The event removal service.</param>
    /// <param name="deviceConfigurationService">The device configuration service.</param>
    /// <param name="syncScheduler">The sync scheduler.</param>
    /// <param name="popupManager">The popup manager.</param>
    /// <param name="eventInfoProvider">The event info provider used to update in-memory event info.</param>
    /// <param name="scanAudioFeedback">Plays a confirmation sound after a valid configuration is added.</param>
    /// <param name="logger">The logger.</param>
    public DownloadItemSelectionViewModel(
        IMediator mediator,
        IAreaConfigurationService areaConfigurationManagementService,
        IEventDownloadService eventDownloadService,
        IEventManagementService eventManagementService,
        IEventRemovalService eventRemovalService,
        IDeviceConfigurationService deviceConfigurationService,
        ISyncScheduler syncScheduler,
        IPopupManager popupManager,
        IEventInfoProvider eventInfoProvider,
        IScanAudioFeedback scanAudioFeedback,
        ILogger<DownloadItemSelectionViewModel> logger)
        : base(popupManager, logger)
    {
        this._mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this._eventDownloadService = eventDownloadService ?? throw new ArgumentNullException(nameof(eventDownloadService));
        this._areaConfigurationService = areaConfigurationManagementService ?? throw new ArgumentNullException(nameof(areaConfigurationManagementService));
        this._eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
        this._eventRemovalService = eventRemovalService ?? throw new ArgumentNullException(nameof(eventRemovalService));
        this._deviceConfigurationService = deviceConfigurationService ?? throw new ArgumentNullException(nameof(deviceConfigurationService));
        this._syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        this._eventInfoProvider = eventInfoProvider ?? throw new ArgumentNullException(nameof(eventInfoProvider));
        this._scanAudioFeedback = scanAudioFeedback ?? throw new ArgumentNullException(nameof(scanAudioFeedback));

        // _events is still null here, so a new collection is always created; Items wraps the same
        // instance, so every change to _events shows through Items.
        this.Items = new ReadOnlyObservableCollection<object>(_events ??= new ObservableCollection<object>());
    }

    /// <summary>
    /// Gets items selected.
    /// </summary>
    public ReadOnlyObservableCollection<object> Items { get; }

    /// <summary>
    /// Adds selection of multiple events.
    /// </summary>
    /// <param name="events">The selected events.</param>
    public async void AddToSelection(IEnumerable<EventListItemBase> events)
    {
        // A null selection returns before the lock is taken, leaving the current list and storage
        // untouched.
        if (events == null)
        {
            return;
        }

        // Held until the method ends, covering the clear, the adds and the change notification.
        using var selectionLock = await this.LockSelectionAsync();

        // Clears both the list and the stored events and area configuration, syncing pending scans
        // first, so a new selection replaces everything chosen before.
        await ClearAllAsync();

        // Each picked event enters the list as not yet downloaded; RefreshEventsAsync later flips
        // IsDownloaded when a stored event with the same show code appears.
        foreach (EventListItemBase @event in events)
        {
            this._events.Add(new EventSelectionItemViewModel
            {
                Date = @event.Date,
                EventName = @event.EventName,
                ShowCode = @event.ShowCode,
                PromoterName = @event.PromoterName,
                Venue = @event.Venue,
                OpenEventDetails = new RelayCommand(async () => await OpenEventDetails(@event.ShowCode)),
                Remove = new RelayCommand(async () => await RemoveEvent(@event.ShowCode)),
                IsDownloaded = false,
                DoorsOpen = @event.DoorsOpen,
                VenueNumber = @event.VenueNumber,
                VenueTown = @event.VenueTown
            });

            // Add event info so it's available immediately without requiring a sync.
            await this._eventInfoProvider.AddOrUpdateInMemoryEventInfoAsync([new AccessControl.Core.Models.EventInfo
            {
                // The show code doubles as the event id, matching how RefreshEventsAsync maps
                // stored events back to show codes.
                Id = @event.ShowCode,
                Name = @event.EventName,
                PromoterName = @event.PromoterName,
                DoorsOpen = @event.DoorsOpen,
                StartDate = @event.Date,
                VenueName = @event.Venue,
                VenueNumber = @event.VenueNumber,
                VenueTown = @event.VenueTown,
            }]);
        }

        // Raises a change for Items itself in addition to the collection's own per-item
        // notifications.
        this.OnPropertyChanged(nameof(this.Items));

        // Recomputes the button flags and publishes the stored area configuration state and event
        // count.
        await this.OnEventConfigurationChangedAsync(CancellationToken.None);
    }

    /// <summary>
    /// Adds selection of an area configuration.
    /// </summary>
    /// <param name="areaConfiguration">The selected area configuration.</param>
    public async void AddToSelection(AreaConfigurationListItem? areaConfiguration)
    {
        if (areaConfiguration is null)
        {
            return;
        }

        // Same locking and clearing as the event overload: an area configuration selection removes
        // any selected events.
        using var selectionLock = await this.LockSelectionAsync();
        await ClearAllAsync();

        // Only one area configuration item is ever added here; DownloadEventsAsync reads just the
        // first.
        this._events.Add(new AreaConfigurationSelectionItemViewModel { Id = areaConfiguration.Id, Name = areaConfiguration.Name});

        this.OnPropertyChanged(nameof(this.Items));

        await this.OnEventConfigurationChangedAsync(CancellationToken.None);
    }

    /// <inheritdoc />
    protected override bool CanReInitialize => true;

    /// <inheritdoc />
    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        // Marks the page as loaded so IsCameraActive can become true if the scanner is toggled on.
        this.IsCameraAvailable = true;
        // Runs under the selection lock, so it waits for any selection still in progress.
        return this.RefreshEventsAsync(cancellationToken);
    }

    /// <inheritdoc />
    protected override void HandleDeactive()
    {
        // Turning availability off makes IsCameraActive false without changing the user's camera
        // toggle.
        this.IsCameraAvailable = false;
        base.HandleDeactive();
    }

    /// <summary>
    /// Set by RefreshButtonsVisibility to whether the list has any items; the same holds for
    /// CanDownload.
    /// </summary>
    [ObservableProperty]
    private bool _canClearAll;

    [ObservableProperty]
    private bool _canDownload;

    /// <summary>
    /// True only while PrepareEventDeletion waits on an immediate sync.
    /// </summary>
    [ObservableProperty]
    private bool _syncing;

    /// <summary>
    /// True when the list has items and the camera is not active; ShowConfigLabel is true when it
    /// is empty and the camera is not active.
    /// </summary>
    [ObservableProperty]
    private bool _showHeaders;

    [ObservableProperty]
    private bool _showConfigLabel;

    /// <summary>
    /// Flipped by ToggleCamera and set to false after an accepted configuration scan.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCameraActive))]
    [NotifyPropertyChangedFor(nameof(CameraDisabled))]
    private bool _useCameraScanner;

    /// <summary>
    /// Gets a value indicating whether the camera scanner should be active (both toggled on and page is loaded).
    /// </summary>
    public bool IsCameraActive => this.UseCameraScanner && this.IsCameraAvailable;

    /// <summary>
    /// Gets a value indicating whether the camera scanner should be disabled (not toggled on).
    /// Used for inline (non-full-screen) areas so camera feed does not show unless the user chooses camera.
    /// </summary>
    public bool CameraDisabled => !this.UseCameraScanner;

    /// <summary>
    /// True from initialization until the page is deactivated.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCameraActive))]
    private bool _isCameraAvailable;

    /// <summary>
    /// Gets a value indicating whether the area configuration feature is enabled.
    /// </summary>
    [ObservableProperty]
    private bool _isAreaConfigurationEnabled;

    /// <summary>
    /// Gets a value indicating whether an area configuration is selected.
    /// </summary>
    private bool isAreaConfiguration => this._events.OfType<AreaConfigurationSelectionItemViewModel>().Any();

    [RelayCommand]
    private async Task AddEventsAsync()
    {
        await this._mediator.Publish(new EventSearchViewRequested());
    }

    [RelayCommand]
    private async Task AddAreaConfigurationAsync()
    {
        await this._mediator.Publish(new AreaConfigurationSearchViewRequested());
    }

    /// <summary>
    /// Runs without taking the selection lock itself, since both AddToSelection overloads call it
    /// while already holding it.
    /// </summary>
    [RelayCommand]
    private async Task ClearAllAsync()
    {
        try
        {
            using (this.Loading())
            {
                // Copies the items so the show codes are read from a fixed snapshot.
                List<object> selectedItems = [.. this._events];
                // Only event items supply ids; an area configuration item contributes none, so no
                // sync check is made for it.
                await this.PrepareEventDeletion(selectedItems.OfType<EventSelectionItemViewModel>().Select(w => (long)w.ShowCode));
                await this._eventRemovalService.ClearAreaConfigurationAsync();
                await this._eventRemovalService.ClearAllEventsAsync();

                this._events.Clear();

                await this.OnEventConfigurationChangedAsync(CancellationToken.None);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed; the list is then left as it was if the failure came
            // before the Clear call.
            this._logger.LogError(ex, "Error while bulk deleting events.");
        }
    }

    [RelayCommand]
    private async Task DownloadEventsAsync()
    {
        // This query is lazy and is re-run by each Any and First call below, reading the current
        // list each time.
        IEnumerable<AreaConfigurationListItem> areaConfigurations = this._events.OfType<AreaConfigurationSelectionItemViewModel>().Select(w => new AreaConfigurationListItem
        {
            Id = w.Id,
            Name = w.Name,
        });

        if (areaConfigurations.Any())
        {
            // Only the first area configuration is used; the list holds at most one from
            // AddToSelection or RefreshEventsAsync.
            long areaConfigurationId = areaConfigurations.First().Id;
            var areaConfiguration = await this._eventDownloadService.GetAreaConfigurationAsync((int)areaConfigurationId);

            // Headers carry the area configuration id so the download view can tie each show to
            // that configuration.
            EventHeader[] headers = [.. areaConfiguration.Shows.Select(s => new EventHeader
            {
                AreaConfigurationId = areaConfigurationId,
                EventId = s.Code!.Value,
                EventName = s.Name,
                Start = s.ShowDate
            })];

            await this._mediator.Publish(new DownloadViewRequested(areaConfigurations.First().Id, headers));
        }
        else
        {
            // Selected events are sent without an area configuration id, taking their id, name and
            // start from the list items.
            EventHeader[] headers = [.. this._events.OfType<EventSelectionItemViewModel>().Select(w => new EventHeader
            {
                EventId = w.ShowCode,
                EventName = w.EventName,
                Start = w.Date
            })];

            await this._mediator.Publish(new DownloadViewRequested([.. headers]));
        }
    }

    [RelayCommand]
    private async Task ToggleCamera()
    {
        // IsCameraActive and CameraDisabled notify on this change through their attributes.
        this.UseCameraScanner = !this.UseCameraScanner;
        // Recomputes ShowHeaders and ShowConfigLabel, which both depend on IsCameraActive.
        await RefreshButtonsVisibility();
    }

    [RelayCommand]
    private async Task ProcessConfigurationScan(string value, CancellationToken cancellationToken)
    {
        async Task ProcessConfigurationScan()
        {
            // Drops a scan that arrives while another holds the slot; the check and the wait are
            // separate steps, so a scan passing the check just as another takes the slot waits its
            // turn in WaitAsync.
            if (this._configScanSemaphore.CurrentCount == 0)
            {
                return;
            }

            await this._configScanSemaphore.WaitAsync();

            try
            {
                // Scanned JSON is read with camelCase property names.
                JsonSerializerOptions options = new()
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                };

                // Malformed JSON throws here and is swallowed by the empty catch below, so a bad
                // scan produces no effect; a missing id returns quietly, and the finally still
                // releases the slot.
                DeviceConfigurationQRCodeDto? configurationQrCode = JsonSerializer.Deserialize<DeviceConfigurationQRCodeDto>(value, options);
                if (configurationQrCode is null || configurationQrCode.DeviceConfigurationId is null)
                {
                    return;
                }

                // Item1 of the result holds one tuple per event: id, name, optional start time and
                // ticket types.
                var result = await this._deviceConfigurationService.SaveConfigurationAsync(configurationQrCode.DeviceConfigurationId.Value, cancellationToken);

                // A successful save with no events neither plays the sound nor navigates.
                if (result.IsSuccess && result.Value.Item1.Any())
                {
                    // Valid configuration QR code: play confirmation sound so staff know the configuration was accepted.
                    await this._scanAudioFeedback.Accept();

                    // Switch back to list display before navigating away.
                    this.UseCameraScanner = false;

                    // Start times are converted to local time before being shown in the download
                    // view.
                    await this._mediator.Publish(new DownloadViewRequested([.. result.Value.Item1.Select(w => new EventHeader
                    {
                        EventId = w.Item1,
                        EventName = w.Item2,
                        Start = w.Item3?.ToLocalTime(),
                        TicketTypes = w.Item4
                    })]), cancellationToken);
                }
            }
            catch
            {
            }
            finally
            {
                // Released on every path after WaitAsync, including the early return and any
                // swallowed exception.
                this._configScanSemaphore.Release();
            }
        }

        // Runs the scan work on the thread pool; if the token is already cancelled, the task is
        // cancelled before starting.
        await Task.Run(ProcessConfigurationScan, cancellationToken);
    }

    private async Task RefreshEventsAsync(CancellationToken cancellationToken = default)
    {
        // Shares the gate with AddToSelection so a refresh never interleaves with a new selection.
        using var selectionLock = await this.LockSelectionAsync();
        // With an area configuration selected, the list is left as is and only the flags are
        // refreshed.
        if (this.isAreaConfiguration)
        {
            await this.RefreshButtonsVisibility();
        }
        else
        {
            var areaConfiguration = await this._areaConfigurationService.GetAreaConfigurationAsync(cancellationToken);

            // The stored area configuration is shown only when no events are listed, replacing
            // whatever else the list held.
            if (areaConfiguration != null && !this._events.OfType<EventSelectionItemViewModel>().Any())
            {
                this._events.Clear();
                this._events.Add(new AreaConfigurationSelectionItemViewModel
                {
                    Id = areaConfiguration.Id,
                    Name = areaConfiguration.Name
                });
            }
            else
            {
                // Lazy query over _events; it is re-evaluated after the removals below and on each
                // lookup in the loop.
                IEnumerable<EventSelectionItemViewModel> notDownloadedEvents = this._events.OfType<EventSelectionItemViewModel>().Where(w => !w.IsDownloaded);

                bool hasNotDownloadedEvent = notDownloadedEvents.Any();
                // Pending picks are kept and downloaded items removed so they are re-added fresh
                // from storage; with nothing pending the list is cleared entirely.
                if (hasNotDownloadedEvent)
                {
                    foreach (var item in this._events.OfType<EventSelectionItemViewModel>().Where(w => w.IsDownloaded).ToList())
                    {
                        this._events.Remove(item);
                    }
                }
                else
                {
                    this._events.Clear();
                }

                // Stored events are mapped with their id narrowed to int as the show code.
                IEnumerable<Data.Model.Event> downloadedEvents = await this._eventManagementService.GetEventsAsync(cancellationToken);
                IEnumerable<EventSelectionItemViewModel> downloadedEventsViewModel = downloadedEvents.Select(e => new EventSelectionItemViewModel
                {
                    EventName = e.Name,
                    ShowCode = (int)e.Id,
                    Date = e.StartDate,
                    PromoterName = e.PromoterName,
                    Venue = e.VenueName,
                    OpenEventDetails = new RelayCommand(async () => await OpenEventDetails(e.Id)),
                    Remove = new RelayCommand(async () => await RemoveEvent(e.Id)),
                    IsDownloaded = true,
                    DoorsOpen = e.DoorsOpen,
                    VenueNumber = e.VenueNumber,
                    VenueTown = e.VenueTown
                });

                // A stored event matching a pending pick marks that pick downloaded instead of
                // adding a duplicate. Example: pending 101 and downloaded 202 listed, storage
                // holds 101 and 202: 202 is removed, 101 is marked downloaded, and 202 is added
                // back.
                foreach (var item in downloadedEventsViewModel)
                {
                    EventSelectionItemViewModel? notDownloadedEvent = notDownloadedEvents.FirstOrDefault(w => w.ShowCode == item.ShowCode);
                    if (notDownloadedEvent is not null)
                    {
                        notDownloadedEvent.IsDownloaded = true;
                    }
                    else
                    {
                        this._events.Add(item);
                    }
                }
            }

            await this.RefreshButtonsVisibility();
        }
    }

    /// <summary>
    /// The semaphore has one slot and is not reentrant, so this must not be called while the lock
    /// is already held; callers release it by disposing the result.
    /// </summary>
    private async Task<IDisposable> LockSelectionAsync()
    {
        await this._selectionSemaphore.WaitAsync();
        return new AccessControl.Core.Providers.DisposeObject(() => this._selectionSemaphore.Release());
    }

    private async Task OpenEventDetails(long eventId)
    {
        await this._mediator.Publish(new EventDetailsViewRequested(eventId));
    }

    private async Task RemoveEvent(long showCode, CancellationToken cancellationToken = default)
    {
        try
        {
            // Syncs any unsynced scans for the event before it is removed from storage.
            await this.PrepareEventDeletion([showCode], cancellationToken);
            var result = await this._eventRemovalService.RemoveEventAsync(showCode, cancellationToken);
            if (result.IsSuccess)
            {
                // Single throws unless exactly one listed event has this show code; the exception
                // is logged by the catch below.
                EventSelectionItemViewModel eventToRemove = this._events.OfType<EventSelectionItemViewModel>().Single(e => e.ShowCode == showCode);

                // The last remaining item is removed by clearing the whole list.
                if (this._events.Count > 1)
                {
                    this._events.Remove(eventToRemove);
                }
                else
                {
                    this._events.Clear();
                }

                await this.OnEventConfigurationChangedAsync(cancellationToken);
            }
        }
        catch (Exception ex)
        {
            this._logger.LogError(ex, $"Error while deleting event {showCode}.");
        }
    }

    /// <summary>
    /// Refreshes the buttons visibility.
    /// </summary>
    private async Task RefreshButtonsVisibility()
    {
        // An empty list gives false, disabling Clear All and Download and showing the
        // configuration label unless the camera is active.
        var hasEvents = this._events?.Any() == true;
        var isEnabled = await this._areaConfigurationService.IsAreaConfigurationEnabledAsync().ConfigureAwait(false);

        this.IsAreaConfigurationEnabled = isEnabled;
        this.CanClearAll = hasEvents;
        this.CanDownload = hasEvents;
        this.ShowHeaders = hasEvents && !IsCameraActive;
        this.ShowConfigLabel = !hasEvents && !IsCameraActive;
    }

    private async Task PrepareEventDeletion(IEnumerable<long> ids, CancellationToken cancellationToken = default)
    {
        // Syncs only when some scan for the given ids is not yet synced, showing Syncing while it
        // waits.
        if (!(await this._eventManagementService.AreAllScansSynced(ids, cancellationToken)))
        {
            this.Syncing = true;
            await this._syncScheduler.SyncImmediately(cancellationToken);
            this.Syncing = false;
        }
    }

    /// <summary>
    /// Called when event configuration changes (event added or removed).
    /// Publishes notification to update navigation menu.
    /// </summary>
    private async Task OnEventConfigurationChangedAsync(CancellationToken cancellationToken)
    {
        await RefreshButtonsVisibility();
        // The published state comes from storage rather than from the list, so pending picks do
        // not count toward the event count.
        bool hasDownloadedAreaConfiguration = await this._areaConfigurationService.HasAreaConfigurationAsync(cancellationToken);
        var eventCount = (await this._eventManagementService.GetEventsAsync(cancellationToken)).Count;
        await this._mediator.Publish(new EventConfigurationChanged(hasDownloadedAreaConfiguration, eventCount), cancellationToken);
    }
}
