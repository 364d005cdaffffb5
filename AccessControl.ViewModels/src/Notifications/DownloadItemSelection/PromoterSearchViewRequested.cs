/*
 * Empty MediatR notification, so handlers receive nothing beyond the notification itself.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection
{
    public class PromoterSearchViewRequested : INotification
    {
    }
}
