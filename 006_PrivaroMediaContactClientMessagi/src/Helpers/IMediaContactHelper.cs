namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    /// <summary>
    /// Interface d'accès aux fonctions MediaContact
    /// </summary>
    public interface IMediaContactHelper
    {
        /// <summary>
        /// Retourne le langage à utiliser
        /// </summary>
        /// <returns>Langue parlée</returns>
        string GetLanguage();

        /// <summary>
        /// Retourne la version du programme
        /// </summary>
        /// <returns>Version du programme</returns>
        string GetVersion();

        /// <summary>
        /// Fonction appelée pour lancer la connexion au serveur
        /// </summary>
        void LaunchConnection();
    }
}
