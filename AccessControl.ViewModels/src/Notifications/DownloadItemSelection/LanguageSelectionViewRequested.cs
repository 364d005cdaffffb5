/*
 * Empty MediatR notification with no data, so only its publication matters.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection
{
    public class LanguageSelectionViewRequested : INotification
    {
    }
}
