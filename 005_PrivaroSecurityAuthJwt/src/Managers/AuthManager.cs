/*
 * Issues HMAC-signed access and refresh token pairs backed by a local cache, exchanges refresh
 * tokens, and revokes access for each user key. Each refresh token is cached under its own value
 * and also listed in usersRefreshTokens under the caller's cacheKey, so the Remove methods can
 * find every pair for a user. Revoking stores the access token in the same cache as a key mapped
 * to itself, which IsAccessTokenAuthorized reads as blocked.
 */
using Privaro.Cache.Managers;
using Privaro.Security.Auth.Jwt.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;
using NLog;
namespace Privaro.Security.Auth.Jwt.Managers;
/// <summary>
/// Refresh-token flow backed by a local cache plus an in-memory list of refresh tokens per user
/// cache key, used for revoking sessions. The lists are read and changed under a lock on the
/// dictionary, so concurrent sign-ins, refreshes and revocations lose no refresh token.
/// </summary>
public class AuthManager : TokenManager, IAuthManager
{

    /// <summary>
    /// Maps a cacheKey chosen by the caller to the refresh tokens issued under it; only the two
    /// Remove methods delete keys.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<RefreshToken>> usersRefreshTokens;
    private readonly ICacheManager cache;
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    public AuthManager(ICacheManager cache)
    {
        usersRefreshTokens = new ConcurrentDictionary<string, List<RefreshToken>>();
        this.cache = cache;
    }

    /// <summary>
    /// Returns a bare access token with no refresh token and no tracking, so RemoveAllUserAccess
    /// cannot blacklist it.
    /// </summary>
    public string GetUserAccessToken(IEnumerable<Claim> claims, DateTime now, string secretTokenKey, int accessTokenTimeout = 5)
    {
        return GetAccessToken(claims, now, secretTokenKey, accessTokenTimeout);
    }

    /// <summary>
    /// Each call adds a new refresh token to the cacheKey's list, so several sign-ins under one key
    /// keep several sessions alive.
    /// </summary>
    public UserAuth GetUserAuth(string cacheKey, IEnumerable<Claim> claims, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5)
    {
        var accessToken = GetAccessToken(claims, now, secretTokenKey, accessTokenTimeout);
        var refreshToken = GetRefreshToken(refreshTokenTimeout, accessToken);

        SetCache(cacheKey, refreshToken, refreshTokenTimeout);

        return new UserAuth
        {
            AccessToken = accessToken,
            RefreshToken = refreshToken,
        };
    }

    public UserAuth Refresh(string cacheKey, string refreshToken, string accessToken, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5)
    {
        // Claims come from the old access token, so the new token carries the same identity.
        return Refresh(cacheKey, refreshToken, accessToken, now, refreshTokenTimeout, secretTokenKey, GetClaims(accessToken, secretTokenKey), accessTokenTimeout);
    }

    /// <summary>
    /// Lets the caller supply new claims. The old token is still decoded to check its signature and
    /// that its header alg is HS256, which GetAccessToken produces.
    /// </summary>
    public UserAuth Refresh(string cacheKey, string refreshToken, string accessToken, DateTime now, int refreshTokenTimeout, string secretTokenKey, IEnumerable<Claim> claims, int accessTokenTimeout = 5)
    {
        var token = DecodeJwtToken(accessToken, secretTokenKey).Item2;
        if (token == null || !token.Header.Alg.Equals(SecurityAlgorithms.HmacSha256, StringComparison.OrdinalIgnoreCase))
            throw new SecurityTokenException("Invalid token");

        // The refresh token must still be cached, not expired against now (UTC, like ExpireAt) and
        // paired with exactly this access token; any failed check throws.
        RefreshToken storedToken = cache.Get<RefreshToken>(refreshToken);
        if (storedToken == null || storedToken.ExpireAt < now || !string.Equals(storedToken.AccessToken, accessToken, StringComparison.Ordinal))
            throw new SecurityTokenException("Invalid token");

        // Runs only after every check passes, so a rejected attempt leaves the refresh token
        // usable. GetUserAuth then adds the new pair to the same list.
        RefreshCache(cacheKey, refreshToken, accessToken, now);

        return GetUserAuth(cacheKey, claims, now, refreshTokenTimeout, secretTokenKey, accessTokenTimeout);
    }

    /// <summary>
    /// Revokes one session. It clears the cached refresh tokens paired with the given access token
    /// and drops them from the list, removing the key when none remain. It then blacklists the
    /// access token, even when cacheKey is unknown.
    /// </summary>
    public void RemoveUniqueUserAccess(string expiredAccessToken, string cacheKey, int accessTokenTimeout = 5, int defaultClockSkew = 5)
    {
        lock (usersRefreshTokens)
        {
            usersRefreshTokens.TryGetValue(cacheKey, out List<RefreshToken> refreshTokensOfUser);
            if (refreshTokensOfUser != null)
            {
                var keysToClear = refreshTokensOfUser.Where(rt => rt.AccessToken == expiredAccessToken).Select(x => x.Token ?? string.Empty).ToList();

                if (keysToClear != null)
                {
                    logger.Debug($"---- cache.Clear keys count: {keysToClear.Count}");
                    cache.Clear(keysToClear);
                }

                var refreshTokensOfUserToKeep = refreshTokensOfUser.Where(rt => rt.AccessToken != expiredAccessToken).ToList();
                if (refreshTokensOfUserToKeep.Count > 0)
                {
                    logger.Debug($"-- usersRefreshTokens.TryUpdate cacheKey : {cacheKey}, newValue count: {refreshTokensOfUserToKeep.Count}, comparisonValue count: {refreshTokensOfUser.Count}");
                    // The lock keeps the list from being swapped meanwhile, so TryUpdate replaces it.
                    usersRefreshTokens.TryUpdate(cacheKey, refreshTokensOfUserToKeep, refreshTokensOfUser);
                }
                else
                {
                    logger.Debug("-- usersRefreshTokens.TryRemove cacheKey : " + cacheKey);
                    _ = usersRefreshTokens.TryRemove(cacheKey, out _);
                }
            }
        }

        // With the defaults this is 5 + 5 = 10 minutes, which covers the token's lifetime plus
        // clock skew when the same values were used to issue it.
        int accessTokenCacheDuration = accessTokenTimeout + defaultClockSkew;
        logger.Debug($"---- cache.Set revoked access token, duration: {DateTimeOffset.UtcNow.AddMinutes(accessTokenCacheDuration)}");
        cache.Set(expiredAccessToken, expiredAccessToken, DateTimeOffset.UtcNow.AddMinutes(accessTokenCacheDuration));
    }

    /// <summary>
    /// Revokes every session under cacheKey: it clears all its refresh tokens, drops the key and
    /// blacklists each paired access token. An unknown cacheKey does nothing, not even
    /// blacklisting.
    /// </summary>
    public void RemoveAllUserAccess(string cacheKey, int accessTokenTimeout = 5, int defaultClockSkew = 5)
    {
        lock (usersRefreshTokens)
        {
            usersRefreshTokens.TryGetValue(cacheKey, out List<RefreshToken> refreshTokensOfUser);
            if (refreshTokensOfUser != null)
            {
                var keysToClear = refreshTokensOfUser.Select(x => x.Token ?? string.Empty).ToList();
                if (keysToClear != null)
                {
                    logger.Debug($"---- cache.Clear keys count: {keysToClear.Count}");
                    cache.Clear(keysToClear);
                }
                logger.Debug("-- usersRefreshTokens.TryRemove cacheKey : " + cacheKey);
                _ = usersRefreshTokens.TryRemove(cacheKey, out _);
                int accessTokenCacheDuration = accessTokenTimeout + defaultClockSkew;
                refreshTokensOfUser.ForEach(rt => { logger.Debug($"---- cache.Set revoked access token, duration: {DateTimeOffset.UtcNow.AddMinutes(accessTokenCacheDuration)}"); cache.Set(rt.AccessToken, rt.AccessToken, DateTimeOffset.UtcNow.AddMinutes(accessTokenCacheDuration)); });
            }
        }
    }

    /// <summary>
    /// Returns true when the cache has no entry for the token; a revoked token maps to itself, so
    /// any non-null value blocks it.
    /// </summary>
    public bool IsAccessTokenAuthorized(string currentAccessToken)
    {
        string alreadyDeconnectedAccessToken = cache.Get<string>(currentAccessToken);
        return alreadyDeconnectedAccessToken == null ? true : false;
    }

    /// <summary>
    /// Caches the refresh token until refreshTokenTimeout minutes from UTC now, then adds it to the
    /// cacheKey's list. A token with an empty value is neither cached nor tracked.
    /// </summary>
    private void SetCache(string cacheKey, RefreshToken refreshToken, double refreshTokenTimeout)
    {
        if (refreshToken != null && !string.IsNullOrEmpty(refreshToken.Token))
        {
            logger.Debug($"---- cache.Set refresh token, duration: {DateTimeOffset.UtcNow.AddMinutes(refreshTokenTimeout)}");
            cache.Set(refreshToken.Token, refreshToken, DateTimeOffset.UtcNow.AddMinutes(refreshTokenTimeout));

            lock (usersRefreshTokens)
            {
                usersRefreshTokens.TryGetValue(cacheKey, out List<RefreshToken> refreshTokens);
                if (refreshTokens != null)
                {
                    logger.Debug("-- usersRefreshTokens add");
                    // The existing list is changed in place, so AddOrUpdate below stores the same
                    // list again; for example, a second sign-in brings the count to 2.
                    refreshTokens.Add(refreshToken);
                }
                else
                {
                    logger.Debug("-- usersRefreshTokens new");
                    refreshTokens = new List<RefreshToken>() { refreshToken };
                }
                logger.Debug("-- usersRefreshTokens.AddOrUpdate cacheKey : " + cacheKey + ", refreshTokens count: " + refreshTokens.Count);
                _ = usersRefreshTokens.AddOrUpdate(cacheKey, refreshTokens, (s, c) => refreshTokens);
            }
        }
    }

    /// <summary>
    /// Drops the used refresh token and expired ones from the user's list, keeping the user's other
    /// live sessions, and clears the used refresh token after a grace delay of
    /// graceAccessTokenTimeout seconds, 30 by default.
    /// </summary>
    private void RefreshCache(string cacheKey, string refreshToken, string accessToken, DateTime now, int graceAccessTokenTimeout = 30)
    {
        lock (usersRefreshTokens)
        {
            usersRefreshTokens.TryGetValue(cacheKey, out List<RefreshToken> refreshTokens);
            if (refreshTokens != null)
            {
                // Keeps only entries other than the used token whose ExpireAt is not before now.
                // The filtered list is stored even when empty, so the key stays until a Remove
                // method drops it.
                refreshTokens = refreshTokens.Where(rt => rt.Token != refreshToken && rt.ExpireAt >= now).ToList();
                logger.Debug("-- usersRefreshTokens.AddOrUpdate cacheKey : " + cacheKey + ", refreshTokens count: " + refreshTokens.Count);
                _ = usersRefreshTokens.AddOrUpdate(cacheKey, refreshTokens, (s, c) => refreshTokens);
            }
        }

        // The delay is counted from the caller's now, not the clock, so now must be the current
        // UTC time for the 30 seconds to start at this call.
        if (cache.Get<RefreshToken>(refreshToken) != null)
        {
            logger.Debug($"---- cache.Clear refresh token, delay: {now.AddSeconds(graceAccessTokenTimeout)}");
            cache.Clear<RefreshToken>(refreshToken, now.AddSeconds(graceAccessTokenTimeout));
        }
    }
}
