/*
 * Calls the MediaContact web services to obtain the URL and token of the messaging hub.
 * GetTokenAsync builds its request URL from a base URL assembled from configuration: protocol,
 * host, optional port and a fixed path segment. It posts the client identifiers as JSON through
 * the named HttpClient and deserializes the reply. Failures are logged and rethrown rather than
 * turned into a null result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Privaro.Security.Auth.Jwt.Managers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Privaro.MediaContact.Client.Messaging.Models;

namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    public class MediaContactWebServicesHelper : IMediaContactWebServicesHelper
    {
        private readonly ILogger<MediaContactWebServicesHelper> logger;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IAuthRsaManager authRsaManager;
        private readonly IConfigurationHelper configurationHelper;

        public MediaContactWebServicesHelper(
            ILogger<MediaContactWebServicesHelper> logger,
            IHttpClientFactory httpClientFactory,
            IAuthRsaManager authRsaManager,
            IConfigurationHelper configurationHelper
            )
        {
            this.logger = logger;
            this.httpClientFactory = httpClientFactory;
            this.authRsaManager = authRsaManager;
            this.configurationHelper = configurationHelper;
        }

        /// <summary>
        /// Returns the deserialized parameters on a success status; the result can still be null if
        /// the body deserializes to null. Any HTTP or other failure reaches the caller after
        /// logging.
        /// </summary>
        public async Task<MessagingHubParameters?> GetTokenAsync(string privaroAgent, ClientIdentifiers clientIdentifiers)
        {
            MessagingHubParameters? messagingHubParameters = null;

            try
            {
                // The path is appended to whatever GetMediaContactWebServicesBaseUrl returns,
                // including "" when no host is configured.
                string requestUrl = this.GetMediaContactWebServicesBaseUrl() + "/api/client/v1/messaging-hub-parameters";

                this.logger.LogDebug("MediaContactWebServicesHelper.GetTokenAsync : Récupération token. Appel de " + requestUrl + ".");

                // Privaro-Agent and User-Agent both carry the caller's agent string; the body is
                // the ClientIdentifiers object serialized by Newtonsoft.Json as UTF-8 JSON.
                var request = new HttpRequestMessage(HttpMethod.Post, requestUrl)
                {
                    Headers = {
                        { "Privaro-Agent", privaroAgent },
                        { "User-Agent", privaroAgent },
                        { "Accept", "application/json" },
                        { "MCClient", "1" },
                        { "MCPassphrase", "<MC_PASSPHRASE>" }
                    },
                    Content = new StringContent(JsonConvert.SerializeObject(clientIdentifiers), Encoding.UTF8, "application/json")
                };

                // This name must match the client registered in Program, whose primary handler
                // comes from HttpClientHandlerHelper and so carries the configured proxy.
                var client = this.httpClientFactory.CreateClient("PrivaroMediaContactClientMessaging");
                var res = await client.SendAsync(request);

                if (res.IsSuccessStatusCode)
                {
                    string responseString = await res.Content.ReadAsStringAsync();
                    messagingHubParameters = JsonConvert.DeserializeObject<MessagingHubParameters>(responseString);

                    // The token itself is never logged, only "***" when one is present.
                    this.logger.LogDebug($"MediaContactWebServicesHelper.GetTokenAsync : URL={messagingHubParameters?.Url ?? ""} Token={(string.IsNullOrEmpty(messagingHubParameters?.Token) ? "" : "***")}.");
                }
                else
                {
                    // On a non-success status this throws HttpRequestException, which the first
                    // catch logs and rethrows.
                    res.EnsureSuccessStatusCode();
                }
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                this.logger.LogError("MediaContactWebServicesHelper.GetTokenAsync : Erreur lors du retour de la récupération de l'URL et du token : " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                this.logger.LogError("MediaContactWebServicesHelper.GetTokenAsync : Erreur lors de la récupération de l'URL et du token : " + e.Message);
                throw;
            }

            return messagingHubParameters;
        }

        private string GetMediaContactWebServicesProtocol()
        {
            string res = string.Empty;

            try
            {
                res = this.configurationHelper.GetConnectionType();
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(res))
            {
                res = "https";
            }

            return res;
        }

        private string GetMediaContactWebServicesHost()
        {
            string res = string.Empty;

            try
            {
                res = this.configurationHelper.GetMediaContactIPAddress();
            }
            catch
            {
            }

            return res ?? "";
        }

        /// <summary>
        /// A value of 0 means the HttpPort key is missing or not an integer, and the URL then
        /// carries no port.
        /// </summary>
        private int GetMediaContactWebServicesPort()
        {
            return this.configurationHelper.GetMediaContactHttpPort();
        }

        private string GetMediaContactWebServicesBaseUrl()
        {
            string res = string.Empty;
            string host = this.GetMediaContactWebServicesHost();

            if (host.Length > 0)
            {
                res = this.GetMediaContactWebServicesProtocol() + "://" + host;

                int port = this.GetMediaContactWebServicesPort();

                if (port != 0)
                {
                    res = $"{res}:{port}";
                }

                res += "/mediacontactwebservices";
            }

            return res;
        }
    }
}
