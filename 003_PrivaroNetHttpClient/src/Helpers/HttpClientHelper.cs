/*
 * Wraps HttpClient for callers that pass the verb, URL, body and a protobuf header list as plain
 * values. Both public methods build the request through CreateHttpRequestMessage, which maps the
 * verb and sets Content-Type aside, and send it through the factory's named client with
 * ResponseHeadersRead, so response bodies are not buffered. FileAsync branches on the mapped verb.
 * A GET answered with status 200 is streamed into a temp file, checked against Content-Length and
 * handed to IFileHelper to persist. Every other verb uploads the named file as raw or multipart
 * content. All file access in this class goes through IFileSystem and IFileHelper.
 */
using Google.Protobuf.Collections;
using Microsoft.Extensions.Logging;
using Privaro.Net.HttpClient.Helpers.Interfaces;
using System.Net.Http.Headers;
using System.IO.Abstractions;
using System.Text;
using System.Linq;

namespace Privaro.Net.HttpClient.Helpers
{
    /// <summary>
    /// Sends requests through the named client "PrivaroNetHttpClient". Failures come back as a
    /// response with status 999 and the exception message as reason phrase, not as thrown
    /// exceptions.
    /// </summary>
    public class HttpClientHelper : IHttpClientHelper
    {
        /// <summary>
        /// Used by every method here; the verb, the URL and each header name and value are logged
        /// at Information level.
        /// </summary>
        private readonly ILogger<HttpClientHelper> logger;
        private readonly IHttpClientFactory httpClientFactory;
        /// <summary>
        /// Supplies temp file paths, file length strings, deletion and the final move or append of
        /// downloaded files.
        /// </summary>
        private readonly IFileHelper fileHelper;
        /// <summary>
        /// Opens the upload source, creates the download temp file and checks whether that temp
        /// file exists after a failure.
        /// </summary>
        private readonly IFileSystem fileSystem;

        public HttpClientHelper(ILogger<HttpClientHelper> logger, IHttpClientFactory httpClientFactory, IFileHelper fileHelper, IFileSystem fileSystem)
        {
            this.logger = logger;
            this.httpClientFactory = httpClientFactory;
            this.fileHelper = fileHelper;
            this.fileSystem = fileSystem;
        }

        public async Task<System.Net.Http.HttpResponseMessage> SendAsync(string verb, string url, RepeatedField<Header> headers, string body)
        {
            logger.LogTrace("HttpService SendAsync");

            // Takes the same path as the download leg of FileAsync but does no file handling, so
            // the response body stays unread for the caller.
            return await SendHttpAsync(verb, url, headers, body);
        }

        public async Task<System.Net.Http.HttpResponseMessage> FileAsync(string verb, string url, RepeatedField<Header> headers, string body, string fileName, bool append, bool multipart)
        {
            logger.LogTrace("HttpService FileAsync");

            // Unknown verbs map to GET, so a verb such as "FETCH" takes the download branch here,
            // not the upload branch.
            var theHttpMethod = GetHttpMethodFromVerb(verb);
            if (theHttpMethod == HttpMethod.Get)
            {
                HttpResponseMessage? httpResponseMessage = await this.SendHttpAsync(verb, url, headers, body);
                // Any status other than 200, including the 999 from a failed send, skips the
                // download and returns the response untouched; a 204 or 206 is not written to disk
                // either.
                if (httpResponseMessage?.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    await DownloadFileAsync(fileName, append, httpResponseMessage);
                }

                return httpResponseMessage!;
            }
            else
            {
                // Every non-GET verb, DELETE and HEAD included, uploads fileName.
                return await UploadAsync(verb, url, headers, body, fileName, multipart);
            }

        }

        private async Task<System.Net.Http.HttpResponseMessage> UploadAsync(string verb, string url, RepeatedField<Header> headers, string body, string sourceFileName, bool multipart)
        {
            logger.LogTrace("HttpService UploadAsync");

            if (sourceFileName != null)
            {
                try
                {
                    // The StringContent built from body here is replaced below by the file
                    // content, so body never reaches the server on uploads.
                    var request = this.CreateHttpRequestMessage(verb, url, headers, body);
                    // The stream stays open until SendAsync returns, because the request content
                    // reads from it while sending; a missing file throws into the catch and yields
                    // 999.
                    await using (FileSystemStream fileStream = fileSystem.File.OpenRead(sourceFileName))
                    {
                        if (multipart)
                        {
                            // The file is sent under the form field FilesToUpload, with
                            // sourceFileName, exactly as passed including any directory part, as
                            // the part's file name.
                            request.Content = new MultipartFormDataContent
                            {
                                { new StreamContent(fileStream, 512), "FilesToUpload", sourceFileName }
                            };
                            // MultipartFormDataContent writes its boundary parameter in quotes;
                            // stripping them turns boundary="abc" into boundary=abc in the
                            // Content-Type header.
                            var boundary = request.Content.Headers?.ContentType?.Parameters.First(o => o.Name == "boundary");
                            if (boundary != null)
                            {
                                boundary.Value = boundary.Value?.Replace("\"", string.Empty);
                            }
                        }
                        else
                        {
                            // A raw upload sends the file bytes as the whole body, labelled
                            // application/octet-stream whatever Content-Type header the caller
                            // passed.
                            request.Content = new StreamContent(fileStream, 512);
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                        }

                        var theHttpClient = httpClientFactory.CreateClient("PrivaroNetHttpClient");
                        var httpResponseMessage = await theHttpClient.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);

                        return httpResponseMessage;
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "HttpService UploadAsync Exception for sourceFileName = {Filename} : {Message}", sourceFileName, ex.Message);
                    return new HttpResponseMessage()
                    {
                        StatusCode = (System.Net.HttpStatusCode)999,
                        ReasonPhrase = ex.Message
                    };
                }
            }
            else

            {
                // A null file name is reported the same way as a failed send, as status 999, so
                // callers check a single status for both cases.
                logger.LogWarning("HttpService UploadAsync error sourceFileName is null");
                return new HttpResponseMessage()
                {
                    StatusCode = (System.Net.HttpStatusCode)999,
                    ReasonPhrase = "HttpService UploadAsync error sourceFileName is null"
                };
            }
        }

        private async Task<System.Net.Http.HttpResponseMessage> SendHttpAsync(string verb, string url, RepeatedField<Header> headers, string body)
        {
            logger.LogInformation("HttpService SendHttpAsync for url : {Url}", url);
            try
            {
                // An unknown verb never fails here, but a malformed or relative url makes the Uri
                // constructor throw, and the catch turns that into 999.
                var request = this.CreateHttpRequestMessage(verb, url, headers, body);

                var theHttpClient = httpClientFactory.CreateClient("PrivaroNetHttpClient");
                // ResponseHeadersRead returns as soon as the headers arrive, leaving the body as a
                // stream that DownloadFileAsync copies to disk.
                var httpResponseMessage = await theHttpClient.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);

                return httpResponseMessage;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HttpService SendHttpAsync Exception : {Message}", ex.Message);
                return new HttpResponseMessage()
                {
                    StatusCode = (System.Net.HttpStatusCode)999,
                    ReasonPhrase = ex.Message
                };
            }
        }

        private HttpRequestMessage CreateHttpRequestMessage(string verb, string url, RepeatedField<Header> headers, string body)
        {
            logger.LogInformation("HttpService CreateHttpRequestMessage verb : {Verb}, url : {Url}", verb, url);

            var theHttpMethod = GetHttpMethodFromVerb(verb);
            var request = new HttpRequestMessage(theHttpMethod, new Uri(url));

            // Holds the last non-empty Content-Type header seen; if the caller passes several, the
            // later one wins.
            var contentType = "";
            foreach (var header in headers)
            {
                logger.LogInformation("HttpService CreateHttpRequestMessage header [{Name} : {Value}]", header.Name, header.Value);
                // Content-Type is a content header and HttpRequestHeaders.Add does not accept it,
                // so it is held back and applied to the StringContent below.
                if (header.Name == "Content-Type")
                {
                    if (header.Value.Length > 0)
                    {
                        contentType = header.Value;
                        continue;
                    }
                }
                request.Headers.Add(header.Name, header.Value);
            }

            if (contentType.Length > 0)
            {
                logger.LogInformation("HttpService CreateHttpRequestMessage contentType : {Value}", contentType);
                // For example, application/json yields the content header application/json;
                // charset=utf-8.
                request.Content = new StringContent(body, Encoding.UTF8, contentType);
            }
            else
            {
                // Without a Content-Type header the body is still sent, typed text/plain;
                // charset=utf-8, even on GET requests.
                request.Content = new StringContent(body);
            }

            return request;
        }

        static HttpMethod GetHttpMethodFromVerb(string verb)
        {
            // ToUpper makes the match case-insensitive, so "post" and "Post" both map to POST; any
            // other string falls back to GET.
            HttpMethod theMethod = (verb.ToUpper()) switch
            {
                "GET" => HttpMethod.Get,
                "PUT" => HttpMethod.Put,
                "POST" => HttpMethod.Post,
                "DELETE" => HttpMethod.Delete,
                "HEAD" => HttpMethod.Head,
                "OPTIONS" => HttpMethod.Options,
                "TRACE" => HttpMethod.Trace,
                "PATCH" => HttpMethod.Patch,
                _ => HttpMethod.Get,
            };

            return theMethod;
        }

        /// <summary>
        /// The body is written to a temp file first, so the destination is touched only after the
        /// copy and the length check succeed. On an exception the temp file is deleted, the error is
        /// logged and the status becomes 999 with the exception message; a body that ends before
        /// its announced length (the client's own length check throws) fails the integrity check.
        /// </summary>
        private async Task DownloadFileAsync(string destinationFileName, bool append, HttpResponseMessage httpResponseMessage)
        {
            logger.LogInformation("HttpService DownloadFileAsync");

            if (destinationFileName == null)
            {
                logger.LogError("HttpService DownloadFileAsync Error destinationFileName is null");
                return;
            }

            // Starts empty so the catch can test it even when the exception came before a temp
            // path was set; File.Exists on an empty path returns false.
            string tempDestinationFileName = "";
            try
            {
                if (httpResponseMessage != null)
                {
                    tempDestinationFileName = this.fileHelper.GetTempFilePath(destinationFileName);
                    bool copied;
                    await using (FileSystemStream fileStream = this.fileSystem.File.Create(tempDestinationFileName))
                    {
                        await using (Stream httpStream = await httpResponseMessage.Content.ReadAsStreamAsync())
                        {
                            var copyTask = httpStream.CopyToAsync(fileStream);
                            // Wait rethrows a failed copy wrapped in an AggregateException, which
                            // is why the catch looks at InnerException for the response-ended
                            // error.
                            copyTask.Wait();
                            copied = copyTask.IsCompletedSuccessfully;
                        }
                    }

                    if (copied)
                    {
                        // Runs after both streams are disposed, so the length read from the temp
                        // file covers every flushed byte.
                        if (!CheckContentLength(tempDestinationFileName, httpResponseMessage))
                        {
                            httpResponseMessage.StatusCode = (System.Net.HttpStatusCode)999;
                            httpResponseMessage.ReasonPhrase = "Download integrity check failed";
                        }
                        else
                        {
                            // append is passed through unchanged; IFileHelper decides how the temp
                            // file is merged into or replaces destinationFileName.
                            fileHelper.PersistFile(tempDestinationFileName, destinationFileName, append);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.fileSystem.File.Exists(tempDestinationFileName))
                {
                    fileHelper.DeleteFile(tempDestinationFileName);
                }

                logger.LogError(ex, "HttpService DownloadFileAsync Exception : {Message}", ex.Message);
                httpResponseMessage.StatusCode = (System.Net.HttpStatusCode)999;
                httpResponseMessage.ReasonPhrase = ex.Message;
                if (ex.InnerException is HttpIOException { HttpRequestError: HttpRequestError.ResponseEnded })
                {
                    httpResponseMessage.ReasonPhrase = "Download integrity check failed";
                }
            }
        }

        /// <summary>
        /// Compares the file length, as the string from GetFileLength, with the first
        /// Content-Length value of the content headers. A missing header counts as a pass.
        /// </summary>
        private bool CheckContentLength(string fileName, HttpResponseMessage httpResponseMessage)
        {
            IEnumerable<string>? contentLengths;
            httpResponseMessage.Content.Headers.TryGetValues("Content-Length", out contentLengths);
            // Example: a GetFileLength result of "1024" passes against a header of 1024 and fails
            // against 1025; the comparison is ordinal on strings, not numeric.
            var contentLength = contentLengths?.First();

            return contentLength == null || string.Equals(fileHelper.GetFileLength(fileName), contentLength);
        }
    }
}
