using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Text;
using Privaro.Security.Auth.Jwt.Helpers;
using Privaro.Security.Auth.Jwt.Models;

namespace Privaro.Security.Auth.Jwt.Extensions
{
    public static class ServiceCollectionExtension
    {
        /// <summary>
        /// Configure your Jwt Rsa Bearer
        /// </summary>
        /// <param name="clockSkew">Default value : 5 min</param>
        /// <param name="events">Default value : null </param>
        public static void AddPrivaroRsaJwtAuthentication(this IServiceCollection services, string secretToken, int clockSkew = 5, JwtBearerEvents events = null)
        {
            // One helper instance is captured by the options lambda below and turned into a key
            // when the options are built.
            var rsaHelper = new RsaHelper();

            services.AddAuthentication(x =>
            {
                x.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                x.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            })
            .AddJwtBearer(x =>
            {
                // HTTPS is not required for metadata in this scheme, unlike the symmetric setup,
                // which leaves the framework default.
                x.RequireHttpsMetadata = false;
                // Without events passed in, the handler keeps its own events and no IJwtHelper
                // hook runs for this scheme.
                if (events != null) { x.Events = events; }
                x.SaveToken = true;
                x.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = rsaHelper.CreateRsaSecurityKeyPublicFromString(secretToken),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true,
                    ClockSkew = TimeSpan.FromMinutes(clockSkew)
                };
            });

        }


        /// <summary>
        /// Extension mehod used to configure the jWTBearer "Authorization" Scheme, and it should be used by default inside Privaro
        /// </summary>
        /// <param name="clockSkew">Default value : 5 min</param>
        public static void AddPrivaroJwtAuthentication(this IServiceCollection services, string secretToken, int clockSkew = 5, JwtBearerEvents events = null)
        {
            services.InitJwtBearerSchemeDefault(secretToken, clockSkew, events);
        }

        /// <summary>
        /// This method is used internally
        /// Initiate JwtBearerDefault with our settings
        /// </summary>
        /// <param name="clockSkew">Default value : 5 min</param>
        private static AuthenticationBuilder InitJwtBearerSchemeDefault(this IServiceCollection services, string secretToken, int clockSkew = 5, JwtBearerEvents events = null)
        {
            // The secret's UTF-8 bytes are the HMAC key as they are, so changing its encoding or
            // whitespace invalidates every token issued.
            byte[] key = Encoding.UTF8.GetBytes(secretToken);

            return services.AddAuthentication(x =>
            {
                x.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                x.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            }).AddJwtBearer(x =>
            {
                // Events passed in replace the default hook entirely, so they must call IJwtHelper
                // themselves if that check is still wanted.
                x.Events = events ?? new JwtBearerEvents()
                {
                    OnTokenValidated = async context =>
                    {
                        var jwtHelper = context.HttpContext.RequestServices.GetService<IJwtHelper>();

                        // IJwtHelper is optional; when it is not registered, a validated token is
                        // accepted with no further check.
                        if (jwtHelper != null)
                        {
                            await jwtHelper.OnTokenValidatedAsync(context);
                        }
                    }
                };
                // Keeping the raw token lets later handlers read it back from the authentication
                // result.
                x.SaveToken = true;

                x.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true,
                    ClockSkew = TimeSpan.FromMinutes(clockSkew),
                };

            });
        }

        /// <summary>
        /// This method is used to change the behaviour of the Validator
        /// </summary>
        /// <param name="clearDefaultValidator">if true : the old default validator will be erased</param>
        /// <param name="validationParameters">this will allow you to customize the new TokenValidationParameters</param>
        public static void AddPrivaroJwtAuthentication(this IServiceCollection services, bool clearDefaultValidator = false, TokenValidationParameters validationParameters = null)
        {
            services.AddAuthentication(x =>
            {
                x.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                x.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            })
            .AddJwtBearer(options =>
            {
                // The default parameters set no signing key, so a signing key must come from
                // elsewhere or validation of signed tokens fails.
                options.TokenValidationParameters = validationParameters ?? new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true
                };

                if (clearDefaultValidator)
                {
                    // Validation then goes through SecurityTokenValidators, not TokenHandlers, and
                    // clearing removes the built-in validator; some validator must then be
                    // supplied or no token can be validated.
                    options.UseSecurityTokenValidators = true;
                    options.SecurityTokenValidators.Clear();
                }
            });

        }


        /// <summary>
        /// This method  is used to add the JwtBearerDefault scheme "Bearer" and to add another JwtBearer Scheme with his own settings
        /// </summary>
        /// <param name="clockSkew">Default value : 5 min</param>
        public static void AddPrivaroJwtAuthenticationWithAdditionalSchemes(this IServiceCollection services, string secretToken, IEnumerable<BearerSchemeConfig> additionalSchemes, int clockSkew = 5, JwtBearerEvents events = null)
        {
            // The default "Bearer" scheme is always registered first; the extra schemes are added
            // on the same builder.
            var authBuilder = services.InitJwtBearerSchemeDefault(secretToken, clockSkew, events);

            // A null sequence throws here, after the default scheme has already been registered.
            foreach (var scheme in additionalSchemes)
            {
                // Each SchemeName must be unique and different from "Bearer", since a scheme name
                // can be registered only once.
                authBuilder.AddJwtBearer(scheme.SchemeName, x =>
                {
                    x.Events = scheme.Events ?? new JwtBearerEvents()
                    {
                        OnTokenValidated = async context =>
                        {
                            var jwtHelper = context.HttpContext.RequestServices.GetService<IJwtHelper>();

                            if (jwtHelper != null)
                            {
                                await jwtHelper.OnTokenValidatedAsync(context);
                            }
                        }
                    };
                    x.SaveToken = true;

                    // When IssuerSigningKeyResolver is set, it is used to find keys instead of
                    // SigningKey; both may be null on a scheme.
                    x.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidateIssuerSigningKey = true,
                        ValidateIssuer = false,
                        ValidateAudience = false,
                        ValidateLifetime = true,
                        ClockSkew = TimeSpan.FromMinutes(clockSkew),
                        IssuerSigningKey = scheme.SigningKey,
                        IssuerSigningKeyResolver = scheme.IssuerSigningKeyResolver,
                    };
                });
            }
        }
    }
}
