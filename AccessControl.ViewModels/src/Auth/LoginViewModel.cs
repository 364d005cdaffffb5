/*
 * Backs the login page with three commands generated by the toolkit's RelayCommand attribute. They
 * sign in through the auth context, open the password reset page through the launcher, and publish
 * a request for the system status view. A failed login shows an error alert, while a failed reset
 * is only logged.
 */
using System.Diagnostics.CodeAnalysis;
using AccessControl.Core.Configuration;
using AccessControl.Resources;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.MyDevice;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace AccessControl.ViewModels.Auth;

public partial class LoginViewModel : ObservableObject
{
    private readonly IMediator _mediator;
    private readonly IOptions<EndpointOptions> _endpointOptions;
    private readonly IPopupManager _popupManager;
    private readonly ILogger<LoginViewModel> _logger;
    private readonly ILauncher _launcher;

    public LoginViewModel(IMediator mediator, ILauncher launcher, IOptions<EndpointOptions> endpointOptions,
        IAuthContext authContext, IPopupManager popupManager, ILogger<LoginViewModel> logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _launcher = launcher ?? throw new ArgumentNullException(nameof(launcher));
        _endpointOptions = endpointOptions ?? throw new ArgumentNullException(nameof(endpointOptions));
        AuthContext = authContext ?? throw new ArgumentNullException(nameof(authContext));
        _popupManager = popupManager;
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Public, so bindings can read IAuthContext members such as IsLoginInProgress.
    /// </summary>
    public IAuthContext AuthContext { get; }

    
    /// <summary>
    /// Generates LoginCommand. It calls LogUserInAsync with no user, so an online device always
    /// shows the visible login browser, and an offline device always fails and shows the alert.
    /// </summary>
    [RelayCommand]
    private async Task LoginAsync()
    {
        var loggedIn = await AuthContext.LogUserInAsync();
        if (!loggedIn)
        {
            await _popupManager.AlertAsync(Shared.Error_Title, Shared.FailedToLogin);
        }
    }

    [RelayCommand]
    private async Task ResetPasswordAsync()
    {
        try
        {
            // The configured PasswordResetUrl is converted to a string before launching; a launch
            // failure is logged and not shown to the user.
            await this._launcher.OpenAsync(this._endpointOptions.Value.PasswordResetUrl.ToString());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to reset user password");
        }
    }

    /// <summary>
    /// The generated command is SystemStatusCommand, and the notification is published without a
    /// cancellation token.
    /// </summary>
    [RelayCommand]
    private async Task SystemStatus()
    {
        await _mediator.Publish(new SystemStatusViewRequested(), CancellationToken.None);
    }
}
