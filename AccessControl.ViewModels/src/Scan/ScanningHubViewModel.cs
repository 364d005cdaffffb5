/*
 * Drives the scanning hub page by routing each scanned value either to an order lookup or through
 * the barcode read throttler into a mediator scan request. Its commands publish mediator
 * notifications that open the area, entrance, event, scan-mode and lock selectors. Initialization
 * prepares the scan settings, the device name and the throttler callback. Each activation reloads
 * user settings and the scan configuration, refreshes dependent properties and command states, and
 * subscribes to sync completion. Deactivation unsubscribes and marks the camera unavailable.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AccesControl.Core.Services.Interfaces;
using AccessControl.Core.Options;
using AccessControl.Core.Services;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Models;
using AccessControl.Resources.Scanning;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Notifications.EventManagement;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Requests;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentResults;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Scan;

public sealed partial class ScanningHubViewModel : PageViewModel<Empty>
{
    private readonly IOptions<ScanOptions> _options;
    private readonly IBarcodeService _barcodeService;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IMediator _mediator;
    private readonly IBarcodeReadThrottler _barcodeReadThrottler;
    private readonly IDeviceService _deviceService;
    private readonly ISyncScheduler _syncScheduler;
    private readonly IScanContext _scanContext;

    #region Properties
    /// <summary>
    /// Truncation limit for barcodes passed on by the throttler; InitUserSettings assigns it on
    /// every activation, using int.MaxValue when the user has no configuration so nothing is cut.
    /// </summary>
    private int _maxBarcodeCharacters;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCameraActive))]
    private bool _useCameraScanner;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCameraActive))]
    private bool _isCameraAvailable;

    [ObservableProperty]
    private bool _useFrontCamera;

    [ObservableProperty]
    private bool _useNfc;

    /// <summary>
    /// Changing DeviceName also raises change notifications for ShowDeviceName and
    /// DeviceNameRowHeight, which are both derived from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDeviceName))]
    [NotifyPropertyChangedFor(nameof(DeviceNameRowHeight))]
    private string? _deviceName;

    /// <summary>
    /// Toggling the lock re-evaluates can-execute for the area, entrance and scan-type commands;
    /// ChangeEventsCommand is not listed here and is refreshed explicitly during activation.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangeAreaCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeEntranceCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeScanTypeCommand))]
    private bool _scanModeLocked;

    [ObservableProperty]
    private string? _tagData;

    public bool ShowDeviceName => !string.IsNullOrEmpty(_deviceName);

    /// <summary>
    /// The device name row collapses to zero height when there is no name and is 40 otherwise.
    /// </summary>
    public int DeviceNameRowHeight => ShowDeviceName ? 40 : 0;

    /// <summary>
    /// True only when the user chose the camera scanner and the page has marked the camera
    /// available, which happens on activate and is undone on deactivate.
    /// </summary>
    public bool IsCameraActive => _useCameraScanner && _isCameraAvailable;

    public bool ShowSubTiltle => !string.IsNullOrEmpty(SubTiltle);

    /// <summary>
    /// Holds the area configuration name only when the current scan configuration converts to
    /// AreaScanConfiguration, and empty text otherwise, so ShowSubTiltle is false. It is not an
    /// observable property, so change notifications are raised by hand after every configuration
    /// reload.
    /// </summary>
    public string SubTiltle
    {
        get
        {
            return ScanSettings.ScanConfiguration.TryConvert<AreaScanConfiguration>(out var config)
                ? config.AreaConfigurationName
                : string.Empty;
        }
    }

    public ScanPageSettingsViewModel ScanSettings { get; }
    #endregion

    #region Constructor
    public ScanningHubViewModel(IPopupManager popupManager, IOptions<ScanOptions> options,
        IBarcodeService barcodeService, IAppSettingsService appSettingsService,
        IUserConfigurationService userConfigurationService, ScanPageSettingsViewModel scanSettings,
        IMediator mediator, IBarcodeReadThrottler barcodeReadThrottler, IDeviceService deviceService,
        ILogger<ScanningHubViewModel> logger, ISyncScheduler syncScheduler, IScanContext scanContext)
        : base(popupManager, logger)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        _appSettingsService = appSettingsService ?? throw new ArgumentNullException(nameof(appSettingsService));
        _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _barcodeReadThrottler = barcodeReadThrottler ?? throw new ArgumentNullException(nameof(barcodeReadThrottler));
        _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
        _syncScheduler = syncScheduler;
        _scanContext =  scanContext ?? throw new ArgumentNullException(nameof(scanContext));
        ScanSettings = scanSettings ?? throw new ArgumentNullException(nameof(scanSettings));
    }
    #endregion

    #region Lifecyle
    /// <summary>
    /// Runs setup before the page is used: scan settings, the device name, the throttler callback,
    /// and then a reload of the scan configuration followed by change notifications for the values
    /// that depend on it.
    /// </summary>
    protected override async Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        ScanSettings.Initialize();

        await SetupDeviceName(cancellationToken);

        var user = await _appSettingsService.GetUserAsync(cancellationToken);
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(user.Id, cancellationToken);

        // Barcodes this view model hands to the throttler through BarcodeScanned(this, value) come
        // back to this callback, which truncates them to the user's limit and sends them as a scan
        // request.
        _barcodeReadThrottler.Initialize(this, async barcode =>
        {
            var newBarcode = ApplyMaxBarcodeCharactersOption(barcode);

            await PerformScanAsync(newBarcode);
        });

        // The flag is set before the reload so that the reload sees it.
        ScanSettings.ScanConfiguration.IsSelectionFromUserConfiguration = true;
        await ScanSettings.ScanConfiguration.ReloadAsync(false);

        OnPropertyChanged(nameof(ScanSettings.ScanConfiguration));

        OnPropertyChanged(nameof(SubTiltle));
        OnPropertyChanged(nameof(ShowSubTiltle));
    }

    /// <summary>
    /// Declared async void, so the caller does not wait; base.HandleActivate runs only after the
    /// awaited reloads above it complete.
    /// </summary>
    protected override async void HandleActivate()
    {
        // User settings are loaded first so that ScanModeLocked is current when command
        // can-execute states are refreshed below.
        await InitUserSettings();

        await ScanSettings.ScanConfiguration.ReloadAsync(false);

        OnPropertyChanged(nameof(ScanSettings.ScanConfiguration));
        OnPropertyChanged(nameof(SubTiltle));
        OnPropertyChanged(nameof(ShowSubTiltle));

        ScanSettings.ReInitialize();

        IsCameraAvailable = true;

        // Not awaited: activation continues, and DeviceName is assigned whenever the device lookup
        // completes.
        SetupDeviceName();
        ChangeAreaCommand.NotifyCanExecuteChanged();
        ChangeEntranceCommand.NotifyCanExecuteChanged();
        ChangeEventsCommand.NotifyCanExecuteChanged();

        // Each activation adds one handler and HandleDeactive removes it, which keeps the
        // subscription count balanced.
        _syncScheduler.Synced += SyncScheduler_Synced;

        base.HandleActivate();
    }

    protected override void HandleDeactive()
    {
        base.HandleDeactive();

        _syncScheduler.Synced -= SyncScheduler_Synced;
        IsCameraAvailable = false;
    }
    #endregion

    #region Command Logic
    [RelayCommand]
    private void OpenSettings()
    {
        ScanSettings.IsOpen = true;
    }

    public bool CanChangeScanType => !ScanModeLocked;
    [RelayCommand(CanExecute = nameof(CanChangeScanType))]
    private async Task ChangeScanType()
    {
        await _mediator.Publish(new ScanModeSelectionViewRequested(
            ScanSettings.ScanConfiguration.ScanMode,
            ScanSettings.ScanConfiguration.IsPassOutAvailable
        ));
    }

    [RelayCommand]
    private async Task ProcessScanAsync(string value)
    {
        // When a barcode override is configured, it replaces every incoming value, whatever was
        // scanned.
        if (_options.Value.BarcodeOverride != null)
        {
            value = _options.Value.BarcodeOverride;
        }

        // View-order mode bypasses the throttler and the truncation; every other mode goes through
        // the throttler, which calls back into PerformScanAsync.
        if (ScanSettings.ScanConfiguration.ScanMode == ScanMode.ViewOrder)
        {
            await PerformViewOrderAsync(value);
        }
        else
        {
            _barcodeReadThrottler.BarcodeScanned(this, value);
        }
    }

    [RelayCommand]
    private async Task ToggleCamera()
    {
        UseCameraScanner = !UseCameraScanner;
    }

    public bool CanChangeEvents => !ScanModeLocked && ScanSettings.ScanConfiguration.CanConvert<EventScanConfiguration>();
    [RelayCommand(CanExecute = nameof(CanChangeEvents))]
    private async Task ChangeEventsAsync()
    {
        if (ScanSettings.ScanConfiguration.TryConvert<EventScanConfiguration>(out var config))
        {
            await _mediator.Publish(new EventSelectorViewRequested(config.Events?.Select(e => e.Id)));
        }
    }

    public bool CanChangeArea => !ScanModeLocked && ScanSettings.ScanConfiguration.CanConvert<AreaScanConfiguration>();
    [RelayCommand(CanExecute = nameof(CanChangeArea))]
    private async Task ChangeAreaAsync()
    {
        if (ScanSettings.ScanConfiguration.TryConvert<AreaScanConfiguration>(out var config))
        {
            await _mediator.Publish(new AreaSelectionViewRequested(config.AreaId));
        }
    }

    /// <summary>
    /// Changing the entrance requires an area configuration that already has an AreaId, because an
    /// entrance is chosen within an area.
    /// </summary>
    public bool CanChangeEntrance => !ScanModeLocked && ScanSettings.ScanConfiguration.TryConvert<AreaScanConfiguration>(out var config) && config.AreaId.HasValue;
    [RelayCommand(CanExecute = nameof(CanChangeEntrance))]
    private async Task ChangeEntranceAsync()
    {
        if (ScanSettings.ScanConfiguration.TryConvert<AreaScanConfiguration>(out var config))
        {
            // GetValueOrDefault would give 0 for a missing AreaId; CanChangeEntrance normally
            // blocks that case.
            await _mediator.Publish(new EntranceSelectionViewRequested(config.AreaId.GetValueOrDefault(), config.EntranceId));
        }
    }

    [RelayCommand]
    private async Task ToggleScanModeLockAsync()
    {
        await _mediator.Publish(new LockPopupRequested());
    }
    #endregion

    #region Private Methods
    private async Task SetupDeviceName(CancellationToken cancellationToken = default)
    {
        var device = await _deviceService.GetCurrentDevice(cancellationToken);

        DeviceName = device?.Name;
    }

    /// <summary>
    /// Blank values and values shorter than the limit are returned as they are. Example with a
    /// limit of 10: "ABCDEFGHIJKL" (12 chars) becomes "ABCDEFGHIJ", and a 10-character value is cut
    /// to itself.
    /// </summary>
    private string ApplyMaxBarcodeCharactersOption(string value)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Length < _maxBarcodeCharacters)
        {
            return value;
        }

        return value.Substring(0, _maxBarcodeCharacters);
    }

    private async Task PerformScanAsync(string barcode)
    {
        // A null result counts as a failed scan, but the error is shown only in PassIn and PassOut
        // modes; other modes stay silent.
        var result = await _mediator.Send(new BarcodeScanRequested(barcode, ScanSettings.ScanConfiguration));

        if (result == null)
        {
            if (ScanSettings.ScanConfiguration.ScanMode == ScanMode.PassIn
               || ScanSettings.ScanConfiguration.ScanMode == ScanMode.PassOut)
            {

                await HandleErrorResultAsync(Result.Fail(Resources.Scanning.OrderDetails.Scan_Error));
            }
        }
    }

    /// <summary>
    /// Looks up the scanned text: with no matches it shows an alert, with exactly one match it
    /// opens that barcode's order details for its event, and with several it starts a customer
    /// order search on the raw text.
    /// </summary>
    private async Task PerformViewOrderAsync(string barcode)
    {
        var barcodes = await _barcodeService.GetBarcodesAsync(barcode);

        if (barcodes?.Count() > 0)
        {
            if (barcodes?.Count() == 1)
            {
                var scanBarcode = barcodes.First();

                await _mediator.Publish(new OrderDetailsRequested(scanBarcode.EventId, barcode));
            }
            else
            {
                await _mediator.Publish(new CustomerOrderSearchRequested(barcode));
            }
        }
        else
        {
            await PopupManager.AlertAsync(ScanningHub.Scan_ViewOrder_Fail_Title, ScanningHub.Scan_ViewOrder_Fail_Message);
        }
    }

    private async Task InitUserSettings()
    {
        var user = await _appSettingsService.GetUserAsync();
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(user.Id);

        // Null-conditional access with defaults means a missing configuration leaves every option
        // off and the length unlimited.
        this._maxBarcodeCharacters = userConfiguration?.MaxBarcodeCharacters ?? int.MaxValue;
        this.UseFrontCamera = userConfiguration?.UseFrontCamera ?? false;
        this.ScanModeLocked = userConfiguration?.ScanModeLocked ?? false;
        this.UseNfc = userConfiguration?.UseNfc ?? false;
    }

    /// <summary>
    /// Only event configuration sync results trigger a reload of the scan configuration and a
    /// refresh of the subtitle; other sync results are ignored.
    /// </summary>
    private async void SyncScheduler_Synced(object sender, SyncResult e)
    {
        if (e is EventConfigurationSyncResult eventConfigurationSyncResult)
        {
            await ScanSettings.ScanConfiguration.ReloadAsync(false);

            OnPropertyChanged(nameof(SubTiltle));
            OnPropertyChanged(nameof(ShowSubTiltle));
        }
    }
    #endregion

    /// <summary>
    /// Called by the generated TagData setter. A non-empty tag with NFC disabled raises an alert
    /// that is not awaited. With NFC enabled, the tag is fed to the throttler like a barcode, but
    /// only while the scan context reports the scanning section.
    /// </summary>
    partial void OnTagDataChanged(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            if (UseNfc == false)
            {
                PopupManager.AlertAsync(ScanningHub.Label_RFID_Scanning, ScanningHub.Label_RFID_Disabled_Message);
            }
            else if (!string.IsNullOrEmpty(value) && _scanContext.IsScanningSection)
            {
                _barcodeReadThrottler.BarcodeScanned(this, value);
            }
        }

        // Clearing the tag lets the same tag value trigger a change again on the next read; the
        // null assignment re-enters this method and does nothing.
        TagData = null;
    }
}
