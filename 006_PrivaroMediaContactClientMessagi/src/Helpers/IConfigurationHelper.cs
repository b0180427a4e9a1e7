namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    /// <summary>
    /// Interface pour récupérer les informations depuis les fichiers de configuration
    /// </summary>
    public interface IConfigurationHelper
    {
        /// <summary>
        /// Récupère le nombre de fois où l'on retente automatiquement de se connecter au serveur en cas d'échec
        /// </summary>
        /// <returns>Nb de fois où l'on retente automatiquement de se connecter au serveur en cas d'échec</returns>
        int GetConnectionsNbRetries();

        /// <summary>
        /// Récupère le temps d'attente (en secondes) entre deux tentatives de connexion au serveur
        /// </summary>
        /// <returns>Temps d'attente (en secondes)</returns>
        int GetConnectionsDelayBetweenRetries();

        /// <summary>
        /// Récupère la valeur maxi pour le temps d'attente aléatoire entre deux tentatives de connexion au serveur
        /// </summary>
        /// <returns>Valeur maxi pour le temps d'attente aléatoire</returns>
        int GetRandomDelayForRetries();

        /// <summary>
        /// Récupère la clé unique SSO du média contact
        /// </summary>
        /// <returns>Identifiant utilisateur</returns>
        string GetUserIdentifier();

        /// <summary>
        /// Récupère la clé unique SSO de l'entreprise
        /// </summary>
        /// <returns>Identifiant compagnie</returns>
        string GetCompanyIdentifier();

        /// <summary>
        /// Récupère l'identifiant de l'association
        /// </summary>
        /// <returns>Identifiant de l'association</returns>
        int GetAssociationId();

        /// <summary>
        /// Récupère la valeur correspondant au mode de connexion (http ou tcp)
        /// </summary>
        /// <returns>Valeur correspondant au mode de connexion</returns>
        string GetConnectionType();

        /// <summary>
        /// Récupère l'adresse IP du serveur Privaro
        /// </summary>
        /// <returns>Adresse IP du serveur Privaro</returns>
        string GetMediaContactIPAddress();

        /// <summary>
        /// Récupère le port HTTP du serveur Privaro
        /// </summary>
        /// <returns>Le port HTTP du serveur Privaro</returns>
        int GetMediaContactHttpPort();

        /// <summary>
        /// Récupère l'adresse du proxy
        /// </summary>
        /// <returns>Adresse du proxy</returns>
        string GetProxyUrl();

        /// <summary>
        /// Récupère le port utilisé par le proxy
        /// </summary>
        /// <returns>Port utilisé par le proxy</returns>
        int GetProxyPort();

        /// <summary>
        /// Récupère le nom d'utilisateur à utiliser pour la connexion au serveur via le proxy indiqué
        /// </summary>
        /// <returns>Nom d'utilisateur</returns>
        string GetProxyUserName();

        /// <summary>
        /// Récupère le mot de passe à utiliser pour la connexion au serveur via le proxy indiqué
        /// </summary>
        /// <returns>Mot de passe</returns>
        string GetProxyPassword();
    }
}
