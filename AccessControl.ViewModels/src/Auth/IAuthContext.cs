/*
 * Sign-in state and operations, implemented by AuthContext, that let view models and handlers log
 * users in and out and reset the current user.
 */
using System.Diagnostics.CodeAnalysis;
using AccessControl.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AccessControl.ViewModels.Auth;

public interface IAuthContext
{
    bool IsLoggedIn { get; }
    bool IsLoginInProgress { get; }
    User? LoggedInUser { get; }
    Task<bool> LogUserInAsync(User? user = null, CancellationToken cancellationToken = default);
    Task<bool> LogUserOutAsync(CancellationToken cancellationToken = default);
    Task ResetLoggedInUserAsync(CancellationToken cancellationToken = default);
}
