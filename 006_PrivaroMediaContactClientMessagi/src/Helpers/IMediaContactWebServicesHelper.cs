using Privaro.MediaContact.Client.Messaging.Models;

namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    /// <summary>
    /// Gestion des web services REST Privaro
    /// </summary>
    public interface IMediaContactWebServicesHelper
    {
        /// <summary>
        /// Récupération de l'URL et du token d'authentification Messaging depuis les WS Privaro
        /// </summary>
        /// <param name="privaroAgent">Agent transmis dans les en-têtes de la requête</param>
        /// <param name="clientIdentifiers">Identifiants de l'utilisateur, de la compagnie et de l'association</param>
        /// <returns>Url et token messaging</returns>
        Task<MessagingHubParameters> GetTokenAsync(string privaroAgent, ClientIdentifiers clientIdentifiers);
    }
}
