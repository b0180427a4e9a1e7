/*
 * Entry point that runs a generic host whose configuration comes only from an optional
 * appsettings.json beside the executable and two optional INI files in a MediaContact config
 * folder found through the registry. ConfigureServices auto-registers the assembly's helpers,
 * routes logging to NLog and registers a named HttpClient whose handler is built by
 * IHttpClientHandlerHelper. It also adds ConsoleHostedService, which does the actual work until
 * the console host is stopped.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using NetCore.AutoRegisterDi;
using NLog;
using NLog.Extensions.Logging;
using Privaro.MediaContact.Client.Messaging.Helpers;
using Privaro.MediaContact.Client.Messaging.Services;
using Privaro.Security.Auth.Jwt.Helpers;
using Privaro.Security.Auth.Jwt.Managers;

namespace Privaro.MediaContact.Client.Messaging
{
    class Program
    {
        static async Task Main(string[] args)
        {
            NLog.Logger logger = NLog.LogManager.Setup().LoadConfigurationFromFile().GetCurrentClassLogger();

            try
            {
                await Host.CreateDefaultBuilder(args)
                    .ConfigureAppConfiguration((context, configuration) =>
                    {
                        // Clearing the default sources removes environment variables, command-line
                        // arguments and the default appsettings files, so only the sources added
                        // below are read.
                        configuration.Sources.Clear();

                        var initialSettingsFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json");

                        if (System.IO.File.Exists(initialSettingsFilePath))
                        {
                            configuration.AddJsonFile(initialSettingsFilePath, optional: false, reloadOnChange: false);
                        }

                        // Sources added later override earlier ones for the same key, so
                        // mcconfig.ini wins over mcclientprofile.ini, which wins over
                        // appsettings.json; INI sections become the prefix of keys such as
                        // "Connections:NbRetries".
                        var mediaContactConfigPath = GetMediaContactConfigPath();

                        if (mediaContactConfigPath.Length > 0)
                        {
                            string iniFilePath;

                            iniFilePath = System.IO.Path.Combine(mediaContactConfigPath, "mcclientprofile.ini");

                            if (System.IO.File.Exists(iniFilePath))
                            {
                                configuration.AddIniFile(iniFilePath, true, false);
                            }

                            iniFilePath = System.IO.Path.Combine(mediaContactConfigPath, "mcconfig.ini");

                            if (System.IO.File.Exists(iniFilePath))
                            {
                                configuration.AddIniFile(iniFilePath, true, false);
                            }
                        }
                    })
                    .ConfigureServices((_, services) => ConfigureServices(services))
                    .RunConsoleAsync();
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                throw;
            }
            finally
            {
                logger.Info("Stop application");
                // Flushes and closes the NLog targets, whether the host stopped normally or threw.
                NLog.LogManager.Shutdown();
            }
        }

        private static void ConfigureServices(IServiceCollection services)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();

            #region Services
            // Every public non-generic class in this assembly is registered as transient under
            // each public interface it implements; ConsoleHostedService is not public and is added
            // separately below.
            services.RegisterAssemblyPublicNonGenericClasses(assembly)
            .AsPublicImplementedInterfaces(ServiceLifetime.Transient);
            #endregion

            #region Logger
            services.AddLogging(builder =>
            {
                builder.ClearProviders();
                builder.AddNLog();
            });
            #endregion

            #region HttpClientFactory
            // The handler delegate runs whenever the factory builds a new primary handler, so the
            // proxy settings are read at that point rather than once at startup.
            services.AddHttpClient("PrivaroMediaContactClientMessaging")
                .ConfigurePrimaryHttpMessageHandler(serviceProvider => serviceProvider.GetRequiredService<IHttpClientHandlerHelper>().GetHttpClientHandler());
            #endregion

            #region RsaHelper
            services.AddScoped<IRsaHelper, RsaHelper>();
            #endregion

            #region AuthRsaManager
            services.AddScoped<IAuthRsaManager, AuthRsaManager>();
            #endregion

            // The host starts it during RunConsoleAsync, and its ExecuteAsync keeps running until
            // shutdown.
            services.AddHostedService<ConsoleHostedService>();
        }

        private static string GetMediaContactRootSystemFolder()
        {
            string rootSystemFolder = "";

            try
            {
                string? rootSystemFolderFromRegistry = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Privaro\MediaContact Client\Current Version", "RootSystemFolder", "")?.ToString();

                // A missing key gives null and a missing value gives the "" default; both leave ""
                // here.
                if (rootSystemFolderFromRegistry != null)
                {
                    rootSystemFolder = rootSystemFolderFromRegistry;
                }
            }
            catch
            {
                rootSystemFolder = "";
            }

            return rootSystemFolder;
        }

        private static string GetMediaContactConfigPath()
        {
            var rootSystemFolder = GetMediaContactRootSystemFolder();

            if (rootSystemFolder.Length > 0)
            {
                // Example: root D:\Root gives D:\Root\mcc\mediacontact\config; an empty root is
                // returned as "", and then no INI file is loaded.
                rootSystemFolder = System.IO.Path.Combine(rootSystemFolder, "mcc", "mediacontact", "config");
            }

            return rootSystemFolder;
        }
    }
}
