/*
 * MediatR notification describing one completed scan. It carries the barcode, the event, area and
 * entrance names, the ScansResult value with its display text, and status, ticket, seat, customer
 * and message texts. Every property is get-only and is set once by the constructor.
 */
using AccessControl.ViewModels.Scan;
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class ScanPerformed : INotification
{
    /// <summary>
    /// The last two parameters are optional. A caller that omits them gets a null ScanModeDisplay
    /// and IsPassive set to false.
    /// </summary>
    public ScanPerformed(
        string barcode,
        string eventName,
        string areaName,
        string entranceName,
        ScansResult scansResult,
        string scansResultDisplay,
        string statusDisplay,
        string ticketInfo,
        string seatInfo,
        string customerName,
        string message,
        string? scanModeDisplay = null,
        bool isPassive = false)
    {
        EventName = eventName;
        AreaName = areaName;
        EntranceName = entranceName;
        ScansResult = scansResult;
        ScansResultDisplay = scansResultDisplay;
        StatusDisplay = statusDisplay;
        TicketInfo = ticketInfo;
        SeatInfo = seatInfo;
        CustomerName = customerName;
        IsPassive = isPassive;
        Message = message;
        Barcode = barcode;
        ScanModeDisplay = scanModeDisplay;
    }

    public string ScansResultDisplay { get; }
    public ScansResult ScansResult { get; }
    public string Barcode { get; }
    /// <summary>
    /// This is the only nullable text, so consumers must handle a missing scan mode display.
    /// </summary>
    public string? ScanModeDisplay { get; }
    public string EventName { get; }
    public string AreaName { get; }
    public string EntranceName { get; }
    public string StatusDisplay { get; }
    public string Message { get; }
    public string TicketInfo { get; }
    public string SeatInfo { get; }
    public string CustomerName { get; }
    public bool IsPassive { get; }
}
