/*
 * MediatR notification carrying an optional Entrance as its selection; null passes through
 * unchanged, so handlers must allow for it.
 */
using AccessControl.Data.Model;
using MediatR;

namespace AccessControl.ViewModels.Notifications.EventManagement;

public class EntranceSelectionViewBackRequested : INotification
{
    public Entrance? Selection { get; private set; }

    public EntranceSelectionViewBackRequested(Entrance? selection)
    {
        Selection = selection;
    }
}
