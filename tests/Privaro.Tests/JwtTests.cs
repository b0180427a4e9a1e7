/*
 * Tests the JWT layer. A cache-backed AuthManager issues, refreshes and revokes access and refresh
 * token pairs, and a distributed variant allows each refresh token only one use. RSA signing comes
 * with key helpers, other helpers rewrite secrets and keys in an appsettings file, and the bearer
 * authentication registrations run on an in-process TestServer. Sessions and revocations live in
 * the cache a manager is built on, so the web tests give the server the same CacheManager the
 * test's AuthManager writes to. Times are passed in explicitly, letting tests place tokens in the
 * past or future instead of waiting.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using Privaro.Cache.Managers;
using Privaro.Security.Auth.Jwt.Extensions;
using Privaro.Security.Auth.Jwt.Helpers;
using Privaro.Security.Auth.Jwt.Managers;
using Privaro.Security.Auth.Jwt.Models;
using Xunit;

namespace Privaro.Tests;

public class JwtTests
{
    /// <summary>
    /// Fixed symmetric signing secret; a few tests alter it to get a key whose signatures must be
    /// refused.
    /// </summary>
    const string Secret = "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef";
    static readonly Claim[] Claims = { new Claim("name", "alice") };

    /// <summary>
    /// Returns the cache as well, so a test server can see the sessions and revocations this
    /// manager records.
    /// </summary>
    static (AuthManager, CacheManager) NewAuthManager()
    {
        var cache = new CacheManager(new MemoryCache(new MemoryCacheOptions()));
        return (new AuthManager(cache), cache);
    }

    [Fact]
    public void Sign_in_then_refresh_gives_a_new_pair_and_the_old_refresh_token_dies_after_the_grace_delay()
    {
        var (auth, _) = NewAuthManager();
        // Arguments are the user key, the claims, the issue time, a lifetime value of 60 and the
        // secret. The claims are read back from the signed access token.
        var first = auth.GetUserAuth("user", Claims, DateTime.UtcNow, 60, Secret);
        Assert.Equal("alice", auth.GetClaims(first.AccessToken, Secret).Single(c => c.Type == "name").Value);

        // A "now" 40 s back puts the end of the 30 s grace delay in the past.
        var second = auth.Refresh("user", first.RefreshToken.Token, first.AccessToken, DateTime.UtcNow.AddSeconds(-40), 60, Secret);
        Assert.NotEqual(first.RefreshToken.Token, second.RefreshToken.Token);
        // The new refresh token records the access token it was issued with.
        Assert.Equal(second.AccessToken, second.RefreshToken.AccessToken);
        // Reusing the first refresh token now throws, because its grace delay ended relative to
        // the shifted time.
        Assert.Throws<SecurityTokenException>(() => auth.Refresh("user", first.RefreshToken.Token, first.AccessToken, DateTime.UtcNow, 60, Secret));

        // Within the grace delay the used refresh token still works once more.
        var third = auth.Refresh("user", second.RefreshToken.Token, second.AccessToken, DateTime.UtcNow, 60, Secret);
        // A second use of the same refresh token, still inside the grace delay, succeeds.
        Assert.NotNull(auth.Refresh("user", second.RefreshToken.Token, second.AccessToken, DateTime.UtcNow, 60, Secret));
        Assert.NotNull(third.AccessToken);
    }

    [Fact]
    public void Refresh_refuses_a_wrong_pair_an_expired_refresh_token_and_a_foreign_signature()
    {
        var (auth, _) = NewAuthManager();
        var a = auth.GetUserAuth("user", Claims, DateTime.UtcNow, 60, Secret);
        var b = auth.GetUserAuth("user", new[] { new Claim("name", "bob") }, DateTime.UtcNow, 60, Secret);

        // Each case throws SecurityTokenException: a refresh token paired with another session's
        // access token, a refresh two hours after issue, and an unknown refresh token.
        Assert.Throws<SecurityTokenException>(() => auth.Refresh("user", a.RefreshToken.Token, b.AccessToken, DateTime.UtcNow, 60, Secret));
        Assert.Throws<SecurityTokenException>(() => auth.Refresh("user", a.RefreshToken.Token, a.AccessToken, DateTime.UtcNow.AddHours(2), 60, Secret));
        Assert.Throws<SecurityTokenException>(() => auth.Refresh("user", "unknown", a.AccessToken, DateTime.UtcNow, 60, Secret));
        // An empty token throws, and ThrowsAny on the next line admits a derived exception type
        // for the signature made with a different secret.
        Assert.Throws<SecurityTokenException>(() => auth.GetClaims("", Secret));
        Assert.ThrowsAny<SecurityTokenException>(() => auth.GetClaims(a.AccessToken, Secret.Replace('0', 'x')));
    }

    [Fact]
    public void Revoking_one_session_or_all_sessions_blocks_their_access_tokens()
    {
        var (auth, _) = NewAuthManager();
        var a = auth.GetUserAuth("user", Claims, DateTime.UtcNow, 60, Secret);
        var b = auth.GetUserAuth("user", Claims, DateTime.UtcNow.AddSeconds(1), 60, Secret);
        Assert.True(auth.IsAccessTokenAuthorized(a.AccessToken));

        // Revoking one access token blocks it and its refresh token, but the user's other session
        // stays authorized.
        auth.RemoveUniqueUserAccess(a.AccessToken, "user", 5, 5);
        Assert.False(auth.IsAccessTokenAuthorized(a.AccessToken));
        Assert.True(auth.IsAccessTokenAuthorized(b.AccessToken));
        Assert.Throws<SecurityTokenException>(() => auth.Refresh("user", a.RefreshToken.Token, a.AccessToken, DateTime.UtcNow, 60, Secret));

        // Refreshing one session keeps the user's other sessions revocable.
        var c = auth.GetUserAuth("user", Claims, DateTime.UtcNow.AddSeconds(2), 60, Secret);
        // c2 comes from a refresh, and RemoveAllUserAccess still blocks it along with b and b's
        // refresh token.
        var c2 = auth.Refresh("user", c.RefreshToken.Token, c.AccessToken, DateTime.UtcNow, 60, Secret);
        auth.RemoveAllUserAccess("user");
        Assert.False(auth.IsAccessTokenAuthorized(b.AccessToken));
        Assert.False(auth.IsAccessTokenAuthorized(c2.AccessToken));
        Assert.Throws<SecurityTokenException>(() => auth.Refresh("user", b.RefreshToken.Token, b.AccessToken, DateTime.UtcNow, 60, Secret));
    }

    [Fact]
    public void Sign_ins_during_a_revocation_of_all_sessions_stay_revocable()
    {
        var (auth, _) = NewAuthManager();
        // Twenty rounds with fresh user keys give the race between sign-ins and the revoke-all
        // several chances to show.
        for (int round = 0; round < 20; round++)
        {
            string key = "user" + round;
            var sessions = new System.Collections.Concurrent.ConcurrentBag<UserAuth>();
            for (int i = 0; i < 300; i++) sessions.Add(auth.GetUserAuth(key, Claims, DateTime.UtcNow.AddSeconds(i), 60, Secret));
            // A background task keeps signing in with earlier issue times, while the main thread
            // revokes everything once more than 320 sessions exist.
            var signIns = Task.Run(() => { for (int i = 1; i <= 100; i++) sessions.Add(auth.GetUserAuth(key, Claims, DateTime.UtcNow.AddSeconds(-i), 60, Secret)); });
            System.Threading.SpinWait.SpinUntil(() => sessions.Count > 320);
            auth.RemoveAllUserAccess(key);
            signIns.Wait();
            // The second revoke runs after every sign-in has finished. The assertion then requires
            // that none of the 400 sessions is still authorized, including those added during the
            // first revoke.
            auth.RemoveAllUserAccess(key);
            Assert.DoesNotContain(sessions, s => auth.IsAccessTokenAuthorized(s.AccessToken));
        }
    }

    [Fact]
    public async Task Distributed_sign_in_and_refresh_use_each_refresh_token_once()
    {
        var store = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        // The distributed manager takes no user key and stores its state through
        // CacheDistributedManager.
        var auth = new AuthDistributedManager(new CacheDistributedManager(store));
        var first = await auth.GetUserAuthAsync(Claims, DateTime.UtcNow, 60, Secret);

        var second = await auth.RefreshAsync(first.RefreshToken.Token, first.AccessToken, DateTime.UtcNow.AddSeconds(5), 60, Secret);
        Assert.Equal("alice", auth.GetClaims(second.AccessToken, Secret).Single(c => c.Type == "name").Value);
        // The first refresh token cannot be used a second time, even with a time earlier than its
        // refresh.
        await Assert.ThrowsAsync<SecurityTokenException>(() => auth.RefreshAsync(first.RefreshToken.Token, first.AccessToken, DateTime.UtcNow, 60, Secret));

        // A failed check still consumes the refresh token.
        await Assert.ThrowsAsync<SecurityTokenException>(() => auth.RefreshAsync(second.RefreshToken.Token, first.AccessToken, DateTime.UtcNow, 60, Secret));
        await Assert.ThrowsAsync<SecurityTokenException>(() => auth.RefreshAsync(second.RefreshToken.Token, second.AccessToken, DateTime.UtcNow, 60, Secret));
    }

    [Fact]
    public void Rsa_tokens_validate_with_the_public_key_and_carry_the_key_id()
    {
        // GenerateKeys yields string keys: the private one signs, and the public one builds the
        // validation key.
        var helper = new RsaHelper();
        var keys = helper.GenerateKeys();
        var rsa = new AuthRsaManager(helper);
        var parameters = new TokenValidationParameters
        {
            IssuerSigningKey = helper.CreateRsaSecurityKeyPublicFromString(keys.Public),
            ValidateIssuer = false,
            ValidateAudience = false,
        };
        var handler = new JwtSecurityTokenHandler();

        var principal = handler.ValidateToken(rsa.GetAccessToken(Claims, keys.Private), parameters, out var plain);
        Assert.Equal("alice", principal.FindFirst("name").Value);
        // A plain token has no kid header; only GetAccessTokenWithKeyId writes one.
        Assert.Null(((JwtSecurityToken)plain).Header.Kid);

        handler.ValidateToken(rsa.GetAccessTokenWithKeyId(Claims, keys.Private, "key-1"), parameters, out var withKid);
        Assert.Equal("key-1", ((JwtSecurityToken)withKid).Header.Kid);

        var otherKey = helper.CreateRsaSecurityKeyPublicFromString(helper.GenerateKeys().Public);
        // A public key from another generated pair must reject the signature.
        Assert.ThrowsAny<SecurityTokenException>(() => handler.ValidateToken(rsa.GetAccessToken(Claims, keys.Private), new TokenValidationParameters { IssuerSigningKey = otherKey, ValidateIssuer = false, ValidateAudience = false }, out _));
    }

    [Fact]
    public void App_settings_generators_rewrite_only_existing_keys()
    {
        var path = Path.GetTempFileName();
        try
        {
            File.WriteAllText(path, "{\"Jwt\":{\"Secret\":\"old\",\"Private\":\"p\",\"Public\":\"q\"},\"Other\":1}");
            // An existing key path is overwritten, while Jwt.Missing is not created.
            new JwtHelper().GenerateAppSettingsSecret(path, "Jwt.Secret");
            new JwtHelper().GenerateAppSettingsSecret(path, "Jwt.Missing");
            new RsaHelper().GenerateAppSettingsKeys(path, "Jwt.Private", "Jwt.Public");
            var json = JObject.Parse(File.ReadAllText(path));
            // The new secret is 86 characters long, and the unrelated Other value is left alone.
            Assert.Equal(86, json.SelectToken("Jwt.Secret").ToString().Length);
            Assert.Null(json.SelectToken("Jwt.Missing"));
            Assert.Equal(1, (int)json["Other"]);
            var helper = new RsaHelper();
            // The rewritten Private and Public values form a working pair: a token signed with one
            // validates with the other.
            var signer = new AuthRsaManager(helper).GetAccessToken(Claims, json.SelectToken("Jwt.Private").ToString());
            new JwtSecurityTokenHandler().ValidateToken(signer, new TokenValidationParameters { IssuerSigningKey = helper.CreateRsaSecurityKeyPublicFromString(json.SelectToken("Jwt.Public").ToString()), ValidateIssuer = false, ValidateAudience = false }, out _);

            File.WriteAllText(path, "{\"Jwt\":{\"Public\":\"q\"}}");
            // When the private key path is absent, nothing is written, and the existing public key
            // keeps its value.
            new RsaHelper().GenerateAppSettingsKeys(path, "Jwt.Private", "Jwt.Public");
            Assert.Equal("q", JObject.Parse(File.ReadAllText(path)).SelectToken("Jwt.Public").ToString());
        }
        finally { File.Delete(path); }
    }

    /// <summary>
    /// Hosts a minimal app on TestServer whose single endpoint returns the token read from the
    /// request. The endpoint requires authorization with the default scheme or with the given
    /// comma-separated schemes.
    /// </summary>
    static async Task<TestServer> StartServer(Action<IServiceCollection> configure, string scheme = null)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddAuthorization();
        configure(builder.Services);
        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();
        var endpoint = app.MapGet("/", (HttpContext context) => context.Request.GetAccessToken());
        if (scheme == null) endpoint.RequireAuthorization();
        else endpoint.RequireAuthorization(new AuthorizeAttribute { AuthenticationSchemes = scheme });
        await app.StartAsync();
        return app.GetTestServer();
    }

    static async Task<HttpResponseMessage> Get(TestServer server, string token)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "/");
        // A null token sends no Authorization header at all.
        if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return await server.CreateClient().SendAsync(request);
    }

    [Fact]
    public async Task Symmetric_bearer_accepts_a_valid_token_and_refuses_a_revoked_or_missing_one()
    {
        var (auth, cache) = NewAuthManager();
        var server = await StartServer(services =>
        {
            // The server shares the test's cache, so revocations made through the test's
            // AuthManager reach the bearer check.
            services.AddSingleton<ICacheManager>(cache);
            services.AddSingleton<IJwtHelper, JwtHelper>();
            services.AddPrivaroJwtAuthentication(Secret);
        });
        var session = auth.GetUserAuth("user", Claims, DateTime.UtcNow, 60, Secret);

        var ok = await Get(server, session.AccessToken);
        Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
        // The endpoint echoes the raw token, showing GetAccessToken strips the Bearer prefix.
        Assert.Equal(session.AccessToken, await ok.Content.ReadAsStringAsync());

        auth.RemoveUniqueUserAccess(session.AccessToken, "user", 5, 5);
        // After revocation the token is refused although its signature is still valid, so the
        // bearer check consults the cache.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(server, session.AccessToken)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(server, null)).StatusCode);
        // Upper-casing the secret gives a different key, so this token carries a foreign
        // signature.
        var foreign = new AuthManager(cache).GetUserAccessToken(Claims, DateTime.UtcNow, Secret.ToUpperInvariant());
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(server, foreign)).StatusCode);
    }

    [Fact]
    public async Task Rsa_bearer_and_additional_schemes_accept_their_own_tokens()
    {
        var helper = new RsaHelper();
        var keys = helper.GenerateKeys();
        var rsaToken = new AuthRsaManager(helper).GetAccessToken(Claims, keys.Private);

        var rsaServer = await StartServer(services => services.AddPrivaroRsaJwtAuthentication(keys.Public));
        Assert.Equal(HttpStatusCode.OK, (await Get(rsaServer, rsaToken)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(rsaServer, null)).StatusCode);

        var (auth, cache) = NewAuthManager();
        // The Partner scheme validates with the RSA public key, and the endpoint accepts either
        // Bearer or Partner.
        var schemes = new[] { new BearerSchemeConfig { SchemeName = "Partner", SigningKey = helper.CreateRsaSecurityKeyPublicFromString(keys.Public) } };
        var multiServer = await StartServer(services =>
        {
            services.AddSingleton<ICacheManager>(cache);
            services.AddPrivaroJwtAuthenticationWithAdditionalSchemes(Secret, schemes);
        }, "Bearer,Partner");
        var symmetric = auth.GetUserAccessToken(Claims, DateTime.UtcNow, Secret);
        Assert.Equal(HttpStatusCode.OK, (await Get(multiServer, rsaToken)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Get(multiServer, symmetric)).StatusCode);
        // The value Bearer abc is sent as the header Bearer Bearer abc, and it matches neither
        // scheme.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(multiServer, "Bearer abc")).StatusCode);
    }

    /// <summary>
    /// Accepts only the literal caller-token and gives it the test claims; any other token throws.
    /// </summary>
    class CallerValidator : ISecurityTokenValidator
    {
        public bool CanValidateToken => true;
        public int MaximumTokenSizeInBytes { get; set; } = 1 << 16;
        public bool CanReadToken(string token) => true;
        public ClaimsPrincipal ValidateToken(string token, TokenValidationParameters parameters, out SecurityToken validatedToken)
        {
            if (token != "caller-token") throw new SecurityTokenException("refused");
            validatedToken = new JwtSecurityToken();
            return new ClaimsPrincipal(new ClaimsIdentity(Claims, "caller"));
        }
    }

    [Fact]
    public async Task Clearing_the_default_validator_leaves_validation_to_the_callers_validators()
    {
        var parameters = new TokenValidationParameters { IssuerSigningKey = new SymmetricSecurityKey(System.Text.Encoding.ASCII.GetBytes(Secret)), ValidateIssuer = false, ValidateAudience = false };
        var good = NewAuthManager().Item1.GetUserAccessToken(Claims, DateTime.UtcNow, Secret);

        var withCaller = await StartServer(services =>
        {
            // Passing true clears the default token validator, leaving only validators the caller
            // adds.
            services.AddPrivaroJwtAuthentication(true, parameters);
#pragma warning disable CS0618
            services.Configure<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme, o => o.SecurityTokenValidators.Add(new CallerValidator()));
#pragma warning restore CS0618
        });
        Assert.Equal(HttpStatusCode.OK, (await Get(withCaller, "caller-token")).StatusCode);
        // A properly signed symmetric token is refused, since the default validator is gone and
        // CallerValidator knows only its literal.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(withCaller, good)).StatusCode);

        var cleared = await StartServer(services => services.AddPrivaroJwtAuthentication(true, parameters));
        // With no validator added after clearing, even a well-signed token cannot pass.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get(cleared, good)).StatusCode);
    }

    [Fact]
    public void GetAccessToken_takes_the_text_after_the_last_space()
    {
        var context = new DefaultHttpContext();
        // A request without an Authorization header gives null, while a null request throws
        // ArgumentNullException.
        Assert.Null(context.Request.GetAccessToken());
        context.Request.Headers.Authorization = "Bearer abc";
        Assert.Equal("abc", context.Request.GetAccessToken());
        Assert.Throws<ArgumentNullException>(() => ((HttpRequest)null).GetAccessToken());
    }
}
