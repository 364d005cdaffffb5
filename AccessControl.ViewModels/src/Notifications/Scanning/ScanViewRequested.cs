using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

/// <summary>
/// Requests the scan view. Carries no data.
/// </summary>
public class ScanViewRequested : INotification
{
}
