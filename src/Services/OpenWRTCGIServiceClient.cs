/*
 * Sends a command to an OpenWRT CGI endpoint as a form-encoded POST carrying a session id, and
 * wraps the outcome in a Response<T>. PostAsync builds the URL through GetBaseURL, then checks
 * that the request succeeded and that the body is present. It then either deserializes the body as
 * JSON or returns it raw. Every failure it detects, including caught exceptions, comes back as an
 * Error response instead of being thrown.
 */
using Prireto.Common.Core;
using Prireto.Common.Core.Utils;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace Prireto.Integration.OpenWRT.Services;

public class OpenWRTCGIServiceClient : IOpenWRTCGIServiceClient
{           
    public async Task<Response<T>> PostAsync<T>(string host, string sessionId, string command, bool isDeserialize = true)
    {
        try
        {
            var baseUrl = GetBaseURL(host);
            using var client = new RestClient(new RestClientOptions(baseUrl));
            var request = new RestRequest(baseUrl, Method.Post);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("sessionid", sessionId, ParameterType.GetOrPost);
            request.AddParameter("command", command, ParameterType.GetOrPost);

            var response = await client.ExecuteAsync(request);

            if (response is null)
            {
                return Response<T>.Error("No HTTP response", nameof(PostAsync));
            }

            // ErrorMessage can be null for a failed status code, hence the fallback text.
            if (!response.IsSuccessful)
            {
                return Response<T>.Error(response.ErrorMessage ?? "Unknown failure", nameof(PostAsync));
            }

            if (response.Content is null)
            {
                return Response<T>.Error("No response content", nameof(PostAsync));
            }

            if (isDeserialize)
            {
                var result = MTJsonConvert.DeserializeObject<T>(response.Content, "");

                return Response<T>.Success(result, "", nameof(PostAsync));
            }
            else if (typeof(T) == typeof(string))
            {
                // Raw content is returned only when T is string; the cast through object lets the
                // generic T accept the string.
                return Response<T>.Success((T)(object)response.Content, "", nameof(PostAsync));
            }
        }
        catch(Exception ex)
        {
            return Response<T>.Error(ex.Message, nameof(PostAsync));
        }
        // Reached when isDeserialize is false but T is not string, since neither success branch
        // applies.
        return Response<T>.Error("Unknown failure", nameof(PostAsync));
    }

    private string GetBaseURL(string host)
    {
        if (!host.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) && !host.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
        {
            host = "http://" + host;
        }
        return host + "/cgi-bin/cgi-exec";
    }
}
