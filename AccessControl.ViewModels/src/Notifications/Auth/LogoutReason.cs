/*
 * Reason for a logout request; SessionExpired makes UserLogoutRequestedHandler skip device
 * unregistration.
 */
namespace AccessControl.ViewModels.Notifications.Auth;

public enum LogoutReason
{
    UserInitiated,
    SessionExpired
}
