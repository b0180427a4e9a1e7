/*
 * Deserialized reply to the messaging hub parameters request: the hub URL and an access token.
 */
namespace Privaro.MediaContact.Client.Messaging.Models
{
    public class MessagingHubParameters
    {
        public string? Url { get; set; }
        public string? Token { get; set; }
    }
}
