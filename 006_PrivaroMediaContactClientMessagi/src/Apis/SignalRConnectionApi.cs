/*
 * Connects the client to a SignalR messaging hub when the configured connection type is HTTP or
 * HTTPS, and otherwise only logs. ConnectAsync loops over TryToConnect, which asks the web
 * services helper for a hub URL and token and then builds and starts a HubConnection. Failures
 * other than 401 or 403 go through OnConnectException, which counts attempts against the
 * configured limit and waits before the next one. Once connected, an MCCONNECT message triggers
 * the media contact helper's LaunchConnection, and an unexpected close waits and calls
 * ConnectAsync again. DisconnectAsync sets shuttingDown first so that the Closed handler does not
 * reconnect.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Http;
using Privaro.MediaContact.Client.Messaging.Helpers;
using Privaro.MediaContact.Client.Messaging.Models;

namespace Privaro.MediaContact.Client.Messaging.Apis
{
    /// <inheritdoc />
    public class SignalRConnectionApi : ISignalRConnectionApi
    {
        /// <summary>
        /// Failed-attempt counter shared by TryToConnect and OnConnectException; it is reset at
        /// each ConnectAsync call, including the one made by the Closed handler, so every
        /// reconnection gets the full retry budget.
        /// </summary>
        int countRetries;
        private readonly ILogger<SignalRConnectionApi> logger;
        private readonly IConfigurationHelper configurationHelper;
        private readonly IMediaContactWebServicesHelper mediaContactWebServicesHelper;
        private readonly IMediaContactHelper mediaContactHelper;
        private readonly IHttpClientHandlerHelper httpClientHandlerHelper;

        /// <summary>
        /// Assigned in ConnectToMessagingHub before StartAsync, so it holds the latest built
        /// connection even when starting it failed; DisconnectAsync stops whichever instance it
        /// holds.
        /// </summary>
        private HubConnection connection;
        /// <summary>
        /// Set to true by DisconnectAsync and set back to false only by the constructor, so after a
        /// disconnect the Closed handler no longer reconnects.
        /// </summary>
        private bool shuttingDown;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="httpClientHandlerHelper"></param>
        /// <param name="configurationHelper"></param>
        /// <param name="logger"></param>
        /// <param name="mediaContactWebServicesHelper"></param>
        /// <param name="mediaContactHelper"></param>
        public SignalRConnectionApi(IConfigurationHelper configurationHelper, ILogger<SignalRConnectionApi> logger, IMediaContactWebServicesHelper mediaContactWebServicesHelper, IMediaContactHelper mediaContactHelper, IHttpClientHandlerHelper httpClientHandlerHelper)
        {
            this.configurationHelper = configurationHelper;
            this.logger = logger;
            this.mediaContactWebServicesHelper = mediaContactWebServicesHelper;
            this.mediaContactHelper = mediaContactHelper;

            connection = null;
            shuttingDown = false;
            this.httpClientHandlerHelper = httpClientHandlerHelper;
        }

        /// <summary>
        /// Procédure de connexion au hub Messaging de Privaro
        /// </summary>
        /// <returns></returns>
        public async Task ConnectAsync()
        {
            logger.LogDebug($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Début");
            string connectionType = configurationHelper.GetConnectionType();
            // The comparison ignores case, so "http" or "Https" also select the hub path; any
            // other value, such as TCP, skips it.
            if (connectionType.Equals("HTTP", StringComparison.OrdinalIgnoreCase) || connectionType.Equals("HTTPS", StringComparison.OrdinalIgnoreCase))
            {
                bool doRetry = true;
                countRetries = 0;
                string userIdentifier = configurationHelper.GetUserIdentifier();
                string companyIdentifier = configurationHelper.GetCompanyIdentifier();
                string version = mediaContactHelper.GetVersion();
                // The same agent string goes to the token service and to both the Privaro-Agent
                // and User-Agent headers of the hub connection.
                string privaroAgent = $"MediaContact/{version} (CompanyIdentifier: {companyIdentifier}; UserIdentifier: {userIdentifier})";
                int associationId = configurationHelper.GetAssociationId();
                // TryToConnect returns true only when OnConnectException chose to retry, after it
                // has already waited; success, a missing URL, a 401 or 403, or an exhausted retry
                // count end the loop.
                while (doRetry)
                {
                    doRetry = await TryToConnect(privaroAgent, userIdentifier, companyIdentifier, associationId);
                }
            }
            else
            {
                logger.LogInformation($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Terminal configuré en mode TCP.");
            }
            logger.LogDebug($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Fin");
        }

        /// <summary>
        /// Procédure de déconnexion au hub
        /// </summary>
        /// <returns></returns>
        public async Task DisconnectAsync()
        {
            // Set before StopAsync so the Closed event raised by the stop sees the flag and skips
            // reconnection.
            shuttingDown = true;
            if (connection != null)
            {
                await connection.StopAsync();
            }
        }

        private async Task<bool> TryToConnect(string privaroAgent, string userIdentifier, string companyIdentifier, int associationId)
        {
            bool doRetryConnection;

            try
            {
                MessagingHubParameters messagingHubParameters = await mediaContactWebServicesHelper.GetTokenAsync(privaroAgent, new ClientIdentifiers { UserIdentifier = userIdentifier, CompanyIdentifier = companyIdentifier, AssociationId = associationId });
                string url = messagingHubParameters?.Url ?? "";
                string messagingToken = messagingHubParameters?.Token ?? "";
                // An empty or missing URL is logged as an error but not retried, because
                // doRetryConnection is still set to false below.
                if (url.Length > 0)
                {
                    logger.LogInformation($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Connexion à Privaro Messaging Hub (Url={url})");
                    await ConnectToMessagingHub(url, messagingToken, privaroAgent);
                    logger.LogInformation($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Connexion au hub effectuée.");
                }
                else
                {
                    logger.LogError($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Url de Privaro Messaging Hub non renseignée.");
                }
                doRetryConnection = false;
            }
            catch (HttpRequestException ex)
            {
                // A 401 or 403 from the token request is final: no retry and no counter increment.
                // StatusCode is null when no response was received, so such failures take the else
                // branch and are retried.
                if(ex.StatusCode == HttpStatusCode.Unauthorized || ex.StatusCode == HttpStatusCode.Forbidden)
                {
                    logger.LogError($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Erreur {ex.StatusCode} lors du retour de la récupération de l'URL et du token : {ex.Message}");
                    doRetryConnection = false;
                }
                else
                {
                    logger.LogWarning($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : {ex.StatusCode} : {ex.Message}");
                    doRetryConnection = await OnConnectException();
                }
            }
            catch (Exception ex)
            {
                // Any other exception, including one thrown by StartAsync inside
                // ConnectToMessagingHub, is retried under the same budget.
                logger.LogError($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Erreur lors de la connexion au hub : {ex.Message}");

                doRetryConnection = await OnConnectException();
            }

            return doRetryConnection;
        }

        private async Task<bool> OnConnectException()
        {
            countRetries++;
            int maxAttempts = configurationHelper.GetConnectionsNbRetries();

            // && binds tighter than ||, so this reads (max > 0 && count <= max) || max == 0: zero
            // means unlimited retries, and a negative value means none. With max 3, failures 1 to
            // 3 are retried and the fourth ends the loop, so there are at most four attempts.
            bool doRetry = (maxAttempts > 0) && (countRetries <= maxAttempts) || (maxAttempts == 0);
            if (doRetry)
            {
                int delay = GetRetryDelay();
                string log = $"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Nouvel essai dans {delay} secondes";
                if(maxAttempts > 0)
                {
                    log += $" (essai n°{countRetries} / {maxAttempts}).";
                }
                else
                {
                    log += ".";
                }
                logger.LogError(log);
                // GetRetryDelay returns seconds, converted to milliseconds here; because the wait
                // happens in this method, the loop in ConnectAsync starts the next attempt
                // immediately.
                await Task.Delay(delay * 1000);
            }
            else
            {
                logger.LogError($"{nameof(SignalRConnectionApi)}.{nameof(ConnectAsync)}() : Erreur lors de la connexion au hub. Pas d'essai supplémentaire.");
            }

            return doRetry;
        }

        private async Task ConnectToMessagingHub(string url, string token, string privaroAgent)
        {
            connection = new HubConnectionBuilder()
                .WithUrl(url, options =>
                {
                    // The provider always returns the token captured when this connection was
                    // built; a fresh token is only obtained when the Closed handler calls
                    // ConnectAsync, which requests one.
                    options.AccessTokenProvider = () =>
                    {
                        return Task.FromResult(token);
                    };
                    options.Headers["Privaro-Agent"] = privaroAgent;
                    options.Headers["User-Agent"] = privaroAgent;
                    options.Headers["Accept"] = "application/json";
                    // Each HTTP transport of the connection uses the handler from the helper, and
                    // the handler SignalR passes in is ignored.
                    options.HttpMessageHandlerFactory = _ =>
                    {
                        return httpClientHandlerHelper.GetHttpClientHandler();
                    };
                })
                .Build();

            // Registered before StartAsync, so the handler is in place for messages sent as soon
            // as the connection opens.
            connection.On($"{Messages.MCCONNECT}", () =>
            {
                logger.LogInformation($"{nameof(SignalRConnectionApi)}.{Messages.MCCONNECT}() : Réception du message MCCONNECT");
                mediaContactHelper.LaunchConnection();
            });

            // Runs on each close not caused by DisconnectAsync and builds a new connection through
            // ConnectAsync rather than restarting this one; exceptions are caught and logged
            // because nothing awaits this handler.
            connection.Closed += async error =>
            {
                try
                {
                    if (!shuttingDown)
                    {
                        logger.LogWarning($"*****Closed:{error?.HResult}|{error?.Source}|{error?.Message}");

                        int randomDelayBetweenReconnect = 0;
                        if (error is HttpRequestException exc)
                        {
                            switch (exc.StatusCode)
                            {
                                // A 401 on the closed connection is taken as an expired token and
                                // reconnects at once, since ConnectAsync fetches a new token; any
                                // other error waits the usual retry delay.
                                case HttpStatusCode.Unauthorized:
                                    logger.LogInformation($"Connexion perdue: Token expired - Unauthorized", ConsoleColor.Green);
                                    randomDelayBetweenReconnect = 0;
                                    break;
                                default:
                                    randomDelayBetweenReconnect = GetRetryDelay();
                                    break;
                            }
                        }
                        else
                        {
                            randomDelayBetweenReconnect = GetRetryDelay();
                        }

                        logger.LogInformation($"{nameof(SignalRConnectionApi)}.Closed() : Error {error?.Message}");
                        logger.LogInformation($"{nameof(SignalRConnectionApi)}.Closed() : Connexion perdue. Reconnexion dans {randomDelayBetweenReconnect} secondes.");
                        await Task.Delay(randomDelayBetweenReconnect * 1000);
                        await ConnectAsync();
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError("Closed|Exception:" + ex.Message);
                }
            };

            await connection.StartAsync();
        }

        private int GetRetryDelay(int minRandom = 0)
        {
            int delayBetweenRetries = configurationHelper.GetConnectionsDelayBetweenRetries();
            int randomDelayForRetries = configurationHelper.GetRandomDelayForRetries();
            // GetInt32 excludes its upper bound, so with minRandom 0 and a random setting of 5 the
            // jitter is 0 to 4; a setting of 0 or less adds none. A base delay of 10 then gives 10
            // to 14 seconds.
            int randomDelay = randomDelayForRetries > minRandom
                ? System.Security.Cryptography.RandomNumberGenerator.GetInt32(minRandom, randomDelayForRetries)
                : minRandom;
            int delay = delayBetweenRetries + randomDelay;

            return delay;
        }

        /// <summary>
        /// The member name becomes the hub method name through string interpolation, so renaming
        /// MCCONNECT changes which message the client listens for.
        /// </summary>
        private enum Messages
        {
            MCCONNECT
        }
    }
}
