/*
 * Holds an event's validated-ticket count, scan limit and optional attendance.
 */
namespace AccessControl.Core.Services.Interfaces;

public record EventScanStats
{
    public int ValidatedTickets { get; set; }

    public int MaximumTicketScansAllowed { get; set; }

    public int? Attendance { get; set; }
}
