/*
 * Stores the signed-in user's settings and tokens as one UserSetting row through an EF Core
 * context, and maps that row to and from the User model. Every read of the row goes through
 * GetUserSettingsAsync, which uses SingleOrDefaultAsync, so it throws if more than one row exists.
 * AddUserSettingsAsync keeps the table to a single row by deleting any existing row before it adds
 * the new one. Token updates and logout change that row in place and save it.
 * AttachPartnerSitesAsync also copies the sites onto the in-memory logged-in user from the user
 * provider, so the stored row and the live user match.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Core.Providers.Interfaces;
using Microsoft.EntityFrameworkCore;
using AccessControl.Models;

namespace AccessControl.Maui.Infrastructure
{
    public class AppSettingsService : IAppSettingsService
    {
        private readonly AppDbContext _appDbContext;
        private readonly IUserProvider _userProvider;

        public AppSettingsService(
            AppDbContext appDbContext,
            IUserProvider userProvider)
        {
            _appDbContext = appDbContext
                ?? throw new ArgumentNullException(nameof(appDbContext));

            _userProvider = userProvider
                ?? throw new ArgumentNullException(nameof(userProvider));
        }

        /// <summary>
        /// Returns null when no row is stored. Otherwise it copies the row field by field into a
        /// new User, mapping Token to AccessToken and TokenExpiration to AccessTokenExpiration.
        /// </summary>
        public async Task<User?> GetUserAsync(CancellationToken cancellationToken = default)
        {
            var entity = await GetUserSettingsAsync(cancellationToken);
            if (entity is null)
            {
                return null;
            }

            return new User
            {
                Id = entity.Id,
                Name = entity.Name,
                EmailAddress = entity.EmailAddress,
                IsSuperuser = entity.IsSuperuser,
                AccessToken = entity.Token,
                IdentityToken = entity.IdentityToken,
                AccessTokenExpiration = entity.TokenExpiration,
                RefreshToken = entity.RefreshToken,
                PartnerSites = entity.PartnerSites
            };
        }

        /// <summary>
        /// Requires a stored settings row. The sites are saved first, and the in-memory logged-in
        /// user is changed only after SaveChangesAsync has completed without throwing.
        /// </summary>
        public async Task AttachPartnerSitesAsync(
            IReadOnlyList<PartnerSite> partnerSites, CancellationToken cancellationToken = default)
        {
            var userSettings = await GetUserSettingsAsync(cancellationToken);
            userSettings.PartnerSites = partnerSites;

            await _appDbContext.SaveChangesAsync(cancellationToken);

            _userProvider.LoggedInUser.PartnerSites = partnerSites;
        }

        /// <summary>
        /// Replaces the row rather than updating it. The old row is removed in its own
        /// SaveChangesAsync before the new row is added, so the single-row rule holds even when the
        /// user Id changes. If the second save fails, the table is left empty.
        /// </summary>
        public async Task AddUserSettingsAsync(
            User user, CancellationToken cancellationToken = default)
        {
            await DeleteUserSettingsAsync(cancellationToken);

            var userSettings = new UserSetting
            {
                Id = user.Id,
                Token = user.AccessToken,
                IdentityToken = user.IdentityToken,
                TokenExpiration = user.AccessTokenExpiration,
                RefreshToken = user.RefreshToken,
                Name = user.Name,
                EmailAddress = user.EmailAddress,
                IsSuperuser = user.IsSuperuser,
                PartnerSites = user.PartnerSites
            };
            _appDbContext.UserSettings.Add(userSettings);
            await _appDbContext.SaveChangesAsync(cancellationToken);
        }

        public async Task UpdateUserTokensAsync(
            int userId,
            string accessToken,
            DateTime accessTokenExpiration,
            string refreshToken,
            CancellationToken cancellationToken = default)
        {
            // Finds the row by Id rather than taking the single row. If userId does not match the
            // stored user, nothing is found and the method does nothing. The identity token, name
            // and partner sites are never touched here.
            var userSettings = await _appDbContext.UserSettings
                .FirstOrDefaultAsync(u => u.Id == userId, cancellationToken);

            if (userSettings != null)
            {
                userSettings.Token = accessToken;
                userSettings.TokenExpiration = accessTokenExpiration;
                userSettings.RefreshToken = refreshToken;
                await _appDbContext.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Sets the three tokens to empty strings but keeps the row, so Id, name, email and partner
        /// sites survive logout. Does nothing when no row exists.
        /// </summary>
        public async Task HandleUserLoggedOutAsync(
            CancellationToken cancellationToken = default)
        {
            var entity = await GetUserSettingsAsync(cancellationToken);
            if (entity != null)
            {
                entity.Token = string.Empty;
                entity.RefreshToken = string.Empty;
                entity.IdentityToken = string.Empty;

                await _appDbContext.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Returns null on an empty table and throws InvalidOperationException if there are two or
        /// more rows. All other members rely on this single lookup.
        /// </summary>
        public async Task<UserSetting?> GetUserSettingsAsync(
            CancellationToken cancellationToken = default)
            => await _appDbContext.UserSettings.SingleOrDefaultAsync(cancellationToken);

        /// <summary>
        /// Saves the removal at once, so the table is already empty before AddUserSettingsAsync
        /// adds the replacement.
        /// </summary>
        private async Task DeleteUserSettingsAsync(
            CancellationToken cancellationToken = default)
        {
            var existing = await GetUserSettingsAsync(cancellationToken);
            if (existing != null)
            {
                _appDbContext.UserSettings.Remove(existing);
                await _appDbContext.SaveChangesAsync(cancellationToken);
            }
        }
    }
}
