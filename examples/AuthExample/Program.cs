// Example: a calling program that signs a user in, refreshes the tokens and revokes them,
// with 007's cache behind 005's AuthManager.
using System;
using System.Security.Claims;
using Microsoft.Extensions.DependencyInjection;
using Privaro.Cache.Extensions;
using Privaro.Cache.Managers;
using Privaro.Security.Auth.Jwt.Managers;

// Passed unchanged to GetUserAuth, Refresh and GetClaims, so every token this program issues is
// signed and read back with the same key.
const string secret = "an-example-secret-of-at-least-thirty-two-bytes-for-hmac-sha256";
var services = new ServiceCollection();
services.AddPrivaroCache();
services.AddSingleton<ICacheManager, CacheManager>();
services.AddSingleton<IAuthManager, AuthManager>();
// Disposing the provider at the end disposes the singletons it created.
using var provider = services.BuildServiceProvider();
var auth = provider.GetRequiredService<IAuthManager>();

// The id "user-42" ties this sign-in to the later Refresh and RemoveAllUserAccess calls.
var signIn = auth.GetUserAuth("user-42", new[] { new Claim(ClaimTypes.Name, "alice") }, DateTime.UtcNow, 60, secret);
// The [..24] range prints only the first 24 characters of the token, and it throws if the token is
// shorter.
Console.WriteLine($"sign in:  access {signIn.AccessToken[..24]}… refresh {signIn.RefreshToken.Token}");

// Refresh takes both the refresh token and the old access token, and an issue time one second
// after the sign-in.
var refreshed = auth.Refresh("user-42", signIn.RefreshToken.Token, signIn.AccessToken, DateTime.UtcNow.AddSeconds(1), 60, secret);
Console.WriteLine($"refresh:  access {refreshed.AccessToken[..24]}… refresh {refreshed.RefreshToken.Token}");
foreach (var claim in auth.GetClaims(refreshed.AccessToken, secret))
    Console.WriteLine($"  claim {claim.Type} = {claim.Value}");

// The same access token is checked before and after RemoveAllUserAccess revokes the user's access
// by id, so the two lines show the effect of the revoke.
Console.WriteLine($"authorized before revoke: {auth.IsAccessTokenAuthorized(refreshed.AccessToken)}");
auth.RemoveAllUserAccess("user-42");
Console.WriteLine($"authorized after revoke:  {auth.IsAccessTokenAuthorized(refreshed.AccessToken)}");
