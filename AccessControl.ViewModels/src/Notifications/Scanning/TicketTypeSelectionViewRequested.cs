/*
 * MediatR notification carrying one event id, set once by the constructor.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class TicketTypeSelectionViewRequested : INotification
{
    public long EventId { get; private set; }

    public TicketTypeSelectionViewRequested(long eventId)
    {
        EventId = eventId;
    }
}
