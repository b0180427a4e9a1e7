/*
 * Signs JWT access tokens with RS256, using a private key given as a base64 PKCS#1 string that
 * RsaHelper parses. It keeps no state and issues no refresh tokens. Both public methods use the
 * current UTC time and share CreateAccessToken.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using Privaro.Security.Auth.Jwt.Helpers;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace Privaro.Security.Auth.Jwt.Managers;
public class AuthRsaManager : IAuthRsaManager
{

    private readonly IRsaHelper rsaHelper;
    public AuthRsaManager(IRsaHelper rsaHelper)
    {
        this.rsaHelper = rsaHelper;
    }
    public string GetAccessToken(IEnumerable<Claim> claims, string secretKeyPrivate, int accessTokenTimeout = 5)
    {
        return CreateAccessToken(claims, DateTime.UtcNow, secretKeyPrivate, accessTokenTimeout);
    }

    /// <summary>
    /// The key id goes into the token header as kid, so a verifier, for example an
    /// IssuerSigningKeyResolver, can pick the matching public key.
    /// </summary>
    public string GetAccessTokenWithKeyId(IEnumerable<Claim> claims, string secretKeyPrivate, string keyId, int accessTokenTimeout = 5)
    {
        return CreateAccessToken(claims, DateTime.UtcNow, secretKeyPrivate, accessTokenTimeout, keyId);
    }

    private string CreateAccessToken(IEnumerable<Claim> claims, DateTime now, string secretKeyPrivate, int accessTokenTimeout, string keyId = null)
    {
        // The key is parsed again on every call, and a null keyId leaves the header without a kid.
        RsaSecurityKey key = rsaHelper.CreateRsaSecurityKeyPrivateFromString(secretKeyPrivate);
        key.KeyId = keyId;
        var tokenHandler = new JwtSecurityTokenHandler();
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(claims),
            Expires = now.AddMinutes(accessTokenTimeout),
            SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256)
        };
        var token = tokenHandler.CreateToken(tokenDescriptor);
        var accessToken = tokenHandler.WriteToken(token);
        return accessToken;

    }
}
