/*
 * Runs a gRPC server that serves HttpService over HTTP/2 on localhost. Main builds a generic host,
 * taking settings only from appsettings.json and an optional mcconfig.ini. The ConfigureServices
 * extension registers the application's services and a named HttpClient. That client's proxy
 * credentials, timeout and primary handler come from HttpClientHandlerHelper and configuration.
 * Any exception from building or running the host is logged, and Main then returns normally.
 */
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using NLog;
using NLog.Extensions.Logging;
using Privaro.Net.HttpClient.Helpers;
using Privaro.Net.HttpClient.Services;
using System.Text;
using System.Reflection;
using NetCore.AutoRegisterDi;
using System.IO.Abstractions;

namespace Privaro.Net.HttpClient
{
  internal static class Program
  {
    private const string CONF_APPSETTINGS_FILE = @"appsettings.json";
    private const string CONF_MCCONFIG_INI_FILE = @"mcconfig.ini";
    private const string CONF_SERVERPORT = @"ServerPort";
    private const string CONF_TIMEOUT = @"Timeout";

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    static async Task Main(string[] args)
    {
      var logger = LogManager.Setup()
                            .LoadConfigurationFromFile("privaro-net-httpclient-exe-nlog.config", true)
                            .GetCurrentClassLogger();
      try
      {
        var builder = Host.CreateDefaultBuilder(args);

        NLogHelper.Configure();

        builder.ConfigureAppConfiguration((context, configuration) =>
        {
          // Removing the default sources leaves only the files added below. The INI file is added
          // last, so any key it shares with the JSON file overrides the JSON value.
          configuration.Sources.Clear();

          if (File.Exists(CONF_APPSETTINGS_FILE))
          {
            configuration.AddJsonFile(CONF_APPSETTINGS_FILE, optional: false);
          }

          var basePath = PathHelper.GetMediaContactConfigPath();
          // An empty path skips the INI file.
          if (basePath.Length > 0)
          {
            var filename = Path.Combine(basePath, CONF_MCCONFIG_INI_FILE);
            if (File.Exists(filename))
            {
              configuration.AddIniFile(filename, optional: true);
            }
          }
        });

        builder.ConfigureServices((context, services) =>
        {
          services.ConfigureServices(context);
        });

        builder.ConfigureWebHostDefaults(webBuilder =>
        {
          webBuilder.ConfigureKestrel((context, options) =>
          {
            // GetValue<int> yields 0 when ServerPort is missing.
            var serverPort = context.Configuration.GetValue<int>(CONF_SERVERPORT);
            // HTTP/2 only, the protocol gRPC runs on.
            options.ListenLocalhost(serverPort, o => o.Protocols = HttpProtocols.Http2);
          });

          webBuilder.Configure((context, app) =>
          {
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
              endpoints.MapGrpcService<HttpService>();
            });
          });
        });

        logger.Debug(@"Privaro Net HttpClient starting");

        var host = builder.Build();
        await host.RunAsync();
      }
      catch (Exception ex)
      {
        // The exception is logged and not rethrown.
        logger.Error(ex, @"Privaro Net HttpClient Exception : " + ex.Message);
      }
    }

    private static void ConfigureServices(this IServiceCollection services, HostBuilderContext context)
    {
      // Maps each public non-generic class in this assembly to the public interfaces it
      // implements.
      services.RegisterAssemblyPublicNonGenericClasses(Assembly.GetExecutingAssembly())
      .AsPublicImplementedInterfaces();

      services.AddLogging(builder =>
      {
        builder.ClearProviders();
        builder.AddNLog();
      });

      services.AddGrpc();

      services.AddScoped<IFileSystem, FileSystem>();

      // Read once here. A missing value reads as 0.
      int timeout = context.Configuration.GetValue<int>(CONF_TIMEOUT);
      services.AddHttpClient(@"PrivaroNetHttpClient", (serviceProvider, httpClient) =>
      {
        var username = HttpClientHandlerHelper.GetProxyUserName(context);
        var password = HttpClientHandlerHelper.GetProxyPassword(context);

        if (HttpClientHandlerHelper.CredentialsDefined(username, password))
        {
          // The Basic proxy header holds "username:password" in Base64. For example, "a:b" becomes
          // "YTpi".
          var credentialBytes = Encoding.Default.GetBytes(username + ":" + password);
          var credentialBase64 = Convert.ToBase64String(credentialBytes);
          httpClient.DefaultRequestHeaders.ProxyAuthorization = new System.Net.Http.Headers.AuthenticationHeaderValue(@"Basic", credentialBase64);
        }

        // A value of 0 means no timeout. Otherwise the value is in minutes, so 5 gives 5 minutes.
        httpClient.Timeout = (timeout == 0) ? Timeout.InfiniteTimeSpan : System.TimeSpan.FromMinutes(timeout);
      })
      .ConfigurePrimaryHttpMessageHandler(serviceProvider => HttpClientHandlerHelper.GetHttpClientHandler(context));
    }
  }
}
