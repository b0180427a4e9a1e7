/*
 * Rejects revoked bearer tokens while a JWT is being validated, and writes a new random secret
 * into a JSON settings file. OnTokenValidatedAsync checks the context and passes it to
 * CheckForValidAccessTokenAsync. That method looks up the raw token in the request's
 * ICacheManager, where a revoked access token is stored under its own value.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Privaro.Cache.Managers;
using Privaro.Core.Helpers;
using Privaro.Security.Auth.Jwt.Extensions;
using System.IO;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privaro.Security.Auth.Jwt.Helpers;

public class JwtHelper : IJwtHelper
{
    public async Task OnTokenValidatedAsync(TokenValidatedContext context)
    {
        NullHelper.CheckNull(context);
        await CheckForValidAccessTokenAsync(context);
    }

    /// <summary>
    /// Acts only when the file exists and the JSON path already holds a non-null value; otherwise
    /// the file is left as it was. The 64 random bytes encode to an 86-character base64url string
    /// with no padding.
    /// </summary>
    public void GenerateAppSettingsSecret(string appSettingsPath, string jsonTokenKey)
    {
        if (File.Exists(appSettingsPath))
        {
            var tokenBytes = new byte[64];
            RandomNumberGenerator.Create().GetBytes(tokenBytes);
            var token = Base64UrlEncoder.Encode(tokenBytes);

            var settingsJsonStream = File.ReadAllText(appSettingsPath);
            var config = (JObject)JsonConvert.DeserializeObject(settingsJsonStream);
            // The cast throws InvalidCastException if the path selects an object or array instead
            // of a plain value.
            if (((JValue)config?.SelectToken(jsonTokenKey))?.Value != null)
            {
                ((JValue)config?.SelectToken(jsonTokenKey)).Value = token;
                // The whole document is written back indented, so the file's original formatting
                // is not kept.
                File.WriteAllText(appSettingsPath, JsonConvert.SerializeObject(config, Formatting.Indented));
            }
        }
    }

    /// <summary>
    /// Fails authentication when the request has no access token, or when the cache has any entry
    /// keyed by that token. Otherwise the context, which has already passed validation, is left
    /// unchanged.
    /// </summary>
    protected async Task CheckForValidAccessTokenAsync(TokenValidatedContext context)
    {
        var httpRequest = context.HttpContext.Request;
        var currentAccessToken = httpRequest.GetAccessToken();
        if (!string.IsNullOrEmpty(currentAccessToken))
        {
            var cache = context.HttpContext.RequestServices.GetRequiredService<ICacheManager>();
            string revokedAccessToken = cache.Get<string>(currentAccessToken);
            if (revokedAccessToken != null)
            {
                context.Fail("Unauthorized");
            }
        }
        else
        {
            context.Fail("Unauthorized");
        }
        await Task.CompletedTask;
    }
}
