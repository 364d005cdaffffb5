/*
 * Registers the view models, background sync jobs, shared contexts, models, factory, incremental
 * data sources and common auth and database providers with the dependency injection container.
 * Lifetimes decide sharing: scoped types are shared within one service scope, transient types are
 * built anew on each resolve, and singletons live for the whole container. State held in the
 * contexts, the scheduler and the panels is therefore seen by every consumer.
 */
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.MyDevice;
using AccessControl.ViewModels.DownloadItemSelection;
using Microsoft.Extensions.DependencyInjection;
using AccessControl.ViewModels.EventManagement;
using AccessControl.ViewModels.Scan;
using AccessControl.ViewModels.Context;
using Microsoft.Extensions.Configuration;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Sync;
using AccessControl.Core.Factories.Interfaces;
using AccessControl.ViewModels.Reports;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.Reports.Context;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Providers;


namespace AccessControl.ViewModels.Extensions;

public static class ViewModelExtensions
{
    public static void ConfigureViewModels(this IServiceCollection serviceCollection, IConfiguration configuration)
    {
        #region Login
        serviceCollection.AddScoped<LoginViewModel>();
        #endregion

        #region Download Item Selection
        serviceCollection.AddScoped<EventSearchViewModel>();
        serviceCollection.AddScoped<AreaConfigurationSearchViewModel>();
        serviceCollection.AddScoped<DownloadItemSelectionViewModel>();
        serviceCollection.AddScoped<EventDetailsViewModel>();
        #endregion

        #region My Device
        serviceCollection.AddScoped<LanguageSelectorViewModel>();
        serviceCollection.AddScoped<EventDashboardViewModel>();
        serviceCollection.AddScoped<MyDeviceViewModel>();
        serviceCollection.AddScoped<SystemStatusViewModel>();
        serviceCollection.AddScoped<PromoterSelectionViewModel>();
        #endregion

        #region Event Management
        // Transient, so each resolve gets a fresh selector whose loaded areas and preselected id
        // belong to that instance alone.
        serviceCollection.AddTransient<AreaSelectorViewModel>();
        serviceCollection.AddTransient<EntranceSelectorViewModel>();
        #endregion

        #region Scan        
        serviceCollection.AddScoped<ScanModeSelectorViewModel>();
        serviceCollection.AddScoped<EventSelectorViewModel>();
        serviceCollection.AddScoped<ScanningHubViewModel>();
        serviceCollection.AddScoped<ScanHistoryViewModel>();
        serviceCollection.AddScoped<BarcodeScanHistoryViewModel>();
        serviceCollection.AddScoped<OrderDetailsViewModel>();
        serviceCollection.AddScoped<OrderDetailsViewModel>();
        serviceCollection.AddTransient<OrderSearchViewModel>();
        serviceCollection.AddScoped<TicketTypeSelectorViewModel>();
        serviceCollection.AddScoped<SyncHistoryViewModel>();        
        #endregion

        #region Reports
        serviceCollection.AddTransient<EventDownloadViewModel>();
        serviceCollection.AddTransient<ReportTotalsViewModel>();
        serviceCollection.AddTransient<ReportByTicketTypeViewModel>();
        serviceCollection.AddTransient<ReportByTimeViewModel>();
        #endregion
        
        #region Scan/Sync Panel / Locker
        // The scan settings, sync panel and lock view models are singletons, so their state
        // persists across scopes.
        serviceCollection.AddSingleton<ScanPageSettingsViewModel>();
        serviceCollection.AddSingleton<SyncPanelViewModel>();
        serviceCollection.AddSingleton<LockViewModel>();
        #endregion

        #region Background Worker Sync
        // Jobs are transient, so each resolve yields a new job instance, while the scheduler
        // registered next stays a single shared instance.
        serviceCollection.AddTransient<ScanSyncJob>();
        serviceCollection.AddTransient<EventConfigurationSyncJob>();
        serviceCollection.AddSingleton<ISyncScheduler, SyncScheduler>();
        #endregion

        #region Context
        // Singleton contexts let scoped and transient view models read and write the same scan and
        // report state.
        serviceCollection.AddSingleton<IScanContext, ScanContext>();
        serviceCollection.AddSingleton<IReportContext, ReportContext>();
        #endregion

        #region Models
        // Each resolve of these models returns a new configuration object.
        serviceCollection.AddTransient<EventScanConfiguration>();
        serviceCollection.AddTransient<AreaScanConfiguration>();
        #endregion

        #region Factories
        serviceCollection.AddSingleton<IScanConfigurationFactory, ScanConfigurationFactory>();
        #endregion

        #region Data Sources
        // Transient, so each consumer resolves its own source instance rather than sharing one.
        serviceCollection.AddTransient<AreaConfigurationSearchIncrementalSource>();
        serviceCollection.AddTransient<EventSearchIncrementalSource>();
        serviceCollection.AddTransient<TicketTypesIncrementalSource>();
        serviceCollection.AddTransient<EventSelectorIncrementalSource>();
        serviceCollection.AddTransient<EventWithTicketTypesSelectorIncrementalSource>();
        serviceCollection.AddTransient<ScanHistoryIncrementalSource>();
        #endregion

        #region Common
        // AuthContext is registered once as a concrete singleton, and the next two factories hand
        // out that same instance for IAuthContext and IUserProvider. Authentication state set
        // through one interface is therefore visible through the other. Registering the interfaces
        // with their own implementation type would create separate objects instead.
        serviceCollection.AddSingleton<AuthContext>();
        // The transient lifetime only controls the factory call; the object returned is still the
        // one singleton.
        serviceCollection.AddTransient<IAuthContext>(sp => sp.GetRequiredService<AuthContext>());
        serviceCollection.AddTransient<IUserProvider>(sp => sp.GetRequiredService<AuthContext>());
        serviceCollection.AddTransient<ITokenProvider, TokenProvider>();
        serviceCollection.AddSingleton<IDbContextProvider, DbContextProvider>();
        #endregion
    }
}
