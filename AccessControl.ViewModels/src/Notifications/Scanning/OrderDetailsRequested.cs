/*
 * MediatR notification carrying an event id and a barcode; the constructor takes the event id
 * first and the barcode second.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class OrderDetailsRequested : INotification
{
    public OrderDetailsRequested(long eventId, string barcode)
    {
        Barcode = barcode;
        EventId = eventId;
    }

    public long EventId { get; }
    public string Barcode { get; }
}
