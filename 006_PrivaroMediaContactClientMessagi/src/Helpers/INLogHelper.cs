namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    /// <summary>
    /// Interface d'accès aux fonctions de configuration du log NLog
    /// </summary>
    public interface INLogHelper
    {
        /// <summary>
        /// Procédure de configuration du log
        /// </summary>
        void Configure();
    }
}
