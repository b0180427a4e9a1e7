/*
 * Extracts the token from a request's Authorization header, or null when absent.
 */
using Microsoft.AspNetCore.Http;
using System.Linq;
using Privaro.Core.Helpers;

namespace Privaro.Security.Auth.Jwt.Extensions
{
    public static class HttpRequestExtension
    {
        public static string GetAccessToken(this HttpRequest httpRequest)
        {
            NullHelper.CheckNull(httpRequest);
            
            var authHeader = httpRequest.Headers["Authorization"].FirstOrDefault();
            if (authHeader == null)
            {
                return null;
            }

            // Keeps the last space-separated part: "Bearer abc" gives "abc"; a value without
            // spaces returns whole.
            return authHeader.Split(" ").Last();
        }
    }
}
