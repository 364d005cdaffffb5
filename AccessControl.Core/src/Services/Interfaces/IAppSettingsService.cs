/*
 * Keeps user data for the app. It reads and adds the user, updates only the tokens and expiry,
 * handles logout, reads user settings and attaches partner sites.
 */
using AccessControl.Models;

namespace AccessControl.Core.Services.Interfaces
{
    public interface IAppSettingsService
    {
        Task<User> GetUserAsync(CancellationToken cancellationToken = default);
        Task AddUserSettingsAsync(User user, CancellationToken cancellationToken = default);
        /// <summary>
        /// TokenProvider.RefreshAsync calls this after each successful refresh, passing the user's
        /// ID and the new token values.
        /// </summary>
        Task UpdateUserTokensAsync(int userId, string accessToken, DateTime accessTokenExpiration, string refreshToken, CancellationToken cancellationToken = default);
        Task HandleUserLoggedOutAsync(CancellationToken cancellationToken = default);
        Task<UserSetting> GetUserSettingsAsync(CancellationToken cancellationToken = default);
        Task AttachPartnerSitesAsync(IReadOnlyList<PartnerSite> partnerSites, CancellationToken cancellationToken = default);
    }
}
