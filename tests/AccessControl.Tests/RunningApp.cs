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
    /// <summary>
    /// This is a fresh directory per instance, so two tests never share device data, while Restart
    /// reuses it so the data survives.
    /// </summary>
    private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), $"ac-device-{Guid.NewGuid():N}");

    private RunningApp(Seed seed, DeviceOptions options)
    {
        Server = ApiServer.Build(["--Urls", "http://127.0.0.1:5080"], seed);
        Server.StartAsync().GetAwaiter().GetResult();
        options.DataDirectory = _dataDirectory;
        Options = options;
        try
        {
            // If the device cannot start, the server is stopped before the exception goes on;
            // otherwise port 5080 would stay bound for the next test.
            Device = HostDevice.Start(options);
        }
        catch
        {
            Server.StopAsync().GetAwaiter().GetResult();
            throw;
        }
    }

    public WebApplication Server { get; }
    public DeviceOptions Options { get; }
    /// <summary>
    /// This has a private setter because Restart replaces the device with a new one.
    /// </summary>
    public HostDevice Device { get; private set; }
    public Store Store => Server.Services.GetRequiredService<Store>();
    public SignInProvider SignIn => Server.Services.GetRequiredService<SignInProvider>();
    /// <summary>
    /// This is read on the main thread; the shell location gives values such as "//Login" or
    /// "//Scan/Scanning".
    /// </summary>
    public string Route => Device.Main.Invoke(() => Device.Shell.CurrentState.Location.ToString());

    /// <summary>
    /// changeSeed edits the seed before the server is built from it; for example, a test raises
    /// AndroidVersion.MinimumVersion this way.
    /// </summary>
    public static RunningApp Start(Action<Seed>? changeSeed = null, DeviceOptions? options = null)
    {
        var seed = Seed.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        changeSeed?.Invoke(seed);
        return new RunningApp(seed, options ?? new DeviceOptions());
    }

    /// <summary>
    /// This returns once the sign-in has reached the download selection page; if that step fails,
    /// Try shuts everything down.
    /// </summary>
    public static RunningApp SignedIn(Action<Seed>? changeSeed = null, DeviceOptions? options = null)
    {
        var app = Start(changeSeed, options);
        return app.Try(() =>
        {
            app.Device.Tap("Sign In");
            app.WaitFor(() => app.Route == "//DownloadItemSelection");
        });
    }

    /// <summary>Runs further steps of the set-up; the app is shut down when one fails.</summary>
    public RunningApp Try(Action steps)
    {
        try
        {
            steps();
            return this;
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    /// <summary>Turns the device off and on again, keeping its data.</summary>
    public void Restart()
    {
        // The same options are passed, including DataDirectory, so the new device opens the same
        // local database and saved session.
        Device.Stop();
        Device = HostDevice.Start(Options);
    }

    public T Get<T>() where T : notnull => Device.Services.GetRequiredService<T>();

    /// <summary>
    /// Throws an xUnit failure naming the page shown and the route when the current page is not of
    /// type T or there is none.
    /// </summary>
    public T Page<T>() where T : Page => Device.CurrentPage as T ?? throw new Xunit.Sdk.XunitException($"Shown: {Device.CurrentPage?.GetType().Name} at {Route}");

    /// <summary>
    /// The cast throws if the page's binding context is not a TViewModel.
    /// </summary>
    public TViewModel ViewModel<TViewModel>() => (TViewModel)Device.Main.Invoke(() => Device.CurrentPage!.BindingContext);

    public AppDbContext Database() => Get<AppDbContext>();

    /// <summary>
    /// The condition is tested before the first sleep, so a condition that is already true returns
    /// at once; otherwise it is retried about every 200 ms until the deadline, 20 seconds by
    /// default.
    /// </summary>
    public void WaitFor(Func<bool> condition, int seconds = 20)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
            {
                // Only the server-received log lines tagged "[Error]" are added to the timeout
                // message.
                var errors = Store.Logs.SelectMany(l => l.Logs.Logs).Where(log => log.Contains("[Error]"));
                throw new TimeoutException($"Still at {Route}:{Environment.NewLine}{Screen()}{string.Join(Environment.NewLine, errors)}");
            }

            Thread.Sleep(200);
            Device.Realize();
        }
    }

    public string Screen() => AndroidHost.Screen.Render(Device);

    /// <summary>
    /// The device stops before the server, and the SQLite pools are then cleared to close
    /// connections left open on the device's database files.
    /// </summary>
    public void Dispose()
    {
        Device.Stop();
        Server.StopAsync().GetAwaiter().GetResult();
        SqliteConnection.ClearAllPools();
    }
}

/// <summary>The steps a user takes to choose and download events, as on the device.</summary>
public static class Steps
{
    /// <summary>Searches the events and adds the named ones to the download selection, which they replace.</summary>
    public static void AddEvents(this RunningApp app, params string[] names)
    {
        app.Device.Do(() => app.ViewModel<AccessControl.ViewModels.DownloadItemSelection.DownloadItemSelectionViewModel>().AddEventsCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/EventSearch"));
        var search = app.ViewModel<AccessControl.ViewModels.DownloadItemSelection.EventSearchViewModel>();
        app.WaitFor(() => search.Initialized && search.IsActive);
        // An end date of 31 January 2027 widens the search so the seeded events fall inside it.
        app.Device.Do(() => search.End = new DateTime(2027, 1, 31));
        // The test waits until each name is listed, because tapping a row that is not yet shown
        // returns false and fails the assertion.
        app.WaitFor(() => names.All(name => search.Events.Any(e => e.EventName == name)));
        foreach (var name in names)
        {
            Assert.True(app.Device.Tap(name));
        }

        app.Device.Tap("Add");
        // The count must equal the number of names passed, since the added events replace the
        // earlier selection.
        app.WaitFor(() => app.Route == "//DownloadItemSelection"
            && app.ViewModel<AccessControl.ViewModels.DownloadItemSelection.DownloadItemSelectionViewModel>().Items.OfType<AccessControl.ViewModels.DownloadItemSelection.ListItems.EventSelectionItemViewModel>().Count() == names.Length);
    }

    /// <summary>Downloads the selection and starts scanning.</summary>
    public static void DownloadAndStartScanning(this RunningApp app)
    {
        app.Device.Tap("Download");
        app.WaitFor(() => app.Route.EndsWith("/EventDownload"));
        var download = app.ViewModel<AccessControl.ViewModels.DownloadItemSelection.EventDownloadViewModel>();
        // The download gets up to 60 seconds, longer than the default wait.
        app.WaitFor(() => download.CanContinue, 60);
        // Each event shows the tickets it downloaded, and every bar fills once its work is done.
        var tickets = download.Events.Select(job => app.Store.Seed.Events.Single(e => e.Info.Name == job.Title)).Select(e => $"{e.Barcodes.Count + e.ExternalBarcodes.Count} Tickets");
        // The progress values are doubles, so "full" is tested as above 0.9999 rather than equal
        // to 1.
        app.WaitFor(() => download.OverallDownload > 0.9999 && download.OverallInstall > 0.9999 && tickets.All(app.Screen().Contains));
        app.Device.Tap("Finished Downloading");
        app.WaitFor(() => app.Route == "//Scan/Scanning");
        var hub = app.ViewModel<AccessControl.ViewModels.Scan.ScanningHubViewModel>();
        app.WaitFor(() => hub.Initialized && hub.IsActive);
    }

    public static RunningApp Downloaded(params string[] events)
    {
        var app = RunningApp.SignedIn();
        return app.Try(() =>
        {
            app.AddEvents(events);
            app.DownloadAndStartScanning();
        });
    }
}
