/*
 * Holds the access token and its paired refresh token returned by sign-in or refresh.
 */
namespace Privaro.Security.Auth.Jwt.Models;

public class UserAuth
{
    public string AccessToken { get; set; }
    public RefreshToken RefreshToken { get; set; }
}
