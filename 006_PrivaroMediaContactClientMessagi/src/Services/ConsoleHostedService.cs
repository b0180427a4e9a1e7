/*
 * Background service that sets up log paths and the UI culture, then keeps one messaging
 * connection alive on a separate thread until the host stops. ExecuteAsync starts that thread with
 * its own CancellationTokenSource and waits for the host's stopping token. It then cancels the
 * source so the thread disconnects and ends. The log paths are reapplied whenever NLog reports a
 * configuration change.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Config;
using Privaro.MediaContact.Client.Messaging.Helpers;
using Privaro.MediaContact.Client.Messaging.Models;
using Privaro.MediaContact.Client.Messaging.Apis;

namespace Privaro.MediaContact.Client.Messaging.Services
{
    class ConsoleHostedService : BackgroundService
    {
        private readonly IServiceScopeFactory serviceScopeFactory;
        private readonly IMediaContactHelper mediaContactHelper;
        private readonly INLogHelper nLogHelper;
        private readonly ILogger<ConsoleHostedService> logger;
        private CancellationTokenSource? signalRConnectionToken;

        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            await base.StopAsync(cancellationToken);
        }

        public ConsoleHostedService(
           IServiceScopeFactory serviceScopeFactory,
           IMediaContactHelper mediaContactHelper,
           INLogHelper nLogHelper,
           ILogger<ConsoleHostedService> logger)
        {
            this.serviceScopeFactory = serviceScopeFactory;
            this.mediaContactHelper = mediaContactHelper;
            this.nLogHelper = nLogHelper;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                nLogHelper.Configure();
                // Calling Configure on every configuration change applies the log paths to each
                // new NLog configuration too.
                NLog.LogManager.ConfigurationChanged += this.LogManager_ConfigurationChanged;

                // Only "EN", in any letter case, selects English; any other value, including ""
                // when the registry value is missing, selects fr-FR.
                if (mediaContactHelper.GetLanguage().Equals("EN", StringComparison.OrdinalIgnoreCase))
                {
                    CultureInfo.CurrentUICulture = new CultureInfo("en");
                }
                else
                {
                    CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                }

                this.signalRConnectionToken = new CancellationTokenSource();

                var connectingTask = CreateSignalRConnectionTask(this.signalRConnectionToken);

                // Waits, without blocking the host's thread, until shutdown; the connection runs on
                // its own Task.Run thread meanwhile.
                await Task.Delay(Timeout.Infinite, stoppingToken).ContinueWith(t => { });
                // The ContinueWith above swallows the TaskCanceledException raised when
                // stoppingToken fires, so execution reaches this cancel instead of throwing.
                this.signalRConnectionToken.Cancel();
                // Waits for the connection thread to disconnect before ExecuteAsync completes.
                await connectingTask;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex.Message);
            }
        }

        private Task CreateSignalRConnectionTask(CancellationTokenSource cancellationTokenSource)
        {
            var ct = cancellationTokenSource.Token;

            return Task.Run(() =>
            {
                // If cancellation comes before this point, the task ends cancelled and awaiting it
                // throws into ExecuteAsync's catch.
                ct.ThrowIfCancellationRequested();

                // The scope keeps the connection API's scoped services alive until the disconnect
                // finishes.
                using var scope = this.serviceScopeFactory.CreateScope();
                var signalRApi = scope.ServiceProvider.GetService<ISignalRConnectionApi>();

                // ConnectAsync is not awaited, so this thread does not wait for it to complete;
                // DisconnectAsync is waited for before the scope is disposed.
                signalRApi?.ConnectAsync();
                // Blocks this thread-pool thread until ExecuteAsync calls Cancel.
                ct.WaitHandle.WaitOne();

                // Without a registered ISignalRConnectionApi, the thread only waits for
                // cancellation and then exits.
                if (signalRApi == null)
                {
                    return;
                }

                signalRApi.DisconnectAsync().Wait();
            }, cancellationTokenSource.Token);
        }

        private void LogManager_ConfigurationChanged(object? sender, LoggingConfigurationChangedEventArgs e)
        {
            this.nLogHelper.Configure();
        }
    }
}
