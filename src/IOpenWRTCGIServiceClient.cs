/*
 * Declares the contract for sending one command to a router's CGI endpoint with a session id,
 * optionally deserialising the reply into T.
 */
using Prireto.Common.Core;
using Prireto.Integration.OpenWRT.Constants;
using Prireto.Integration.OpenWRT.Services;
using Microsoft.Extensions.Logging;
using RestSharp;

namespace Prireto.Integration.OpenWRT
{
    public interface IOpenWRTCGIServiceClient
    {
        Task<Response<T>> PostAsync<T>(string host, string sessionId, string command, bool isDeserialize = true);
    }

}
