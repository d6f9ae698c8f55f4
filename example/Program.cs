// The short example: creates the real classes as a back end would and runs one job named on the
// command line against a router, printing the Response as JSON. See README.md for the jobs.
using Microsoft.Extensions.Logging.Abstractions;
using Prireto.Common.Core.Utils;
using Prireto.Integration.Fortigate.Services;
using Prireto.Integration.OpenWRT.Services;

// Only the switch arm for the chosen job calls Arg. A missing argument therefore ends the run with
// an unhandled ArgumentException, not with exit code 2. For example, "ping alice" has args[1], but
// Arg(2) throws.
string Arg(int index) => index < args.Length ? args[index] : throw new ArgumentException($"job '{args[0]}' needs more arguments (see README.md)");

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: JOB [XAUTHUSER HOST [ARGUMENTS]]   (jobs: see README.md)");
    return 2;
}

// The settings and VPN files are looked up beside the executable, not in the working folder, so
// running from another directory still finds them.
var settingsProvider = new OpenWRTServicesSettingsProvider(Path.Combine(AppContext.BaseDirectory, "settings.json"));
// The ubus and SSH clients share this one password manager, so both log in to a router with the
// same credentials for a given XAUTHUSER.
var passwordManager = new OpenWRTPasswordManagerServices(settingsProvider);
var services = new OpenWRTServices(NullLoggerFactory.Instance,
    new FortigateServices(Path.Combine(AppContext.BaseDirectory, "vpnconnections.json")),
    new OpenWRTUbusServicesClient(NullLoggerFactory.Instance, passwordManager),
    settingsProvider,
    new OpenWRTCGIServiceClient(),
    new OpenWRTSSHServiceClient(NullLoggerFactory.Instance, passwordManager));

// "statistic" passes every argument after the job, even when there are none, without checking
// them. An unknown job yields a message string, which is printed like any other result.
object result = args[0] switch
{
    "list" => await services.GetlistRouterAsync(),
    "credentials" => passwordManager.GetCredentials(Arg(1)),
    "ping" => await services.PingRouterAsync(Arg(1), Arg(2)),
    "info" => await services.GetSystemInfoAsync(Arg(1), Arg(2)),
    "board" => await services.GetSystemBoardAsync(Arg(1), Arg(2)),
    "interfaces" => await services.GetNetworkInterfaceAsync(Arg(1), Arg(2)),
    "wireless" => await services.GetWirelessDevicesAsync(Arg(1), Arg(2)),
    "ssid" => await services.UpdateSSIDAsync(Arg(1), Arg(2), Arg(3)),
    "wpa" => await services.UpdateWPAAsync(Arg(1), Arg(2), Arg(3)),
    "bandwidth" => await services.GetWiFiBandwidthAsync(Arg(1), Arg(2)),
    "setbandwidth" => await services.UpdateWifiBandwidthAsync(Arg(1), Arg(2), Arg(3), Arg(4)),
    "reboot" => await services.RebootRouterAsync(Arg(1), Arg(2)),
    "syslog" => await services.GetSystemLogAsync(Arg(1), Arg(2)),
    "kernellog" => await services.GetKernelLogAsync(Arg(1), Arg(2)),
    "detail" => await services.GetRouterDetailAsync(Arg(1), Arg(2)),
    "statistic" => await services.GetRouterStatisticAsync(args[1..]),
    "report" => await services.GetRouterReportAsync(Arg(1), Arg(2)),
    "modem" => await services.GetModemDetailAsync(Arg(1), Arg(2)),
    "portal" => await services.GetWiFiDetailsAsync(Arg(1), Arg(2)),
    "files" => await services.GetLandingPageFilesAsync(Arg(1), Arg(2)),
    "download" => await Download(Arg(1), Arg(2), Arg(3), Arg(4)),
    "upload" => await services.UploadLandingPageFileAsync(Arg(1), Arg(2), Arg(3), Arg(4)),
    _ => $"unknown job '{args[0]}' (see README.md)"
};

Console.WriteLine(MTJsonConvert.SerializeJsonObject(result, false, ""));
// The exit code is 0 whatever the result, including failed Responses and unknown jobs; only the
// usage case exits with 2.
return 0;

// Downloads a landing-page file and writes its bytes to a local file.
async Task<object> Download(string xAuthUser, string host, string path, string localFile)
{
    var response = await services.DownloadLandingPageFileAsync(xAuthUser, host, path);
    // The local file is written only on success, so a failed download leaves any existing file
    // untouched. The Response is returned either way and printed by the caller.
    if (response.IsSuccess)
        await File.WriteAllBytesAsync(localFile, response.Value!);
    return response;
}
