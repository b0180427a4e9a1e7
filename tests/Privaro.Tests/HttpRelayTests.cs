/*
 * Drives the HTTP relay service end to end over gRPC. A shared fixture starts a loopback web app
 * with echo, file and upload endpoints. It then launches the service as a separate dotnet process
 * with a generated settings file and waits until its port accepts connections. Tests build unary
 * gRPC calls by hand from protobuf parsers and check how verbs, headers, bodies and files map onto
 * outgoing requests. Failures come back as result code 999 with exception text. The fixture lives
 * for the whole class, so its directory and LastUpload carry over between tests. Proxy handler
 * selection is tested in process from in-memory configuration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Privaro.Net.HttpClient;
using Privaro.Net.HttpClient.Helpers;
using Xunit;

namespace Privaro.Tests;

/// <summary>
/// Runs the 003 service as its own process (appsettings.json in its working directory, a free
/// loopback port) and calls it over h2c, against an HTTP target served by the test on loopback.
/// </summary>
public sealed class HttpRelayService : IAsyncLifetime
{
    /// <summary>
    /// Target, its URL and the channel are filled in by InitializeAsync and shared by every test in
    /// the class through IClassFixture.
    /// </summary>
    public WebApplication Target;
    public string TargetUrl;
    /// <summary>
    /// Set by the /upload endpoint on each request to the content type, a newline, then the body;
    /// the upload test splits it at the first newline.
    /// </summary>
    public string LastUpload;
    /// <summary>
    /// The service's working directory. It holds its settings file and the files tests download and
    /// upload, and DisposeAsync deletes it with everything in it.
    /// </summary>
    public string Dir = Directory.CreateTempSubdirectory().FullName;
    Process service;
    public GrpcChannel Channel;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateBuilder();
        // Port 0 lets the OS pick a free port, and the real address is read back from Urls once
        // the app has started.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        Target = builder.Build();
        Target.Map("/echo", async (HttpContext c) =>
        {
            var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            c.Response.Headers["X-Reply"] = "yes";
            // Two values for one header let the test see how the relay joins repeated response
            // headers.
            c.Response.Headers["X-Multi"] = new[] { "one", "two" };
            // Method, content type, the X-Test header and the body are joined with bars, so one
            // string shows everything the relay forwarded.
            return $"{c.Request.Method}|{c.Request.ContentType}|{c.Request.Headers["X-Test"]}|{body}";
        });
        Target.MapGet("/file", async (HttpContext c) =>
        {
            // The declared length matches the five bytes written, making this the well-formed
            // counterpart of the short-download server in the file test.
            c.Response.ContentLength = 5;
            await c.Response.WriteAsync("hello");
        });
        Target.Map("/upload", async (HttpContext c) =>
        {
            var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            LastUpload = c.Request.ContentType + "\n" + body;
        });
        await Target.StartAsync();
        TargetUrl = Target.Urls.First();
        (service, Channel) = await StartService(Dir);
    }

    public static async Task<(Process, GrpcChannel)> StartService(string dir, string registryIni = "", int port = 0)
    {
        port = port == 0 ? FreePort() : port;
        // With a registry ini, mcconfig.ini under its RootSystemFolder gives the port instead.
        int settingsPort = registryIni == "" ? port : FreePort();
        // The listening port goes into appsettings.json only when there is no registry ini.
        // Otherwise a second free port is written there, so reaching the service on the given port
        // proves the ini's value was used.
        File.WriteAllText(Path.Combine(dir, "appsettings.json"), $"{{\"ServerPort\": {settingsPort}, \"Timeout\": 1}}");
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Privaro.Net.HttpClient.dll")) { WorkingDirectory = dir, UseShellExecute = false };
        // An empty REGISTRY_INI is passed when no registry file is used.
        start.Environment["REGISTRY_INI"] = registryIni;
        var process = Process.Start(start);
        // Polls up to 100 times, 100 ms apart (about ten seconds), until a TCP connect succeeds.
        // If none succeeds, the loop just ends and the channel is still returned.
        for (int i = 0; i < 100; i++)
        {
            try { using var probe = new TcpClient("127.0.0.1", port); break; }
            catch (SocketException) { await Task.Delay(100); }
        }
        return (process, GrpcChannel.ForAddress($"http://localhost:{port}"));
    }

    /// <summary>
    /// Binds port 0 on loopback, reads the port the OS assigned and stops the listener, so the
    /// service can bind that number afterwards.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async Task DisposeAsync()
    {
        // Kills the service only if it is still running, since it may already have exited on its
        // own.
        if (!service.HasExited) service.Kill();
        await Target.StopAsync();
        Directory.Delete(Dir, true);
    }
}

public class HttpRelayTests : IClassFixture<HttpRelayService>
{
    readonly HttpRelayService fixture;
    public HttpRelayTests(HttpRelayService fixture) => this.fixture = fixture;

    /// <summary>
    /// Builds a gRPC marshaller straight from a protobuf parser, so calls need no generated client.
    /// </summary>
    static Marshaller<T> Marshal<T>(MessageParser<T> parser) where T : IMessage<T> => Marshallers.Create(m => m.ToByteArray(), parser.ParseFrom);

    /// <summary>
    /// Invokes a unary method of the HttpClient gRPC service by name, pairing the request and
    /// response parsers into marshallers, and returns only the response task.
    /// </summary>
    static Task<TResponse> Call<TRequest, TResponse>(GrpcChannel channel, string name, TRequest request, MessageParser<TRequest> requestParser, MessageParser<TResponse> responseParser)
        where TRequest : class, IMessage<TRequest> where TResponse : class, IMessage<TResponse>
    {
        var method = new Method<TRequest, TResponse>(MethodType.Unary, "PrivaroGrpc.HttpClient", name, Marshal(requestParser), Marshal(responseParser));
        return channel.CreateCallInvoker().AsyncUnaryCall(method, null, new CallOptions(), request).ResponseAsync;
    }

    /// <summary>
    /// Relays to a path on the test target. Headers are given as name/value tuples and turned into
    /// Header messages.
    /// </summary>
    Task<SendResponse> Send(string verb, string path, string body = "", params (string, string)[] headers)
    {
        var request = new SendRequest { Verb = verb, Url = fixture.TargetUrl + path, Body = body };
        request.Headers.AddRange(headers.Select(h => new Header { Name = h.Item1, Value = h.Item2 }));
        return Call(fixture.Channel, "Send", request, SendRequest.Parser, SendResponse.Parser);
    }

    /// <summary>
    /// Takes a full URL, unlike Send, so it can also aim at the short-download listener built
    /// inside the test.
    /// </summary>
    Task<SendResponse> File(string verb, string url, string fileName, bool append = false, bool multipart = false)
    {
        var request = new FileRequest { SendRequest = new SendRequest { Verb = verb, Url = url }, FileName = fileName, Append = append, Multipart = multipart };
        return Call(fixture.Channel, "File", request, FileRequest.Parser, SendResponse.Parser);
    }

    [Fact]
    public async Task Send_relays_verb_headers_and_body_and_returns_status_body_and_headers()
    {
        var post = await Send("post", "/echo", "{\"a\":1}", ("Content-Type", "application/json"), ("X-Test", "t1"));
        Assert.Equal(200, post.ResultCode);
        // The lower-case verb arrives as POST, and the JSON content type gains a utf-8 charset on
        // the way.
        Assert.Equal("POST|application/json; charset=utf-8|t1|{\"a\":1}", post.Body);
        Assert.Contains(post.Headers, h => h.Name == "X-Reply" && h.Value == "yes");
        // The two X-Multi values come back as a single header value joined with a comma and a
        // space.
        Assert.Contains(post.Headers, h => h.Name == "X-Multi" && h.Value == "one, two");

        var get = await Send("GET", "/echo");
        // With no body and no headers given, the target still sees a text/plain utf-8 content type
        // and an empty X-Test.
        Assert.Equal("GET|text/plain; charset=utf-8||", get.Body);

        var malformed = await Call(fixture.Channel, "Send", new SendRequest { Verb = "GET", Url = "not a url" }, SendRequest.Parser, SendResponse.Parser);
        // An unparseable URL does not fault the gRPC call; it returns result 999 with an exception
        // message.
        Assert.Equal(999, malformed.ResultCode);
        Assert.NotEmpty(malformed.Exception);
    }

    [Fact]
    public async Task Unknown_verbs_are_sent_as_get_and_an_empty_content_type_fails_the_request()
    {
        // FETCH is not recognised and goes out as GET, while patch is upper-cased and kept as
        // PATCH.
        Assert.StartsWith("GET|", (await Send("FETCH", "/echo")).Body);
        Assert.StartsWith("PATCH|", (await Send("patch", "/echo")).Body);

        // An explicitly empty Content-Type header fails the whole request rather than being
        // dropped.
        var empty = await Send("POST", "/echo", "x", ("Content-Type", ""));
        Assert.Equal(999, empty.ResultCode);
        Assert.NotEmpty(empty.Exception);
    }

    [Fact]
    public async Task File_get_writes_replaces_or_appends_and_refuses_a_short_download()
    {
        var target = Path.Combine(fixture.Dir, "download.txt");
        var first = await File("GET", fixture.TargetUrl + "/file", target);
        Assert.Equal(200, first.ResultCode);
        // A download returns an empty body, and the content lands in the target file instead.
        Assert.Equal("", first.Body);
        Assert.Equal("hello", System.IO.File.ReadAllText(target));

        // With append the second download is added to the file, giving hellohello. Without it the
        // file is replaced, bringing it back to hello.
        await File("GET", fixture.TargetUrl + "/file", target, append: true);
        Assert.Equal("hellohello", System.IO.File.ReadAllText(target));
        await File("GET", fixture.TargetUrl + "/file", target);
        Assert.Equal("hello", System.IO.File.ReadAllText(target));

        // A server that announces 100 bytes and sends 5.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Reads the request once, then answers with Content-Length 100 but only five body bytes
        // and closes the connection, so the relay receives a short body.
        var serve = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            await stream.ReadAsync(new byte[4096]);
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\nConnection: close\r\n\r\nshort"));
        });
        var shortUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/short";
        var truncated = await File("GET", shortUrl, target);
        await serve;
        listener.Stop();
        // The short download fails with this exact message and leaves the earlier file contents as
        // they were.
        Assert.Equal(999, truncated.ResultCode);
        Assert.Equal("Download integrity check failed", truncated.Exception);
        Assert.Equal("hello", System.IO.File.ReadAllText(target));
        // A file that cannot be written fails the call.
        var unwritable = await File("GET", fixture.TargetUrl + "/file", Path.Combine(fixture.Dir, "missing", "download.txt"));
        Assert.Equal(999, unwritable.ResultCode);
        Assert.NotEmpty(unwritable.Exception);
        // Only the settings file and the download remain, so failed downloads leave no partial
        // files. upload.bin is excluded because the upload test may run earlier in the same
        // directory.
        Assert.Equal(new[] { "appsettings.json", "download.txt" }, Directory.GetFiles(fixture.Dir).Select(Path.GetFileName).Where(n => n != "upload.bin").OrderBy(n => n));
    }

    [Fact]
    public async Task File_uploads_raw_or_multipart()
    {
        var source = Path.Combine(fixture.Dir, "upload.bin");
        System.IO.File.WriteAllText(source, "payload");

        // A non-multipart upload sends the raw file with an application/octet-stream content type.
        Assert.Equal(200, (await File("PUT", fixture.TargetUrl + "/upload", source)).ResultCode);
        Assert.Equal("application/octet-stream\npayload", fixture.LastUpload);

        Assert.Equal(200, (await File("POST", fixture.TargetUrl + "/upload", source, multipart: true)).ResultCode);
        // LastUpload holds the content type before its first newline and the body after it.
        var (contentType, body) = (fixture.LastUpload.Split('\n')[0], fixture.LastUpload[(fixture.LastUpload.IndexOf('\n') + 1)..]);
        var boundary = contentType.Split("boundary=")[1];
        // The boundary must be unquoted in the header and appear in the body. The file part
        // carries the form name FilesToUpload.
        Assert.DoesNotContain("\"", boundary);
        Assert.Contains("--" + boundary, body);
        Assert.Contains("name=FilesToUpload", body);
        Assert.Contains("payload", body);

        // A source file that does not exist fails the call with 999.
        var missing = await File("POST", fixture.TargetUrl + "/upload", Path.Combine(fixture.Dir, "missing.bin"));
        Assert.Equal(999, missing.ResultCode);
    }

    [Fact]
    public async Task Shutdown_ends_the_service_listening_where_the_registry_named_config_says()
    {
        // Uses its own directory and its own service process, apart from the shared fixture.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var config = Directory.CreateDirectory(Path.Combine(dir, "root", "mcc", "mediacontact", "config")).FullName;
        int port = HttpRelayService.FreePort();
        // The port in this ini is the one the test probes and calls, while StartService writes a
        // different port into appsettings.json.
        System.IO.File.WriteAllText(Path.Combine(config, "mcconfig.ini"), $"ServerPort={port}\n");
        var registry = Path.Combine(dir, "registry.ini");
        // RootSystemFolder points at the root folder, under which the config ini sits along the
        // nested path created above.
        System.IO.File.WriteAllText(registry, $"[HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Privaro\\MediaContact Client\\Current Version]\nRootSystemFolder={dir}/root\n");
        var (process, channel) = await HttpRelayService.StartService(dir, registry, port);
        try
        {
            await Call(channel, "Shutdown", new Empty(), Empty.Parser, Empty.Parser);
            // Shutdown must end the process within 15 seconds. Either way, the finally block kills
            // any survivor and removes the directory.
            Assert.True(process.WaitForExit(15000));
        }
        finally
        {
            if (!process.HasExited) process.Kill();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Builds a HostBuilderContext whose configuration holds each setting under the Connection
    /// section.
    /// </summary>
    static HostBuilderContext Context(params (string, string)[] settings) => new(new System.Collections.Generic.Dictionary<object, object>())
    {
        Configuration = new ConfigurationBuilder().AddInMemoryCollection(settings.Select(s => new System.Collections.Generic.KeyValuePair<string, string>("Connection:" + s.Item1, s.Item2))).Build()
    };

    [Fact]
    public void Proxy_settings_choose_one_of_four_handlers()
    {
        var custom = HttpClientHandlerHelper.GetHttpClientHandler(Context(("ProxyUrl", "proxy.local"), ("ProxyPort", "3128")));
        Assert.Equal(new Uri("http://proxy.local:3128"), ((WebProxy)custom.Proxy).Address);
        Assert.Null(custom.Proxy.Credentials);

        var customWithCredentials = HttpClientHandlerHelper.GetHttpClientHandler(Context(("ProxyUrl", "proxy.local"), ("ProxyPort", "x"), ("ProxyUserName", "u"), ("ProxyPassword", "p")));
        // A non-numeric port is left out of the address, and the user name and password become the
        // proxy's credentials.
        Assert.Equal(new Uri("http://proxy.local"), ((WebProxy)customWithCredentials.Proxy).Address);
        Assert.Equal("u", ((NetworkCredential)customWithCredentials.Proxy.Credentials).UserName);

        // With no proxy settings there is no explicit proxy, and default credentials are used.
        var system = HttpClientHandlerHelper.GetHttpClientHandler(Context());
        Assert.Null(system.Proxy);
        Assert.True(system.UseDefaultCredentials);

        // Credentials without a proxy URL go to DefaultProxyCredentials and turn default
        // credentials off.
        var systemWithCredentials = HttpClientHandlerHelper.GetHttpClientHandler(Context(("ProxyUserName", "u"), ("ProxyPassword", "p")));
        Assert.False(systemWithCredentials.UseDefaultCredentials);
        Assert.Equal("p", ((NetworkCredential)systemWithCredentials.DefaultProxyCredentials).Password);

        // The encrypted password needs McFunctions.dll, which is not here: no password is left.
        Assert.Null(HttpClientHandlerHelper.GetProxyPassword(Context(("ProxyPassword", "p"), ("ProxyPasswordCrypted", "1"))));
    }
}
