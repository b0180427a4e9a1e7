// Stand-in for the server side of 006, which cannot be had here: the web service that hands out a
// messaging-hub URL and token, and a SignalR hub that accepts only the tokens it issued.
// POST /mcconnect sends MCCONNECT to every connected client and answers how many it reached.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace Privaro.Stubs.MessagingServer;

public record ClientIdentifiers(string? UserIdentifier, string? CompanyIdentifier, int AssociationId);

public class ServerState
{
    public ConcurrentDictionary<string, bool> Tokens { get; } = new();
    public ConcurrentDictionary<string, bool> Connections { get; } = new();
}

public class MessagingHub(ServerState state) : Hub
{
    public override Task OnConnectedAsync()
    {
        state.Connections[Context.ConnectionId] = true;
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        state.Connections.TryRemove(Context.ConnectionId, out _);
        return base.OnDisconnectedAsync(exception);
    }
}

public static class MessagingServer
{
    /// <summary>
    /// Builds the server; bind it with --urls (e.g. http://127.0.0.1:5080).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<ServerState>();
        var app = builder.Build();
        var state = app.Services.GetRequiredService<ServerState>();

        app.Use(async (context, next) =>
        {
            if (context.Request.Path.StartsWithSegments("/hub"))
            {
                var token = context.Request.Query["access_token"].FirstOrDefault()
                    ?? context.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
                if (!state.Tokens.ContainsKey(token))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
            }
            await next();
        });

        app.MapPost("/mediacontactwebservices/api/client/v1/messaging-hub-parameters", (ClientIdentifiers identifiers, HttpContext context) =>
        {
            app.Logger.LogInformation("Token asked by {User} of {Company} ({Agent})", identifiers.UserIdentifier, identifiers.CompanyIdentifier, context.Request.Headers["Privaro-Agent"].ToString());
            if (string.IsNullOrEmpty(identifiers.UserIdentifier) || string.IsNullOrEmpty(identifiers.CompanyIdentifier))
            {
                return Results.Unauthorized();
            }
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            state.Tokens[token] = true;
            var url = $"{context.Request.Scheme}://{context.Request.Host}/hub";
            return Results.Json(new { Url = url, Token = token }, new JsonSerializerOptions());
        });

        app.MapHub<MessagingHub>("/hub");

        app.MapPost("/mcconnect", async (IHubContext<MessagingHub> hub) =>
        {
            await hub.Clients.All.SendAsync("MCCONNECT");
            return state.Connections.Count;
        });

        return app;
    }

    public static void Main(string[] args) => Create(args).Run();
}
