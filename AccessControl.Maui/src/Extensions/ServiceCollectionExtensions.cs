/*
 * Builds the app's dependency injection container in one pass from configuration. It binds option
 * sections and registers the scanning library, the app's own services, view models and pages,
 * MediatR and AutoMapper. It also registers a SQLite EF Core context, a typed API client with its
 * handler chain, an OIDC client and the platform listeners. The API client and the OIDC client
 * both take their primary handler from the singleton IHttpsClientHandlerService and their URLs
 * from EndpointOptions, which are read only when those objects are first built. ServiceProvider
 * reaches the built container through the running MAUI application, for code that is not
 * constructor-injected.
 */
using AccessControl.Core.Configuration;
using AccessControl.Core.Configuration.Selection;
using AccessControl.Core.Options;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Maui.Infrastructure;
using AccessControl.Core.Configuration.Scanning;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Core.Factories.Interfaces;
using AccessControl.Core.Services;
using AccessControl.Core.Services.Extensions;
using AccessControl.Maui.Infrastructure.Bootstrapper;
using AccessControl.Maui.Infrastructure.Http;
using AccessControl.Maui.UI.Pages.Extensions;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Infrastructure.Scanning;
using AccessControl.ViewModels.Mappings;
using DorvoTia.ApiClient.AccessControl;
using DorvoTia.Scanning.Extensions;
using IBattery = AccessControl.ViewModels.Infrastructure.IBattery;
using IConnectivity = AccessControl.ViewModels.Infrastructure.IConnectivity;
using ILauncher = AccessControl.ViewModels.Infrastructure.ILauncher;
using AccessControl.ViewModels.Infrastructure;
using FluentResults;
using IdentityModel.OidcClient;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Maui.Storage;
using Polly;
using Polly.Extensions.Http;
using SkiaSharp;
using System.Linq.Expressions;

namespace AccessControl.Maui.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers everything the app runs on: options, the core services, view models and pages,
    /// MediatR, the database, AutoMapper, the API client pipeline, sign-in and the platform
    /// infrastructure.
    /// </summary>
    public static IServiceCollection AddAccessControlServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.ConfigureApp(configuration);
        // Each Configure binds the named section lazily, when the options are first read, and a
        // missing section leaves that options type at its defaults instead of failing.
        services.Configure<PollyOptions>(configuration.GetSection("Polly"));
        services.Configure<UserOptions>(configuration.GetSection("User"));
        services.Configure<ScanOptions>(configuration.GetSection("Scan"));
        services.Configure<EventSelectorOptions>(configuration.GetSection("EventSelector"));
        services.Configure<EventSearchOptions>(configuration.GetSection("EventSearch"));
        services.Configure<PromoterSearchOptions>(configuration.GetSection("PromoterSearch"));
        services.Configure<OrderSearchOptions>(configuration.GetSection("OrderSearch"));
        services.Configure<TicketTypeSearchOptions>(configuration.GetSection("TicketTypeSearch"));
        services.Configure<ScanHistoryOptions>(configuration.GetSection("ScanHistory"));

        // The scanning library's registrations come first: AddServices then registers the same
        // interfaces per use, over the app's database, and those are the ones resolved.
        services.AddScanningService(sp => sp.GetRequiredService<DorvoTia.Scanning.Services.IScanningStateProvider>());
        services.AddServices();
        services.ConfigureViewModels(configuration);
        services.AddPages();

        // Handlers are found only in the app assembly and the view-model assembly, so a request
        // whose handler lives in another assembly finds no handler when sent.
        services.AddMediatR(cfg => cfg.RegisterServicesFromAssemblies(typeof(App).Assembly, typeof(ViewModelExtensions).Assembly));
        // Profiles are discovered only in the assembly holding EventSyncMappingProfile, and the
        // empty lambda adds no extra mapping configuration.
        services.AddAutoMapper(cfg => { }, typeof(EventSyncMappingProfile).Assembly);

        // A context per use: background syncs and pages never share one.
        var databasePath = Path.Combine(FileSystem.AppDataDirectory, "accesscontrol.db");
        // The options lifetime is singleton, so UseSqlite with this path is set up once and shared
        // by every transient context.
        services.AddDbContext<AppDbContext>(options => options.UseSqlite($"Filename={databasePath}"), ServiceLifetime.Transient, ServiceLifetime.Singleton);

        // Singleton because both the typed API client and the OIDC client ask it for their
        // platform handler.
        services.AddSingleton<IHttpsClientHandlerService, HttpsClientHandlerService>();
        // The delegating handlers are transient because the HTTP client factory needs a new
        // instance of each one for every handler chain it builds.
        services.AddTransient<PollyPolicyFactory>();
        services.AddTransient<HttpLoggingHandler>();
        services.AddTransient<HttpAccessTokenHandler>();
        services.AddTransient<HttpAppVersionHandler>();
        services.AddApiClient<IAccessControlApiClient, AccessControlApiClient>();
        services.AddOidcClient();

        services.AddSingleton<IConnectivity, ConnectivityListener>();
        services.AddSingleton<IBattery, BatteryListener>();
        services.AddSingleton<IPopupManager, PopupManager>();
        services.AddSingleton<ILauncher, Infrastructure.Launcher>();
        services.AddSingleton<ISchedulerProvider, SchedulerProvider>();
        services.AddTransient<IAppSettingsService, AppSettingsService>();
        services.AddSingleton<IAppVersionProvider, AppVersionProvider>();
        services.AddSingleton<ITranslatorService, TranslatorService>();
        services.AddSingleton<TranslationBinder>();
        services.AddSingleton<IUserFactory, UserFactory>();
        services.AddSingleton<IScanAudioFeedback, ScanAudioFeedback>();
        // Both this and INavigationProvider are the single App instance behind IApplication, and
        // the cast throws if IApplication is not App.
        services.AddSingleton<IThemeManager>(sp => (App)sp.GetRequiredService<IApplication>());
        services.AddSingleton<INavigationProvider>(sp => (App)sp.GetRequiredService<IApplication>());
        services.AddSingleton<IApplicationBootstrapper, ApplicationBootstrapper>();

        return services;
    }

    /// <summary>
    /// Registers TImplementation as a typed client with the full handler chain, then maps
    /// TInterface to it so callers depending on the interface get that same configured client.
    /// </summary>
    private static void AddApiClient<TInterface, TImplementation>(this IServiceCollection services)
         where TInterface : class
         where TImplementation : class, TInterface
    {
        // Handlers run in the order they are added, outermost first: retry, then token refresh,
        // logging, access token, app version and finally the platform handler. Each retry
        // therefore passes through the whole inner chain again, re-attaching the token and version
        // header.
        services.AddHttpClient<TImplementation>()
            .ConfigurePrimaryHttpMessageHandler(sp => sp.GetRequiredService<IHttpsClientHandlerService>().GetPlatformMessageHandler())
            .ConfigureHttpClient((sp, c) =>
            {
                var endpt = sp.GetRequiredService<IOptions<EndpointOptions>>();
                c.BaseAddress = endpt.Value.ApiUrl;
                // HttpClient.Timeout covers the whole send, including every retry the policy
                // handlers make, so ten minutes bounds all attempts together.
                c.Timeout = TimeSpan.FromMinutes(10);
            })
            .AddPolicyHandler(static (sp,_) => sp.GetRequiredService<PollyPolicyFactory>().CreateRetryPolicy())
            .AddPolicyHandler(static (sp,_) => sp.GetRequiredService<PollyPolicyFactory>().GetTokenRefresher(sp))
            .AddHttpMessageHandler<HttpLoggingHandler>()
            .AddHttpMessageHandler<HttpAccessTokenHandler>()
            .AddHttpMessageHandler<HttpAppVersionHandler>();
      
        // The cast always succeeds because TImplementation is constrained to TInterface.
        services.AddTransient<TInterface>(sp => (TInterface)sp.GetRequiredService<TImplementation>());
    }

    private static void AddOidcClient(this IServiceCollection services)
    {
        // Built once on first resolve, so endpoint and OAuth options read here stay fixed for the
        // app's lifetime. AuthServerUrl must be set or ToString throws, and logout returns to the
        // same RedirectUri as sign-in.
        services.AddSingleton(sp =>
        {
            var endpointOptions = sp.GetRequiredService<IOptions<EndpointOptions>>();
            var oauthOptions = sp.GetRequiredService<IOptions<OAuthOptions>>();
            var httpsClientHandlerService = sp.GetRequiredService<IHttpsClientHandlerService>();

            return new OidcClient(new OidcClientOptions
            {
                Authority = endpointOptions.Value.AuthServerUrl.ToString(),
                ClientId = oauthOptions.Value.ClientId,
                Scope = oauthOptions.Value.Scope,
                RedirectUri = oauthOptions.Value.RedirectUri,
                Browser = new WebBrowserAuthenticator(),
                BackchannelHandler = httpsClientHandlerService.GetPlatformMessageHandler(),
                RefreshTokenInnerHttpHandler = httpsClientHandlerService.GetPlatformMessageHandler(),
                PostLogoutRedirectUri = oauthOptions.Value.RedirectUri,
            });
        });
    }
}

/// <summary>
/// Current is read from MauiApplication on every call, so it only works once the MAUI application
/// exists. GetService returns default for an unregistered type instead of throwing.
/// </summary>
public static class ServiceProvider
{
    public static TService GetService<TService>()
       => Current.GetService<TService>();

    public static IServiceProvider Current
       => Microsoft.Maui.MauiApplication.Current.Services;
}
