/*
 * Declares the two entry points of HttpClientHelper: a plain request, and a request that downloads
 * to or uploads from a named file.
 */
using Google.Protobuf.Collections;

namespace Privaro.Net.HttpClient.Helpers.Interfaces
{
    public interface IHttpClientHelper
    {
        Task<System.Net.Http.HttpResponseMessage> SendAsync(string verb, string url, RepeatedField<Header> headers, string body);

        Task<System.Net.Http.HttpResponseMessage> FileAsync(string verb, string url, RepeatedField<Header> headers, string body, string fileName, bool append, bool multipart);

    }
}
