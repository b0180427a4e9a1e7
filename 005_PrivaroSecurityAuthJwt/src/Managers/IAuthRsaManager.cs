using System.Collections.Generic;
using System.Security.Claims;

namespace Privaro.Security.Auth.Jwt.Managers
{
    public interface IAuthRsaManager
    {
        /// <summary>
        /// Generate access Token
        /// </summary>
        /// <param name="claims">Claims used to create the access Token</param>
        /// <param name="secretKeyPrivate">AppSettings.json : Connectionstring:SecretPrivateRSAKeyToken (Important, don't give the public key)</param>
        /// <param name="accessTokenTimeout">AppSettings.json : TimeoutExpiration:AccessToken </param>
        string GetAccessToken(IEnumerable<Claim> claims, string secretKeyPrivate, int accessTokenTimeout = 5);

        /// <summary>
        /// Generate access Token by adding a claims [kid] inside
        /// </summary>
        /// <param name="claims">Claims used to create the access Token</param>
        /// <param name="keyId">this claims can be used to select a correct private key in the server and to validate the token</param>
        /// <param name="secretKeyPrivate">AppSettings.json : Connectionstring:SecretPrivateRSAKeyToken (Important, don't give the public key)</param>
        /// <param name="accessTokenTimeout">AppSettings.json : TimeoutExpiration:AccessToken </param>
        string GetAccessTokenWithKeyId(IEnumerable<Claim> claims, string secretKeyPrivate, string keyId, int accessTokenTimeout = 5);
    }
}
