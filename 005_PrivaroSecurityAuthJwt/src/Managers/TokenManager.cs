/*
 * A base class that signs and checks HMAC-SHA256 access tokens with a shared secret, and creates
 * random refresh tokens paired with them. GetAccessToken and DecodeJwtToken both get the key
 * through GetSecret, so overriding it changes signing and checking together. The auth managers
 * build their sign-in and refresh flows on these members.
 */
using Privaro.Security.Auth.Jwt.Models;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;

namespace Privaro.Security.Auth.Jwt.Managers;
public class TokenManager : ITokenManager
{
    protected const string SECRET_CACHE_KEY = "SECRET_CACHE_KEY";

    public IEnumerable<Claim> GetClaims(string token, string secretTokenKey)
    {
        return DecodeJwtToken(token, secretTokenKey).Item1.Claims;
    }
    /// <summary>
    /// HmacSha256Signature is written to the header as alg HS256, the value the Refresh methods
    /// require; for example, now plus a 5-minute timeout becomes the exp claim.
    /// </summary>
    protected virtual string GetAccessToken(IEnumerable<Claim> claims, DateTime now, string secretTokenKey, int accessTokenTimeout)
    {
        var tokenHandler = new JwtSecurityTokenHandler();
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(claims),
            Expires = now.AddMinutes(accessTokenTimeout),
            SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(GetSecret(secretTokenKey)), SecurityAlgorithms.HmacSha256Signature)
        };
        var token = tokenHandler.CreateToken(tokenDescriptor);
        var accessToken = tokenHandler.WriteToken(token);
        return accessToken;
    }

    protected virtual byte[] GetSecret(string secretTokenKey)
    {
        // ASCII encoding turns every non-ASCII character into '?', so such secrets lose those
        // characters.
        return Encoding.ASCII.GetBytes(secretTokenKey);
    }

    protected RefreshToken GetRefreshToken(double refreshTokenTimeout, string accessToken)
    {
        // The 32 random bytes give a 44-character base64 string ending in '='; ExpireAt is in UTC.
        var randomNumber = new byte[32];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(randomNumber);
            string token = Convert.ToBase64String(randomNumber);
            return new RefreshToken
            {
                Token = token,
                AccessToken = accessToken,
                ExpireAt = DateTime.UtcNow.AddMinutes(refreshTokenTimeout)
            };
        }

    }

    protected (ClaimsPrincipal, JwtSecurityToken) DecodeJwtToken(string token, string secretTokenKey)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            throw new SecurityTokenException("Invalid token");
        }

        // Only the signature is checked, because issuer, audience and lifetime checks are off. An
        // expired token therefore still decodes, which lets refresh accept a lapsed access token.
        // A bad signature or a malformed token throws.
        TokenValidationParameters tokenValidationParameters = new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = new SymmetricSecurityKey(GetSecret(secretTokenKey)),
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateLifetime = false
        };
        var tokenHandler = new JwtSecurityTokenHandler();
        var principal = tokenHandler.ValidateToken(token, tokenValidationParameters, out SecurityToken securityToken);

        return (principal, securityToken as JwtSecurityToken);
    }
}
