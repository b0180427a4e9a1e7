/*
 * Builds the primary HttpClientHandler for the named HTTP client from the proxy settings exposed
 * by IConfigurationHelper. GetMediaContactProxy turns a URL and port into an explicit WebProxy.
 * GetHttpClientHandler then picks one of three handler setups, depending on whether that proxy
 * exists and whether proxy credentials are configured.
 */
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.Logging;

namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    public class HttpClientHandlerHelper: IHttpClientHandlerHelper
    {
        private readonly ILogger<HttpClientHandlerHelper> logger;
        private readonly IConfigurationHelper configurationHelper;

        public HttpClientHandlerHelper(
            ILogger<HttpClientHandlerHelper> logger,
            IConfigurationHelper configurationHelper
            )
        {
            this.logger = logger;
            this.configurationHelper = configurationHelper;
        }

        private WebProxy? GetMediaContactProxy()
        {
            WebProxy? mediaContactProxy = null;
            string proxyUrl = this.configurationHelper.GetProxyUrl();
            int proxyPort = this.configurationHelper.GetProxyPort();
            string proxyUserName = this.configurationHelper.GetProxyUserName();
            string proxyPassword = this.configurationHelper.GetProxyPassword();

            // An explicit proxy needs both a non-empty URL and a non-zero port; a URL with port 0
            // (missing or unparsable) gives no proxy at all.
            if (proxyUrl != null && proxyUrl.Length > 0 && proxyPort != 0)
            {
                mediaContactProxy = new WebProxy(proxyUrl, proxyPort);

                // Credentials are attached only when a user name is set; an empty password is
                // still passed along with it.
                if (proxyUserName.Length > 0)
                {
                    mediaContactProxy.Credentials = new NetworkCredential(proxyUserName, proxyPassword);
                }
            }

            return mediaContactProxy;
        }

        public HttpClientHandler GetHttpClientHandler()
        {
            WebProxy? proxy = this.GetMediaContactProxy();

            if (proxy != null)
            {
                return new HttpClientHandler()
                {
                    UseProxy = true,
                    Proxy = proxy,
                    UseDefaultCredentials = false
                };
            }

            // With no explicit proxy but both a user name and a password set, the system default
            // proxy is used with these credentials.
            if (this.configurationHelper.GetProxyUserName().Length > 0
                && this.configurationHelper.GetProxyPassword().Length > 0)
            {
                return new HttpClientHandler()
                {
                    UseProxy = true,
                    DefaultProxyCredentials = new NetworkCredential(this.configurationHelper.GetProxyUserName(), this.configurationHelper.GetProxyPassword()),
                };
            }

            // Otherwise the system default proxy is used with the process's default network
            // credentials.
            return new HttpClientHandler()
            {
                UseProxy = true,
                UseDefaultCredentials = true,
                DefaultProxyCredentials = CredentialCache.DefaultCredentials
            };
        }
    }
}
