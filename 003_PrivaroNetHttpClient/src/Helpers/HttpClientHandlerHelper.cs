using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System.Runtime.InteropServices;
using System.Text;

namespace Privaro.Net.HttpClient.Helpers;

/// <summary>
/// Classe statique donnant la configuration du HttpClientHandler en fonction des données de configuration du microservice
/// </summary>
public static class HttpClientHandlerHelper
{
    // Les constantes de configuration utiles
    private const string CONF_CONNECTION_SECTION = "Connection";

    private const string CONF_PROXYURL = "ProxyUrl";
    private const string CONF_PROXYPORT = "ProxyPort";
    private const string CONF_PROXYUSERNAME = "ProxyUserName";
    private const string CONF_PROXYPASSWORD = "ProxyPassword";
    private const string CONF_PROXYPASSCRYPTED = "ProxyPasswordCrypted";

    /// <summary>
    /// Appel de la dll MCFUNCTIONS pour la désencryption du mot de passe du proxy
    /// </summary>
    [DllImport("McFunctions.dll")]
#pragma warning disable SYSLIB1054 // Utilisez 'LibraryImportAttribute' plutôt que 'DllImportAttribute' pour générer au moment de la compilation le code de marshaling P/Invoke
    private static extern int lCryptDecryptProxyPassword(string param, StringBuilder destPassword, string srcPassword);
#pragma warning restore SYSLIB1054 // Utilisez 'LibraryImportAttribute' plutôt que 'DllImportAttribute' pour générer au moment de la compilation le code de marshaling P/Invoke

    /// <summary>
    /// Détermine le HttpClientHandler en fonction des valeurs de configuration
    /// </summary>
    public static HttpClientHandler GetHttpClientHandler(HostBuilderContext context)
    {
        var hostValue = context.Configuration.GetSection(CONF_CONNECTION_SECTION).GetValue<string>(CONF_PROXYURL);
        var userName = GetProxyUserName(context);
        var password = GetProxyPassword(context);
        // An empty or missing ProxyUrl means the system proxy settings are used instead of a fixed
        // address.
        if (!string.IsNullOrEmpty(hostValue)) // Custom proxy
        {
            var portString = context.Configuration.GetSection(CONF_CONNECTION_SECTION).GetValue<string>(CONF_PROXYPORT);
            var success = int.TryParse(portString, out int port);
            // ProxyUrl must be a bare host because the scheme is always prefixed. A missing or
            // non-numeric ProxyPort leaves the port out, so the http default of 80 applies.
            var address = success ? new Uri("http://" + hostValue + ":" + port.ToString()) : new Uri("http://" + hostValue);
            // Credentials need both a user name and a password. Either one alone falls back to the
            // handler without credentials.
            if (!CredentialsDefined(userName!, password!))
            {
                return CustomProxyWithoutCredentialsHandler(address);
            }
            else
            {
                return CustomProxyWithCredentialsHandler(address, userName!, password!);
            }
        }
        else // System proxy
        {
            if (!CredentialsDefined(userName!, password!))
            {
                return SystemProxyWithDefaultCredentialsHandler();
            }
            else
            {
                return SystemProxyWithCustomCredentialsHandler(userName!, password!);
            }
        }
    }

    /// <summary>
    /// Vérifie la défintion des credentials
    /// </summary>
    /// <param name="userName">Nom d'utilisateur du proxy</param>
    /// <param name="password">Password du proxy</param>
    /// <returns>Un booléen indiquant si les credentials sont définis ou non</returns>
    public static bool CredentialsDefined(string userName, string password)
    {
        // Null and empty count the same, so null arguments simply give false.
        return !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password);
    }

    // Configuration du HttpClientHandler en fonction des credentials définis
    private static HttpClientHandler CustomProxyWithCredentialsHandler(Uri uri, string userName, string password)
    {
        return new HttpClientHandler()
        {
            UseProxy = true,
            Proxy = new WebProxy
            {
                Address = uri,
                Credentials = new NetworkCredential(userName, password)
            }
        };
    }

    private static HttpClientHandler CustomProxyWithoutCredentialsHandler(Uri uri)
    {
        return new HttpClientHandler()
        {
            UseProxy = true,
            Proxy = new WebProxy
            {
                Address = uri
            }
        };
    }

    /// <summary>
    /// The system proxy is kept and only the credentials it receives are replaced.
    /// </summary>
    private static HttpClientHandler SystemProxyWithCustomCredentialsHandler(string userName, string password)
    {
        return new HttpClientHandler()
        {
            UseProxy = true,
            DefaultProxyCredentials = new NetworkCredential(userName, password)
        };
    }

    /// <summary>
    /// Without configured credentials, the process's default credentials are sent both to servers
    /// and to the system proxy.
    /// </summary>
    private static HttpClientHandler SystemProxyWithDefaultCredentialsHandler()
    {
        return new HttpClientHandler()
        {
            UseProxy = true,
            UseDefaultCredentials = true,
            DefaultProxyCredentials = CredentialCache.DefaultCredentials
        };
    }

    /// <summary>
    /// Méthode de récupération du nom de l'utilisateur du proxy
    /// </summary>
    public static string? GetProxyUserName(HostBuilderContext context)
    {
        // Lecture de la section Connection/ProxyUserName
        return context.Configuration.GetSection(CONF_CONNECTION_SECTION).GetValue<string>(CONF_PROXYUSERNAME);
    }

    /// <summary>
    /// Méthode de récupération du mot de passe du proxy
    /// </summary>
    public static string? GetProxyPassword(HostBuilderContext context)
    {
        var proxyPassword = context.Configuration.GetSection(CONF_CONNECTION_SECTION).GetValue<string>(CONF_PROXYPASSWORD);
        // Decryption runs only when ProxyPasswordCrypted parses to exactly 1. A missing, 0 or
        // non-numeric value leaves the password as configured.
        var success = int.TryParse(context.Configuration.GetSection(CONF_CONNECTION_SECTION).GetValue<string>(CONF_PROXYPASSCRYPTED), out int proxyPasswordCrypted);

        // Appel de la dll MCFUNCTIONS pour la décryption du mot de passe proxy
        if ((proxyPassword is not null) && (proxyPasswordCrypted == 1))
        {
            try
            {
                // The native call writes the result into this buffer, sized for 1024 characters.
                var decodedPassword = new StringBuilder(1024);
                // A non-zero return keeps the configured value as it stands, still encrypted.
                if (lCryptDecryptProxyPassword("-P2", decodedPassword, proxyPassword) == 0)
                {
                    proxyPassword = decodedPassword.ToString();
                }
            }
            catch
            {
                // If the native call throws, for instance when the library cannot be loaded, the
                // password becomes null. CredentialsDefined then returns false.
                proxyPassword = null;
            }
        }
        return proxyPassword;
    }
}
