/*
 * Turns MediatR notifications raised by view models into Shell navigation or changes to the
 * shell's bindable flags. Each handler logs the notification type, then calls GoToAsync on the
 * current shell or sets properties on AppShell. Forward requests push a named route, some after
 * passing it through Routes.ToAbsoluteRoute, and carry their data as navigation parameters. The
 * back requests navigate to "..", which pops one level and hands the chosen value to the page
 * underneath. Every handler goes through Shell.Current, so a shell must already be running when
 * notifications are published.
 */
using AccessControl.Maui.UI;
using AccessControl.Maui.UI.Pages.Scan;
using AccessControl.ViewModels.Notifications;
using AccessControl.ViewModels.Notifications.Auth;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.ViewModels.Notifications.EventManagement;
using AccessControl.ViewModels.Notifications.MyDevice;
using AccessControl.ViewModels.Notifications.Scanning;
using MediatR;
using Microsoft.Extensions.Logging;

namespace AccessControl.Maui;

/// <summary>
/// MediatR calls the Handle overload matching each published notification type, so adding a
/// notification means adding both an interface here and its overload.
/// </summary>
internal class AppShellPresenter(ILogger<AppShellPresenter> logger)
:
    INotificationHandler<UserLogoutCompleted>,
    INotificationHandler<EventDetailsViewRequested>,
    INotificationHandler<DownloadViewRequested>,
    INotificationHandler<ScanViewRequested>,
    INotificationHandler<BarcodeScanHistoryRequested>,
    INotificationHandler<OrderDetailsRequested>,
    INotificationHandler<CustomerOrderSearchRequested>,
    INotificationHandler<AreaConfigurationSearchViewRequested>,
    INotificationHandler<EventSearchViewRequested>,
    INotificationHandler<AreaConfigurationSelectionViewRequested>,
    INotificationHandler<DownloadItemSelectionViewRequested>,
    INotificationHandler<PromoterSearchViewRequested>,
    INotificationHandler<PromoterSearchViewBackRequested>,
    INotificationHandler<LanguageSelectionViewRequested>,
    INotificationHandler<LanguageSelectionViewBackRequested>,
    INotificationHandler<TicketTypeSelectionViewRequested>,
    INotificationHandler<AreaSelectionViewRequested>,
    INotificationHandler<AreaSelectionViewBackRequested>,
    INotificationHandler<EntranceSelectionViewRequested>,
    INotificationHandler<EntranceSelectionViewBackRequested>,
    INotificationHandler<ScanModeSelectionViewRequested>,
    INotificationHandler<ScanModeSelectionViewBackRequested>,
    INotificationHandler<EventSelectorViewRequested>,
    INotificationHandler<EventSelectorViewBackRequested>,
    INotificationHandler<EventConfigurationChanged>,
    INotificationHandler<EventDashboardViewRequested>,
    INotificationHandler<SystemStatusViewRequested>,
    INotificationHandler<SyncHistoryRequested>,
    INotificationHandler<GoBackRequested>,
    INotificationHandler<AppLocked>,
    INotificationHandler<AppUnlocked>,
    INotificationHandler<LockPopupRequested> 
{
    // A null logger fails at construction rather than at the first log call.
    private readonly ILogger<AppShellPresenter> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    // Handlers that set shell flags rely on the current shell being an AppShell; with any other
    // shell the as-cast gives null and the property assignment throws.
    private static AppShell AppShell => Shell.Current as AppShell;

    public async Task Handle(UserLogoutCompleted notification, CancellationToken cancellationToken)
    {
        // Logout is logged at Warning, while most other handlers log at Debug.
        LogNotification(LogLevel.Warning, notification);

        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.Login));
    }

    public async Task Handle(EventDashboardViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.EventManagement));
    }

    public async Task Handle(SystemStatusViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.SystemStatus));
    }

    public async Task Handle(EventDetailsViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);
        // Dictionary keys are the parameter names the target page receives, so the event's MultRef
        // travels under the key "ShowCode".
        await Shell.Current.GoToAsync(Routes.EventDetails, new Dictionary<string, object>()
        {
            {"ShowCode", notification.MultRef}
        });
    }

    public async Task Handle(DownloadViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);
        // This handler alone checks the thread, so the notification can be published from a
        // background thread; the navigation itself is marshalled onto the UI thread.
        if (!MainThread.IsMainThread)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.GoToAsync(Routes.EventDownload, new Dictionary<string, object>()
                {
                    {"AreaConfigurationId", notification.AreaConfigurationId ?? 0L},
                    {"Events", notification.Events.ToList()}
                });
            });
        }
        else
        {
            // Same navigation and parameters as the marshalled branch; both branches must be kept
            // identical.
            await Shell.Current.GoToAsync(Routes.EventDownload, new Dictionary<string, object>()
            {
                {"AreaConfigurationId", notification.AreaConfigurationId ?? 0L},
                {"Events", notification.Events.ToList()}
            });
        }
    }

    public async Task Handle(ScanViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.Scanning));
    }

    public async Task Handle(BarcodeScanHistoryRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.BarcodeScanHistory, new Dictionary<string, object>
        {
            { "Barcode", notification.Barcode },
            { "EventId", notification.EventId }
        });
    }

    public async Task Handle(OrderDetailsRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.OrderDetails, new Dictionary<string, object>()
        {
            {"EventId", notification.EventId},
            {"Barcode", notification.Barcode}
        });
    }

    public async Task Handle(CustomerOrderSearchRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Carries only the barcode into the order search page.
        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.OrderSearch), new Dictionary<string, object>()
        {
            {"Barcode", notification.Barcode}
        });
    }

    public async Task Handle(AreaConfigurationSearchViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.AreaConfigurationSearch);
    }

    public async Task Handle(EventSearchViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.EventSearch);
    }

    public async Task Handle(AreaConfigurationSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Shares its destination with the download item selection handler but passes an area
        // configuration instead of events.
        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.DownloadItemSelection), new Dictionary<string, object>()
        {
            {"SelectedAreaConfiguration", notification.Selection}
        });
    }

    public async Task Handle(DownloadItemSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // A null selection becomes an empty collection, so the page never receives null under
        // SelectedEvents from this path.
        await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.DownloadItemSelection), new Dictionary<string, object>()
        {
            {"SelectedEvents", notification.Selection ?? []}
        });
    }

    public async Task Handle(PromoterSearchViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.PromoterSearch);
    }

    public async Task Handle(PromoterSearchViewBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // The chosen promoter is delivered to the page that opened the search, not to a new page.
        await Shell.Current.GoToAsync("..", new Dictionary<string, object>()
        {
            { "SelectedPromoter", notification.Selection }
        });
    }

    public async Task Handle(LanguageSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.LanguageSelection);
    }

    public async Task Handle(LanguageSelectionViewBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync("..", new Dictionary<string, object>()
        {
            { "SelectedLanguage", notification.Selection }
        });
    }

    public async Task Handle(TicketTypeSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.TicketTypeSelection, new Dictionary<string, object>()
        {
            { "EventId", notification.EventId }
        });
    }

    public async Task Handle(AreaSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // A missing area id is sent as 0L.
        await Shell.Current.GoToAsync(Routes.AreaSelection, new Dictionary<string, object>()
        {
            { "AreaId", notification.AreaId ?? 0L }
        });
    }

    public async Task Handle(AreaSelectionViewBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Sends a null SelectedEntrance along with the new area, so the previous page receives
        // both values in the same navigation.
        await Shell.Current.GoToAsync("..", new Dictionary<string, object>()
        {
            { "SelectedArea", notification.Selection },
            { "SelectedEntrance", null }
        });
    }

    public async Task Handle(EntranceSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Both missing ids become 0L, e.g. AreaId 7 with no entrance sends AreaId 7 and EntranceId
        // 0.
        await Shell.Current.GoToAsync(Routes.EntranceSelection, new Dictionary<string, object>()
        {
            { "AreaId", notification.AreaId ?? 0L },
            { "EntranceId", notification.EntranceId ?? 0L }
        });
    }

    public async Task Handle(EntranceSelectionViewBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync("..", new Dictionary<string, object>()
        {
            { "SelectedEntrance", notification.Selection }
        });
    }

    public async Task Handle(ScanModeSelectionViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Passes the current scan mode for preselection together with the area's pass-out flag.
        await Shell.Current.GoToAsync(Routes.ScanModeSelection,
            new Dictionary<string, object>
            {
                { "PreSelectedScanMode", notification.PreSelectedScanMode },
                { "AreaIsPassOut", notification.AreaIsPassOut }
            });
    }

    public async Task Handle(ScanModeSelectionViewBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync("..", new Dictionary<string, object>()
        {
            { "SelectedScanMode", notification.Selection }
        });
    }

    public async Task Handle(EventSelectorViewRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // The null-conditional keeps a missing preselection as null; otherwise an array copy of it
        // is sent.
        await Shell.Current.GoToAsync(Routes.EventSelector, new Dictionary<string, object>()
        {
            { "PreSelectedEvents", notification.PreSelectedEvents?.ToArray() }
        });
    }

    public async Task Handle(EventSelectorViewBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);


        // Stays null when everything is selected, so "all events" is signalled by null rather than
        // a full list.
        IReadOnlyCollection<AccessControl.Data.Model.Event> SelectedEvents = null;

        // Example: IsAllSelected true with five events sends null; false with two selected sends a
        // two-element array, and a null Selection also sends null.
        if (!notification.IsAllSelected)
        {
            SelectedEvents = notification.Selection?.ToArray();
        }

        await Shell.Current.GoToAsync("..", new Dictionary<string, object>
        {
            { "SelectedEvents", SelectedEvents }
        });
    }

    // Changes shell flags only and performs no navigation, so it completes synchronously.
    public Task Handle(EventConfigurationChanged notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Event-dependent pages are enabled only when the configuration is not an area
        // configuration.
        AppShell.EventDependentPages = !notification.IsAreaConfiguration;
        // Example: DownloadedEventCount 0 gives false, 3 gives true.
        AppShell.DownloadDependentPages = notification.DownloadedEventCount > 0;

        return Task.CompletedTask;
    }

    public async Task Handle(SyncHistoryRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        await Shell.Current.GoToAsync(Routes.SyncHistory);
    }

    public async Task Handle(GoBackRequested notification, CancellationToken cancellationToken)
    {
        LogNotification(notification);

        // Both forms pop one level; the trailing "?" form is chosen only when the notification
        // asks for parameters to be cleared.
        await Shell.Current.GoToAsync(notification.ClearParameters? "..?": "..");
    }

    public Task Handle(AppLocked notification, CancellationToken cancellationToken)
    {
        // The flag is set before the page check, so bindings update even when the lock page is not
        // showing.
        AppShell.ScanModeLocked = true;

        // Pops the lock page only when it is the current page; from any other page nothing
        // navigates. The lock and unlock handlers do not log.
        return AppShell.CurrentPage is not LockPage
            ? Task.CompletedTask
            : Shell.Current.GoToAsync("..");
    }

    public Task Handle(AppUnlocked notification, CancellationToken cancellationToken)
    {
        // Mirrors AppLocked: clears the flag first, then dismisses a visible lock page.
        AppShell.ScanModeLocked = false;

        return AppShell.CurrentPage is not LockPage
            ? Task.CompletedTask
            : Shell.Current.GoToAsync("..");
    }

    public Task Handle(LockPopupRequested notification, CancellationToken cancellationToken)
    {
        // Pushes the lock page relative to the current page; returning the task directly avoids an
        // async state machine.
        return Shell.Current.GoToAsync(Routes.Lock);
    }

    // Routine navigation requests are logged at Debug.
    private void LogNotification(INotification notification)
    {
        LogNotification(LogLevel.Debug, notification);
    }

    private void LogNotification(LogLevel logLevel, INotification notification)
    {
        // Only the notification's type name is logged, never its contents, under the structured
        // placeholder Notification.
        _logger.Log(logLevel, "Processing {Notification}", notification.GetType().Name);
    }
}
