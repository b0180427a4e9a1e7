namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    /// <summary>
    /// Interface pour construire un HttpClientHandler
    /// </summary>
    public interface IHttpClientHandlerHelper
    {
        /// <summary>
        /// Construction d'un HttpClientHandler
        /// </summary>
        /// <returns>HttpClientHandler</returns>
        HttpClientHandler GetHttpClientHandler();
    }
}
