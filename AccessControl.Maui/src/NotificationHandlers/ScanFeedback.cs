/*
 * Carries the outcome of one scan as plain settable properties for display.
 */
namespace AccessControl.Maui.NotificationHandlers;

/// <summary>
/// Snapshot of a card scan result used to display feedback UI.
/// </summary>
public class ScanFeedback
{
    /// <summary>
    /// Only success and title are set here; every other property stays false or null until a caller
    /// assigns it.
    /// </summary>
    public ScanFeedback(bool isSuccess, string scanResultTitle)
    {
        IsSuccess = isSuccess;
        ScanResultTitle = scanResultTitle;
    }

    public bool IsSuccess { get; set; }

    public bool IsPassive { get; set; }

    public string ScanResultTitle { get; set; }

    public string ScanStatusDisplay { get; set; }

    public string Message { get; set; }

    public string EventName { get; set; }

    public string AreaName { get; set; }

    public string EntranceName { get; set; }

    public string TicketInfo { get; set; }

    public string SeatInfo { get; set; }

    public string CustomerName { get; set; }

    public string Barcode { get; set; }

    public string ScanModeDisplay { get; set; }
}
