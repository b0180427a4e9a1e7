using Microsoft.AspNetCore.Authentication.JwtBearer;
using System.Threading.Tasks;

namespace Privaro.Security.Auth.Jwt.Helpers
{
    public interface IJwtHelper
    {
        /// <summary>
        /// Called after the signature and lifetime checks pass; it can reject the token through the
        /// context.
        /// </summary>
        Task OnTokenValidatedAsync(TokenValidatedContext context);

        /// <summary>
        /// This method will generate a secret inside the app settings file specified when invoked
        /// </summary>
        /// <param name="appSettingsPath">Path to your app settings file</param>
        /// <param name="jsonTokenKey">Key of the secret inside the app settings file</param>
        void GenerateAppSettingsSecret(string appSettingsPath, string jsonTokenKey);
    }
}
