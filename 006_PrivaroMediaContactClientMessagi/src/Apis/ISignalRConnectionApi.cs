namespace Privaro.MediaContact.Client.Messaging.Apis
{
    /// <summary>
    /// Gestion de la connexion au hub Privaro
    /// </summary>
    public interface ISignalRConnectionApi
    {
        /// <summary>
        /// Connexion au hub Privaro
        /// </summary>
        /// <returns></returns>
        public Task ConnectAsync();

        /// <summary>
        /// Déconnexion au hub Privaro
        /// </summary>
        /// <returns></returns>
        public Task DisconnectAsync();
    }
}
