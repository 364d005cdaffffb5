/*
 * MediatR notification carrying one long MultRef, set at construction and settable afterwards.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection;

public class EventDetailsViewRequested : INotification
{
    public long MultRef { get; set; }
    
    public EventDetailsViewRequested(long multRef)
    {
        MultRef = multRef;
    }
}
