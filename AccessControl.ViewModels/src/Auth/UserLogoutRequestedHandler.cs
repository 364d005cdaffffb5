/*
 * Handles UserLogoutRequested notifications by ending the session and then tearing down per-user
 * state in a fixed order. Only after the provider logout succeeds does it stop scheduled sync,
 * unregister the user from the device unless the session expired, let app settings react, and
 * finally clear the logged-in user. If logout fails, none of these steps run and the user stays
 * signed in locally.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Notifications.Auth;
using AccessControl.ViewModels.Sync;
using MediatR;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Auth;

public class UserLogoutRequestedHandler : INotificationHandler<UserLogoutRequested>
{
    private readonly IAuthContext _authContext;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IDeviceRegistrationService _deviceUpdateService;
    private readonly ISyncScheduler _syncScheduler;
    private readonly ILogger<UserLogoutRequestedHandler> _logger;

    public UserLogoutRequestedHandler(
        IAuthContext authContext
        , IAppSettingsService appSettingsService
        , IDeviceRegistrationService deviceUpdateService
        , ISyncScheduler syncScheduler
        , ILogger<UserLogoutRequestedHandler> logger)
    {
        _authContext = authContext ?? throw new ArgumentNullException(nameof(authContext));
        _appSettingsService = appSettingsService ?? throw new ArgumentNullException(nameof(appSettingsService));
        _deviceUpdateService = deviceUpdateService ?? throw new ArgumentNullException(nameof(deviceUpdateService));
        _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task Handle(UserLogoutRequested notification, CancellationToken cancellationToken)
    {
        // Logged as a warning for every request, including user-initiated ones.
        _logger.LogWarning("User logout requested (reason: {Reason})", notification.Reason);

        if (await _authContext.LogUserOutAsync(cancellationToken))
        {
            // Later steps pass CancellationToken.None, so once the provider logout has succeeded,
            // cleanup runs to completion even if the notification's token is cancelled.
            await _syncScheduler.Stop(CancellationToken.None);
            // An expired session can no longer reach the server, so the device stays registered
            // there; asking would only expire the session again.
            if (notification.Reason != LogoutReason.SessionExpired)
            {
                await _deviceUpdateService.UnregisterUserWithDevice();
            }
            await _appSettingsService.HandleUserLoggedOutAsync(CancellationToken.None);
            await _authContext.ResetLoggedInUserAsync(CancellationToken.None);
        }
    }
}
