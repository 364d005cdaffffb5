// Stand-in for the Android host: plain platform implementations of the MAUI Essentials services
// the app uses, installed through the setters the platform itself uses.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidHost;

/// <summary>The network the device is on; tests and input may switch it off and on.</summary>
public sealed class DeviceConnectivity : IConnectivity
{
    private bool _online = true;

    public IEnumerable<ConnectionProfile> ConnectionProfiles => _online ? [ConnectionProfile.WiFi] : [];

    public NetworkAccess NetworkAccess => _online ? NetworkAccess.Internet : NetworkAccess.None;

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    public bool Online
    {
        get => _online;
        set
        {
            _online = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }
}

public sealed class DeviceBattery : IBattery
{
    public double ChargeLevel { get; set; } = 0.8;
    public BatteryState State { get; set; } = BatteryState.Discharging;
    public BatteryPowerSource PowerSource { get; set; } = BatteryPowerSource.Battery;
    public EnergySaverStatus EnergySaverStatus { get; set; } = EnergySaverStatus.Off;
    private EventHandler<BatteryInfoChangedEventArgs>? _batteryInfoChanged;

    /// <summary>A new listener hears the current state at once, as Android's sticky broadcast does.</summary>
    public event EventHandler<BatteryInfoChangedEventArgs>? BatteryInfoChanged
    {
        add
        {
            _batteryInfoChanged += value;
            value?.Invoke(this, new BatteryInfoChangedEventArgs(ChargeLevel, State, PowerSource));
        }
        remove => _batteryInfoChanged -= value;
    }
    public event EventHandler<EnergySaverStatusChangedEventArgs>? EnergySaverStatusChanged;

    public void Changed()
    {
        _batteryInfoChanged?.Invoke(this, new BatteryInfoChangedEventArgs(ChargeLevel, State, PowerSource));
        EnergySaverStatusChanged?.Invoke(this, new EnergySaverStatusChangedEventArgs(EnergySaverStatus));
    }
}

public sealed class DeviceAppInfo(Version version) : IAppInfo
{
    public string PackageName => "see.accesscontrol.app";
    public string Name => "Access Control";
    public string VersionString => Version.ToString();
    public Version Version { get; set; } = version;
    public string BuildString => "1";
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    /// <summary>
    /// This does nothing in this stub, where MAUI opens the app's system settings page.
    /// </summary>
    public void ShowSettingsUI() { }
}

public sealed class DeviceDeviceInfo(string manufacturer, string model) : IDeviceInfo
{
    public string Model => model;
    public string Manufacturer => manufacturer;
    public string Name => $"{manufacturer} {model}";
    /// <summary>
    /// This stub always reports Android 14, while MAUI reads the running system's version.
    /// </summary>
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

/// <summary>Opens nothing: it keeps the addresses the app asked to open.</summary>
public sealed class DeviceLauncher : ILauncher
{
    public List<Uri> Opened { get; } = [];
    /// <summary>
    /// Every address counts as openable in this stub, while MAUI asks Android whether an app can
    /// handle it; files are never opened.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { lock (Opened) Opened.Add(uri); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) => Task.FromResult(true);
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

/// <summary>
/// The system browser: it follows the sign-in provider's redirects until one leads back to the
/// app's callback address, and hands that back.
/// </summary>
public sealed class DeviceWebAuthenticator : IWebAuthenticator
{
    private readonly HttpClient _browser = new(new HttpClientHandler { AllowAutoRedirect = false });

    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions) => AuthenticateAsync(webAuthenticatorOptions, CancellationToken.None);

    public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken cancellationToken)
    {
        var url = options.Url;
        // No browser is shown: only redirects are followed, at most ten. A page that answers
        // without a Location header ends sign-in with TaskCanceledException, where a real browser
        // would show the page to the user.
        for (var hop = 0; hop < 10; hop++)
        {
            using var response = await _browser.GetAsync(url, cancellationToken);
            var location = response.Headers.Location;
            if (location is null)
            {
                throw new TaskCanceledException($"The browser stopped at {url} ({(int)response.StatusCode})");
            }

            url = location.IsAbsoluteUri ? location : new Uri(url, location);
            if (url.Scheme == options.CallbackUrl.Scheme)
            {
                var result = new WebAuthenticatorResult(url);
                if (result.Properties.TryGetValue("error", out var error))
                {
                    throw new TaskCanceledException($"Sign-in refused: {error}");
                }

                return result;
            }
        }

        throw new TaskCanceledException("Too many redirects");
    }
}

public sealed class DeviceFileSystem(string appDataDirectory) : IFileSystem
{
    public string CacheDirectory => Path.Combine(appDataDirectory, "cache");
    public string AppDataDirectory => appDataDirectory;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

public sealed class DeviceStorage : ISecureStorage, IPreferences
{
    /// <summary>
    /// Secure storage and preferences share this one in-memory dictionary, so nothing is encrypted
    /// and every value is lost when the process ends, unlike MAUI, which keeps both on the device.
    /// </summary>
    private readonly Dictionary<string, object?> _values = new();

    public Task<string?> GetAsync(string key) { lock (_values) return Task.FromResult(_values.GetValueOrDefault(key) as string); }
    public Task SetAsync(string key, string value) { lock (_values) _values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) { lock (_values) return _values.Remove(key); }
    public void RemoveAll() { lock (_values) _values.Clear(); }
    public bool ContainsKey(string key, string? sharedName = null) { lock (_values) return _values.ContainsKey(Key(key, sharedName)); }
    public void Remove(string key, string? sharedName = null) { lock (_values) _values.Remove(Key(key, sharedName)); }
    /// <summary>
    /// The shared name is ignored here, so every value is cleared, including secure storage; MAUI
    /// clears only the named preferences.
    /// </summary>
    public void Clear(string? sharedName = null) { lock (_values) _values.Clear(); }
    public void Set<T>(string key, T value, string? sharedName = null) { lock (_values) _values[Key(key, sharedName)] = value; }
    public T Get<T>(string key, T defaultValue, string? sharedName = null) { lock (_values) return _values.TryGetValue(Key(key, sharedName), out var value) && value is T t ? t : defaultValue; }
    private static string Key(string key, string? sharedName) => $"{sharedName}/{key}";
}

/// <summary>The device's Essentials services, installed as the Android platform installs them.</summary>
public sealed class Essentials
{
    public DeviceConnectivity Connectivity { get; } = new();
    public DeviceBattery Battery { get; } = new();
    public DeviceLauncher Launcher { get; } = new();
    public DeviceAppInfo AppInfo { get; }
    public DeviceDeviceInfo DeviceInfo { get; }
    public DeviceFileSystem FileSystem { get; }
    public DeviceStorage Storage { get; } = new();
    public DeviceWebAuthenticator WebAuthenticator { get; } = new();

    public Essentials(string appDataDirectory, Version appVersion, string manufacturer, string model)
    {
        Directory.CreateDirectory(appDataDirectory);
        AppInfo = new DeviceAppInfo(appVersion);
        DeviceInfo = new DeviceDeviceInfo(manufacturer, model);
        FileSystem = new DeviceFileSystem(appDataDirectory);
    }

    public void Install(MainLoop mainLoop)
    {
        Set(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Connectivity);
        Set(typeof(Microsoft.Maui.Devices.Battery), "SetDefault", Battery);
        Set(typeof(Microsoft.Maui.ApplicationModel.AppInfo), "SetCurrent", AppInfo);
        Set(typeof(Microsoft.Maui.Devices.DeviceInfo), "SetCurrent", DeviceInfo);
        Set(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", Launcher);
        Set(typeof(Microsoft.Maui.Authentication.WebAuthenticator), "SetDefault", WebAuthenticator);
        Set(typeof(Microsoft.Maui.Storage.FileSystem), "SetCurrent", FileSystem);
        Set(typeof(Microsoft.Maui.Storage.SecureStorage), "SetDefault", Storage);
        Set(typeof(Microsoft.Maui.Storage.Preferences), "SetDefault", Storage);
        Set(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => mainLoop.IsMainThread), new Action<Action>(a => mainLoop.Dispatch(a)));
        DispatcherProvider.SetCurrent(mainLoop);
    }

    private static void Set(Type type, string setter, params object[] arguments) =>
        type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Single(m => m.Name == setter && m.GetParameters().Length == arguments.Length)
            .Invoke(null, arguments);
}
