/*
 * MediatR notification carrying the user that logged in, which may be null.
 */
using AccessControl.Models;
using MediatR;

namespace AccessControl.ViewModels.Notifications.Auth;

public class UserLoggedIn(User? user) : INotification
{
    public User? User { get; } = user;
}
