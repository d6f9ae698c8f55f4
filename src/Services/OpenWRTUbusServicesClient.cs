/*
 * Sends ubus JSON-RPC calls to a router with RestSharp and maps each reply onto a Response. When
 * no session is given, PostAsync logs in first through GetRPCSessionAsync, which in turn posts the
 * session login through PostAsync with an explicit session value. Replies are checked in order:
 * HTTP failure, empty body, JSON-RPC error object, missing result array and non-zero ubus status.
 * Only then is the data element deserialized into T. No exception escapes; each one is logged and
 * returned as an error.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prireto.Common.Core;
using Prireto.Common.Core.Utils;
using Prireto.Integration.OpenWRT.Domain;
using Prireto.Integration.OpenWRT.Domain.HttpRequest;
using Prireto.Integration.OpenWRT.Domain.HttpResponse;
using Prireto.Integration.OpenWRT.Interfaces;
using RestSharp;

namespace Prireto.Integration.OpenWRT.Services;

/// <summary>
/// Calls ubus over JSON-RPC at http://HOST/ubus. A reply carries "result": [status, data]; status 0
/// is success, and an "error" object means the session was refused.
/// </summary>
public class OpenWRTUbusServicesClient : IOpenWRTUbusServicesClient
{
    private readonly ILogger<OpenWRTUbusServicesClient> _logger;
    private readonly IOpenWRTPasswordManagerServices _passwordManagerServices;

    public OpenWRTUbusServicesClient(ILoggerFactory loggerFactory, IOpenWRTPasswordManagerServices passwordManagerServices)
    {
        _logger = loggerFactory.CreateLogger<OpenWRTUbusServicesClient>();
        _passwordManagerServices = passwordManagerServices;
    }

    /// <summary>
    /// Without a session each call costs two requests, a login and the call itself. A caller making
    /// several calls can obtain one session and pass it to all of them.
    /// </summary>
    public async Task<Response<T>> PostAsync<T>(string xAuthUser, string host, string serviceName, string method, object arguments, string session = "", bool isDeserialize = true)
    {
        try
        {
            if (string.IsNullOrEmpty(session))
            {
                Response<string> sessionResponse = await GetRPCSessionAsync(xAuthUser, host);

                if (!sessionResponse.IsSuccess)
                    return Response<T>.Error(sessionResponse.Message, nameof(PostAsync));

                session = sessionResponse.Value!;
            }

            // A new RestClient is built and disposed for each call, with the shared timeout.
            using var client = new RestClient(new RestClientOptions($"http://{host}:{Constants.OpenWRT.UBUS_DEFAULT_PORT}")
            {
                Timeout = TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_TIMEOUT)
            });
            var request = new RestRequest(Constants.OpenWRT.UBUS_BASE_URL, Method.Post);
            request.AddStringBody(new OpenWRTUbusRequest(session, serviceName, method, arguments).ToJson(), DataFormat.Json);

            RestResponse response = await client.ExecuteAsync(request);

            if (response is null)
                return Response<T>.Error(Constants.OpenWRT.ERROR_NO_HTTP_RESPONSE, nameof(PostAsync));

            // Covers both transport failures and non-success HTTP statuses. When RestSharp gives
            // no error message, the generic failure text is used.
            if (!response.IsSuccessful)
                return Response<T>.Error(response.ErrorMessage ?? Constants.OpenWRT.ERROR_UNKNOWN_FAILURE, nameof(PostAsync));

            if (string.IsNullOrEmpty(response.Content))
                return Response<T>.Error(Constants.OpenWRT.ERROR_NO_RESPONSE_CONTENT, nameof(PostAsync));

            JObject reply = JObject.Parse(response.Content);

            // A refused or unknown session comes back as a JSON-RPC error object rather than a
            // result array.
            if (reply["error"] is JObject error)
                return Response<T>.Error(error["message"]?.ToString() ?? Constants.OpenWRT.ERROR_UNKNOWN, nameof(PostAsync));

            if (reply["result"] is not JArray result || result.Count == 0)
                return Response<T>.Error(Constants.OpenWRT.ERROR_FAILED_DESERIALIZE, nameof(PostAsync));

            // For example, "result": [6] gives the unknown-failure text followed by ": ubus status
            // 6", while [0, {...}] goes on to deserialization.
            int status = result[0].Value<int>();

            if (status != 0)
                return Response<T>.Error($"{Constants.OpenWRT.ERROR_UNKNOWN_FAILURE}: ubus status {status}", nameof(PostAsync));

            // This returns the whole reply body, JSON-RPC envelope included, not just the data
            // element.
            if (!isDeserialize && typeof(T) == typeof(string))
                return Response<T>.Success((T)(object)response.Content, string.Empty, nameof(PostAsync));

            // A call such as "uci set" answers [0] with no data: that is a success.
            if (result.Count < 2)
                return Response<T>.Success(typeof(T) == typeof(bool) ? (T)(object)true : default, Constants.OpenWRT.UBUS_SUCCESS, nameof(PostAsync));

            // The data element is written out again as compact JSON and parsed into T.
            T? data = MTJsonConvert.DeserializeObject<T>(result[1].ToString(Formatting.None));

            return data is null ? Response<T>.Error(Constants.OpenWRT.ERROR_FAILED_DESERIALIZE, nameof(PostAsync)) :
                Response<T>.Success(data, Constants.OpenWRT.UBUS_SUCCESS, nameof(PostAsync));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "PostAsync -> Error [{errorMessage}]", e.Message);
            return Response<T>.Error(e.Message, nameof(PostAsync));
        }
    }

    /// <summary>
    /// Logs in with the caller's credentials, sent under the empty session, and returns the new
    /// ubus_rpc_session.
    /// </summary>
    public async Task<Response<string>> GetRPCSessionAsync(string xAuthUser, string host)
    {
        try
        {
            AuthCredentials credentials = _passwordManagerServices.GetCredentials(xAuthUser);

            Response<UbusSessionResultDataResponse> login = await PostAsync<UbusSessionResultDataResponse>(xAuthUser, host,
                Constants.OpenWRT.SERVICENAME_SESSION, Constants.OpenWRT.METHOD_LOGIN,
                new { username = credentials.Username, password = credentials.Password }, Constants.OpenWRT.UBUS_EMPTY_SESSION);

            // A login that succeeds at the HTTP and ubus level but carries no session string still
            // counts as a failure.
            if (!login.IsSuccess || string.IsNullOrEmpty(login.Value?.UbusRpcSession))
                return Response<string>.Error(Constants.OpenWRT.ERROR_FAILED_OBTAIN_RPC_SESSION, nameof(GetRPCSessionAsync));

            return Response<string>.Success(login.Value.UbusRpcSession, string.Empty, nameof(GetRPCSessionAsync));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetRPCSessionAsync -> Error [{errorMessage}]", e.Message);
            return Response<string>.Error(e.Message, nameof(GetRPCSessionAsync));
        }
    }
}
