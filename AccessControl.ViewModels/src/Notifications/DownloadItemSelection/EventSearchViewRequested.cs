/*
 * Empty MediatR notification, where publishing it is the whole message.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection
{
    public class EventSearchViewRequested : INotification
    {
    }
}
