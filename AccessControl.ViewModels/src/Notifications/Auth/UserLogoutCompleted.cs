/*
 * Bodiless MediatR notification declaration that carries no data at all.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Auth;

public class UserLogoutCompleted : INotification;
