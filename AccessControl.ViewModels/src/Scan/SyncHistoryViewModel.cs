/*
 * Shows the list of stored syncs as formatted rows, loaded when the page initializes. While the
 * page is active it listens to the sync scheduler to show a syncing state and reloads the list
 * after a successful sync that moved data. The back command publishes a navigation request through
 * the mediator.
 */
using System.Collections.ObjectModel;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using ResourceScanningHub = AccessControl.Resources.Scanning.ScanningHub;

namespace AccessControl.ViewModels.Scan;

/// <summary>
/// One row of the history: server id, local sync time, and the upload and download texts already
/// formatted for display.
/// </summary>
public class SyncInfoViewModel
{
    public long ServerSyncId { get; set; }
    public DateTime SyncDate { get; set; }
    public string LastSyncUploaded { get; set; }
    public string LastSyncDownloaded { get; set; }
}

public sealed partial class SyncHistoryViewModel : PageViewModel<Empty>
{
    private readonly IScanSyncService _scanSyncService;
    private readonly ISyncScheduler _syncScheduler;
    private readonly IMediator _mediator;
    [ObservableProperty] private bool _isSyncing;
    [ObservableProperty] private bool _hasData;

    public ObservableCollection<SyncInfoViewModel> Syncs { get; }
    
    public SyncPanelViewModel SyncSettings { get; private set; }

    public SyncHistoryViewModel
    (
        IScanSyncService scanSyncService,
        ISyncScheduler syncScheduler,
        SyncPanelViewModel syncSettings,
        IPopupManager popupManager,
        IMediator mediator,
        ILogger<SyncHistoryViewModel> logger
    ) : base(popupManager, logger)
    {
        _scanSyncService = scanSyncService ?? throw new ArgumentNullException(nameof(scanSyncService));
        _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        SyncSettings = syncSettings;
        Syncs = new ObservableCollection<SyncInfoViewModel>();
    }

    protected override void HandleActivate()
    {
        base.HandleActivate();
        // Subscriptions exist only while active; HandleDeactive removes these same handlers, so
        // each activation adds them once.
        _syncScheduler.Syncing += SyncScheduler_Syncing;
        _syncScheduler.Synced += SyncScheduler_Synced;
    }

    protected override void HandleDeactive()
    {
        _syncScheduler.Syncing -= SyncScheduler_Syncing;
        _syncScheduler.Synced -= SyncScheduler_Synced;
        base.HandleDeactive();
    }

    protected override bool CanReInitialize => true;

    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        return LoadAsync(cancellationToken);
    }

    private async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        var lastSyncs = await _scanSyncService.GetAllStoredSyncsAsync(true, cancellationToken);
        // Clearing after the awaited read keeps the old rows visible until new data has arrived.
        Syncs.Clear();
        foreach (var lastSync in lastSyncs)
        {
            Syncs.Add(new SyncInfoViewModel
            {
                ServerSyncId = lastSync.ServerSyncId,
                SyncDate = lastSync.SyncDate.ToLocalTime(),
                LastSyncUploaded = string.Format(ResourceScanningHub.ScanSyncInfo_NumScans,
                    lastSync.LastSentScansCount),
                LastSyncDownloaded = string.Format(ResourceScanningHub.ScanSyncInfo_NumScansAndTickets,
                    lastSync.LastSyncedScansCount, lastSync.LastAddedTicketsCount)
            });
        }

        // HasData is false when the service returns no syncs.
        HasData = Syncs.Count > 0;
    }

    private async void SyncScheduler_Synced(object sender, SyncResult e)
    {
        // Only scan sync results are handled; other results leave IsSyncing as it was.
        if (e is ScanSyncResult scanSyncResult)
        {
            // IsSyncing is cleared for failed syncs too, before deciding on a reload.
            IsSyncing = false;
            // A reload needs success and any change: for example ScansAdded 0, BarcodesAdded 0,
            // ScansSent 3 reloads, while all three at 0 does not.
            if (scanSyncResult.IsSuccess &&
                (scanSyncResult.ScansAdded > 0 || scanSyncResult.BarcodesAdded > 0 || scanSyncResult.ScansSent > 0))
            {
                await LoadAsync();
            }
        }
    }

    private void SyncScheduler_Syncing(object sender, EventArgs e)
    {
        IsSyncing = true;
    }

    [RelayCommand]
    private async Task GoBack()
    {
        await _mediator.Publish(new GoBackRequested(false));
    }
}
