/*
 * Request body sent as JSON by MediaContactWebServicesHelper.GetTokenAsync when asking for
 * messaging hub parameters.
 */
namespace Privaro.MediaContact.Client.Messaging.Models
{
    public class ClientIdentifiers
    {
        public string? UserIdentifier { get; set; }
        public string? CompanyIdentifier { get; set; }
        public int AssociationId { get; set; }
    }
}
