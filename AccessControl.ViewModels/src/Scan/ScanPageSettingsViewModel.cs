/*
 * Backs the scan page's settings panel: it shows the logged-in user, the external scanner's
 * connection state, sync counts, and the current scan configuration taken from the shared scan
 * context. The constructor hooks scanner, scheduler and context events so these values update as
 * the device connects, syncs finish or the configuration is replaced. The ChangeTo methods edit
 * the current configuration in place, and only when it converts to the matching configuration
 * type. Sync figures are read from a scan sync service resolved in a new scope on each refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Infrastructure.Scanning.Zebra;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using ResourceScanningHub = AccessControl.Resources.Scanning.ScanningHub;

namespace AccessControl.ViewModels.Scan;

public partial class ScanPageSettingsViewModel : ObservableObject
{
    private readonly IExternalScannerHandler _externalScanner;
    private readonly IMediator _mediator;
    private readonly IScanContext _scanContext;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IUserProvider _userProvider;
    [ObservableProperty] private bool _isOpen;

    [ObservableProperty] private string _username;

    [ObservableProperty] private bool _isDeviceConnected;
    [ObservableProperty] private string _externalDeviceName;

    [ObservableProperty] private string _unsyncedCount;
    [ObservableProperty] public string _lastSyncUploaded;
    [ObservableProperty] private string _lastSyncDownloaded;
    [ObservableProperty] private string _lastSentScansCount;

    public ScanPageSettingsViewModel(ISyncScheduler syncScheduler, IMediator mediator, IScanContext scanContext,
        SyncPanelViewModel syncSettings, IUserProvider userProvider, IExternalScannerHandler externalScanner,
        IServiceScopeFactory serviceScopeFactory)
    {
        SyncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        SyncSettings = syncSettings ?? throw new ArgumentNullException(nameof(syncSettings));
        _externalScanner = externalScanner ?? throw new ArgumentNullException(nameof(externalScanner));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
        // Keeps IsDeviceConnected and ExternalDeviceName in step with the scanner; the next call
        // sets their starting values before any event arrives.
        _externalScanner.ConnectedChanged += ExternalScanner_OnConnectedChanged;
        SetExternalDeviceConnection();
        _scanContext = scanContext;
        // Starts loading the sync figures without waiting, so the constructor returns before they
        // are filled in.
        GetLastSyncInfoAsync();
        // Reloads the sync figures after every completed sync, so the counts shown match the
        // latest stored sync.
        SyncScheduler.Synced += async (o, e) => await GetLastSyncInfoAsync();
        // Forwards a replaced configuration in the context as a change of this view model's
        // ScanConfiguration, which only passes the context value through.
        scanContext.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(ScanConfiguration))
            {
                OnPropertyChanged(nameof(ScanConfiguration));
            }
        };
    }

    public ScanConfiguration ScanConfiguration => _scanContext.ScanConfiguration;

    public SyncPanelViewModel SyncSettings { get; private set; }
    public ISyncScheduler SyncScheduler { get; }

    [RelayCommand]
    private async void ShowSyncHistory()
    {
        await _mediator.Publish(new SyncHistoryRequested());
    }

    [RelayCommand]
    private void RestartExternalScanner()
    {
        // Starts reading only when the scanner is not connected; a connected scanner is left as it
        // is.
        if (!_externalScanner.IsConnected)
        {
            _externalScanner.StartReading();
        }
    }

    [RelayCommand]
    private void ResetExternalScanner()
    {
        // Stops a connected scanner first, so reading is always started from a stopped state.
        if (_externalScanner.IsConnected)
        {
            _externalScanner.StopReading();
        }
        _externalScanner.StartReading();
    }

    [RelayCommand]
    private void Close()
    {
        IsOpen = false;
    }

    /// <summary>
    /// Reads the name again from the provider and raises a ScanConfiguration change, so bindings
    /// pick up the user and configuration current at that moment; ReInitialize does the same.
    /// </summary>
    public void Initialize()
    {
        Username = _userProvider.LoggedInUser.Name;
        OnPropertyChanged(nameof(ScanConfiguration));
    }

    public void ReInitialize()
    {
        Username = _userProvider.LoggedInUser.Name;
        OnPropertyChanged(nameof(ScanConfiguration));
    }

    public void ChangeToEvents(IReadOnlyCollection<Event> events)
    {
        // Applies only when the current configuration converts to an event configuration;
        // otherwise the call changes nothing.
        if (ScanConfiguration.TryConvert<EventScanConfiguration>(out var conf))
        {
            conf.Events = events;
        }
    }

    public void ChangeToArea(Area area)
    {
        if (ScanConfiguration.TryConvert<AreaScanConfiguration>(out var conf))
        {
            conf.Area = area;
        }
    }

    public void ChangeToEntrance(Entrance entrance)
    {
        // The entrance is set on an area configuration, the same type ChangeToArea uses.
        if (ScanConfiguration.TryConvert<AreaScanConfiguration>(out var conf))
        {
            conf.Entrance = entrance;
        }
    }

    public void ChangeToSelectedScanMode(DorvoTia.Scanning.Models.ScanMode scanMode)
    {
        // If pass-out is not allowed and PassOut is requested, this forces PassIn and
        // ignores the requested mode. For example, requesting PassOut leaves PassIn set.
        if (ScanConfiguration?.IsPassOutAvailable == false &&
            scanMode == DorvoTia.Scanning.Models.ScanMode.PassOut)
        {
            ScanConfiguration.ScanMode = DorvoTia.Scanning.Models.ScanMode.PassIn;
            return;
        }

        // Reached in every other case, so a PassOut request is kept when IsPassOutAvailable is not
        // false.
        ScanConfiguration.ScanMode = scanMode;
    }

    private async Task GetLastSyncInfoAsync()
    {
        // Each call creates its own scope, so the sync service is resolved fresh and disposed when
        // the method ends.
        using var scope = _serviceScopeFactory.CreateScope();
        var scanSyncService = scope.ServiceProvider.GetRequiredService<IScanSyncService>();
        var sync = await scanSyncService.GetLastSyncInfoAsync();
        if (sync != null)
        {
            // For example, with LastSentScansCount 5, the upload format string receives 5; the
            // download string receives the synced scan count and the added ticket count.
            LastSyncUploaded = string.Format(ResourceScanningHub.ScanSyncInfo_NumScans, sync.LastSentScansCount);
            LastSyncDownloaded = string.Format(ResourceScanningHub.ScanSyncInfo_NumScansAndTickets,
                sync.LastSyncedScansCount, sync.LastAddedTicketsCount);
        }
        else
        {
            // With no stored sync, both texts are cleared rather than left from an earlier call.
            LastSyncUploaded = string.Empty;
            LastSyncDownloaded = string.Empty;
        }

        // The unsynced count is read and shown whether or not a last sync exists.
        var unsyncedCount = await scanSyncService.GetCurrentlyUnsyncedScansAsync();
        UnsyncedCount = string.Format(ResourceScanningHub.ScanSyncInfo_NumScans, unsyncedCount);
    }

    private void SetExternalDeviceConnection()
    {
        IsDeviceConnected = _externalScanner.IsConnected;
        ExternalDeviceName = _externalScanner.DisplayName;
    }

    private void ExternalScanner_OnConnectedChanged(object sender, bool isConnected)
    {
        SetExternalDeviceConnection();
    }
}
