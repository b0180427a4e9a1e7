/*
 * Declares the shared contract for reading a token's claims with a secret key.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Privaro.Security.Auth.Jwt.Managers
{
    public interface ITokenManager
    {
        IEnumerable<Claim> GetClaims(string token, string secretTokenKey);
    }
}
