/*
 * Hosts the app's tab shell: it registers the pushed detail pages, fixes the app theme at startup,
 * and on every navigation records in the shared scan context whether the destination is a scanning
 * or download-item-selection page, which decides whether external scanner input is listened to.
 * After navigation it copies the page title into PageTitle, and the logout handler asks for
 * confirmation before publishing a logout notification through MediatR.
 * ShouldInterceptBackNavigation exposes whether the current location counts as a root page, so
 * back navigation from there can be blocked.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Maui.UI.Pages.DownloadItemSelection;
using AccessControl.Maui.UI.Pages.EventManagement;
using AccessControl.Maui.UI.Pages.MyDevice;
using AccessControl.Maui.UI.Pages.Reports;
using AccessControl.Maui.UI.Pages.Scan;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Notifications.Auth;
using MediatR;
using Microsoft.Maui.ApplicationModel;

namespace AccessControl.Maui;

public partial class AppShell : Shell
{
    private readonly IMediator _mediator;
    private readonly IScanContext _scanContext;
    private readonly IEventManagementService _eventManagementService;

    public bool DownloadDependentPages
    {
        get => (bool)GetValue(DownloadDependentPagesProperty);
        set => SetValue(DownloadDependentPagesProperty, value);
    }
    public bool EventDependentPages
    {
        get => (bool)GetValue(EventDependentPagesProperty);
        set => SetValue(EventDependentPagesProperty, value);
    }
    public bool ShowSettingsPage
    {
        get => (bool)GetValue(ShowSettingsPageProperty);
        set => SetValue(ShowSettingsPageProperty, value);
    }
    public bool ShowReportsPage
    {
        get => (bool)GetValue(ShowReportsPageProperty);
        set => SetValue(ShowReportsPageProperty, value);
    }
    public string PageTitle
    {
        get => (string)GetValue(PageTitleProperty);
        set => SetValue(PageTitleProperty, value);
    }

    public bool ScanModeLocked
    {
        get => (bool)GetValue(ScanModeLockedProperty);
        set => SetValue(ScanModeLockedProperty, value);
    }

    /// <summary>
    /// A null location (no current state yet) counts as not root, so back navigation is then left
    /// alone.
    /// </summary>
    public bool ShouldInterceptBackNavigation => IsCurrentLocationIsRoot() ?? false;

    public AppShell(IMediator mediator, IScanContext scanContext, IEventManagementService eventManagementService)
    {
        InitializeComponent();

        // The theme is set explicitly to Light unless the platform reports Dark, so it is never
        // left as Unspecified.
        Application.Current!.UserAppTheme = AppTheme.Light;
        if (Application.Current.PlatformAppTheme == AppTheme.Dark)
        {
            Application.Current.UserAppTheme = AppTheme.Dark;
        }

        Routing.RegisterRoute(UI.Routes.AreaConfigurationSearch, typeof(AreaConfigurationSearchPage));
        Routing.RegisterRoute(UI.Routes.EventSearch, typeof(EventSearchPage));
        Routing.RegisterRoute(UI.Routes.PromoterSearch, typeof(PromoterSelectionPage));
        Routing.RegisterRoute(UI.Routes.EventDetails, typeof(EventDetailsPage));
        Routing.RegisterRoute(UI.Routes.EventDownload, typeof(EventDownloadPage));
        Routing.RegisterRoute(UI.Routes.TicketTypeSelection, typeof(TicketTypeSelectorPage));
        Routing.RegisterRoute(UI.Routes.BarcodeScanHistory, typeof(BarcodeScanHistoryPage));
        Routing.RegisterRoute(UI.Routes.OrderDetails, typeof(OrderDetailsPage));
        Routing.RegisterRoute(UI.Routes.AreaSelection, typeof(AreaSelectorPage));
        Routing.RegisterRoute(UI.Routes.EntranceSelection, typeof(EntranceSelectorPage));
        Routing.RegisterRoute(UI.Routes.EventSelector, typeof(EventSelectorPage));
        Routing.RegisterRoute(UI.Routes.ScanModeSelection, typeof(ScanModeSelectorPage));
        Routing.RegisterRoute(UI.Routes.SyncHistory, typeof(SyncHistoryPage));
        Routing.RegisterRoute(UI.Routes.ScanFeedback, typeof(ScanFeedbackPageModal));
        Routing.RegisterRoute(UI.Routes.Lock, typeof(LockPage));
        Routing.RegisterRoute(UI.Routes.LanguageSelection, typeof(LanguageSelectorPage));
        Routing.RegisterRoute(UI.Routes.ReportTotal, typeof(ReportTotalsPage));
        Routing.RegisterRoute(UI.Routes.ReportByTime, typeof(ReportByTimePage));
        Routing.RegisterRoute(UI.Routes.ReportByTicketType, typeof(ReportsByTicketTypePage));

        // These assignments come after InitializeComponent; OnNavigating's null check on
        // _scanContext covers any navigation raised before this point.
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _scanContext = scanContext ?? throw new ArgumentNullException(nameof(scanContext));
        _eventManagementService = eventManagementService  ?? throw new ArgumentNullException(nameof(eventManagementService));
    }

    protected override void OnNavigating(ShellNavigatingEventArgs args)
    {
        base.OnNavigating(args);

        if (_scanContext is not null)
        {
            // Destinations in which scanner input is forwarded; matched by substring against the
            // navigation target.
            var listenToScannerRoutes = new[]
            {
                UI.Routes.Scanning,
                UI.Routes.ScanHistory,
                UI.Routes.ScanModeSelection,
                UI.Routes.OrderSearch,
                UI.Routes.ScanFeedback
            };

            var isEventSelection = this
                .IsRouteInvolved(args, UI.Routes.DownloadItemSelection);

            // The routes array is passed as the params argument, so a match on any one of them
            // makes this true.
            var isInScanningSection = this
                .IsRouteInvolved(args, listenToScannerRoutes);

            // Both flags are rewritten on every navigation, so leaving a scanning page clears them
            // again.
            _scanContext.IsDownloadItemSelection = isEventSelection;
            _scanContext.IsScanningSection = isInScanningSection;

            // For example, a target containing the ScanFeedback route sets isInScanningSection,
            // which alone turns listening on; a target matching neither keeps it off.
            _scanContext.ListenToExternalScanner =
                isInScanningSection
                ||
                isEventSelection;
        }
    }

    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);

        // Read after base.OnNavigated so CurrentPage is already the destination page.
        this.PageTitle = this.CurrentPage.Title;
    }

    async void Logout_Clicked(object? sender, EventArgs e)
    {
        // The sync check runs before the prompt so the prompt can warn about unsynced scans
        // instead of showing the plain sign-out text.
        var syncCompleted = await this._eventManagementService.AreAllScansSynced();

        // Declining returns without publishing anything, so the user stays signed in.
        if (!await DisplayAlert(AccessControl.Resources.Shared.SignOut_Title, syncCompleted ? AccessControl.Resources.Shared.SignOut : AccessControl.Resources.Shared.SignOutUnsyncedScans, AccessControl.Resources.Shared.Yes, AccessControl.Resources.Shared.No))
        {
            return;
        }

        // Logout is only announced here; the MediatR notification handlers carry out the sign-out.
        await this._mediator.Publish(new UserLogoutRequested(LogoutReason.UserInitiated));
    }

    /// <summary>
    /// This method checks if the current page is a root level page.
    /// This is done to prevent going back to any pages that should NOT be able to go 'back' to.
    /// </summary>
    private bool? IsCurrentLocationIsRoot()
    {
        // Null when the shell has no state or location yet, which the caller maps to false.
        var routeValue = this.CurrentState?.Location?.OriginalString;

        if (routeValue is null)
        {
            return null;
        }

        // Empty segments are dropped, so "//a/b" splits into "", "", "a", "b" and leaves two
        // elements, "a" and "b".
        var pathElements =
            routeValue
            .Split('/')
            .Where(p => !string.IsNullOrWhiteSpace(p)).ToList();

        // there is only one element in the path, so its a root-page (because of the tabs on the bottom)
        if (pathElements.Count == 1)
        {
            return true;
        }

        // pages that are not root pages, but only opens a single "row" of pages above it, but not every page.
        var secondaryRootPageSections = new HashSet<string>()
        {
            UI.Routes.Scanning,
            UI.Routes.ScanHistory,
            UI.Routes.OrderSearch,
            UI.Routes.ReportByTicketType,
            UI.Routes.ReportByTime,
            UI.Routes.ReportTotal,
        };

        // A two-segment path counts as root only if its last segment is one of the listed
        // sections, e.g. a tab followed by Scanning; any deeper path, or an unlisted second
        // segment, returns false.
        if (pathElements.Count == 2 && secondaryRootPageSections.Contains(pathElements.Last()))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Matches by substring of the target location, so a route name contained in a longer route
    /// name also counts as involved. A pop ("..") names no route, so the page under the current
    /// one is its target.
    /// </summary>
    private bool IsRouteInvolved(ShellNavigatingEventArgs args, params string[] routes)
    {
        var target = args.Target.Location.OriginalString;
        if (target == "..")
        {
            var current = args.Current.Location.OriginalString;
            // Strips the last segment: "//a/b/c" becomes "//a/b". With no slash at all, Math.Max
            // turns -1 into 0 and the target becomes empty, which contains no non-empty route.
            target = current[..Math.Max(current.LastIndexOf('/'), 0)];
        }

        // Contains is a substring test, so the target needs only to include a route name anywhere;
        // one match among the routes suffices.
        return routes.Any(target.Contains);
    }
}
