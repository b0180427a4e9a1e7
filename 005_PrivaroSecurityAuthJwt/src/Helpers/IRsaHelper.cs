using Microsoft.IdentityModel.Tokens;
using System.Security.Cryptography;

namespace Privaro.Security.Auth.Jwt.Helpers
{
    public interface IRsaHelper
    {
        /// <summary>
        /// Create a RsaSecurityKey from an encrypted string 
        /// </summary>
        RsaSecurityKey CreateRsaSecurityKeyPrivateFromString(string key);

        /// <summary>
        /// Create a RsaSecurityKey from an encrypted string in another application
        /// <para>
        /// This method is used to get validate a token
        /// </para>
        /// </summary>
        RsaSecurityKey CreateRsaSecurityKeyPublicFromString(string key);


        /// <summary>
        /// This method is used to generate new rsa keys to your Program
        /// </summary>
        /// <param name="appSettingsPath">Path to your app settings file</param>
        /// <param name="jsonPrivateKeyPath">Key of the private key inside the app settings file</param>
        /// <param name="jsonPublicKeyPath">Key of the public key inside the app settings file</param>
        void GenerateAppSettingsKeys(string appSettingsPath, string jsonPrivateKeyPath, string jsonPublicKeyPath);
    }
}
