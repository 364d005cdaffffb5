/*
 * MediatR notification carrying optional event ids to preselect. Null is stored unchanged, and a
 * lazy sequence is kept by reference, so it is evaluated when a handler enumerates it.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class EventSelectorViewRequested : INotification
{
    public EventSelectorViewRequested(IEnumerable<long>? preSelectedEvents)
    {
        PreSelectedEvents = preSelectedEvents;
    }

    public IEnumerable<long>? PreSelectedEvents { get; }
}
