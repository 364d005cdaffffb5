/*
 * Supplies OAuth tokens from the logged-in user that IUserProvider holds, and renews them through
 * an OpenID Connect refresh-token request. Its three properties read that user each time, so they
 * reflect a refresh at once. With no user or no refresh token, RefreshAsync sends no request and
 * returns false. On success it writes the new tokens onto the same user object and then persists
 * them through IAppSettingsService.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Microsoft.Extensions.Logging;


namespace AccessControl.Core.Providers;

public class TokenProvider : ITokenProvider
{
    private readonly OidcClient _oidcClient;
    private readonly IUserProvider _userProvider;
    private readonly IAppSettingsService _appSettingsService;
    private readonly ILogger<TokenProvider> _logger;

    public TokenProvider(
        OidcClient oidcClient,
        IUserProvider userProvider,
        IAppSettingsService appSettingsService,
        ILogger<TokenProvider> logger)
    {
        _oidcClient = oidcClient ?? throw new ArgumentNullException(nameof(oidcClient));
        _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
        _appSettingsService = appSettingsService ?? throw new ArgumentNullException(nameof(appSettingsService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public string? AccessToken => _userProvider.LoggedInUser?.AccessToken;
    public DateTime? AccessTokenExpiration => _userProvider.LoggedInUser?.AccessTokenExpiration;
    public string? RefreshToken => _userProvider.LoggedInUser?.RefreshToken;

    public async Task<bool> RefreshAsync(CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(_userProvider.LoggedInUser?.RefreshToken))
        {
            return false;
        }

        var refreshResult = await _oidcClient.RefreshTokenAsync(_userProvider.LoggedInUser.RefreshToken, null, null, cancellationToken).ConfigureAwait(false);

        // A failed refresh is reported only as false, and the user's stored tokens stay unchanged.
        if (refreshResult.IsError)
        {
            return false;
        }

        _userProvider.LoggedInUser.AccessToken = refreshResult.AccessToken;
        // The expiry is worked out locally from ExpiresIn seconds against the current UTC time.
        // For example, a lifetime of 3600 refreshed at 10:00 UTC gives an expiry of 11:00 UTC.
        _userProvider.LoggedInUser.AccessTokenExpiration = DateTime.UtcNow.AddSeconds(refreshResult.ExpiresIn);

        // A server may not issue a new refresh token; keeping the old one in that case leaves the
        // user able to refresh again.
        if (!string.IsNullOrWhiteSpace(refreshResult.RefreshToken))
        {
            _userProvider.LoggedInUser.RefreshToken = refreshResult.RefreshToken;
        }

        // Saving is best effort. Any exception, cancellation included, is logged as a warning, and
        // the method still returns true because the in-memory user already holds the new tokens.
        try
        {
            await _appSettingsService.UpdateUserTokensAsync(
                _userProvider.LoggedInUser.Id,
                _userProvider.LoggedInUser.AccessToken,
                _userProvider.LoggedInUser.AccessTokenExpiration,
                _userProvider.LoggedInUser.RefreshToken,
                cancellationToken);

            _logger.LogDebug("User auth credentials has been updated");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to save user tokens");
        }

        return true;
    }
}
