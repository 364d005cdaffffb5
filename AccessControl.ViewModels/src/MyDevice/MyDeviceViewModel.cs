/*
 * Backs a device settings page. Initialization loads the logged-in user, connectivity state,
 * device identifier, stored device name, user configuration and last sync record into observable
 * properties, in that order. While the page is active it follows connectivity changes through an
 * event subscription added on activate and removed on deactivate. On deactivate it writes the
 * edited sync rates, barcode length, camera, NFC and theme settings back through the user
 * configuration service, and restarts the sync scheduler if that succeeds. Device name and
 * language are handled separately: the name through a save command that updates both the local
 * store and the server, and the language as soon as it is picked.
 */
using AccessControl.Core.Providers;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentResults;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using User = AccessControl.Models.User;

namespace AccessControl.ViewModels.MyDevice;

public partial class MyDeviceViewModel : PageViewModel<Empty>
{
    private readonly IConnectivity _connectivity;
    private readonly IDeviceService _deviceService;
    private readonly ILanguageService _languageService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IScanSyncService _scanSyncService;
    private readonly IMediator _mediator;
    private readonly ISyncScheduler _syncScheduler;
    private readonly IUserProvider _userProvider;
    private readonly IDeviceInfoProvider _deviceIdProvider;
    private readonly IThemeManager _themeManager;

    [ObservableProperty]
    string _deviceId;

    [ObservableProperty]
    string _deviceFriendlyName;

    [ObservableProperty]
    string _dorvoTiaDeviceNo;

    [ObservableProperty]
    ApplicationTheme _selectedApplicationTheme;

    [ObservableProperty]
    Language _selectedLanguage;

    [ObservableProperty]
    int _selectedRemoteSyncRate;

    [ObservableProperty]
    int _selectedEventConfigurationSyncRate;

    [ObservableProperty]
    int _maxBarcodeCharacters;

    [ObservableProperty]
    bool _useFrontCamera;

    [ObservableProperty]
    bool _useNfc;

    [ObservableProperty]
    bool _isOnline;

    [ObservableProperty]
    User _user;

    /// <summary>
    /// Changes to LastSync also raise PropertyChanged for HasLastSyncInfo, so bindings to that
    /// computed flag refresh when the sync record loads.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(HasLastSyncInfo))]
    [ObservableProperty]
    AccessControl.Data.Model.Sync _lastSync;

    public bool HasLastSyncInfo => _lastSync != null;

    [ObservableProperty]
    bool _isSavingDeviceName;

    /// <summary>
    /// Yields the values 1 through 50 inclusive; the constructor copies them into
    /// MaxBarcodeCharacterList, which offers them as the selectable barcode lengths.
    /// </summary>
    readonly IEnumerable<int> _defaultMaxBarcodeCharacterList = Enumerable.Range(1, 50);

    public ReadOnlyObservableCollection<int> MaxBarcodeCharacterList { get; }

    public MyDeviceViewModel(IConnectivity connectivity,
                             IDeviceService deviceService,
                             ILanguageService languageService,
                             IUserConfigurationService userConfigurationService,
                             IScanSyncService scanSyncService,
                             IPopupManager popupManager,
                             IMediator mediator,
                             ISyncScheduler syncScheduler,
                             IUserProvider userProvider,
                             IDeviceInfoProvider deviceIdProvider,
                             IThemeManager themeManager,
                             ILogger<MyDeviceViewModel> logger) : base(popupManager, logger)
    {
        // Each injected service is null-checked here, so a missing dependency fails at
        // construction rather than later during initialize, save or deactivate.
        _connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
        _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
        _languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
        _scanSyncService = scanSyncService ?? throw new ArgumentNullException(nameof(scanSyncService));
        _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
        _deviceIdProvider = deviceIdProvider ?? throw new ArgumentNullException(nameof(deviceIdProvider));
        _themeManager = themeManager ?? throw new ArgumentNullException(nameof(themeManager));

        MaxBarcodeCharacterList = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(_defaultMaxBarcodeCharacterList));
    }

    protected override bool CanReInitialize => true;

    protected override async Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        // User is assigned first because RefreshDeviceName and InitUserConfiguration both read
        // _user.Id.
        User = _userProvider.LoggedInUser;

        IsOnline = _connectivity.IsOnline;

        DeviceId = _deviceIdProvider.GetDeviceIdentifier();

        await RefreshDeviceName(cancellationToken);

        await InitUserConfiguration();

        await GetLastSyncInfoAsync();
    }

    protected override void HandleActivate()
    {
        base.HandleActivate();

        _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
    }

    protected override async void HandleDeactive()
    {
        _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

        // languageCode is passed as null because the language is stored immediately in
        // SetLanguage; the other values are the fields as edited on the page.
        var updateResult = await _userConfigurationService.UpdateUserConfigurationAsync(
            _user.Id,
            languageCode: null,
            remoteSyncRate: _selectedRemoteSyncRate,
            eventConfigurationSyncRate: _selectedEventConfigurationSyncRate,
            maxBarcodeCharacters: _maxBarcodeCharacters,
            useFrontCamera: _useFrontCamera,
            useNfc: _useNfc,
            applicationTheme: _selectedApplicationTheme
        );

        if (updateResult.IsSuccess)
        {
            // The scheduler is restarted only after the new sync rates have been stored
            // successfully.
            _syncScheduler.Restart();
        }
        else
        {
            await HandleErrorResultAsync(updateResult.ToResult());
        }

        // The base deactivation runs only after the awaited update and any error handling have
        // finished.
        base.HandleDeactive();
    }

    async Task RefreshDeviceName(CancellationToken cancellationToken = default)
    {
        if (_user is null)
        {
            // With no logged-in user there is nothing to look up, and the name fields keep their
            // previous values.
            return;
        }

        var device = await _deviceService.GetDeviceByUserAsync(_user.Id, cancellationToken);

        if (device is not null)
        {
            // When no device is stored for the user, this block is skipped and the fields stay
            // unchanged.
            DeviceFriendlyName = device.Name;
            DorvoTiaDeviceNo = device.DorvoTiaDeviceNo;
        }
    }

    [RelayCommand]
    async Task SaveDeviceChanges()
    {
        IsSavingDeviceName = true;

        // Null page fields become empty strings, so the saved record never holds a null name or
        // number.
        var device = new Device
        {
            UserId = _user.Id,
            Name = _deviceFriendlyName ?? string.Empty,
            DorvoTiaDeviceNo = _dorvoTiaDeviceNo ?? string.Empty
        };

        var loggedInUser = _userProvider.LoggedInUser;

        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(loggedInUser.Id);

        // The server id comes from the user configuration's AssignedDeviceId, not from the
        // DeviceId property shown on the page.
        var deviceId = userConfiguration.AssignedDeviceId;

        var saveResult = await _deviceService.SaveDeviceAsync(device, overrideIfAlreadyExists: true);

        // The server update runs whether or not the local save succeeded. If the save failed,
        // ValueOrDefault is null, so null name and number values are passed.
        var updateResult = await _deviceService.UpdateDeviceInfoOnServer(deviceId, deviceName: saveResult.ValueOrDefault?.Name, dorvoTiaDeviceNo: saveResult.ValueOrDefault?.DorvoTiaDeviceNo);

        // The two results are merged so that a single error-handling call reports failures from
        // either step.
        if (saveResult.IsSuccess == false || updateResult.IsSuccess == false)
        {
            await HandleErrorResultAsync(Result.Merge(saveResult.ToResult(), updateResult));
        }

        // The busy flag is cleared after any error handling has completed.
        IsSavingDeviceName = false;
    }

    public async Task SetLanguage(Language language)
    {
        // This writes the backing field directly, so no PropertyChanged is raised for
        // SelectedLanguage.
        _selectedLanguage = language;

        var updateResult = await _userConfigurationService.UpdateUserConfigurationAsync(_user.Id, _selectedLanguage.Code);

        if (updateResult.IsSuccess == false)
        {
            await HandleErrorResultAsync(updateResult.ToResult());
        }

        // The locale is applied even when saving the choice failed, so the displayed language
        // changes for this session regardless.
        _languageService.SetLocale(language.Code);
    }

    [RelayCommand]
    async Task ChangeLanguageAsync()
    {
        // Only publishes a LanguageSelectionViewRequested notification through MediatR; this
        // method changes no state.
        await _mediator.Publish(new LanguageSelectionViewRequested());
    }

    void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Keeps IsOnline current only while subscribed, between HandleActivate and HandleDeactive.
        IsOnline = e.IsOnline;
    }

    public void SetApplicationTheme(ApplicationTheme newSelectedApplicationTheme)
    {
        // Only applies the theme; SelectedApplicationTheme is not changed here, so deactivate
        // persists whatever that property holds.
        _themeManager.SetApplicationTheme(newSelectedApplicationTheme);
    }

    /// <summary>
    /// Re-evaluated on every read by asking the device info provider.
    /// </summary>
    public bool CanToggleNfc => _deviceIdProvider.CanUseNfc();

    async Task InitUserConfiguration()
    {
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(_user.Id);

        // Falls back to the default language when the stored code matches none of the available
        // languages, including when it is null.
        SelectedLanguage = _languageService.GetLanguages()
                                           .Where(l => l.Code == userConfiguration.LanguageCode)
                                           .FirstOrDefault() ?? _languageService.GetDefaultLanguage();

        // These nullable settings are read with .Value, which requires each of them to have a
        // value; only the theme has a fallback, Light.
        MaxBarcodeCharacters = userConfiguration.MaxBarcodeCharacters.Value;

        UseFrontCamera = userConfiguration.UseFrontCamera.Value;

        SelectedApplicationTheme = userConfiguration.ApplicationTheme ?? ApplicationTheme.Light;

        SelectedRemoteSyncRate = userConfiguration.RemoteSyncRate.Value;

        SelectedEventConfigurationSyncRate = userConfiguration.EventConfigurationSyncRate.Value;

        UseNfc = userConfiguration.UseNfc.Value;
    }

    async Task GetLastSyncInfoAsync()
    {
        var sync = await _scanSyncService.GetLastSyncInfoAsync();
        // The result may be null, in which case HasLastSyncInfo reports false.
        LastSync = sync;
    }
}
