/*
 * MediatR notification carrying a barcode and an event id; the constructor stores both, and
 * neither can be reassigned from outside the class.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class BarcodeScanHistoryRequested : INotification
{
    public BarcodeScanHistoryRequested(string barcode, long eventId)
    {
        Barcode = barcode;
        EventId = eventId;
    }

    public string Barcode { get; private set; }
    public long EventId { get; private set; }
}
