/*
 * Gathers status from OpenWRT routers and changes their settings through three clients: ubus JSON
 * calls, a CGI endpoint that runs shell commands, and SSH sessions from SSH.NET. Most read methods
 * start a call with Task.Run and race it against a Task.Delay bound to a timeout token, and they
 * return an error Response when the delay finishes first. GetRouterDetailAsync and
 * GetRouterReportAsync ping the host first. They then open one SSH client and one RPC session and
 * share both across parallel fetches of system info, modem data, captive portal status and
 * interface counters, and they close the client at the end. Configuration changes go through
 * UpdateConfigAsync, which sets uci values and then applies and confirms them with the same
 * session. Landing page files are listed, downloaded and uploaded over SSH beneath a fixed base
 * folder, and a relative path is rejected when its ".." segments would lead above that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Prireto.Common.Core;
using Prireto.Common.Core.Utils;
using Prireto.Common.Network.Utils;
using Prireto.Integration.Fortigate.Domain;
using Prireto.Integration.Fortigate.Interfaces;
using Prireto.Integration.OpenWRT.Domain;
using Prireto.Integration.OpenWRT.Domain.HttpResponse;
using Prireto.Integration.OpenWRT.Domain.HttpResponse.CGI.CGIModem;
using Prireto.Integration.OpenWRT.Domain.HttpResponse.UbusSystemBoard;
using Prireto.Integration.OpenWRT.Interfaces;
using Microsoft.Extensions.Logging;
using Renci.SshNet;

namespace Prireto.Integration.OpenWRT.Services
{
    /// <summary>
    /// Implements IOpenWRTServices. Its fields hold only injected dependencies and constants, so
    /// each call builds its own timeout source, SSH client and RPC session, and calls for different
    /// hosts share no connection.
    /// </summary>
    public class OpenWRTServices : IOpenWRTServices
    {
        /// <summary>
        /// uci configuration name for wireless settings. UpdateWPAAsync and UpdateSSIDAsync write
        /// to it, and ApplyConfigChangesAsync applies it by this name.
        /// </summary>
        private const string WIFI_CONFIG = "wireless";
        /// <summary>
        /// uci section whose key and encryption UpdateWPAAsync sets. GetRouterDetailAsync reports
        /// the SSID of the interface in this section as HiddenSSID, using the same text as a
        /// literal.
        /// </summary>
        private const string WIFI_WIFINET1 = "wifinet1";
        /// <summary>
        /// uci section whose ssid UpdateSSIDAsync sets. GetRouterDetailAsync reports the SSID of
        /// the interface in this section as SSID.
        /// </summary>
        private const string WIFI_DEFAULTRADIO_0 = "default_radio0";
        /// <summary>
        /// uci configuration of the captive portal. GetWiFiBandwidthAsync reads it under the same
        /// literal name, and UpdateWifiBandwidthAsync writes uploadrate and downloadrate into its
        /// section.
        /// </summary>
        private const string OPENNDS_CONFIG = "opennds";

        private readonly ILogger<OpenWRTServices> _logger;
        /// <summary>
        /// Sends ubus calls by object and method, and hands out the RPC session tokens that most
        /// calls here pass along.
        /// </summary>
        private readonly IOpenWRTUbusServicesClient _openWRTUbusServicesClient;
        /// <summary>
        /// Source of the VPN connection list that GetlistRouterAsync filters.
        /// </summary>
        private readonly IFortigateServices _fortigateServices;
        /// <summary>
        /// Supplies the registered users that decide which connections GetlistRouterAsync returns.
        /// </summary>
        private readonly IOpenWRTServicesSettingsProvider _settingsProvider;
        /// <summary>
        /// Runs the shell commands for GetLogAsync together with an RPC session token.
        /// </summary>
        private readonly IOpenWRTCGIServiceClient _openWRTCGIServiceClient;
        private readonly ILoggerFactory _loggerFactory;
        /// <summary>
        /// Runs commands, lists folders and moves files over SSH. It also supplies the per-user
        /// credentials that GetOrCreateSshClientAsync and GetConnectedClientAndSessionAsync use to
        /// open their own SshClient.
        /// </summary>
        private readonly IOpenWRTSSHServiceClient _openWRTSSHServiceClient;

        /// <summary>
        /// Each dependency is kept as given. The logger for this class is created from
        /// loggerFactory.
        /// </summary>
        public OpenWRTServices(
            ILoggerFactory loggerFactory,
            IFortigateServices fortigateServices,
            IOpenWRTUbusServicesClient openWRTUbusServicesClient,
            IOpenWRTServicesSettingsProvider settingsProvider,
            IOpenWRTCGIServiceClient openWRTCGIServiceClient,
            IOpenWRTSSHServiceClient openWRTSSHServiceClient
        )
        {
            _logger = loggerFactory.CreateLogger<OpenWRTServices>();
            _loggerFactory = loggerFactory;
            _openWRTUbusServicesClient = openWRTUbusServicesClient;
            _fortigateServices = fortigateServices;
            _settingsProvider = settingsProvider;
            _openWRTCGIServiceClient = openWRTCGIServiceClient;
            _openWRTSSHServiceClient = openWRTSSHServiceClient;
        }

        /// <summary>
        /// Returns the connections known to _fortigateServices whose XAuthUser matches a registered
        /// user, compared without case, so "User01" and "user01" match. An error comes back only
        /// when the connection info or its Value is null, or when something throws. With no
        /// registered users the result is a success with an empty list.
        /// </summary>
        public async Task<Response<IList<VPNConnection>>> GetlistRouterAsync()
        {
            try
            {
                // A missing RegisteredUser list becomes an empty array, so no connection passes
                // the filter below.
                string[] availableVCGs = _settingsProvider.Get().RegisteredUser?
                    .Select(x => x?.XAuthUser).ToArray() ?? Array.Empty<string>();

                List<VPNConnection>? connections = _fortigateServices.LoadConnectionInfo()?.Value?
                    .Where(x => availableVCGs.Contains(x.XAuthUser, StringComparer.InvariantCultureIgnoreCase))
                    .ToList();

                // Task.FromResult only wraps a finished value. Nothing else here awaits, so the
                // method completes synchronously.
                return connections == null ? Response<IList<VPNConnection>>.Error("No data found", nameof(GetlistRouterAsync)) :
                    await Task.FromResult(Response<IList<VPNConnection>>.Success(connections, string.Empty, nameof(GetlistRouterAsync)));

            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetlistRouterAsync -> Error [{errorMessage}]", e.Message);
                return Response<IList<VPNConnection>>.Error(e.Message, nameof(GetlistRouterAsync));
            }
        }

        /// <summary>
        /// Asks ubus for object "system", method "info", and waits at most
        /// DEFAULT_CANCELLATIONTOKEN_TIMEOUT seconds. The method has no try/catch, so an exception
        /// from PostAsync reaches the caller.
        /// </summary>
        public async Task<Response<UbusInfoResultDataResponse>> GetSystemInfoAsync(string? xAuthUser, string? host)
        {
            // The source starts counting as soon as it is created, so the deadline covers Task.Run
            // scheduling as well as the ubus call.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // The token given to Task.Run only stops the work from starting. PostAsync is not
            // given the token, so a timeout ends the wait but not the request.
            Task<Response<UbusInfoResultDataResponse>> task = Task.Run(async () =>
            {
                return await _openWRTUbusServicesClient.PostAsync<UbusInfoResultDataResponse>(xAuthUser, host, "system", "info", new { }, "");
            }, cancellationToken);

            // Task.Delay(Infinite, token) never finishes on its own. It turns canceled when the
            // deadline passes, and WhenAny counts that as completion, so whichever of the call and
            // the deadline ends first decides the branch.
            Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedTask != task)
            {
                cancellationTokenSource.Cancel();
                _logger.LogError("Operation timed out during execution of GetSystemInfoAsync");
                return Response<UbusInfoResultDataResponse>.Error("Operation timed out during execution", nameof(GetSystemInfoAsync));
            }

            // Awaiting rethrows the call's own exception instead of an AggregateException. After
            // that, Result returns without blocking.
            await task;
            return task.Result;
        }

        /// <summary>
        /// Uses the same timeout race as GetSystemInfoAsync for ubus "system" "board", the data
        /// from which GetRouterDetailAsync reads BoardName and Release.Version.
        /// </summary>
        public async Task<Response<UbusBoardResultDataResponse>> GetSystemBoardAsync(string? xAuthUser, string? host)
        {
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            Task<Response<UbusBoardResultDataResponse>> task = Task.Run(async () =>
            {
                return await _openWRTUbusServicesClient.PostAsync<UbusBoardResultDataResponse>(xAuthUser, host, "system", "board", new { }, "");
            }, cancellationToken);

            Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedTask != task)
            {
                cancellationTokenSource.Cancel();
                _logger.LogError("Operation timed out during execution of GetSystemBoardAsync");
                return Response<UbusBoardResultDataResponse>.Error("Operation timed out during execution", nameof(GetSystemBoardAsync));
            }

            await task;
            return task.Result;
        }

        /// <summary>
        /// Uses the same timeout race for ubus "network.interface" "dump", the raw interface list.
        /// GetNetworkInterfacesAsync makes the same call and filters its result by protocol.
        /// </summary>
        public async Task<Response<NetworkInterfaceResultResponse>> GetNetworkInterfaceAsync(string? xAuthUser, string? host)
        {
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            Task<Response<NetworkInterfaceResultResponse>> task = Task.Run(async () =>
            {
                return await _openWRTUbusServicesClient.PostAsync<NetworkInterfaceResultResponse>(xAuthUser, host, "network.interface", "dump", new { }, "");
            }, cancellationToken);

            Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedTask != task)
            {
                cancellationTokenSource.Cancel();
                _logger.LogError("Operation timed out during execution of GetNetworkInterfaceAsync");
                return Response<NetworkInterfaceResultResponse>.Error("Operation timed out during execution", nameof(GetNetworkInterfaceAsync));
            }

            await task;
            return task.Result;
        }

        /// <summary>
        /// Uses the same timeout race for luci-rpc "getWirelessDevices", whose Radio0 interfaces
        /// GetRouterDetailAsync searches by section for the SSIDs.
        /// </summary>
        public async Task<Response<UbusWirelessRadioResponse>> GetWirelessDevicesAsync(string? xAuthUser, string? host)
        {
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            Task<Response<UbusWirelessRadioResponse>> task = Task.Run(async () =>
            {
                return await _openWRTUbusServicesClient.PostAsync<UbusWirelessRadioResponse>(xAuthUser, host, "luci-rpc", "getWirelessDevices", new { }, "");
            }, cancellationToken);

            Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedTask != task)
            {
                cancellationTokenSource.Cancel();
                _logger.LogError("Operation timed out during execution of GetWirelessDevicesAsync");
                return Response<UbusWirelessRadioResponse>.Error("Operation timed out during execution", nameof(GetWirelessDevicesAsync));
            }

            await task;
            return task.Result;
        }

        /// <summary>
        /// Sends ubus "system" "reboot" with no timeout race. Any exception is logged and returned
        /// as an error Response.
        /// </summary>
        public async Task<Response<bool>> RebootRouterAsync(string? xAuthUser, string? host)
        {
            try
            {
                return await _openWRTUbusServicesClient.PostAsync<bool>(xAuthUser, host, "system", "reboot", new { }, "");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "RebootRouterAsync -> Error [{errorMessage}]", e.Message);
                return Response<bool>.Error(e.Message, nameof(RebootRouterAsync));
            }
        }

        /// <summary>
        /// Runs the blocking PingHelper.Execute on a pool thread and returns its Response
        /// unchanged.
        /// </summary>
        public async Task<Response<PingInfo>> PingRouterAsync(string? xAuthUser, string? host)
        {
            try
            {
                return await Task.Run(() => PingHelper.Execute(host));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "PingRouterAsync -> Error [{errorMessage}]", e.Message);
                return Response<PingInfo>.Error(e.Message, nameof(PingRouterAsync));
            }
        }

        /// <summary>
        /// Builds one status snapshot of a router. It pings first and returns "Failed to connect"
        /// when the ping fails. It then opens an SSH client and an RPC session, runs six fetches in
        /// parallel that share them, and maps their answers onto UbusRouterDetailResponse. A fetch
        /// that fails leaves its fields at their defaults, "Unknown" or empty instead of failing
        /// the call. Only a timeout, a failed connection or an exception makes the whole result an
        /// error.
        /// </summary>
        public async Task<Response<UbusRouterDetailResponse>> GetRouterDetailAsync(string? xAuthUser, string? host)
        {
            _logger.LogInformation("Start GetRouterDetailAsync name: " + xAuthUser + " - host: " + host);

            // The ping runs synchronously before any timeout source exists, so its duration does
            // not count against the deadline below.
            Response<PingInfo> pingResult = PingHelper.Execute(host);

            if (!pingResult.IsSuccess)
                return Response<UbusRouterDetailResponse>.Error("Failed to connect", nameof(GetRouterDetailAsync));

            var response = new UbusRouterDetailResponse();
            // StartFetchingTime is taken after the ping, so FetchingTime measures connecting plus
            // fetching only.
            response.StartFetchingTime = DateTime.Now;

            // One source, disposed when the method exits, bounds both stages. Time spent
            // connecting is taken from the time left for the parallel fetches.
            using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // The connection helper reports failure through errorMessage rather than by throwing.
            // Throwing it here turns that text, such as "User settings not found", into the error
            // message of the returned Response.
            Task<(SshClient? client, string session)> preliminaryTask = Task.Run(async () =>
            {
                (SshClient? client, string? session, string? errorMessage) = await GetConnectedClientAndSessionAsync(xAuthUser, host);

                if (!string.IsNullOrEmpty(errorMessage))
                    throw new Exception(errorMessage);

                return (client, session);
            }, cancellationToken);

            Task completedPreliminaryTask = await Task.WhenAny(preliminaryTask, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedPreliminaryTask != preliminaryTask)
            {
                cancellationTokenSource.Cancel();
                // A connection that still completes after the timeout is closed when it does.
                _ = preliminaryTask.ContinueWith(connection => connection.Result.client?.Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);
                _logger.LogError("Operation timed out during initialization (GetConnectedClientAndSessionAsync)");
                return Response<UbusRouterDetailResponse>.Error("Operation timed out during initialization", nameof(GetRouterDetailAsync));
            }

            // Declared outside the try so that the finally block can close whatever client the
            // await produced, including when a later step throws.
            SshClient? client = null;
            string? session = null;

            try
            {
                // A connection error thrown by preliminaryTask is answered by the catch below.
                (client, session) = await preliminaryTask;
                // These three ubus calls and GetNetworkInterfacesAsync reuse the session from
                // GetConnectedClientAndSessionAsync instead of each fetching one. All six fetches
                // start at once and run concurrently.
                Task<Response<UbusInfoResultDataResponse>> infoTask = _openWRTUbusServicesClient.PostAsync<UbusInfoResultDataResponse>(xAuthUser, host, "system", "info", new { }, session);
                Task<Response<UbusBoardResultDataResponse>> ubusBoardTask = _openWRTUbusServicesClient.PostAsync<UbusBoardResultDataResponse>(xAuthUser, host, "system", "board", new { }, session);
                Task<Response<UbusWirelessRadioResponse>> getWirelessDevicesTask = _openWRTUbusServicesClient.PostAsync<UbusWirelessRadioResponse>(xAuthUser, host, "luci-rpc", "getWirelessDevices", new { }, session);
                // The already connected client is passed in. GetModemDetailAsync and
                // GetWiFiDetailsAsync see it as connected and return ownsClient false, so they
                // leave it open. This method closes it in the finally block.
                Task<Response<CGIModemDetailsResponse>> modemDetailTask = GetModemDetailAsync(xAuthUser, host, modemIndex: 0, client);
                Task<Response<CGIModemWiFiDetailsResponse>> wifiDetailTask = GetWiFiDetailsAsync(xAuthUser, host, client);
                // The session is already set here, so GetNetworkInterfacesAsync skips its own
                // session request.
                Task<List<UbusNetworkInterfacesResponse>> networkInterfacesTask = GetNetworkInterfacesAsync(xAuthUser, host, session);

                // Wrap the combined task operation to support cancellation
                Task allTasks = Task.WhenAll(infoTask, ubusBoardTask, getWirelessDevicesTask, modemDetailTask, wifiDetailTask, networkInterfacesTask);

                // This is the same deadline as the connection stage. Fetches still running when it
                // fires keep going, but their results are never read.
                Task completedAllTasks = await Task.WhenAny(allTasks, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedAllTasks != allTasks)
                {
                    cancellationTokenSource.Cancel();
                    // The finally block still closes the SSH client on this early return.
                    return Response<UbusRouterDetailResponse>.Error("Operation timed out during fetching router details.", nameof(GetRouterDetailAsync));
                }

                // Every task has finished by this point, so these awaits only unwrap results. A
                // faulted one rethrows here into the generic catch.
                Response<UbusInfoResultDataResponse> infoResponse = await infoTask;
                Response<UbusBoardResultDataResponse> ubusBoardResponse = await ubusBoardTask;
                Response<UbusWirelessRadioResponse> getWirelessDevicesResponse = await getWirelessDevicesTask;
                Response<CGIModemDetailsResponse> modemDetailResponse = await modemDetailTask;
                Response<CGIModemWiFiDetailsResponse> wifiDetailResponse = await wifiDetailTask;
                List<UbusNetworkInterfacesResponse> interfaceList = await networkInterfacesTask;

                response.IPAddress = host;
                response.Port = Constants.OpenWRT.UBUS_DEFAULT_PORT;
                // IPStatus and Ping, set further down, both read "Success" when the ping reached
                // the host and are empty otherwise.
                response.IPStatus = pingResult.Value.Online ? "Success" : string.Empty;
                response.Name = !ubusBoardResponse.IsSuccess ? "Unknown" : ubusBoardResponse?.Value?.BoardName ?? "Unknown";
                response.Version = !ubusBoardResponse.IsSuccess ? "Unknown" : ubusBoardResponse?.Value?.Release?.Version ?? "Unknown";
                response.NetworkInterfaces = interfaceList;

                // The VPN link is the online interface named "MT". When no such interface is
                // online, the online "xfrm_voxi" interface is used instead. "Yes" is the text
                // GetNetworkInterfacesAsync writes for an interface that is up.
                UbusNetworkInterfacesResponse? vpnNetwork = interfaceList.FirstOrDefault(x =>
                    x.Name.Equals("MT", StringComparison.InvariantCultureIgnoreCase) && x.Online.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));

                UbusNetworkInterfacesResponse? xfrmVpnNetwork = interfaceList.FirstOrDefault(x =>
                    x.Name.Equals("xfrm_voxi", StringComparison.InvariantCultureIgnoreCase) && x.Online.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));

                vpnNetwork ??= xfrmVpnNetwork;

                // With no online VPN interface, Online and VPNUptime keep the defaults of
                // UbusRouterDetailResponse. A vpnNetwork is only chosen when its Online is "Yes",
                // so Online is "Yes" whenever it is set here.
                if (vpnNetwork != null)
                    response.Online = vpnNetwork.Online;

                if (vpnNetwork != null)
                    response.VPNUptime = vpnNetwork?.Uptime ?? 0;

                // Modem fields come from GetModemDetailAsync. SignalLevel is the text
                // UpdateSignalStrength built, such as "-71 dBm".
                if (modemDetailResponse.IsSuccess && modemDetailResponse?.Value != null)
                {
                    response.SignalLevel = modemDetailResponse.Value?.SignalStrength;
                    response.NetworkType = modemDetailResponse.Value?.NetworkRegistration?.AccessTechnologies;
                    response.ICCD = modemDetailResponse.Value?.SIM?.ICCID;
                }

                // A missing Download or Upload counts as 0 in the total. For example, 2048 and
                // 1024 give a TotalTransfer of 3072.
                if (wifiDetailResponse.IsSuccess && wifiDetailResponse.Value != null)
                {
                    response.ActiveWifiUser = wifiDetailResponse.Value.CurrentClients;
                    response.Download = wifiDetailResponse?.Value?.TotalDownload;
                    response.Upload = wifiDetailResponse?.Value?.TotalUpload;
                    response.TotalTransfer = (response.Download ?? 0) + (response.Upload ?? 0);
                }

                // A null info Value gives a RouterUptime of 0.
                response.RouterUptime = infoResponse?.Value?.Uptime ?? 0;
                response.Ping = pingResult.Value.Online ? "Success" : string.Empty;
                response.PingTime = pingResult.Value.RoundtripTime;
                // SSID and HiddenSSID look at Radio0 only, matching the interface whose Section is
                // default_radio0 or wifinet1. These are the sections that UpdateSSIDAsync and
                // UpdateWPAAsync write. Each is empty when the call failed or no such interface
                // exists.
                response.SSID = !getWirelessDevicesResponse.IsSuccess ? string.Empty :
                                 getWirelessDevicesResponse.Value?.Radio0?.Interfaces?.FirstOrDefault(x => x.Section.Equals("default_radio0", StringComparison.InvariantCultureIgnoreCase))?.Config?.Ssid ?? string.Empty;

                response.HiddenSSID = !getWirelessDevicesResponse.IsSuccess ? string.Empty :
                                       getWirelessDevicesResponse.Value?.Radio0?.Interfaces?.FirstOrDefault(x => x.Section.Equals("wifinet1", StringComparison.InvariantCultureIgnoreCase))?.Config?.Ssid ?? string.Empty;

                response.EndFetchingTime = DateTime.Now;
                // FetchingTime is the difference between two local clock readings.
                response.FetchingTime = response.EndFetchingTime - response.StartFetchingTime;

                return Response<UbusRouterDetailResponse>.Success(response, string.Empty, nameof(GetRouterDetailAsync));
            }
            catch (OperationCanceledException)
            {
                // Reached when an awaited task ended canceled rather than faulted. No log entry is
                // written for this case.
                return Response<UbusRouterDetailResponse>.Error("Operation canceled due to timeout.", nameof(GetRouterDetailAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetRouterDetailAsync -> Error [{errorMessage}]", e.Message);
                return Response<UbusRouterDetailResponse>.Error(e.Message, nameof(GetRouterDetailAsync));
            }
            finally
            {
                // Disconnect and Dispose run only while the client reports IsConnected. This
                // covers every exit path after the connection stage.
                if (client != null && client.IsConnected)
                {
                    client?.Disconnect();
                    client?.Dispose();
                }

                _logger.LogInformation("End GetRouterDetailAsync name: " + xAuthUser + " - host: " + host);
            }
        }

        /// <summary>
        /// Follows the same ping, connection and shared-deadline stages as GetRouterDetailAsync. It
        /// runs four fetches instead of six, skipping the board and wireless device calls, and it
        /// adds ModemUptime from the "internet" interface. No timing or SSID fields are filled.
        /// </summary>
        public async Task<Response<UbusRouterReportResponse>> GetRouterReportAsync(string? xAuthUser, string? host)
        {
            _logger.LogInformation("Start GetRouterReportAsync name: " + xAuthUser + " - host: " + host);

            Response<PingInfo> pingResult = PingHelper.Execute(host);

            if (!pingResult.IsSuccess)
                return Response<UbusRouterReportResponse>.Error("Failed to connect", nameof(GetRouterReportAsync));

            var response = new UbusRouterReportResponse();

            // One deadline covers the connection stage and the fetches together.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // errorMessage becomes an exception so that the awaited task faults, and the generic
            // catch then returns its text.
            Task<(SshClient? client, string? session)> preliminaryTask = Task.Run(async () =>
            {
                (SshClient? client, string? session, string? errorMessage) = await GetConnectedClientAndSessionAsync(xAuthUser, host);

                if (!string.IsNullOrEmpty(errorMessage))
                    throw new Exception(errorMessage);

                return (client, session);
            }, cancellationToken);

            Task completedPreliminaryTask = await Task.WhenAny(preliminaryTask, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedPreliminaryTask != preliminaryTask)
            {
                cancellationTokenSource.Cancel();
                // A connection that still completes after the timeout is closed when it does.
                _ = preliminaryTask.ContinueWith(connection => connection.Result.client?.Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);
                _logger.LogError("Operation timed out during initialization (GetConnectedClientAndSessionAsync)");
                return Response<UbusRouterReportResponse>.Error("Operation timed out during initialization", nameof(GetRouterReportAsync));
            }

            SshClient? client = null;
            string? session = null;

            try
            {
                // A connection error thrown by preliminaryTask is answered by the catch below.
                (client, session) = await preliminaryTask;
                Task<Response<UbusInfoResultDataResponse>> infoTask = _openWRTUbusServicesClient.PostAsync<UbusInfoResultDataResponse>(xAuthUser, host, "system", "info", new { }, session);
                // The client passed in is connected, so both helpers borrow it and leave it open.
                // The finally block below closes it.
                Task<Response<CGIModemDetailsResponse>> modemDetailTask = GetModemDetailAsync(xAuthUser, host, modemIndex: 0, client);
                Task<Response<CGIModemWiFiDetailsResponse>> wifiDetailTask = GetWiFiDetailsAsync(xAuthUser, host, client);
                Task<List<UbusNetworkInterfacesResponse>> networkInterfacesTask = GetNetworkInterfacesAsync(xAuthUser, host, session);

                // Wrap the combined task operation to support cancellation
                Task allTasks = Task.WhenAll(infoTask, modemDetailTask, wifiDetailTask, networkInterfacesTask);

                Task completedAllTasks = await Task.WhenAny(allTasks, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedAllTasks != allTasks)
                {
                    cancellationTokenSource.Cancel();
                    return Response<UbusRouterReportResponse>.Error("Operation timed out during fetching router details.", nameof(GetRouterReportAsync));
                }

                Response<UbusInfoResultDataResponse> infoResponse = await infoTask;
                Response<CGIModemDetailsResponse> modemDetailResponse = await modemDetailTask;
                Response<CGIModemWiFiDetailsResponse> wifiDetailResponse = await wifiDetailTask;
                List<UbusNetworkInterfacesResponse> interfaceList = await networkInterfacesTask;

                // Uses the same VPN choice as GetRouterDetailAsync: the online "MT" interface
                // first, then the online "xfrm_voxi" interface.
                UbusNetworkInterfacesResponse? vpnNetwork = interfaceList.FirstOrDefault(x =>
                    x.Name.Equals("MT", StringComparison.InvariantCultureIgnoreCase) && x.Online.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));

                UbusNetworkInterfacesResponse? xfrmVpnNetwork = interfaceList.FirstOrDefault(x =>
                    x.Name.Equals("xfrm_voxi", StringComparison.InvariantCultureIgnoreCase) && x.Online.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));

                vpnNetwork ??= xfrmVpnNetwork;

                if (vpnNetwork != null)
                    response.VpnUptime = vpnNetwork?.Uptime ?? 0;

                if (modemDetailResponse.IsSuccess && modemDetailResponse?.Value != null)
                {
                    response.SignalLevel = modemDetailResponse.Value?.SignalStrength;
                    response.NetworkType = modemDetailResponse.Value?.NetworkRegistration?.AccessTechnologies;
                }
                if (wifiDetailResponse.IsSuccess && wifiDetailResponse?.Value != null)
                {
                    response.ActiveUserCount = wifiDetailResponse.Value?.CurrentClients;
                    response.Download = wifiDetailResponse?.Value?.TotalDownload;
                    response.Upload = wifiDetailResponse?.Value?.TotalUpload;
                }

                // The "internet" interface appears in the list only if its proto is one of those
                // GetNetworkInterfacesAsync keeps. ModemUptime keeps its default when that
                // interface is absent or offline.
                UbusNetworkInterfacesResponse? internetNetwork = interfaceList.FirstOrDefault(x =>
                    x.Name.Equals("internet", StringComparison.CurrentCultureIgnoreCase) && x.Online.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));
                if (internetNetwork != null)
                    response.ModemUptime = internetNetwork?.Uptime ?? 0;

                response.RouterUptime = infoResponse?.Value?.Uptime ?? 0;
                // Success holds "Success" when the ping reached the host and is empty otherwise.
                response.Success = pingResult.Value.Online ? "Success" : string.Empty;
                response.PingRoundtripTime = pingResult.Value.RoundtripTime;

                return Response<UbusRouterReportResponse>.Success(response, string.Empty, nameof(GetRouterReportAsync));
            }
            catch (OperationCanceledException)
            {
                return Response<UbusRouterReportResponse>.Error("Operation canceled due to timeout.", nameof(GetRouterReportAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetRouterReportAsync -> Error [{errorMessage}]", e.Message);
                return Response<UbusRouterReportResponse>.Error(e.Message, nameof(GetRouterReportAsync));
            }
            finally
            {
                if (client != null && client.IsConnected)
                {
                    client?.Disconnect();
                    client?.Dispose();
                }

                _logger.LogInformation("End GetRouterReportAsync name: " + xAuthUser + " - host: " + host);
            }
        }

        /// <summary>
        /// Runs GetRouterDetailAsync for every address at once with xAuthUser "default", so each
        /// host gets its own SSH connection and deadline. Hosts whose detail call fails are
        /// dropped, so the array can be shorter than IPs and its positions need not match theirs.
        /// An empty IPs gives an empty success.
        /// </summary>
        public async Task<Response<UbusRouterDetailResponse[]>> GetRouterStatisticAsync(string[] IPs)
        {
            try
            {
                var tasks = new List<Task<Response<UbusRouterDetailResponse>>>();
                // A null IPs throws here and becomes an error Response through the catch.
                foreach (var ip in IPs)
                {
                    tasks.Add(GetRouterDetailAsync("default", ip));
                }

                return Response<UbusRouterDetailResponse[]>.Success((await Task.WhenAll(tasks))
                    .Where(data => data.IsSuccess && data.Value != null)
                    .Select(data => data.Value)
                    .ToArray(),
                    string.Empty, nameof(GetRouterStatisticAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetRouterStatisticAsync -> Error [{errorMessage}]", e.Message);
                return Response<UbusRouterDetailResponse[]>.Error(e.Message, nameof(GetRouterStatisticAsync));
            }
        }

        /// <summary>
        /// logread -e filters lines by a regular expression, and ^ matches every line, so the whole
        /// system log is returned.
        /// </summary>
        public async Task<Response<string[]>> GetSystemLogAsync(string? xAuthUser, string? host)
        {
            return await GetLogAsync(xAuthUser, host, "/sbin/logread -e ^");
        }

        /// <summary>
        /// dmesg -r prints the raw kernel buffer with the level prefixes kept on each line.
        /// </summary>
        public async Task<Response<string[]>> GetKernelLogAsync(string? xAuthUser, string? host)
        {
            return await GetLogAsync(xAuthUser, host, "/bin/dmesg -r");
        }

        /// <summary>
        /// When a connected client is passed in, it is reused and left open. Otherwise a client is
        /// created here and closed in the finally block. ownsClient records which of the two cases
        /// applies.
        /// </summary>
        public async Task<Response<CGIModemDetailsResponse>> GetModemDetailAsync(string? xAuthUser, string? host, int modemIndex = 0, SshClient? client = null)
        {
            // Runs four COMMAND_MMCLI commands over SSH for modemIndex and merges their JSON into
            // one CGIModemDetailsResponse. One deadline covers both getting the client and running
            // the commands.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            // Starts as false so that the finally block leaves a borrowed client open, even when
            // getting the client fails.
            var ownsClient = false;

            try
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                // The lambda assigns the captured client and ownsClient as well as returning them.
                // Both are set again from the result after the wait.
                Task<(SshClient? client, bool ownsClient)> preliminaryTask = Task.Run(async () =>
                {
                    (client, ownsClient) = await GetOrCreateSshClientAsync(xAuthUser, host, client);
                    return (client, ownsClient);
                }, cancellationToken);

                Task completedPreliminaryTask = await Task.WhenAny(preliminaryTask, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedPreliminaryTask != preliminaryTask)
                {
                    cancellationTokenSource.Cancel();
                    // A client created after the timeout is closed when it is, unless it is borrowed.
                    _ = preliminaryTask.ContinueWith(connection => { if (connection.Result.ownsClient) connection.Result.client?.Dispose(); }, TaskContinuationOptions.OnlyOnRanToCompletion);
                    _logger.LogError("Operation timed out during initialization (GetOrCreateSshClientAsync)");
                    return Response<CGIModemDetailsResponse>.Error("Operation timed out during initialization", nameof(GetModemDetailAsync));
                }

                (client, ownsClient) = await preliminaryTask;

                // The four commands go out together on one client. The first configures signal
                // reporting and its output is not used. The -m command gives the modem JSON, the
                // -i command gives the SIM JSON for the same index, and --signal-get gives the
                // signal JSON.
                var tasks = new[]
                {
                    _openWRTSSHServiceClient.ExecuteAsync(client, $"{Constants.CGI.COMMAND_MMCLI} -m {modemIndex} --signal-setup=10") ,
                    _openWRTSSHServiceClient.ExecuteAsync(client, $"{Constants.CGI.COMMAND_MMCLI} -m {modemIndex} -J --output-json"),
                    _openWRTSSHServiceClient.ExecuteAsync(client, $"{Constants.CGI.COMMAND_MMCLI} -i {modemIndex} -J --output-json"),
                    _openWRTSSHServiceClient.ExecuteAsync(client, $"{Constants.CGI.COMMAND_MMCLI} -m {modemIndex} --signal-get --output-json")
                };

                Task<Response<string>[]> allTasks = Task.WhenAll(tasks);

                Task completedAllTasks = await Task.WhenAny(allTasks, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedAllTasks != allTasks)
                {
                    cancellationTokenSource.Cancel();
                    _logger.LogError("Operation timed out during execution of GetModemDetailAsync");
                    return Response<CGIModemDetailsResponse>.Error("Operation timed out during execution", nameof(GetModemDetailAsync));
                }

                // Reading Result does not block, since WhenAll has finished. The first command's
                // result is discarded.
                _ = tasks[0].Result;
                Response<string> modemResult = tasks[1].Result;
                Response<string> simResult = tasks[2].Result;
                Response<string> signalResult = tasks[3].Result;

                // The modem JSON is the only required part. SIM and signal data are added only
                // when present; otherwise those fields keep what GetResultData set.
                if (!modemResult.IsSuccess || string.IsNullOrEmpty(modemResult.Value))
                {
                    return Response<CGIModemDetailsResponse>.Error("Failed to retrieve modem details.", nameof(GetModemDetailAsync));
                }

                // A parse or GetResultData that yields null gives "Failed to parse modem data."
                // rather than an exception.
                CGIModemDetailsResponse? resultData = MTJsonConvert.DeserializeObject<CGIModemDataResponse>(modemResult.Value)?.GetResultData();

                if (resultData == null)
                {
                    return Response<CGIModemDetailsResponse>.Error("Failed to parse modem data.", nameof(GetModemDetailAsync));
                }

                // Optionally update the result data with SIM and signal information
                if (simResult.IsSuccess && simResult.Value != null && !string.IsNullOrEmpty(simResult.Value))
                {
                    resultData.SIM = MTJsonConvert.DeserializeObject<CGIModemSIMDataResponse>(simResult.Value)?.GetResultData();
                }

                if (signalResult.IsSuccess && !string.IsNullOrEmpty(signalResult.Value))
                {
                    UpdateSignalStrength(resultData, signalResult.Value);
                }

                stopwatch.Stop();
                // Elapsed seconds as text in the current culture, for example "1.5" for a second
                // and a half.
                resultData.Elpased = stopwatch.Elapsed.TotalSeconds.ToString();

                return Response<CGIModemDetailsResponse>.Success(resultData, string.Empty, nameof(GetModemDetailAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetModemDetailAsync -> Error [{errorMessage}]", e.Message);
                return Response<CGIModemDetailsResponse>.Error(e.Message, nameof(GetModemDetailAsync));
            }
            finally
            {
                // Closes the client only when this call created it.
                if (client != null && client.IsConnected && ownsClient)
                {
                    client?.Disconnect();
                    client?.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the captive portal uci config as raw JSON text and extracts the section name and
        /// the upload and download rates by property name. UpdateWifiBandwidthAsync relies on the
        /// section name to know where to write.
        /// </summary>
        public async Task<Response<CGIModemWifiBandwithResponse>> GetWiFiBandwidthAsync(string? xAuthUser, string? host)
        {
            try
            {
                var result = new CGIModemWifiBandwithResponse();

                var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
                CancellationToken cancellationToken = cancellationTokenSource.Token;

                Task<Response<string>> task = Task.Run(async () =>
                {
                    // The config is requested as text so that its section can be found by the
                    // ".name" property, whatever that section is called.
                    return await _openWRTUbusServicesClient.PostAsync<string>(xAuthUser, host, "uci", "get", new { config = "opennds" }, "", false);
                }, cancellationToken);

                Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedTask != task)
                {
                    cancellationTokenSource.Cancel();
                    _logger.LogError("Operation timed out during execution of GetWiFiBandwidthAsync");
                    return Response<CGIModemWifiBandwithResponse>.Error("Operation timed out during execution", nameof(GetWiFiBandwidthAsync));
                }

                await task;
                Response<string> ubusResult = task.Result;

                // A null Value gives "No data found". Text that is not valid JSON makes Parse
                // throw into the catch.
                if (ubusResult?.Value == null)
                    return Response<CGIModemWifiBandwithResponse>.Error("No data found", nameof(GetWiFiBandwidthAsync));

                using var jsonDoc = JsonDocument.Parse(ubusResult?.Value);
                JsonElement root = jsonDoc.RootElement;

                // ".name" is the property uci uses for a section's name. The three values are
                // looked up by these property names in the parsed tree.
                result.SectionName = JsonDynamicPropertyHelper.ExtractNameProperties(root, ".name");
                result.UploadRate = JsonDynamicPropertyHelper.ExtractNameProperties(root, "uploadrate");
                result.DownloadRate = JsonDynamicPropertyHelper.ExtractNameProperties(root, "downloadrate");

                return Response<CGIModemWifiBandwithResponse>.Success(result, string.Empty, nameof(GetWiFiBandwidthAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetWiFiBandwidthAsync -> Error [{errorMessage}]", e.Message);
                return Response<CGIModemWifiBandwithResponse>.Error(e.Message, nameof(GetWiFiBandwidthAsync));
            }
        }

        /// <summary>
        /// Runs "ndsctl status" over SSH and parses its text into CGIModemWiFiDetailsResponse with
        /// ParseWiFiDetails. A borrowed connected client is left open, and a client made here is
        /// closed in the finally block. One deadline covers both getting the client and running the
        /// command.
        /// </summary>
        public async Task<Response<CGIModemWiFiDetailsResponse>> GetWiFiDetailsAsync(string? xAuthUser, string? host, SshClient? client = null)
        {
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            var ownsClient = false;

            try
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                Task<(SshClient? client, bool ownsClient)> preliminaryTask = Task.Run(async () =>
                {
                    (client, ownsClient) = await GetOrCreateSshClientAsync(xAuthUser, host, client);
                    return (client, ownsClient);
                }, cancellationToken);

                Task completedPreliminaryTask = await Task.WhenAny(preliminaryTask, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedPreliminaryTask != preliminaryTask)
                {
                    cancellationTokenSource.Cancel();
                    // A client created after the timeout is closed when it is, unless it is borrowed.
                    _ = preliminaryTask.ContinueWith(connection => { if (connection.Result.ownsClient) connection.Result.client?.Dispose(); }, TaskContinuationOptions.OnlyOnRanToCompletion);
                    _logger.LogError("Operation timed out during initialization (GetOrCreateSshClientAsync)");
                    return Response<CGIModemWiFiDetailsResponse>.Error("Operation timed out during initialization", nameof(GetWiFiDetailsAsync));
                }

                (client, ownsClient) = await preliminaryTask;

                // Runs on a pool thread so that the race below can return at the deadline while
                // the command is still running.
                Task<Response<string>> task = Task.Run(async () =>
                {
                    return await _openWRTSSHServiceClient.ExecuteAsync(client, $"ndsctl status");
                }, cancellationToken);

                Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedTask != task)
                {
                    cancellationTokenSource.Cancel();
                    _logger.LogError("Operation timed out during execution of GetWiFiDetailsAsync");
                    return Response<CGIModemWiFiDetailsResponse>.Error("Operation timed out during execution", nameof(GetWiFiDetailsAsync));
                }

                await task;
                Response<string> sshResult = task.Result;

                // Empty output gives "No data found". A line that ParseWiFiDetails needs as a
                // number but cannot find makes int.Parse throw, and the catch returns that
                // message.
                if (sshResult.IsSuccess && !string.IsNullOrEmpty(sshResult.Value))
                {
                    CGIModemWiFiDetailsResponse result = ParseWiFiDetails(sshResult?.Value ?? "");
                    stopwatch.Stop();
                    // Elapsed seconds as text in the current culture.
                    result.TimeElapsed = stopwatch.Elapsed.TotalSeconds.ToString();
                    return Response<CGIModemWiFiDetailsResponse>.Success(result, string.Empty, nameof(GetWiFiDetailsAsync));
                }

                return Response<CGIModemWiFiDetailsResponse>.Error("No data found", nameof(GetWiFiDetailsAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetWiFiDetailsAsync -> Error [{errorMessage}]", e.Message);
                return Response<CGIModemWiFiDetailsResponse>.Error(e.Message, nameof(GetWiFiDetailsAsync));
            }
            finally
            {
                if (client != null && client.IsConnected && ownsClient)
                {
                    client?.Disconnect();
                    client?.Dispose();
                }
            }
        }

        /// <summary>
        /// Lists every file under LANDING_PAGE_BASE_URL recursively, as paths with the base
        /// removed. Folders that time out or fail are skipped, so the list can be partial and still
        /// be a success.
        /// </summary>
        public async Task<Response<string[]>> GetLandingPageFilesAsync(string? xAuthUser, string? host)
        {
            try
            {
                // GetFileListAsync takes the host before the user.
                return Response<string[]>.Success(await GetFileListAsync(host, xAuthUser, Constants.OpenWRT.LANDING_PAGE_BASE_URL), string.Empty, nameof(GetLandingPageFilesAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetLandingPageFilesAsync -> Error [{errorMessage}]", e.Message);
                return Response<string[]>.Error(e.Message, nameof(GetLandingPageFilesAsync));
            }
        }

        /// <summary>
        /// Rejects a path whose ".." segments lead above the base folder, then appends the path to
        /// the base and downloads that file.
        /// </summary>
        public async Task<Response<byte[]>> DownloadLandingPageFileAsync(string? xAuthUser, string? host, string? path)
        {
            try
            {
                if (!IsWithinLandingPageFolder(path))
                    return Response<byte[]>.Error("Invalid file path", nameof(DownloadLandingPageFileAsync));

                string remoteFilePath = Constants.OpenWRT.LANDING_PAGE_BASE_URL + path;
                // DownloadAsync takes the host before the user, while UploadAsync below takes the
                // user first. The arguments follow each signature.
                return await _openWRTSSHServiceClient.DownloadAsync(host, xAuthUser, remoteFilePath);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "DownloadLandingPageFileAsync -> Error [{errorMessage}]", e.Message);
                return Response<byte[]>.Error(e.Message, nameof(DownloadLandingPageFileAsync));
            }
        }

        public async Task<Response<bool>> UploadLandingPageFileAsync(string? xAuthUser, string? host, string? localFilePath, string? remoteFilePath)
        {
            try
            {
                // Uploads use the same folder check as downloads, applied to the remote path.
                if (!IsWithinLandingPageFolder(remoteFilePath))
                    return Response<bool>.Error("Invalid file path", nameof(UploadLandingPageFileAsync));

                string fileFullPath = Constants.OpenWRT.LANDING_PAGE_BASE_URL + remoteFilePath;
                return await _openWRTSSHServiceClient.UploadAsync(xAuthUser, host, localFilePath, fileFullPath);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "UploadLandingPageFileAsync -> Error [{errorMessage}]", e.Message);
                return Response<bool>.Error(e.Message, nameof(UploadLandingPageFileAsync));
            }
        }

        /// <summary>
        /// Sets the key of the wifinet1 wireless section and sets its encryption to "psk2", WPA2
        /// with a pre-shared key, in one uci set. The change is then applied and confirmed.
        /// </summary>
        public async Task<Response<bool>> UpdateWPAAsync(string? xAuthUser, string? host, string? newWPA)
        {
            try
            {
                // A password shorter than UBUS_MINIMUM_WPA_CHARACTER is refused before any call is
                // made. A null password throws at Length and comes back through the catch as an
                // error.
                if (newWPA.Length < Constants.OpenWRT.UBUS_MINIMUM_WPA_CHARACTER)
                    return Response<bool>.Error($"The WPA password must be at least {Constants.OpenWRT.UBUS_MINIMUM_WPA_CHARACTER} characters long", nameof(UpdateWPAAsync));

                var values = new { key = newWPA, encryption = "psk2" };
                return await UpdateConfigAsync(xAuthUser, host, WIFI_CONFIG, WIFI_WIFINET1, values);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "UpdateWPAAsync -> Error [{errorMessage}]", e.Message);
                return Response<bool>.Error(e.Message, nameof(UpdateWPAAsync));
            }
        }

        /// <summary>
        /// Reads the bandwidth config first to learn the section name, then writes both rates into
        /// that section.
        /// </summary>
        public async Task<Response<bool>> UpdateWifiBandwidthAsync(string? xAuthUser, string? host, string? uploadRate, string? downloadRate)
        {
            try
            {
                Response<CGIModemWifiBandwithResponse> bandwidthConfig = await GetWiFiBandwidthAsync(xAuthUser, host);

                // The check is on Value rather than IsSuccess.
                if (bandwidthConfig.Value == null)
                    return Response<bool>.Error("Failed to retrieve WiFi bandwidth section", nameof(UpdateWifiBandwidthAsync));

                // uploadRate and downloadRate are sent as given, including null.
                var values = new { uploadrate = uploadRate, downloadrate = downloadRate };
                return await UpdateConfigAsync(xAuthUser, host, OPENNDS_CONFIG, bandwidthConfig.Value.SectionName, values);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "UpdateWifiBandwidthAsync -> Error [{errorMessage}]", e.Message);
                return Response<bool>.Error(e.Message, nameof(UpdateWifiBandwidthAsync));
            }
        }

        /// <summary>
        /// Sets the ssid of default_radio0 in the wireless config. Exceptions are handled inside
        /// UpdateConfigAsync, so this method has no catch of its own.
        /// </summary>
        public async Task<Response<bool>> UpdateSSIDAsync(string? xAuthUser, string? host, string? newSSID)
        {
            var values = new { ssid = newSSID };
            return await UpdateConfigAsync(xAuthUser, host, WIFI_CONFIG, WIFI_DEFAULTRADIO_0, values);
        }

        /// <summary>
        /// Writes values into one uci section, then applies and confirms the config, all with one
        /// fresh RPC session. Each failing step returns a short error that names the stage. The
        /// property names of the anonymous values object become the uci option names, so key and
        /// encryption in UpdateWPAAsync become options of that section.
        /// </summary>
        private async Task<Response<bool>> UpdateConfigAsync(string? xAuthUser, string? host, string? configName, string? section, object? values)
        {
            try
            {
                // The same session token authorizes the set, the apply and the confirm.
                Response<string> responseSession = await _openWRTUbusServicesClient.GetRPCSessionAsync(xAuthUser, host);
                Response<bool> setResult = await _openWRTUbusServicesClient.PostAsync<bool>(xAuthUser, host, Constants.OpenWRT.SERVICENAME_UCI, Constants.OpenWRT.METHOD_SET, new
                {
                    config = configName,
                    section = section,
                    values
                }, responseSession.Value);

                if (!setResult.IsSuccess)
                    return Response<bool>.Error("Failed to update configuration", nameof(UpdateConfigAsync));

                // Set alone only stages the change; it takes effect after apply and confirm.
                Response<bool> applyChangesResult = await ApplyConfigChangesAsync(xAuthUser, host, configName, responseSession.Value);

                if (!applyChangesResult.IsSuccess)
                    return Response<bool>.Error("Failed to apply configuration changes", nameof(UpdateConfigAsync));

                return Response<bool>.Success(true, string.Empty, nameof(UpdateConfigAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "UpdateConfigAsync -> Error [{errorMessage}]", e.Message);
                return Response<bool>.Error(e.Message, nameof(UpdateConfigAsync));
            }
        }

        /// <summary>
        /// Sends apply, and sends confirm only if apply succeeded. A failed apply returns its own
        /// Response; otherwise the confirm's Response is the result.
        /// </summary>
        private async Task<Response<bool>> ApplyConfigChangesAsync(string? xAuthUser, string? host, string? configName, string? sessionToken)
        {
            Response<bool> applyResult = await _openWRTUbusServicesClient.PostAsync<bool>(xAuthUser, host, Constants.OpenWRT.SERVICENAME_UCI, Constants.OpenWRT.METHOD_APPLY, new { config = configName }, sessionToken);

            if (!applyResult.IsSuccess)
                return applyResult;

            return await _openWRTUbusServicesClient.PostAsync<bool>(xAuthUser, host, Constants.OpenWRT.SERVICENAME_UCI, Constants.OpenWRT.METHOD_CONFIRM, new { config = configName }, sessionToken);
        }

        /// <summary>
        /// Returns the given client with ownsClient false when that client is connected. Otherwise
        /// it opens a new client with the user's SSH credentials and the DEFAULT_TIMEOUT connect
        /// timeout, and returns ownsClient true so that the caller closes it. A given client that
        /// is not connected is ignored, not reopened. Connect is synchronous, so the method
        /// completes without yielding, and callers run it inside Task.Run so their deadline race
        /// stays live.
        /// </summary>
        private async Task<(SshClient client, bool ownsClient)> GetOrCreateSshClientAsync(string? xAuthUser, string? host, SshClient? existingClient = null)
        {
            if (existingClient != null && existingClient.IsConnected)
                return (existingClient, false);

            var credentials = _openWRTSSHServiceClient.GetCredentials(xAuthUser);

            // Missing credentials throw. In GetModemDetailAsync and GetWiFiDetailsAsync this
            // faults the preliminary task, and their catch returns the message.
            if (credentials == null)
                throw new Exception("User settings not found");

            var newClient = new SshClient(host, credentials.Username, credentials.Password)
            {
                ConnectionInfo = { Timeout = TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_TIMEOUT) }
            };
            // A failed Connect disposes the new client before rethrowing, so the caller has
            // nothing to close.
            try
            {
                newClient.Connect();
            }
            catch
            {
                newClient.Dispose();
                throw;
            }

            return (newClient, true);
        }

        /// <summary>
        /// Opens an SSH client and fetches a ubus RPC session separately. It returns both, or an
        /// errorMessage with a null client and a null session. The caller owns a returned client.
        /// Every failure path disposes the client made here, so callers only need to close a client
        /// when errorMessage is null.
        /// </summary>
        private async Task<(SshClient? client, string? session, string? errorMessage)> GetConnectedClientAndSessionAsync(string xAuthUser, string? host)
        {
            AuthCredentials credentials = _openWRTSSHServiceClient.GetCredentials(xAuthUser);

            if (credentials == null)
                return (null , null, "User settings not found");

            var client = new SshClient(host, credentials.Username, credentials.Password)
            {
                ConnectionInfo = { Timeout = TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_TIMEOUT) }
            };

            try
            {
                client.Connect();

                // A client that is not connected after Connect is disposed and reported with the
                // same message as a missing session.
                if (!client.IsConnected)
                {
                    client.Dispose();
                    return (null, null, "Failed to obtain RPC session");
                }

                // The session comes from the ubus client, not through the SSH connection. The SSH
                // client is later used for the mmcli and ndsctl commands.
                Response<string> sessionResponse = await _openWRTUbusServicesClient.GetRPCSessionAsync(xAuthUser, host);

                if (sessionResponse?.Value == null)
                {
                    client.Disconnect();
                    client.Dispose();
                    return (null, null, "Failed to obtain RPC session");
                }

                return (client, sessionResponse?.Value, null);
            }
            catch (Exception e)
            {
                // Exceptions from Connect or from the session call are logged, and control falls
                // through to the shared failure return below.
                _logger.LogError(e, "GetConnectedClientAndSessionAsync -> Error [{errorMessage}]", e.Message);
                client.Dispose();
            }

            return (client: null, null, "Failed to obtain RPC session");
        }

        /// <summary>
        /// Forwards a command with the host before the user, the form of ExecuteAsync that takes
        /// addresses. The other methods here call ExecuteAsync with an open SshClient instead.
        /// </summary>
        private async Task<Response<string>> ExecuteSSHCommandAsync(string? host, string? xAuthUser, string command)
        {
            return await _openWRTSSHServiceClient.ExecuteAsync(host, xAuthUser, command);
        }

        /// <summary>
        /// Walks the path segment by segment and counts the depth below the base folder: a name
        /// adds one, ".." takes one away, and empty or "." segments are skipped. It fails as soon
        /// as the depth would drop below zero. For example, "css/../a.html" goes 1, 0, 1 and
        /// passes, while "css/../../a.html" goes 1, 0, -1 and fails. A null or empty path passes
        /// with depth 0.
        /// </summary>
        private static bool IsWithinLandingPageFolder(string? relativePath)
        {
            int depth = 0;
            foreach (string segment in (relativePath ?? string.Empty).Split('/'))
            {
                // Empty segments come from leading, trailing or doubled slashes, so "/css//a.html"
                // counts the same as "css/a.html".
                if (segment.Length == 0 || segment == ".")
                    continue;

                if (segment == "..")
                {
                    if (--depth < 0)
                        return false;
                }
                else
                {
                    depth++;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects files into one list shared by all recursion levels and returns it as an array.
        /// </summary>
        private async Task<string[]> GetFileListAsync(string? host, string xAuthUser, string folderPath)
        {
            List<string> fileList = new List<string>();
            await RecursiveListFilesAsync(host, xAuthUser, folderPath, fileList);
            return fileList.ToArray();
        }

        /// <summary>
        /// Lists one folder with ls -p under its own deadline, then recurses into each subfolder in
        /// turn, adding file paths to fileList as it goes. A folder whose listing times out or
        /// fails is skipped without an error, so the caller gets whatever was gathered.
        /// </summary>
        private async Task RecursiveListFilesAsync(string? host, string xAuthUser, string folderPath, List<string> fileList)
        {
            // Each level makes its own source, so the deadline applies to each folder, not to the
            // whole walk.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            Task<Response<string>> task = Task.Run(async () =>
            {
                // Single quotes in the path are closed, escaped and reopened (' becomes '\''), so
                // the folder name reaches ls as a single shell argument. -p marks folders with a
                // trailing '/'.
                return await _openWRTSSHServiceClient.ExecuteAsync(host, xAuthUser, $"ls -p '{folderPath.Replace("'", "'\\''")}'");
            }, cancellationToken);

            Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

            if (completedTask != task)
            {
                cancellationTokenSource.Cancel();
                _logger.LogError("Operation timed out during execution of RecursiveListFilesAsync");
                return;
            }

            await task;
            Response<string> sshResult = task.Result;

            if (!sshResult.IsSuccess)
                return;

            if (string.IsNullOrEmpty(sshResult.Value))
                return;

            // Each non-empty line of the ls output is one entry name. An empty folder gives no
            // lines, and the method ends here.
            string[] lines = sshResult.Value.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                // For example, the entry "img/" in folder F becomes F + "/img" and is listed next,
                // and the entry "a.png" inside it becomes F + "/img/a.png".
                string fullPath = folderPath + "/" + line.TrimEnd('/');
                // Entries that ls marks with a trailing '/' are folders and are listed
                // recursively. All others are files.
                if (!line.EndsWith('/'))
                {
                    // Removing the base folder text gives the relative path that the download and
                    // upload methods later append to the base again.
                    fileList.Add(fullPath.Replace(Constants.OpenWRT.LANDING_PAGE_BASE_URL, string.Empty));
                }
                else
                {
                    // Subfolders are walked one after another, not in parallel, so entries come
                    // out depth first in ls order.
                    await RecursiveListFilesAsync(host, xAuthUser, fullPath, fileList);
                }
            }
        }

        /// <summary>
        /// Returns the interfaces whose proto is l2tp, xfrm or modemmanager, each with its uptime,
        /// its up state as "Yes" or "No", and the byte counters of its layer 3 device. Any
        /// exception is logged and gives an empty list, so callers always get a list and never see
        /// the error.
        /// </summary>
        private async Task<List<UbusNetworkInterfacesResponse>> GetNetworkInterfacesAsync(string? xAuthUser, string? host, string session)
        {
            try
            {
                var registeredProto = new[] { "l2tp", "xfrm", "modemmanager" };
                var result = new List<UbusNetworkInterfacesResponse>();

                // A session is fetched here only when the caller has none. GetRouterDetailAsync
                // and GetRouterReportAsync pass theirs, so they trigger no extra session call.
                if (string.IsNullOrEmpty(session))
                {
                    Response<string?> responseSession = await _openWRTUbusServicesClient.GetRPCSessionAsync(xAuthUser, host);
                    session = responseSession?.Value;
                }

                Task<Response<NetworkInterfaceResultResponse>> ubusNetInterfaceTask = _openWRTUbusServicesClient.PostAsync<NetworkInterfaceResultResponse>(xAuthUser, host, "network.interface", "dump", new { }, session);
                // luci-rpc getNetworkDevices comes back as raw text, which
                // GetPhysicalInterfaceValues parses once for each matching interface.
                Task<Response<string>> ubusPhysicalInterfaceTask = _openWRTUbusServicesClient.PostAsync<string>(xAuthUser, host, "luci-rpc", "getNetworkDevices", new { }, session, false);

                await Task.WhenAll(ubusNetInterfaceTask, ubusPhysicalInterfaceTask);

                Response<NetworkInterfaceResultResponse> ubusNetInterfaceResult = await ubusNetInterfaceTask;
                Response<string> ubusPhysicalInterfaceResult = await ubusPhysicalInterfaceTask;

                // A null Value or Interfaces gives an empty list and therefore an empty result.
                // For example, an interface with proto "dhcp" is left out.
                List<NetworkInterfaceDetailsResponse>? registeredInterfaces = ubusNetInterfaceResult?.Value?.Interfaces?
                    .Where(x => registeredProto.Contains(x.Proto)).ToList() ?? new List<NetworkInterfaceDetailsResponse>();

                foreach (NetworkInterfaceDetailsResponse inter in registeredInterfaces)
                {
                    // Interfaces without an L3Device get empty counters instead of a lookup.
                    var physicalInterface = (!string.IsNullOrEmpty(inter?.L3Device)) ? GetPhysicalInterfaceValues(ubusPhysicalInterfaceResult?.Value, inter?.L3Device) : new UbusNetworkInterfacesResponse();

                    // Online is "Yes" when Up is true; callers match that text when choosing the
                    // VPN and internet interfaces. Download holds the device's received bytes and
                    // Upload its sent bytes.
                    result.Add(new UbusNetworkInterfacesResponse
                    {
                        PhysicalInterface = inter?.L3Device,
                        Name = inter?.Interface,
                        Uptime = inter?.Uptime,
                        Online = inter.Up ? "Yes" : "No",
                        Upload = physicalInterface?.Upload,
                        Download = physicalInterface?.Download,
                        Total = physicalInterface?.Total
                    });
                }

                return result;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetNetworkInterfacesAsync -> Error [{errorMessage}]", e.Message);
            }

            return new List<UbusNetworkInterfacesResponse>();
        }

        /// <summary>
        /// Finds the named device in the getNetworkDevices JSON and returns its received bytes as
        /// Download, its sent bytes as Upload and their sum as Total. The device data sits in the
        /// second element of the result array, after the ubus status code. Bad or null JSON, a
        /// missing property or an unknown device name gives an empty response, and errors are
        /// logged.
        /// </summary>
        private UbusNetworkInterfacesResponse GetPhysicalInterfaceValues(string? jsonPhysicalInterface, string? physicalInterfaceName)
        {
            try
            {
                using var jsonDoc = JsonDocument.Parse(jsonPhysicalInterface);
                JsonElement root = jsonDoc.RootElement;

                JsonElement resultElement = root.GetProperty("result");
                JsonElement secondElement = resultElement[1];

                if (secondElement.TryGetProperty(physicalInterfaceName, out JsonElement physicalInterfaceData))
                {
                    string rxBytesString = JsonDynamicPropertyHelper.ExtractNameProperties(physicalInterfaceData.GetProperty("stats"), "rx_bytes");
                    string txBytesString = JsonDynamicPropertyHelper.ExtractNameProperties(physicalInterfaceData.GetProperty("stats"), "tx_bytes");

                    // A counter that does not parse as a long counts as 0. For example, rx "1500"
                    // and tx "500" give a Total of 2000.
                    long rxBytes = long.TryParse(rxBytesString, out long parsedRxBytes) ? parsedRxBytes : 0;
                    long txBytes = long.TryParse(txBytesString, out long parsedTxBytes) ? parsedTxBytes : 0;
                    long totalBytes = rxBytes + txBytes;

                    return new UbusNetworkInterfacesResponse()
                    {
                        Download = rxBytes,
                        Upload = txBytes,
                        Total = totalBytes,
                    };
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetPhysicalInterfaceValues -> Error [{errorMessage}]", e.Message);
            }

            return new UbusNetworkInterfacesResponse();
        }

        /// <summary>
        /// Runs a shell command through the CGI client with a fresh RPC session and splits the
        /// output into lines. One deadline covers both the session call and the command.
        /// </summary>
        private async Task<Response<string[]>> GetLogAsync(string? xAuthUser, string? host, string command)
        {
            try
            {
                var result = new List<string>();

                var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_CANCELLATIONTOKEN_TIMEOUT));
                CancellationToken cancellationToken = cancellationTokenSource.Token;

                Task<Response<string>> task = Task.Run(async () =>
                {
                    Response<string> responseSession = await _openWRTUbusServicesClient.GetRPCSessionAsync(xAuthUser, host);
                    // The CGI client sends the command with the session token from the first call.
                    return await _openWRTCGIServiceClient.PostAsync<string>(host, responseSession.Value, command, false);
                }, cancellationToken);

                Task completedTask = await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cancellationToken));

                if (completedTask != task)
                {
                    cancellationTokenSource.Cancel();
                    _logger.LogError("Operation timed out during execution of GetLogAsync");
                    return Response<string[]>.Error("Operation timed out during execution", nameof(GetLogAsync));
                }

                await task;
                Response<string> responseLog = task.Result;

                // Splitting on both '\r' and '\n' with empty entries removed handles either line
                // ending, so "a\r\nb\n" gives "a" and "b". A null Value throws here and returns
                // through the catch as an error.
                foreach (var log in responseLog.Value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    result.Add(log);
                }

                return Response<string[]>.Success(result.ToArray(), string.Empty, nameof(GetLogAsync));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "GetLogAsync -> Error [{errorMessage}]", e.Message);
                return Response<string[]>.Error(e.Message, nameof(GetLogAsync));
            }
        }

        /// <summary>
        /// Turns ndsctl status text into fields by finding, for each field, the first line that
        /// contains its label and taking the text after the label. Numeric fields use int.Parse, so
        /// a missing or non-numeric line throws; a text field just becomes empty when its line is
        /// missing. Bracketed values such as "[1]" are cut out with the delimiter form of
        /// ExtractValue.
        /// </summary>
        private static CGIModemWiFiDetailsResponse ParseWiFiDetails(string output)
        {
            // Splitting on both characters and dropping empty entries leaves one entry per text
            // line, whatever the line endings.
            string[] lines = output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            // For MaxHtmlPageSize, the text "[8192] Bytes" yields "8192" between "[" and "] ".
            // MHDServer keeps the text after the last "listening on:". IsPreemptiveAuthEnabled is
            // true only for exactly "Enabled". Both totals go through ExtractNumberFromWifi.
            return new CGIModemWiFiDetailsResponse
            {
                Version = ExtractValue(lines, "Version:"),
                Uptime = ExtractValue(lines, "Uptime:"),
                GatewayName = ExtractValue(lines, "Gateway Name:").Trim('[', ']'),
                DebugLevel = int.Parse(ExtractValue(lines, "Debug Level:", "[", "]")),
                GatewayFQDN = ExtractValue(lines, "Gateway FQDN:").Trim('[', ']'),
                ManagedInterface = ExtractValue(lines, "Managed interface:"),
                UpstreamGatewayStatus = ExtractValue(lines, "All Upstream gateway(s) are"),
                MHDServer = ExtractValue(lines, "MHD Server").Split("listening on:").Last().Trim(),
                MaxHtmlPageSize = int.Parse(ExtractValue(lines, "Maximum Html Page size is", "[", "] ").Replace(" Bytes", "")),
                IsPreemptiveAuthEnabled = ExtractValue(lines, "Preemptive Authentication is") == "Enabled",
                BinauthScript = ExtractValue(lines, "Binauth Script:"),
                PreauthScript = ExtractValue(lines, "Preauth Script:"),
                FAS = ExtractValue(lines, "FAS:"),
                ClientCheckInterval = ExtractValue(lines, "Client Check Interval:"),
                RateCheckWindow = ExtractValue(lines, "Rate Check Window:"),
                PreauthenticatedClientIdleTimeout = ExtractValue(lines, "Preauthenticated Client Idle Timeout:"),
                AuthenticatedClientIdleTimeout = ExtractValue(lines, "Authenticated Client Idle Timeout:"),
                DownloadRateLimit = ExtractValue(lines, "Download rate limit threshold"),
                UploadRateLimit = ExtractValue(lines, "Upload rate limit threshold"),
                DownloadQuota = ExtractValue(lines, "Download quota"),
                UploadQuota = ExtractValue(lines, "Upload quota"),
                TotalDownload = ExtractNumberFromWifi(ExtractValue(lines, "Total download:")),
                TotalUpload = ExtractNumberFromWifi(ExtractValue(lines, "Total upload:")),
                ClientAuthenticationsSinceStart = int.Parse(ExtractValue(lines, "Client authentications since start:")),
                CurrentClients = int.Parse(ExtractValue(lines, "Current clients:")),
                TrustedMacAddresses = ExtractValue(lines, "Trusted MAC addresses:"),
                WalledGardenFQDNs = ExtractValue(lines, "Walled Garden FQDNs:"),
                WalledGardenPorts = ExtractValue(lines, "Walled Garden Ports:"),
            };
        }

        /// <summary>
        /// Takes the leading digits of a value such as "2048 kB" and multiplies them by 1024,
        /// giving 2097152 in that example. Empty input, or text that does not start with a digit,
        /// gives 0.
        /// </summary>
        private static long ExtractNumberFromWifi(string input)
        {
            if (string.IsNullOrEmpty(input))
                return 0;

            Match match = Regex.Match(input, @"^\d+");
            if (match.Success)
            {
                // Digits beyond the range of long make Convert.ToInt64 throw, and
                // GetWiFiDetailsAsync's catch turns that into an error.
                return Convert.ToInt64(match.Value) * 1024;
            }

            return 0;
        }

        /// <summary>
        /// Finds the first line that contains key anywhere, not only at its start, and returns the
        /// trimmed text after the first occurrence of the key. With both delimiters given, it
        /// returns the trimmed text between the first start delimiter and the next end delimiter.
        /// For example, "Debug Level: [1]" with "[" and "]" gives "1". A missing line gives an
        /// empty string.
        /// </summary>
        private static string? ExtractValue(string[] lines, string key, string startDelimiter = "", string endDelimiter = "")
        {
            string? line = lines.FirstOrDefault(l => l.Contains(key));

            if (line == null)
                return string.Empty;

            string? value = line.Substring(line.IndexOf(key) + key.Length).Trim();

            // Both delimiters must be given; one alone is ignored. If the end delimiter is not
            // found, IndexOf returns -1 and Substring throws.
            if (!string.IsNullOrEmpty(startDelimiter) && !string.IsNullOrEmpty(endDelimiter))
            {
                int startIndex = value.IndexOf(startDelimiter) + startDelimiter.Length;
                int endIndex = value.IndexOf(endDelimiter, startIndex);
                value = value.Substring(startIndex, endIndex - startIndex).Trim();
            }

            return value;
        }

        /// <summary>
        /// Sets SignalStrength from the first technology with a real RSSI, trying 5G, then LTE,
        /// then GSM, where "--" counts as no reading. For example, 5G "--" and LTE "-71" give "-71
        /// dBm". When none has a value, or the JSON has no signal, SignalStrength keeps whatever it
        /// held.
        /// </summary>
        private void UpdateSignalStrength(CGIModemDetailsResponse resultData, string? signalJson)
        {
            UbusSignalResponse? signal = MTJsonConvert.DeserializeObject<UbusModemResponse>(signalJson)?.Modem?.Signal;

            if (signal == null)
                return;

            if (!string.IsNullOrEmpty(signal._5G?.RSSI) && signal._5G.RSSI != "--")
            {
                resultData.SignalStrength = signal._5G.RSSI + " dBm";
            }
            else if (!string.IsNullOrEmpty(signal.LTE?.RSSI) && signal.LTE.RSSI != "--")
            {
                resultData.SignalStrength = signal.LTE.RSSI + " dBm";
            }
            else if (!string.IsNullOrEmpty(signal.GSM?.RSSI) && signal.GSM.RSSI != "--")
            {
                resultData.SignalStrength = signal.GSM.RSSI + " dBm";
            }
        }
    }
}
