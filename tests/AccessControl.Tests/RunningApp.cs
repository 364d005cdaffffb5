using AccessControl.Data.Access.DatabaseContext;
using AccessControlApi;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AccessControl.Tests;

/// <summary>
/// The server stand-in on loopback and the app on the host stand-in, started as the README starts
/// them; the app is built through MauiProgram.CreateMauiApp by MainApplication.
/// </summary>
public sealed class RunningApp : IDisposable
{
    private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), $"ac-device-{Guid.NewGuid():N}");

    private RunningApp(Seed seed, DeviceOptions options)
    {
        Server = ApiServer.Build(["--Urls", "http://127.0.0.1:5080"], seed);
        Server.StartAsync().GetAwaiter().GetResult();
        options.DataDirectory = _dataDirectory;
        Options = options;
        Device = HostDevice.Start(options);
    }

    public WebApplication Server { get; }
    public DeviceOptions Options { get; }
    public HostDevice Device { get; private set; }
    public Store Store => Server.Services.GetRequiredService<Store>();
    public SignInProvider SignIn => Server.Services.GetRequiredService<SignInProvider>();
    public string Route => Device.Main.Invoke(() => Device.Shell.CurrentState.Location.ToString());

    public static RunningApp Start(Action<Seed>? changeSeed = null, DeviceOptions? options = null)
    {
        var seed = Seed.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        changeSeed?.Invoke(seed);
        return new RunningApp(seed, options ?? new DeviceOptions());
    }

    public static RunningApp SignedIn(Action<Seed>? changeSeed = null, DeviceOptions? options = null)
    {
        var app = Start(changeSeed, options);
        app.Device.Tap("Sign In");
        app.WaitFor(() => app.Route == "//DownloadItemSelection");
        return app;
    }

    /// <summary>Turns the device off and on again, keeping its data.</summary>
    public void Restart()
    {
        Device.Stop();
        Device = HostDevice.Start(Options);
    }

    public T Get<T>() where T : notnull => Device.Services.GetRequiredService<T>();

    public T Page<T>() where T : Page => Device.CurrentPage as T ?? throw new Xunit.Sdk.XunitException($"Shown: {Device.CurrentPage?.GetType().Name} at {Route}");

    public TViewModel ViewModel<TViewModel>() => (TViewModel)Device.Main.Invoke(() => Device.CurrentPage!.BindingContext);

    public AppDbContext Database() => Get<AppDbContext>();

    public void WaitFor(Func<bool> condition, int seconds = 20)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
            {
                throw new TimeoutException($"Still at {Route}:{Environment.NewLine}{Screen()}");
            }

            Thread.Sleep(200);
            Device.Realize();
        }
    }

    public string Screen() => AndroidHost.Screen.Render(Device);

    public void Dispose()
    {
        Device.Stop();
        Server.StopAsync().GetAwaiter().GetResult();
        SqliteConnection.ClearAllPools();
        try { Directory.Delete(_dataDirectory, true); } catch (IOException) { }
    }
}
