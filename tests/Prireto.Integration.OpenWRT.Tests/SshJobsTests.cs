using Prireto.Integration.OpenWRT.Services;

namespace Prireto.Integration.OpenWRT.Tests;

/// <summary>
/// Jobs that run over SSH (and, for detail and report, over ubus too) against the router stand-in.
/// </summary>
[Collection("router")]
public class SshJobsTests(RouterFixture fixture)
{
    private const string Host = RouterFixture.Host;
    /// <summary>
    /// All tests of the collection share the fixture's one Backend, and so one router state.
    /// </summary>
    private readonly OpenWRTServices _services = fixture.Backend.Services;

    [Fact]
    public async Task RouterDetail_JoinsBoardWirelessVpnModemAndPortal()
    {
        var result = await _services.GetRouterDetailAsync("DEFAULT", Host);

        var detail = result.Value!;
        Assert.True(result.IsSuccess, result.Message);
        // Online is the text "Yes", not a bool.
        Assert.Equal(("zbtlink,z8102ax", "23.05.5", "Yes"), (detail.Name, detail.Version, detail.Online));
        Assert.Equal("Shop-1 Staff", detail.HiddenSSID);
        Assert.False(string.IsNullOrEmpty(detail.SSID));
        Assert.Equal(7265, detail.VPNUptime);
        Assert.Equal(("-65.00 dBm", "lte", "8944100000000000017"), (detail.SignalLevel, detail.NetworkType, detail.ICCD));
        Assert.Equal(3, detail.ActiveWifiUser);
        // The portal's download 51200 plus upload 10240 is scaled by 1024, the same factor
        // WiFiDetails applies to each: 61440 × 1024 = 62914560.
        Assert.Equal((51200 + 10240) * 1024L, detail.TotalTransfer);
        // The MT interface's Total is the sum of its two byte counters: 5242880 + 1048576 =
        // 6291456.
        Assert.Contains(detail.NetworkInterfaces!, x => x.Name == "MT" && x.Total == 5242880 + 1048576);
    }

    [Fact]
    public async Task RouterStatistic_LeavesOutARouterThatDoesNotAnswer()
    {
        // The fixture serves nothing at 127.0.0.9. Its failure is dropped instead of failing the
        // whole call, so only the answering host remains.
        var result = await _services.GetRouterStatisticAsync(new[] { Host, "127.0.0.9" });

        Assert.True(result.IsSuccess, result.Message);
        Assert.Equal(Host, Assert.Single(result.Value!).IPAddress);
    }

    [Fact]
    public async Task RouterReport_TakesVpnAndModemUptimeFromTheOnlineInterfaces()
    {
        var result = await _services.GetRouterReportAsync("DEFAULT", Host);

        var report = result.Value!;
        Assert.True(result.IsSuccess, result.Message);
        // Router uptime 86523 is the value GetSystemInfoAsync reports in UbusJobsTests, and VPN
        // uptime 7265 is the detail's VPNUptime.
        Assert.Equal((86523L, 7265L, 86410L), (report.RouterUptime, report.VpnUptime, report.ModemUptime));
        Assert.Equal(("-65.00 dBm", "lte", 3), (report.SignalLevel, report.NetworkType, report.ActiveUserCount));
    }

    [Fact]
    public async Task ModemDetail_ReadsSignalTechnologyAndSim_AndAnotherModemIsAnError()
    {
        var modem = await _services.GetModemDetailAsync("DEFAULT", Host);
        // modemIndex 1 asks for a second modem, which the router does not report, so the job
        // returns its generic failure message.
        var missing = await _services.GetModemDetailAsync("DEFAULT", Host, modemIndex: 1);

        Assert.Equal(("-65.00 dBm", "lte"), (modem.Value!.SignalStrength, modem.Value.NetworkRegistration!.AccessTechnologies));
        Assert.Equal(("Vodafone UK", "8944100000000000017"), (modem.Value.SIM!.OperatorName, modem.Value.SIM.ICCID));
        Assert.False(missing.IsSuccess);
        Assert.Equal("Failed to retrieve modem details.", missing.Message);
    }

    [Fact]
    public async Task WiFiDetails_ParsesTheCaptivePortalStatus()
    {
        var result = await _services.GetWiFiDetailsAsync("DEFAULT", Host);

        var portal = result.Value!;
        Assert.True(result.IsSuccess, result.Message);
        Assert.Equal(("10.2.0", "Shop-1 Guest WiFi", 1, 10240), (portal.Version, portal.GatewayName, portal.DebugLevel, portal.MaxHtmlPageSize));
        Assert.Equal((3, 37), (portal.CurrentClients, portal.ClientAuthenticationsSinceStart));
        Assert.Equal((51200 * 1024L, 10240 * 1024L), (portal.TotalDownload, portal.TotalUpload));
    }

    [Fact]
    public async Task LandingPageFiles_UploadListAndDownloadTheSameBytes()
    {
        string local = Path.GetTempFileName();
        // The bytes include a NUL and a two-byte UTF-8 character, so any step that handled the
        // file as text would break the equality check below.
        byte[] content = "<h1>Offers</h1>\n\0\u00e9"u8.ToArray();
        await File.WriteAllBytesAsync(local, content);
        // A new name each run keeps the list and download checks from matching a file that another
        // run left on the shared router.
        string name = $"offers-{Guid.NewGuid():N}.html";

        // The upload takes the path without a leading slash, while the list and the download use
        // it with one.
        var upload = await _services.UploadLandingPageFileAsync("DEFAULT", Host, local, "css/" + name);
        var files = await _services.GetLandingPageFilesAsync("DEFAULT", Host);
        var download = await _services.DownloadLandingPageFileAsync("DEFAULT", Host, "/css/" + name);

        Assert.True(upload.Value, upload.Message);
        Assert.Contains("/css/" + name, files.Value!);
        // logo.svg is already on the router, so the list holds existing files as well as uploads.
        Assert.Contains("/images/logo.svg", files.Value!);
        Assert.Equal(content, download.Value);
    }

    [Fact]
    public async Task LandingPageFiles_PathsThatClimbOutAreRefused()
    {
        // Both paths climb out of the landing-page folder through "..", and both jobs refuse them
        // with the same message.
        var download = await _services.DownloadLandingPageFileAsync("DEFAULT", Host, "../etc/passwd");
        var upload = await _services.UploadLandingPageFileAsync("DEFAULT", Host, Path.GetTempFileName(), "css/../../x.html");

        Assert.Equal("Invalid file path", download.Message);
        Assert.Equal("Invalid file path", upload.Message);
    }

    [Fact]
    public async Task RefusedSshLogin_IsAnError()
    {
        // The username is right but the password is wrong, so the router refuses this back end's
        // logins.
        var wrongPassword = new Backend(Backend.Settings("VCG", ("DEFAULT", fixture.Router.Username, "wrong")));

        var modem = await wrongPassword.Services.GetModemDetailAsync("DEFAULT", Host);
        var report = await wrongPassword.Services.GetRouterReportAsync("DEFAULT", Host);

        Assert.False(modem.IsSuccess);
        Assert.False(report.IsSuccess);
        // The report fails at getting a ubus session, giving the same message as the
        // wrong-password case in UbusJobsTests.
        Assert.Equal("Failed to obtain RPC session", report.Message);
    }
}
