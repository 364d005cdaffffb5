/*
 * MediatR notification carrying the LogoutReason given at construction, which is read-only
 * afterwards.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Auth;

public class UserLogoutRequested(LogoutReason logoutReason) : INotification
{
    public LogoutReason Reason { get; } = logoutReason;
}
