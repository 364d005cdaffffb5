/*
 * Holds the signed-in user and performs OpenID Connect login and logout through OidcClient,
 * publishing MediatR notifications on success. Online, login runs the browser flow, hidden when
 * the passed user has valid tokens, and builds the user from the returned claims and tokens.
 * Offline, it accepts only a passed user whose tokens are still valid. Logout ends the provider
 * session but leaves LoggedInUser set, and ResetLoggedInUserAsync clears it afterwards.
 * IsLoginInProgress is observable, so a view can bind to it while a login runs.
 */
using System.Diagnostics.CodeAnalysis;
using AccessControl.Core.Factories.Interfaces;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Models;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.Auth;
using CommunityToolkit.Mvvm.ComponentModel;
using IdentityModel.OidcClient;
using MediatR;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Auth;

public sealed partial class AuthContext : ObservableObject, IAuthContext, IUserProvider
{
    private readonly OidcClient _oidcClient;
    private readonly IUserFactory _userFactory;
    private readonly IMediator _mediator;
    private readonly IConnectivity _connectivity;
    private readonly ILogger<AuthContext> _logger;
    /// <summary>
    /// Most recent login response; each online attempt overwrites it.
    /// </summary>
    private LoginResult? _loginResult;
    /// <summary>
    /// Null means nobody is signed in; IsLoggedIn is derived from it.
    /// </summary>
    private User? _loggedInUser = null;
    [ObservableProperty]
    private bool _isLoginInProgress = false;

    public bool IsLoggedIn => _loggedInUser is not null;

    public AuthContext(OidcClient oidcClient, IUserFactory userFactory, IMediator mediator, IConnectivity connectivity, ILogger<AuthContext> logger)
    {
        _oidcClient = oidcClient ?? throw new ArgumentNullException(nameof(oidcClient));
        _userFactory = userFactory ?? throw new ArgumentNullException(nameof(userFactory));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public User? LoggedInUser => _loggedInUser;

    public async Task<bool> LogUserInAsync(User? user = null, CancellationToken cancellationToken = default)
    {
        try
        {
            if (_connectivity.IsOnline)
            {
                IsLoginInProgress = true;
                // The browser is hidden only when the user is non-null and HasValidTokens; a null
                // user or invalid tokens make it visible.
                _loginResult = await _oidcClient.LoginAsync(new LoginRequest
                {
                    BrowserDisplayMode = (user is not null && user.HasValidTokens) ? IdentityModel.OidcClient.Browser.DisplayMode.Hidden : IdentityModel.OidcClient.Browser.DisplayMode.Visible
                }, cancellationToken: cancellationToken);

                // login_required is the OpenID Connect error returned when a request cannot sign
                // in without user interaction. The retry passes a null request, so OidcClient uses
                // its default request settings.
                if (user is not null && _loginResult.Error == "login_required")
                {
                    _loginResult = await _oidcClient.LoginAsync(null, cancellationToken: cancellationToken);
                }

                // An error from either attempt ends login here, and _loggedInUser keeps its
                // earlier value.
                if (_loginResult.IsError)
                {
                    _logger.LogError(_loginResult.Error);
                    return false;
                }

                var loginResultUser = _loginResult.User;
                // Expiration is computed locally as the current UTC time plus ExpiresIn seconds;
                // for example, 3600 gives one hour from now.
                _loggedInUser = _userFactory.CreateFromSecurityInfo
                (
                    claims: loginResultUser.Claims
                    , accessToken: _loginResult.AccessToken
                    , identityToken: _loginResult.IdentityToken
                    , accessTokenExpiration: DateTime.UtcNow.AddSeconds(_loginResult.TokenResponse.ExpiresIn)
                    , refreshToken: _loginResult.RefreshToken
                );

                _logger.LogInformation("User {user} logged in successfully (online)", _loggedInUser.Name);
                // Online logins publish UserLoggedIn with the user, while the offline path
                // publishes UserLoginCompleted with no payload.
                await _mediator.Publish(new UserLoggedIn(_loggedInUser), cancellationToken);
                return true;
            }
            else
            {
                // Offline, no new tokens can be obtained, so only a supplied user whose tokens are
                // still valid is accepted; otherwise control falls through to return false.
                if (user is not null && user.HasValidTokens)
                {
                    _loggedInUser = user;
                    _logger.LogInformation("User {user} logged in successfully (offline)", _loggedInUser.Name);
                    await _mediator.Publish(new UserLoginCompleted(), cancellationToken);
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed user login");
        }
        finally
        {
            // Reset on every exit, including the offline path where it was never set to true.
            IsLoginInProgress = false;
        }

        return false;
    }

    public async Task<bool> LogUserOutAsync(CancellationToken cancellationToken = default)
    {
        // With nobody signed in, logout counts as already done and returns true.
        if (LoggedInUser is not null)
        {
            try
            {
                var result = await _oidcClient.LogoutAsync(new LogoutRequest
                {
                    IdTokenHint = LoggedInUser.IdentityToken,
                    BrowserDisplayMode = IdentityModel.OidcClient.Browser.DisplayMode.Hidden
                }, cancellationToken);

                if (result.IsError)
                {
                    _logger.LogError(result.Error);
                }
                else
                {
                    _logger.LogInformation("User {user} logged out successfully.", _loggedInUser?.Name);
                    await _mediator.Publish(new UserLogoutCompleted(), cancellationToken);
                }

                // On error the user stays set and UserLogoutCompleted is not published.
                return !result.IsError;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed user logout");
                return false;
            }
        }
        else return true;
    }

    /// <summary>
    /// Only clears the user; UserLogoutRequestedHandler calls it after its other cleanup steps.
    /// </summary>
    public Task ResetLoggedInUserAsync(CancellationToken cancellationToken = default)
    {
        _loggedInUser = null;
        return Task.CompletedTask;
    }
}
