/*
 * Empty MediatR notification; publishing it is the whole signal, with no payload.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class AppLocked : INotification
{
}
