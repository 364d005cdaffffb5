/*
 * Names of the Shell navigation routes, kept as static strings so pages and view models share a
 * single spelling. Every value except PromoterSearch comes from nameof.
 */
namespace AccessControl.Maui.UI;

public static class Routes
{
    /// <summary>
    /// Because the value comes from nameof, it always equals the field name; here Login is "Login".
    /// Renaming a field therefore changes the route string it navigates to.
    /// </summary>
    public static readonly string Login = nameof(Login);
    public static readonly string DownloadItemSelection = nameof(DownloadItemSelection);
    public static readonly string EventDownload = nameof(EventDownload);
    public static readonly string EventDetails = nameof(EventDetails);
    public static readonly string AreaConfigurationSearch = nameof(AreaConfigurationSearch);
    public static readonly string EventSearch = nameof(EventSearch);
    /// <summary>
    /// This is a two-segment path rather than a field name, so it addresses PromoterSearch beneath
    /// an eventsearch segment.
    /// </summary>
    public static readonly string PromoterSearch = "eventsearch/PromoterSearch";
    public static readonly string EventManagement = nameof(EventManagement);
    public static readonly string TicketTypeSelection = nameof(TicketTypeSelection);
    public static readonly string Scanning = nameof(Scanning);
    public static readonly string AreaSelection = nameof(AreaSelection);
    public static readonly string EntranceSelection = nameof(EntranceSelection);
    public static readonly string ScanModeSelection = nameof(ScanModeSelection);
    public static readonly string EventSelector = nameof(EventSelector);
    public static readonly string ScanHistory = nameof(ScanHistory);
    public static readonly string BarcodeScanHistory = nameof(BarcodeScanHistory);
    public static readonly string OrderDetails = nameof(OrderDetails);
    public static readonly string OrderSearch = nameof(OrderSearch);
    public static readonly string SyncHistory = nameof(SyncHistory);
    public static readonly string ScanFeedback = nameof(ScanFeedback);
    public static readonly string ReportTotal = nameof(ReportTotal);
    public static readonly string ReportByTime = nameof(ReportByTime);
    public static readonly string ReportByTicketType = nameof(ReportByTicketType);
    public static readonly string MyDevice = nameof(MyDevice);
    public static readonly string SystemStatus = nameof(SystemStatus);
    public static readonly string LanguageSelection = nameof(LanguageSelection);
    public static readonly string Lock = nameof(Lock);

    /// <summary>
    /// Three leading slashes make the route absolute in MAUI Shell, replacing the navigation stack
    /// instead of pushing onto it. For example, ToAbsoluteRoute(Routes.Login) returns "///Login".
    /// </summary>
    public static string ToAbsoluteRoute(string route) => $"///{route}";
}
