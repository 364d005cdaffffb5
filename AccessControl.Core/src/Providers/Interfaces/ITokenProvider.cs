/*
 * Exposes the current user's access and refresh tokens, and refreshes them with a success flag.
 */
namespace AccessControl.Core.Providers.Interfaces;

public interface ITokenProvider
{
    string? AccessToken { get; }
    DateTime? AccessTokenExpiration { get; }
    string? RefreshToken { get; }
    Task<bool> RefreshAsync(CancellationToken cancellationToken = default);
}
