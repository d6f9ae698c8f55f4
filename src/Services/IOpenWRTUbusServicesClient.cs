/*
 * Declares ubus JSON-RPC access: obtaining an RPC session for a router, and posting one service
 * and method call with arguments, optionally deserialised into T, where the session defaults to an
 * empty string.
 */
using Prireto.Common.Core;
using Prireto.Integration.OpenWRT.Constants;
using Microsoft.Extensions.Logging;
using Renci.SshNet;
using Prireto.Integration.OpenWRT.Interfaces;

namespace Prireto.Integration.OpenWRT.Services
{
    public interface IOpenWRTUbusServicesClient
    {
        Task<Response<T>> PostAsync<T>(string xAuthUser, string host, string serviceName, string method, object arguments, string session = "", bool isDeserialize = true);

        Task<Response<string>> GetRPCSessionAsync(string xAuthUser, string host);
    }
}
