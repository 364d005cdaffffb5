/*
 * MediatR notification stating whether an area configuration is involved and how many events were
 * downloaded.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection;

public class EventConfigurationChanged(bool isAreaConfiguration, int downloadedEventCount) : INotification
{
    public bool IsAreaConfiguration { get; } = isAreaConfiguration;

    public int DownloadedEventCount { get; } = downloadedEventCount;
}
