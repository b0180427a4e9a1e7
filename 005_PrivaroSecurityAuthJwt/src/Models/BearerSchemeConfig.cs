/*
 * Groups the settings for one JWT bearer scheme: its name, which defaults to Bearer, a signing key
 * or key resolver, and event handlers.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication;

namespace Privaro.Security.Auth.Jwt.Models;

public class BearerSchemeConfig
{
    public string SchemeName { get; set; } = JwtBearerDefaults.AuthenticationScheme;
    public SecurityKey SigningKey { get; set; }
    public IssuerSigningKeyResolver IssuerSigningKeyResolver { get; set; }
    public JwtBearerEvents Events { get; set; }
}
