/*
 * Registers the core services and providers with the DI container. Event info, barcode read
 * throttling and progress percentages are singletons shared for the application's lifetime; every
 * other service is transient and built anew on each resolve. The singleton EventInfoProvider
 * therefore keeps its in-memory map across requests and creates scopes itself to reach transient
 * services. ScanningStateProvider is transient and takes AppDbContext through its constructor, so
 * each instance uses the context of the scope it is resolved from.
 */
using AccessControl.Core.Providers;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccesControl.Core.Services;
using AccesControl.Core.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using DorvoTia.Scanning.Services;

namespace AccessControl.Core.Services.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddServices(this IServiceCollection services)
        {
            services.AddSingleton<IEventInfoProvider, EventInfoProvider>();
            services.AddSingleton<IBarcodeReadThrottler, BarcodeReadThrottler>();
            services.AddSingleton<IPercentageProgressProvider, PercentageProgressProvider>();
            services.AddTransient<IDeviceService, DeviceService>();
            services.AddTransient<IDeviceRegistrationService, DeviceRegistrationService>();
            services.AddTransient<IDeviceConfigurationService, DeviceConfigurationService>();
            services.AddTransient<IEventDownloadService, EventDownloadService>();
            services.AddTransient<IEventInstallService, EventInstallService>();
            services.AddTransient<IEventRemovalService, EventRemovalService>();
            services.AddTransient<IAreaConfigurationSearchService, AreaConfigurationSearchService>();
            services.AddTransient<IEventSearchService, EventSearchService>();
            services.AddTransient<IEventDashboardService, EventDashboardService>();
            services.AddTransient<ILanguageService, LanguageService>();
            services.AddTransient<IPromoterService, PromoterService>();
            services.AddTransient<IAreaConfigurationService, AreaConfigurationService>();
            services.AddTransient<IEventManagementService, EventManagementService>();
            services.AddTransient<IEventReportsService, EventReportsService>();
            services.AddTransient<IScanSyncService, ScanSyncService>();
            services.AddTransient<ILocalScanService, LocalScanService>();
            services.AddTransient<IUserEventConfigurationService, UserEventConfigurationService>();
            services.AddTransient<IUserConfigurationService, UserConfigurationService>();
            services.AddTransient<IBarcodeService, BarcodeService>();
            services.AddTransient<IReportsTotalsService, ReportsTotalsService>();
            services.AddTransient<IScanValidator, ScanValidator>();
            // The interface is written fully qualified to pick the scanning library's
            // IScanningStateProvider.
            services.AddTransient<DorvoTia.Scanning.Services.IScanningStateProvider, ScanningStateProvider>();
            services.AddTransient<IReportsTotalsProvider, ReportsTotalsProvider>();

            // Returning the same collection lets registration calls be chained.
            return services;
        }
    }
}
