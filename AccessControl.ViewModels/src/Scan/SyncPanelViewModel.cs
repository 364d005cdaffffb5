/*
 * Backs a sync status panel by mirroring the sync scheduler's Syncing and Synced events and
 * connectivity changes into observable properties. It also offers a command that starts an
 * immediate sync. The constructor wires these handlers, seeds the connection status and starts
 * loading the last stored sync date without awaiting it. Dispose detaches the connectivity
 * handler.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels.Scan;

public partial class SyncPanelViewModel : ObservableObject
{
    private readonly IConnectivity _connectivity;
    private readonly IScanSyncService _scanSyncService;

    public SyncPanelViewModel(ISyncScheduler syncScheduler, IScanSyncService scanSyncService, IConnectivity connectivity)
    {
        _connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
        _scanSyncService = scanSyncService ?? throw new ArgumentNullException(nameof(scanSyncService));

        SyncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        SyncScheduler.Syncing += (o, e) => IsSyncing = true;
        SyncScheduler.Synced += (o, e) =>
        {
            // Synced arguments that are not a ScanSyncResult are ignored, so IsSyncing stays true
            // after them.
            if (e is ScanSyncResult result)
            {
                IsSyncing = false;
                LastSyncSuccess = result.IsSuccess;
                LastSyncDate = result.Timestamp.ToLocalTime();

                if (result.IsSuccess)
                {
                    // A successful result is expected to carry a NewSyncId; after a failure
                    // CurrentSyncId keeps its previous value.
                    CurrentSyncId = result.NewSyncId!.Value;
                }
            }
        };

        _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        // Sets the backing field directly, so no change notification is raised for the starting
        // value.
        _connectionStatus = _connectivity.ConnectivityType;

        // Not awaited, so LastSyncDate may change after construction returns.
        LoadInitialAsync();
    }

    public ISyncScheduler SyncScheduler { get; }

    /// <summary>
    /// Makes Sync command calls do nothing while an immediate sync started by this panel is still
    /// running.
    /// </summary>
    private bool _isSyncImmediatelyRunning;

    [RelayCommand]
    private Task Sync()
    {
        if (_isSyncImmediatelyRunning)
        {
            return Task.CompletedTask;
        }

        _isSyncImmediatelyRunning = true;

        // StartNew with an async lambda returns a nested task that is not kept. The command
        // therefore completes at once, and the sync runs on.
        Task.Factory.StartNew(async () =>
        {
            try
            {
                await SyncScheduler.SyncImmediately();
            }
            finally
            {
                // Clearing the flag in finally lets later Sync calls run even if SyncImmediately
                // throws.
                _isSyncImmediatelyRunning = false;
            }
        });

        return Task.CompletedTask;
    }

    private async Task LoadInitialAsync()
    {
        var lastSync = await _scanSyncService.GetLastSyncInfoAsync();
        // With no stored sync, LastSyncDate stays null.
        if (lastSync != null)
        {
            LastSyncDate = lastSync.SyncDate.ToLocalTime();
        }
    }

    private void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        ConnectionStatus = _connectivity.ConnectivityType;
    }

    #region Properties

    [ObservableProperty] private ConnectivityType _connectionStatus;
    /// <summary>
    /// Starts true, so before any sync finishes the panel reports success rather than failure.
    /// </summary>
    [ObservableProperty] private bool _lastSyncSuccess = true;
    [ObservableProperty] private bool _isSyncing;
    [ObservableProperty] private DateTime? _lastSyncDate;
    [ObservableProperty] private long _currentSyncId;

    #endregion Properties

    #region IDisposable

    private bool _disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // The handler is removed only on the disposing path; repeated Dispose calls do
                // nothing after the first.
                _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion IDisposable
}
