/*
 * Holds the refresh token value, the access token it pairs with, and its UTC expiry.
 */
using System;

namespace Privaro.Security.Auth.Jwt.Models;

public class RefreshToken
{
    public string Token { get; set; }
    public string AccessToken { get; set; }
    public DateTime ExpireAt { get; set; }
}
