using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

/// <summary>
/// Requests the sync history. Has no payload.
/// </summary>
public class SyncHistoryRequested : INotification
{
}
