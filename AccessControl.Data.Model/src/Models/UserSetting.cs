/*
 * Stored user settings holding a token, identity token, expiry, refresh token and partner sites,
 * like User but with no validity check.
 */
namespace AccessControl.Models
{
    public class UserSetting
    {
        public int Id { get; set; }
        public string? Token { get; set; }
        public string? IdentityToken { get; set; }
        public string? Name { get; set; } = null;
        public string? EmailAddress { get; set; }
        public DateTime TokenExpiration { get; set; }
        public string? RefreshToken { get; set; }

        public bool IsSuperuser { get; set; }

        public IReadOnlyList<PartnerSite>? PartnerSites { get; set; }
    }
}
