/*
 * Signed-in user with tokens, identity details, and lists of partner sites and promoter codes.
 */
namespace AccessControl.Models;

public class User
{
    public int Id { get; set; }

    public string? AccessToken { get; set; }

    public string? IdentityToken { get; set; }

    public DateTime AccessTokenExpiration { get; set; }

    public int DefaultPartnersiteId { get; set; }

    public string? RefreshToken { get; set; }

    public string? Name { get; set; }

    public string? EmailAddress { get; set; }

    /// <summary>
    /// True only if the access and refresh tokens are non-blank and the expiry is set and later
    /// than UtcNow; an expiry one minute ago gives false.
    /// </summary>
    public bool HasValidTokens
        => !string.IsNullOrWhiteSpace(AccessToken) && !string.IsNullOrWhiteSpace(RefreshToken) && AccessTokenExpiration != DateTime.MinValue && AccessTokenExpiration > DateTime.UtcNow;

    public bool IsSuperuser { get; set; }

    public IReadOnlyList<int>? PromoterCodes { get; set; }

    public IReadOnlyList<PartnerSite>? PartnerSites { get; set; }

}
