/*
 * MediatR notification carrying the selected events and an all-selected flag. Selection is set
 * only by the constructor, but IsAllSelected has a public setter, so any handler can change it.
 */
using AccessControl.Data.Model;
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class EventSelectorViewBackRequested : INotification
{
    public IEnumerable<Event> Selection { get; private set; }
    public bool IsAllSelected { get; set; }

    public EventSelectorViewBackRequested(IEnumerable<Event> selection, bool isAllSelected)
    {
        Selection = selection;
        IsAllSelected = isAllSelected;
    }
}
