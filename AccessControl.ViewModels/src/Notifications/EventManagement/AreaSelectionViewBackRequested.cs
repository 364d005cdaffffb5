/*
 * MediatR notification carrying an optional Area as its selection; null is stored as given, so
 * handlers must allow for it.
 */
using AccessControl.Data.Model;
using MediatR;

namespace AccessControl.ViewModels.Notifications.EventManagement;

public class AreaSelectionViewBackRequested : INotification
{
    public Area? Selection { get; private set; }

    public AreaSelectionViewBackRequested(Area? selection)
    {
        Selection = selection;
    }
}
