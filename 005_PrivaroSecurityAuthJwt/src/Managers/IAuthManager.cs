using System;
using System.Collections.Generic;
using System.Security.Claims;
using Privaro.Security.Auth.Jwt.Models;

namespace Privaro.Security.Auth.Jwt.Managers
{
    public interface IAuthManager : ITokenManager
    {
        /// <summary>
        /// Get new access Token
        /// </summary>
        /// <param name="claims">Claims used to create Tokens</param>
        /// <param name="now">“now” time used to generate Tokens</param>
        /// <param name="secretTokenKey">AppSettings.json : Connectionstring:SecretToken </param>
        /// <param name="accessTokenTimeout">AppSettings.json : TimeoutExpiration:AccessToken </param>
        string GetUserAccessToken(IEnumerable<Claim> claims, DateTime now, string secretTokenKey, int accessTokenTimeout = 5);

        /// <summary>
        /// Get new access Token and refresh Token
        /// </summary>
        /// <param name="claims">Claims used to create Tokens</param>
        /// <param name="now">“now” time used to generate Tokens</param>
        /// <param name="secretTokenKey">AppSettings.json : Connectionstring:SecretToken </param>
        /// <param name="refreshTokenTimeout">AppSettings.json : TimeoutExpiration:RefreshToken </param>
        /// <param name="accessTokenTimeout">AppSettings.json : TimeoutExpiration:AccessToken </param>
        UserAuth GetUserAuth(string cacheKey, IEnumerable<Claim> claims, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5);

        /// <summary>
        /// Refresh our Tokens for a specific lifetime, and update Tokens inside the Cache
        /// </summary>
        /// <param name="refreshToken">Current RefreshToken inside the Cache</param>
        /// <param name="accessToken">used to get new Claims to create new Tokens ( eventual claims update )</param>
        /// <param name="now">“now” time used to generate Tokens</param>
        /// <param name="secretTokenKey">AppSettings.json : Connectionstring:SecretToken </param>
        /// <param name="refreshTokenTimeout">AppSettings.json : TimeoutExpiration:RefreshToken </param>
        /// <param name="accessTokenTimeout">AppSettings.json : TimeoutExpiration:AccessToken </param>
        UserAuth Refresh(string cacheKey, string refreshToken, string accessToken, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5);

        /// <summary>
        /// Refresh our Tokens for a specific lifetime, and update Tokens inside the Cache
        /// </summary>
        UserAuth Refresh(string cacheKey, string refreshToken, string accessToken, DateTime now, int refreshTokenTimeout, string secretTokenKey, IEnumerable<Claim> claims, int accessTokenTimeout = 5);

        /// <summary>
        /// Timeout plus clock skew bounds how long a removed token could still pass validation, for
        /// example 5 + 5 = 10 minutes.
        /// </summary>
        void RemoveUniqueUserAccess(string expiredAccessToken, string cacheKey, int accessTokenTimeout, int defaultClockSkew);

        void RemoveAllUserAccess(string cacheKey, int accessTokenTimeout = 5, int defaultClockSkew = 5);

        /// <summary>
        /// Checks the revocation state for the token, beyond its signature and lifetime.
        /// </summary>
        bool IsAccessTokenAuthorized(string currentAccessToken);
    }
}
