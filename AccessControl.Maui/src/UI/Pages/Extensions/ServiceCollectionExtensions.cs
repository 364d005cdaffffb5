/*
 * Registers each UI page type with the dependency injection container, so pages can be resolved
 * from it rather than built by hand. Every page uses the transient lifetime. The method hands back
 * the collection it received, so it can be chained with other startup registrations.
 */
using Microsoft.Extensions.DependencyInjection;
using AccessControl.Maui.UI.Pages.Auth;
using AccessControl.Maui.UI.Pages.DownloadItemSelection;
using AccessControl.Maui.UI.Pages.EventManagement;
using AccessControl.Maui.UI.Pages.MyDevice;
using AccessControl.Maui.UI.Pages.Reports;
using AccessControl.Maui.UI.Pages.Scan;

namespace AccessControl.Maui.UI.Pages.Extensions;

internal static class ServiceCollectionExtensions
{
    /// <summary>
    /// This must run before the service provider is built, because a provider does not see
    /// registrations added after it is created.
    /// </summary>
    public static IServiceCollection AddPages(this IServiceCollection services)
    {
        // Transient means each resolution builds a new page, so state held on one page instance is
        // not carried into the next navigation.
        services.AddTransient<LoginPage>();
        services.AddTransient<AreaSelectorPage>();
        services.AddTransient<EntranceSelectorPage>();
        services.AddTransient<EventDashboardPage>();
        services.AddTransient<TicketTypeSelectorPage>();
        services.AddTransient<EventDetailsPage>();
        services.AddTransient<AreaConfigurationSearchPage>();
        services.AddTransient<EventSearchPage>();
        services.AddTransient<DownloadItemSelectionPage>();
        services.AddTransient<PromoterSelectionPage>();
        services.AddTransient<EventDownloadPage>();
        services.AddTransient<LanguageSelectorPage>();
        services.AddTransient<MyDevicePage>();
        services.AddTransient<SystemStatusPage>();
        services.AddTransient<BarcodeScanHistoryPage>();
        services.AddTransient<OrderDetailsPage>();
        services.AddTransient<OrderSearchPage>();
        services.AddTransient<ScanHistoryPage>();
        services.AddTransient<ScanModeSelectorPage>();
        services.AddTransient<EventSelectorPage>();
        services.AddTransient<ScanningHubPage>();
        services.AddTransient<SyncHistoryPage>();
        services.AddTransient<ScanFeedbackPageModal>();
        services.AddTransient<LockPage>();
        services.AddTransient<ReportByTimePage>();
        services.AddTransient<ReportsByTicketTypePage>();
        services.AddTransient<ReportTotalsPage>();

        return services;
    }
}
