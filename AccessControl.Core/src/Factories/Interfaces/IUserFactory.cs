/*
 * Builds a User from identity claims, the three tokens and the access-token expiry.
 */
using System.Security.Claims;

namespace AccessControl.Core.Factories.Interfaces;

public interface IUserFactory
{
    AccessControl.Models.User CreateFromSecurityInfo(IEnumerable<Claim> claims, string accessToken, string identityToken, DateTime accessTokenExpiration, string refreshToken);
}
