/*
 * Payload-free MediatR notification, so handlers react only to its publication.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Auth
{
    public class UserLoginCompleted : INotification
    {
    }
}
