/*
 * Answers the gRPC calls of the HTTP client service: Shutdown stops the host, while Send and File
 * pass the request fields to IHttpClientHelper and await its HttpResponseMessage. Both then go
 * through GetSendResponseAsync, which turns that message into a SendResponse carrying the status
 * code, body and headers, or an error text. A status of 999 marks a failure, whether it came from
 * the helper or because the helper returned null.
 */
using System.Text;
using Grpc.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Privaro.Net.HttpClient.Helpers.Interfaces;

namespace Privaro.Net.HttpClient.Services;

/// <summary>
/// HttpService est la classe qui implémente la logique applicative du microservice
/// </summary>
public class HttpService : HttpClient.HttpClientBase
{
    private readonly ILogger<HttpService> logger;
    private readonly IHttpClientHelper httpClientHelper;
    private readonly IHostApplicationLifetime appLifetime;

    /// <summary>
    /// Constructeur de la classe
    /// </summary>
    public HttpService(ILogger<HttpService> logger, IHttpClientHelper httpClientHelper, IHostApplicationLifetime appLifetime)
    {
        this.logger = logger;
        this.httpClientHelper = httpClientHelper;
        this.appLifetime = appLifetime;
    }

    /// <summary>
    /// Exécution de la commande Shutdown
    /// </summary>
    public override async Task<Empty> Shutdown(Empty empty, ServerCallContext context)
    {
        logger.LogInformation("HttpService Shutting down gRPC server.");
        // StopApplication only signals the host to begin stopping, so the Empty reply is still
        // returned to the caller.
        await Task.Run(() => appLifetime.StopApplication());
        return new Empty();
    }

    /// <summary>
    /// Exécution de la commande Send
    /// </summary>
    public override async Task<SendResponse> Send(SendRequest request, ServerCallContext context)
    {
        logger.LogTrace("HttpService Send");
        var result = await httpClientHelper.SendAsync(
                       request.Verb
                       , request.Url
                       , request.Headers
                       , request.Body);
        return await GetSendResponseAsync(result);
    }

    /// <summary>
    /// Exécution de la commande File
    /// </summary>
    public override async Task<SendResponse> File(FileRequest request, ServerCallContext context)
    {
        logger.LogTrace("HttpService File");
        var result = await httpClientHelper.FileAsync(
                       request.SendRequest.Verb
                       , request.SendRequest.Url
                       , request.SendRequest.Headers
                       , request.SendRequest.Body
                       , request.FileName
                       , request.Append
                       , request.Multipart);
        // With withBody false, the response content is never read, so File replies always carry an
        // empty Body.
        return await GetSendResponseAsync(result, false);
    }

    // Formattage des données retournées par HttpService
    private async Task<SendResponse> GetSendResponseAsync(System.Net.Http.HttpResponseMessage? result, bool withBody = true)
    {
        logger.LogInformation("HttpService GetSendResponseAsync, withBody = {WithBody}", withBody);
                
        var body = "";
        SendResponse response;
        if (result is not null)
        {
            // 999 lies outside the HTTP code range and is treated as a failure marker:
            // ReasonPhrase becomes the Exception text, and no body or headers are copied.
            if ((int)result.StatusCode != 999)
            {
                body = withBody ? await result.Content.ReadAsStringAsync() : body;
                response = new SendResponse
                {
                    ResultCode = (int)result.StatusCode,
                    Body = body
                };

                // Only result.Headers are copied; headers kept on result.Content, such as
                // Content-Type, are not in this collection.
                foreach (var header in result.Headers)
                {
                    var valueBuilder = new StringBuilder();
                    // Several values of one header are joined as in HTTP, with ", " between them.
                    foreach (var v in header.Value)
                    {
                        // For example, the values "no-cache" and "no-store" become "no-cache,
                        // no-store", and a single value is copied unchanged.
                        if (valueBuilder.Length > 0) valueBuilder.Append(", ");
                        valueBuilder.Append(v);
                    }
                    var h = new Header
                    {
                        Name = header.Key,
                        Value = valueBuilder.ToString()
                    };
                    response.Headers.Add(h);
                    logger.LogInformation("HttpService GetSendResponseAsync add Header : Name = {Name}, Value = {Value}", h.Name, h.Value);
                }
            }
            else
            {
                response = new SendResponse
                {
                    ResultCode = (int)result.StatusCode,
                    Exception = result.ReasonPhrase
                };
            }
        }
        else
        {
            // A null result gets the same 999 code as a helper failure, so callers check a single
            // code for both cases.
            response = new SendResponse
            {
                ResultCode = 999, // Custom error code => not in the HTTP codes
                Exception = "Unknown issue, HttpResponseMessage is returned null from HttpClientHelper"
            };
        }
        // Body is logged as empty for File calls and for 999 responses, since no body is set in
        // those cases.
        logger.LogInformation("HttpService GetSendResponseAsync :\nresultCode = {Code}\nbody = {Body}", response.ResultCode, response.Body);
        return response;
    }
}
