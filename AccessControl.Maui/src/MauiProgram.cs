using AccessControl.Core.Providers.Interfaces;
using AccessControl.Maui.Infrastructure;
using AccessControl.Maui.Infrastructure.Bootstrapper;
using AccessControl.Maui.Infrastructure.Logging;
using AccessControl.Maui.Platforms.Android;
using AccessControl.Maui.Platforms.Android.NFC;
using AccessControl.Maui.Platforms.Android.Scanning.Sunmi;
using AccessControl.Maui.Platforms.Android.Scanning.Zebra;
using AccessControl.Maui.Extensions;
using AccessControl.ViewModels.Infrastructure.Scanning;
using AccessControl.ViewModels.Infrastructure.Scanning.Zebra;
using Android.OS;
using CommunityToolkit.Maui;
using Mopups.Hosting;
using DorvoTia.Maui.Camera;
using DorvoTia.Maui.Camera.Controls;
using DorvoTia.Maui.CustomHandlers;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Serilog;

namespace AccessControl.Maui;

/// <summary>
/// Composition root for the app: loads embedded configuration, registers services and platform
/// drivers, sets up logging, and runs the bootstrapper before the first page is shown.
/// </summary>
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var env = GetEnvironment();
        var builder = MauiApp.CreateBuilder();

        var _assembly = typeof(App).Assembly;
        
        // Registers the Entity Framework Extensions license before any service that could use the
        // library is built.
        Z.EntityFramework.Extensions.LicenseManager.AddLicense("LICENSE_NAME_PLACEHOLDER", 
            "LICENSE_KEY_PLACEHOLDER");

        // Settings are read from resources embedded in this assembly, not from the file system.
        // The base file is required; the environment file is optional and overrides it.
        var config = new ConfigurationBuilder()
            .SetFileProvider(new EmbeddedFileProvider(_assembly))
            .AddJsonFile("appsettings.json")
            .AddJsonFile($"appsettings.{env.ToLower()}.json", true)
            .Build();

        builder.Configuration.AddConfiguration(config);
        
        builder.Services.AddLocalization();
        builder.Services.AddAccessControlServices(config);
        
        builder.Services.AddSingleton<IDeviceInfoProvider, DeviceIdProvider>();
        // The scanner driver is chosen once, from the device brand, at startup. The comparison is
        // case-insensitive, and a null or unlisted brand falls back to UnknownScanner.
        builder.Services.AddTransient(typeof(IScanner), Build.Brand?.ToUpper() switch
        {
            "ZEBRA" => typeof(ZebraScanner),
            "SUNMI" => typeof(SunmiScanner),
            _ => typeof(UnknownScanner),
        });
        builder.Services.AddSingleton<AccessControl.Core.Services.Interfaces.IKeyboardDismissalService, AndroidKeyboardDismissalService>();
        builder.Services.AddSingleton<IExternalScannerHandler, SeeExternalScannerHandler>();
        // dispose: true lets the logging provider dispose the static Serilog logger when the
        // container shuts down.
        builder.Logging.AddSerilog(dispose: true);
        
        builder.UseMauiApp<App>()
            .UseSkiaSharp()
            .UseMauiCommunityToolkit()
            .ConfigureMopups()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("FontAwesome-Regular.ttf", "FontAwesomeRegular");
                fonts.AddFont("FontAwesome-Solid.ttf", "FontAwesomeSolid");
                fonts.AddFont("Roboto-Light.ttf", "RobotoLight");
                fonts.AddFont("Roboto-Medium.ttf", "RobotoMedium");
                fonts.AddFont("Roboto-Regular.ttf", "RobotoRegular");
                fonts.AddFont("Roboto-Bold.ttf", "RobotoBold");
            })
            .ConfigureMauiHandlers(h =>
            {
                h.AddHandler<CameraView, CameraViewHandler>();
#if ANDROID
                h.AddHandler<Microsoft.Maui.Controls.CollectionView, CustomCollectionViewHandler>();
#endif
                h.AddHandler<Microsoft.Maui.Controls.Entry, CustomEntryHandler>();
                h.AddHandler<Microsoft.Maui.Controls.SearchBar, CustomSearchBarHandler>();
            });

        
        // Serilog and the bootstrapper both need the built service provider, so they must come
        // after Build.
        var app = builder.Build();
        SetupSerilog(app.Services);
       
        // The bootstrapper runs on a pool thread and startup blocks until it finishes. Awaiting on
        // the UI thread here could deadlock, and returning early would show pages before
        // initialization is done.
        Task.Run(async () =>
        {
            var bootstrapper = app.Services.GetRequiredService<IApplicationBootstrapper>();
            await bootstrapper.InitializeAsync(false, CancellationToken.None);
        }).Wait();
        
        return app;
    }


    /// <summary>
    /// Always "Production", so only appappsettings.production.json can be layered on top of the
    /// base settings.
    /// </summary>
    public static string GetEnvironment()
    {
        return "Production";
    }

    /// <summary>
    /// Replaces the global Serilog logger. Events are batched to the log API at most every 2 s, up
    /// to 1000 per batch, with the first event sent at once. The queue holds up to 10000 events.
    /// </summary>
    private static void SetupSerilog(IServiceProvider serviceProvider)
    {
        var scopeFactory = serviceProvider.GetService<IServiceScopeFactory>();
        Serilog.Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
            .MinimumLevel.Override("System", Serilog.Events.LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.AspNetCore", Serilog.Events.LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.Hosting.Lifetime", Serilog.Events.LogEventLevel.Information)
            .WriteTo.AccessControlApi(options =>
                {
                    options.BatchSizeLimit = 1000;
                    options.Period = TimeSpan.FromSeconds(2);
                    options.EagerlyEmitFirstEvent = true;
                    options.QueueLimit = 10000;
                },
                scopeFactory: scopeFactory, logEventLevel: Serilog.Events.LogEventLevel.Information)
            .CreateLogger();
        
        // Unhandled exceptions are logged at error level through the app logger. If the logger
        // can't be resolved, nothing is written.
        MauiExceptions.UnhandledException += (sender, e) =>
        { 
            var logger = serviceProvider.GetService<ILogger<App>>();
            var exception = e.ExceptionObject as Exception;

            logger?.LogError(exception, $"[Unhandled Exception]: {exception?.Message}");
        };

    }
    
}
