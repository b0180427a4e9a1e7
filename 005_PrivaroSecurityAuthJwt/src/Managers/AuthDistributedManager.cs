/*
 * Issues HMAC-signed access tokens paired with single-use refresh tokens held in a distributed
 * cache, and exchanges a refresh token for a new pair. GetUserAuthAsync builds both tokens through
 * TokenManager and caches the refresh token under its own value. RefreshAsync checks the old
 * access token, uses up the cached refresh token, then calls GetUserAuthAsync again with the old
 * claims.
 */
using Privaro.Cache.Managers;
using Privaro.Security.Auth.Jwt.Models;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using NLog;
namespace Privaro.Security.Auth.Jwt.Managers;
public class AuthDistributedManager : TokenManager, IAuthDistributedManager
{

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    private readonly ICacheDistributedManager cacheDistributed;

    public AuthDistributedManager(ICacheDistributedManager cacheDistributed)
    {
        this.cacheDistributed = cacheDistributed;
    }

    public async Task<UserAuth> GetUserAuthAsync(IEnumerable<Claim> claims, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5)
    {
        var accessToken = GetAccessToken(claims, now, secretTokenKey, accessTokenTimeout);
        var refreshToken = GetRefreshToken(refreshTokenTimeout, accessToken);
       
        await SetCacheAsync(refreshToken, refreshTokenTimeout, accessTokenTimeout);

        return new UserAuth
        {
            AccessToken = accessToken,
            RefreshToken = refreshToken,
        };
    }


    /// <summary>
    /// Caching is skipped if either token string is empty, because both the cache key and the
    /// pairing check in RefreshAsync need them.
    /// </summary>
    private async Task SetCacheAsync(RefreshToken refreshToken, int refreshTokenTimeout, int accessTokenTimeout)
    {
        if (refreshToken != null && !string.IsNullOrEmpty(refreshToken.Token) && !string.IsNullOrEmpty(refreshToken.AccessToken))
        {
            logger.Debug($"---- cache.Set refresh token, duration: {DateTimeOffset.UtcNow.AddMinutes(refreshTokenTimeout)}");
            await cacheDistributed.SetCacheDataAsync(refreshToken.Token, refreshToken, refreshTokenTimeout);
        }
    }

    public async Task<UserAuth> RefreshAsync(string refreshTokenKey, string accessToken, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5)
    {
        // Only the signature is checked, not the lifetime, so an expired access token is still
        // accepted; a bad signature throws.
        var claims = GetClaims(accessToken, secretTokenKey);

        var token = DecodeJwtToken(accessToken, secretTokenKey).Item2;
        if (token == null || !token.Header.Alg.Equals(SecurityAlgorithms.HmacSha256, StringComparison.OrdinalIgnoreCase))
            throw new SecurityTokenException("Invalid token");

        RefreshToken storedToken = await cacheDistributed.GetCachedDataAsync<RefreshToken>(refreshTokenKey);
        logger.Debug("---- cache.Remove refresh token");
        // The entry is cleared before any check, so each refresh token works at most once, and
        // even a rejected attempt uses it up.
        cacheDistributed.Clear(refreshTokenKey);
        // now must be UTC, because ExpireAt comes from DateTime.UtcNow. For example, with a
        // 60-minute timeout the refresh fails once now is more than 60 minutes past the token's
        // issue.
        if (storedToken == null || storedToken.ExpireAt < now || !string.Equals(storedToken.AccessToken, accessToken, StringComparison.Ordinal))
            throw new SecurityTokenException("Invalid token");

        return await GetUserAuthAsync(claims, now, refreshTokenTimeout, secretTokenKey, accessTokenTimeout);
    }
}
