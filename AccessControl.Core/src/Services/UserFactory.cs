/*
 * Builds a User from identity claims plus the session tokens.
 */
using AccessControl.Core.Factories.Interfaces;
using AccessControl.Models;
using System.Security.Claims;

namespace AccessControl.Core.Services;

public class UserFactory : IUserFactory
{
    public User CreateFromSecurityInfo(IEnumerable<Claim> claims,
        string accessToken,
        string identityToken,
        DateTime accessTokenExpiration,
        string refreshToken)
    {
        User user = new()
        {
            Id = int.Parse(claims.First(c => c.Type == "user_id").Value),
            Name = claims.First(c => c.Type == "full_name").Value,
            EmailAddress = claims.First(c => c.Type == "email_address").Value,
            IsSuperuser = bool.Parse(claims.FirstOrDefault(c => c.Type == "is_superuser")?.Value ??
                                     bool.FalseString),
            DefaultPartnersiteId = int.Parse(claims.First(c => c.Type == "partner_site_id").Value),
            AccessToken = accessToken,
            IdentityToken = identityToken,
            AccessTokenExpiration = accessTokenExpiration,
            RefreshToken = refreshToken,
            PartnerSites = new List<PartnerSite>(),
            PromoterCodes = claims.Where(c => c.Type == "prom_code")
                .Select(c => int.Parse(c.Value))
                .ToList()
        };

        return user;
    }
}
