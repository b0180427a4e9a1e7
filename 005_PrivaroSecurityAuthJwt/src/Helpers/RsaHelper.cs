/*
 * Creates RSA key pairs as base64 strings and turns those strings back into RsaSecurityKey objects
 * for signing or checking. It can also write a new pair into a JSON settings file. Keys travel as
 * base64 of PKCS#1 DER, so the strings GenerateKeys makes are the ones the two Create methods
 * import.
 */
namespace Privaro.Security.Auth.Jwt.Helpers;

using Microsoft.IdentityModel.Tokens;
using Privaro.Security.Auth.Jwt.Models;
using System;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class RsaHelper : IRsaHelper
{
    /// <summary>
    /// The key size is RSA.Create's default; the RSA object is disposed once both halves are
    /// exported.
    /// </summary>
    public RsaKeys GenerateKeys()
    {
        var res = new RsaKeys();
        using(var rsa = RSA.Create())
        {
            res.Public = Convert.ToBase64String(rsa.ExportRSAPublicKey());
            res.Private = Convert.ToBase64String(rsa.ExportRSAPrivateKey());
        }
        return res;
    }
    public RsaSecurityKey CreateRsaSecurityKeyPrivateFromString(string key)
    {
        // The RSA object is not disposed here, because the returned RsaSecurityKey keeps using it;
        // bad base64 or DER throws.
        var rsa = RSA.Create();
        rsa.ImportRSAPrivateKey(Convert.FromBase64String(key), out int _);
        var rsaKey = new RsaSecurityKey(rsa);
        return rsaKey;
    }
    public RsaSecurityKey CreateRsaSecurityKeyPublicFromString(string key)
    {
        var rsa = RSA.Create();
        rsa.ImportRSAPublicKey(Convert.FromBase64String(key), out int _);
        var rsaKey = new RsaSecurityKey(rsa);
        return rsaKey;
    }

    /// <summary>
    /// Does nothing unless the file exists, parses to an object and has the private-key path. The
    /// public path is optional, so the file can be saved with a new private key while its public
    /// half is dropped.
    /// </summary>
    public void GenerateAppSettingsKeys(string appSettingsPath, string jsonPrivateKeyPath, string jsonPublicKeyPath)
    {
        if (File.Exists(appSettingsPath))
        {
            var settingsJsonStream = File.ReadAllText(appSettingsPath);
            var config = JsonConvert.DeserializeObject<JObject>(settingsJsonStream);
            if (config != null)
            {
                var privateToken = config.SelectToken(jsonPrivateKeyPath);
                if (privateToken != null)
                {
                    var keys = GenerateKeys();
                    privateToken.Replace(keys.Private);
                    var publicToken = config.SelectToken(jsonPublicKeyPath);
                    if (publicToken != null)
                    {
                        publicToken.Replace(keys.Public);
                    }
                    File.WriteAllText(appSettingsPath, JsonConvert.SerializeObject(config, Formatting.Indented));
                }
            }
        }
    }
}
