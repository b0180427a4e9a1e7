/*
 * Declares asynchronous token issuing and refreshing that return a UserAuth, and inherits claim
 * reading from ITokenManager.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Privaro.Security.Auth.Jwt.Models;

namespace Privaro.Security.Auth.Jwt.Managers
{
    public interface IAuthDistributedManager : ITokenManager
    {
        Task<UserAuth> GetUserAuthAsync(IEnumerable<Claim> claims, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5);

        /// <summary>
        /// Takes the refresh token's key and the current access token, with the same timeouts and
        /// secret as issuing.
        /// </summary>
        Task<UserAuth> RefreshAsync(string refreshTokenKey, string accessToken, DateTime now, int refreshTokenTimeout, string secretTokenKey, int accessTokenTimeout = 5);
    }
}
