/*
 * Integration tests for the messaging client. The constructor writes a registry ini into a
 * temporary folder and exposes it through REGISTRY_INI. The end-to-end tests start an in-process
 * web server on a loopback port picked by the OS. They then build a client host by invoking the
 * client's non-public static ConfigureServices through reflection, over in-memory settings.
 * Effects that happen asynchronously, such as hub connections counted by ServerState or the log of
 * a launched executable, are polled with Until. The remaining tests build the configuration,
 * web-service and proxy helpers directly, to check retry counts, defaults, URL building and which
 * proxy handler is chosen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Privaro.MediaContact.Client.Messaging.Apis;
using Privaro.MediaContact.Client.Messaging.Helpers;
using Privaro.Security.Auth.Jwt.Managers;
using Privaro.Stubs.MessagingServer;
using Xunit;

namespace Privaro.Tests;

/// <summary>
/// The 006 client built with Program's own services (its DI and hosted service), against the
/// server stand-in on loopback; the registry comes from an ini named by REGISTRY_INI.
/// </summary>
public class MessagingTests : IDisposable
{
    /// <summary>
    /// A fresh temporary folder for each test instance; the registry ini names it as both
    /// RootSystemFolder and PATH_INSTALL.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public MessagingTests()
    {
        // The launch test copies the executable into this bin folder and looks for its log there.
        Directory.CreateDirectory(Path.Combine(dir, "bin"));
        var registry = Path.Combine(dir, "registry.ini");
        File.WriteAllText(registry, $"[HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Privaro\\MediaContact Client\\Current Version]\nRootSystemFolder={dir}\nLANGUAGE=EN\nVersion=9.1\nPATH_INSTALL={dir}\n");
        // The variable is process-wide, so any client built while it is set reads this ini;
        // Dispose clears it before deleting the folder.
        Environment.SetEnvironmentVariable("REGISTRY_INI", registry);
    }

    public void Dispose()
    {
        // NLog's configuration outlives the test: its log file is pointed away from dir, so that no
        // later log (of any test) writes there again.
        Environment.SetEnvironmentVariable("REGISTRY_INI", null);
        new NLogHelper().Configure();
        // The deletion is recursive, and it runs only after the log configuration no longer points
        // inside dir.
        Directory.Delete(dir, true);
        // NLogHelper joins RootSystemFolder and \MCC\MediaContact with backslashes: here the log
        // folder is named that way beside dir.
        if (Directory.Exists(dir + @"\MCC\MediaContact")) Directory.Delete(dir + @"\MCC\MediaContact", true);
    }

    /// <summary>
    /// With no map, this runs the real messaging server. With a map, a bare app serves only the
    /// endpoints that the callback adds. Port 0 lets the OS choose a free port.
    /// </summary>
    static async Task<(WebApplication, int)> StartServer(Action<WebApplication> map = null)
    {
        WebApplication app;
        if (map == null)
        {
            app = MessagingServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
        }
        else
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            app = builder.Build();
            map(app);
        }
        await app.StartAsync();
        // The bound port can be read from Urls only after StartAsync, because before that the URL
        // still says port 0.
        return (app, new Uri(app.Urls.First()).Port);
    }

    /// <summary>
    /// The defaults give http mode and NbRetries "0". Each test overrides just the value it probes.
    /// </summary>
    static Dictionary<string, string> Settings(int port, string user = "user-1", string connectionType = "http", string nbRetries = "0") => new()
    {
        ["ClientInfos:UserIdentifier"] = user,
        ["ClientInfos:CompanyIdentifier"] = "company-1",
        ["ClientInfos:AssociationId"] = "7",
        ["ClientInfos:ConnectionType"] = connectionType,
        ["ClientInfos:HttpPort"] = port.ToString(),
        ["Connection:IPAddress"] = "127.0.0.1",
        ["Connections:NbRetries"] = nbRetries,
    };

    /// <summary>
    /// Clearing the sources keeps appsettings files and environment variables out, so the settings
    /// dictionary is the client's whole configuration. The replace callback runs after the client's
    /// own registrations, and the service resolved is the one added last.
    /// </summary>
    static IHost ClientHost(Dictionary<string, string> settings, Action<IServiceCollection> replace = null)
    {
        var configureServices = typeof(ConfigurationHelper).Assembly.GetType("Privaro.MediaContact.Client.Messaging.Program")
            .GetMethod("ConfigureServices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        return Host.CreateDefaultBuilder()
            .ConfigureAppConfiguration(configuration => { configuration.Sources.Clear(); configuration.AddInMemoryCollection(settings); })
            .ConfigureServices(services => { configureServices.Invoke(null, new object[] { services }); replace?.Invoke(services); })
            .Build();
    }

    /// <summary>
    /// Polls at most 200 times with 50 ms between checks, about 10 seconds in all. It then asserts
    /// the condition once more, so a timeout fails the test instead of passing silently.
    /// </summary>
    static async Task Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }

    [Fact]
    public async Task The_client_connects_and_launches_mcapiexe_on_MCCONNECT()
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "mcapiexe.exe"), Path.Combine(dir, "bin", "mcapiexe.exe"));
        // The copy is given owner execute permission so the client can start it. SetUnixFileMode
        // works only on Unix-like systems.
        File.SetUnixFileMode(Path.Combine(dir, "bin", "mcapiexe.exe"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var (server, port) = await StartServer();
        var state = server.Services.GetRequiredService<ServerState>();
        using var client = ClientHost(Settings(port));
        await client.StartAsync();
        // The hub connection must be in place before /mcconnect is posted, otherwise the server's
        // reply would not be "1".
        await Until(() => state.Connections.Count == 1);

        using var http = new HttpClient();
        var reached = await http.PostAsync($"http://127.0.0.1:{port}/mcconnect", null);
        Assert.Equal("1", await reached.Content.ReadAsStringAsync());
        var log = Path.Combine(dir, "bin", "mcapiexe.log");
        // The launched executable logs its command line, and the test waits until that log shows
        // it was started with -C.
        await Until(() => File.Exists(log) && File.ReadAllText(log).Contains("mcapiexe.exe -C"));

        // Stopping the host stops the client's hosted service, and the server's connection set
        // then empties.
        await client.StopAsync();
        await Until(() => state.Connections.IsEmpty);
        await server.StopAsync();
    }

    [Fact]
    public async Task Refused_identifiers_tcp_mode_and_foreign_tokens_make_no_connection()
    {
        var (server, port) = await StartServer();
        var state = server.Services.GetRequiredService<ServerState>();
        using (var client = ClientHost(Settings(port, user: "")))
        {
            // 401 ends the attempts at once although NbRetries 0 means retry forever.
            var connect = client.Services.GetRequiredService<ISignalRConnectionApi>().ConnectAsync();
            // The 10-second delay acts as a watchdog: if ConnectAsync kept retrying, the delay
            // would win and Assert.Same would fail.
            Assert.Same(connect, await Task.WhenAny(connect, Task.Delay(10000)));
        }
        // In tcp mode ConnectAsync returns without contacting the hub.
        using (var client = ClientHost(Settings(port, connectionType: "tcp")))
        {
            await client.Services.GetRequiredService<ISignalRConnectionApi>().ConnectAsync();
        }
        // Neither client obtained a token or opened a connection.
        Assert.Empty(state.Tokens);
        Assert.Empty(state.Connections);

        using var http = new HttpClient();
        // A negotiate request that carries no bearer token is answered with 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await http.PostAsync($"http://127.0.0.1:{port}/hub/negotiate?negotiateVersion=1", null)).StatusCode);
        await server.StopAsync();
    }

    /// <summary>
    /// The methods are hidden with new rather than overridden. Because the class lists
    /// IConfigurationHelper again, calls made through the interface map to these zero-delay
    /// versions, so retries run back to back.
    /// </summary>
    class NoDelayConfiguration(IConfiguration configuration) : ConfigurationHelper(configuration), IConfigurationHelper
    {
        public new int GetConnectionsDelayBetweenRetries() => 0;
        public new int GetRandomDelayForRetries() => 0;
    }

    /// <summary>
    /// The endpoint answers 500 for the first `failures` calls and 403 after that. The method
    /// returns how many calls the client made, counted through the captured local.
    /// </summary>
    async Task<int> Attempts(string nbRetries, int failures)
    {
        int attempts = 0;
        var (server, port) = await StartServer(app => app.MapPost("/mediacontactwebservices/api/client/v1/messaging-hub-parameters", () =>
            ++attempts <= failures ? Results.StatusCode(500) : Results.StatusCode(403)));
        using var client = ClientHost(Settings(port, nbRetries: nbRetries), services => services.AddTransient<IConfigurationHelper, NoDelayConfiguration>());
        await client.Services.GetRequiredService<ISignalRConnectionApi>().ConnectAsync();
        await server.StopAsync();
        return attempts;
    }

    [Fact]
    public async Task Retries_follow_NbRetries_and_stop_at_403()
    {
        // Traces: NbRetries "-1" makes 1 call with no retry. NbRetries "2" against constant 500s
        // makes 1 + 2 = 3 calls. NbRetries "2" with one failure makes a 500 then a 403, and the
        // 403 stops it at 2 calls.
        Assert.Equal(1, await Attempts("-1", 100));
        Assert.Equal(3, await Attempts("2", 100));
        Assert.Equal(2, await Attempts("2", 1));
        // 0 retries forever: here until the server answers 403.
        Assert.Equal(8, await Attempts("0", 7));
    }

    /// <summary>
    /// Builds a real ConfigurationHelper from key/value pairs held in memory.
    /// </summary>
    static ConfigurationHelper Configuration(params (string, string)[] values) =>
        new(new ConfigurationBuilder().AddInMemoryCollection(values.Select(v => new KeyValuePair<string, string>(v.Item1, v.Item2))).Build());

    [Fact]
    public void Configuration_defaults_and_floors()
    {
        var empty = Configuration();
        // Empty configuration: 0 retries, 60 s delay, 120 s random delay, an empty user,
        // association 0 and port 0.
        Assert.Equal((0, 60, 120, "", 0, 0), (empty.GetConnectionsNbRetries(), empty.GetConnectionsDelayBetweenRetries(), empty.GetRandomDelayForRetries(), empty.GetUserIdentifier(), empty.GetAssociationId(), empty.GetMediaContactHttpPort()));

        var set = Configuration(("Connections:NbRetries", "x"), ("Connections:DelayBetweenRetries", "30"), ("Connections:RandomDelayForRetries", "300"), ("Connection:ProxyPassword", "secret"));
        // A non-numeric "x" reads as 0 retries. A delay of 30 is raised to the floor of 60. A
        // random delay of 300 is kept. A plain proxy password is returned as given.
        Assert.Equal((0, 60, 300, "secret"), (set.GetConnectionsNbRetries(), set.GetConnectionsDelayBetweenRetries(), set.GetRandomDelayForRetries(), set.GetProxyPassword()));

        // The encrypted password needs McFunctions.dll, which is not here: it reads as empty.
        Assert.Equal("", Configuration(("Connection:ProxyPassword", "secret"), ("Connection:ProxyPasswordCrypted", "1")).GetProxyPassword());
    }

    /// <summary>
    /// Acts as both the factory and the handler, so every client it creates sends through
    /// SendAsync. Each request URI is recorded, and a fixed 200 reply with a Url/Token JSON body is
    /// returned without any network call.
    /// </summary>
    class Recorder : DelegatingHandler, IHttpClientFactory
    {
        public readonly List<Uri> Uris = new();
        public HttpClient CreateClient(string name) => new(this);
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Uris.Add(request.RequestUri);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"Url\":\"u\",\"Token\":\"t\"}") });
        }
    }

    [Fact]
    public async Task The_web_service_url_omits_port_0_and_defaults_to_https()
    {
        var recorder = new Recorder();
        async Task<Uri> Url(params (string, string)[] values)
        {
            var helper = new MediaContactWebServicesHelper(NullLogger<MediaContactWebServicesHelper>.Instance, recorder, new AuthRsaManager(null), Configuration(values));
            Assert.Equal("t", (await helper.GetTokenAsync("MediaContact/1 (x)", new Privaro.MediaContact.Client.Messaging.Models.ClientIdentifiers())).Token);
            return recorder.Uris.Last();
        }
        // With no ConnectionType the scheme is https, and with HttpPort defaulting to 0 no port
        // appears. With http and port 8080 the port is written explicitly.
        Assert.Equal("https://server.local/mediacontactwebservices/api/client/v1/messaging-hub-parameters", (await Url(("Connection:IPAddress", "server.local"))).ToString());
        Assert.Equal("http://server.local:8080/mediacontactwebservices/api/client/v1/messaging-hub-parameters", (await Url(("Connection:IPAddress", "server.local"), ("ClientInfos:ConnectionType", "http"), ("ClientInfos:HttpPort", "8080"))).ToString());
    }

    [Fact]
    public void Proxy_settings_choose_one_of_three_handlers()
    {
        HttpClientHandler Handler(params (string, string)[] values) => new HttpClientHandlerHelper(NullLogger<HttpClientHandlerHelper>.Instance, Configuration(values)).GetHttpClientHandler();

        var custom = Handler(("Connection:ProxyUrl", "proxy.local"), ("Connection:ProxyPort", "3128"), ("Connection:ProxyUserName", "u"));
        Assert.Equal(new Uri("http://proxy.local:3128/"), ((WebProxy)custom.Proxy).Address);
        Assert.Equal("u", ((NetworkCredential)custom.Proxy.Credentials).UserName);
        Assert.False(custom.UseDefaultCredentials);

        // A URL without a port is no explicit proxy: the system proxy with the given credentials.
        var system = Handler(("Connection:ProxyUrl", "proxy.local"), ("Connection:ProxyUserName", "u"), ("Connection:ProxyPassword", "p"));
        Assert.Null(system.Proxy);
        Assert.Equal("p", ((NetworkCredential)system.DefaultProxyCredentials).Password);

        // With neither a proxy URL nor a port, no proxy is set and the default credentials are
        // used.
        var fallback = Handler(("Connection:ProxyUserName", "u"));
        Assert.Null(fallback.Proxy);
        Assert.True(fallback.UseDefaultCredentials);
    }
}
