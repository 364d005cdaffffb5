/*
 * Shows a paged, infinitely scrolling list of recent local scans, filtered by the current scan
 * settings, with each scan time shown in its event's venue time zone. The constructor builds the
 * scroll pipeline. Each fetch asks the local scan service for one page, and the builder then gets
 * the scans and total page count out of the result. Each scan is mapped to an item view model.
 * Initialization, activation and qualifying sync completions all reset to the first page and fetch
 * again. Activation subscribes to the sync scheduler and deactivation unsubscribes. Choosing an
 * item publishes a notification carrying its barcode and event id.
 */
using AccessControl.Core.Configuration.Scanning;
using AccessControl.Core.Models;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DorvoTia.BaseExtensions;

namespace AccessControl.ViewModels.Scan;

public sealed partial class ScanHistoryViewModel : PageViewModelWithCancellation<Empty>
{
    private readonly ILocalScanService _localScanService;
    private readonly IMediator _mediator;
    private readonly IScanContext _scanContext;
    private readonly ISyncScheduler _syncScheduler;
    private readonly IOptions<ScanHistoryOptions> _historyOptions;
    private readonly ISchedulerProvider _schedulerProvider;
    private IDisposable? _observer;
    public InfiniteScrollViewModel<(int TotalPages, IEnumerable<Core.Models.Scan> Scans), Core.Models.Scan, ScanHistoryItemViewModel> InfiniteScrollViewModel{ get; }
    public ScanPageSettingsViewModel ScanSettings { get; }
    
    
    public ScanHistoryViewModel(IPopupManager popupManager, 
        ILocalScanService localScanService,
        ISyncScheduler syncScheduler,
        ScanPageSettingsViewModel scanSettings,
        IMediator mediator,
        IScanContext scanContext,
        IOptions<ScanHistoryOptions> historyOptions,
        ISchedulerProvider schedulerProvider,
        IEventManagementService eventManagementService,
        ILogger<ScanHistoryViewModel> logger) 
        : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _scanContext = scanContext ?? throw new ArgumentNullException(nameof(scanContext));
        _localScanService = localScanService ?? throw new ArgumentNullException(nameof(localScanService));
        _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        _historyOptions = historyOptions ?? throw new ArgumentNullException(nameof(historyOptions));
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(_schedulerProvider));
        ScanSettings = scanSettings ?? throw new ArgumentNullException(nameof(scanSettings));
        
        
        var builder = new InfiniteScrollViewModelBuilder<(int TotalPages, IEnumerable<Core.Models.Scan> Scans), 
            Core.Models.Scan, 
            ScanHistoryItemViewModel>(_schedulerProvider);

        // Events are loaded once, starting here, and each fetch waits for them. The Map step takes
        // each scan's venue time zone from this list, so a scan whose event is not in it gets a
        // null time zone.
        var downloadedEventsTask = eventManagementService.GetEventsAsync();


        // The two configurations are captured once here, so each fetch uses these objects. When
        // either is null, its event, area and entrance filters go to the service as null.
        ScanSettings.ScanConfiguration.TryConvert(out EventScanConfiguration? eventScanConfiguration);
        ScanSettings.ScanConfiguration.TryConvert(out AreaScanConfiguration? areaScanConfiguration);
        // Fetches get their token from the page's active cancellation token, and each fetch reads
        // the current page index from the builder.
        InfiniteScrollViewModel = builder.WithTokenFactory(() => ActiveCancellationToken.Value)
            .Fetch(async token =>
            {
                await downloadedEventsTask;
                // The lower date bound is one hour before the current time, after ConvertToGMT.
                // This keeps the history to roughly the last hour.
                return await localScanService.GetLastScansAsync(
                    pageIndex: builder.PageIndex, 
                    pageSize: _historyOptions.Value.PagingOptions.PageSize, 
                    barcode: null, 
                    distinctedBarcodes: true, 
                    distinctedEventInBarcode: true,
                    eventIds: eventScanConfiguration?.Events?.Select(e => e.Id).ToArray(),
                    areaId: areaScanConfiguration?.AreaId,
                    entranceId: areaScanConfiguration?.EntranceId,
                    afterDate: DateTime.Now.ConvertToGMT().AddHours(-1),
                    cancellationToken: token);
            })
            .Map(sourceItem =>
            {
                // Reading the events task's Result does not block once the fetch has awaited that
                // task.
                var scanResultViewModel = new ScanHistoryItemViewModel
                {
                    Barcode = sourceItem.Barcode,
                    ScanDate = sourceItem.ScanDate.ConvertGMTDateToTimeZone(downloadedEventsTask.Result?.FirstOrDefault(e => e.Id == sourceItem.EventId)?.VenueTimeZone),
                    EventId = sourceItem.EventId,
                    ScanResult = sourceItem.ScanResultType,
                    Area = sourceItem.AreaName,
                    Entrance = sourceItem.EntranceName,
                    Device = sourceItem.DeviceDisplay,
                    ActionText = sourceItem.ActionText
                };
                return scanResultViewModel;

            })
            .SourceItemsDescriptor(fetchedResult => fetchedResult.Scans)
            .TotalPagesDescriptor(fetchedResult => fetchedResult.TotalPages)
            .RemainingItemsThreshold(_historyOptions.Value.PagingOptions.RemainingItemsThreshold)
            .OnException(ex =>
            {
                // The user sees only a generic error alert and is not shown the exception's
                // details.
                this.AlertAsync(Shared.Error_Title, Shared.ApplicationException);
            })
            .Build();
    }
    
    protected override void HandleActivate()
    {
        base.HandleActivate();
       

        // The handler is detached again in HandleDeactive, so each activation needs a matching
        // deactivation or the handler runs once per subscription.
        _syncScheduler.Synced += SyncScheduler_Synced;

        

        // Resetting before fetching makes a returning page start again at the first page.
        InfiniteScrollViewModel.ResetPageIndex();
        InfiniteScrollViewModel.DoFetch();

    }


    protected override void HandleDeactive()
    {
        // Disposing and clearing the observer makes a second deactivation harmless.
        _observer?.Dispose();
        _observer = null;
        _syncScheduler.Synced -= SyncScheduler_Synced;
        base.HandleDeactive();
    }

     
    /// <summary>
    /// Because this is an async void event handler, an exception from the reload is not returned to
    /// the sync scheduler.
    /// </summary>
    private async void SyncScheduler_Synced(object? sender, SyncResult e)
    {
        // Reloads only after a successful scan sync that changed something. For example,
        // ScansAdded 0, BarcodesAdded 0 and ScansSent 3 triggers a reload, while all zeros or
        // IsSuccess false does nothing.
        if (e is ScanSyncResult { IsSuccess: true} syncResult && (syncResult.ScansAdded > 0
                                                                  || syncResult.BarcodesAdded > 0
                                                                  || syncResult.ScansSent > 0))
        {
            await ReloadAsync(ActiveCancellationToken.Value);
        }
    }

    /// <summary>
    /// Initialization uses the caller's token instead of the active cancellation token.
    /// </summary>
    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
        => ReloadAsync(cancellationToken);

    [RelayCommand]
    private void OpenSettings()
    {
        ScanSettings.IsOpen = true;
    }
    

    [RelayCommand]
    private async Task GoToBarcodeScanHistory((string Barcode, long EventId) barcodeId)
    {
        await _mediator.Publish(new BarcodeScanHistoryRequested(barcodeId.Barcode, barcodeId.EventId));
    }

    /// <summary>
    /// Shared by initialization and sync handling so that both discard loaded pages and start again
    /// from the first page.
    /// </summary>
    private Task ReloadAsync(CancellationToken cancellationToken = default)
    {
        InfiniteScrollViewModel.ResetPageIndex();
        return InfiniteScrollViewModel.DoFetch(cancellationToken);
    }
}
