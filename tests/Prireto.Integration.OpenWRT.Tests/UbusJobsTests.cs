/*
 * Exercises the ubus and cgi-exec jobs of OpenWRTServices against the shared router fixture. It
 * also uses a bare ubus client on the same password manager to read the wireless config back as
 * raw text. The SSID, WPA and bandwidth tests change the one router that every test in the
 * collection shares. So their checks read values back, or compare before and after, instead of
 * assuming starting values.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Prireto.Integration.OpenWRT.Domain.HttpResponse;
using Prireto.Integration.OpenWRT.Services;

namespace Prireto.Integration.OpenWRT.Tests;

/// <summary>
/// Jobs over ubus and cgi-exec against the router stand-in.
/// </summary>
[Collection("router")]
public class UbusJobsTests(RouterFixture fixture)
{
    private const string Host = RouterFixture.Host;
    private readonly OpenWRTServices _services = fixture.Backend.Services;
    /// <summary>
    /// This bare client reads the wireless config as unparsed JSON text, so the tests can see
    /// exactly what the router stores.
    /// </summary>
    private readonly OpenWRTUbusServicesClient _ubus = new(NullLoggerFactory.Instance, fixture.Backend.PasswordManager);

    /// <summary>
    /// Finds radio0's interface with the given UCI section name and returns its configured SSID.
    /// Single throws if that section is missing or appears twice.
    /// </summary>
    private async Task<string?> SsidOf(string section) =>
        (await _services.GetWirelessDevicesAsync("DEFAULT", Host)).Value!.Radio0!.Interfaces!.Single(x => x.Section == section).Config.Ssid;

    [Fact]
    public async Task Status_ReadsInfoBoardInterfacesAndWirelessDevices()
    {
        var info = await _services.GetSystemInfoAsync("DEFAULT", Host);
        var board = await _services.GetSystemBoardAsync("DEFAULT", Host);
        var interfaces = await _services.GetNetworkInterfaceAsync("DEFAULT", Host);

        Assert.Equal(86523, info.Value!.Uptime);
        Assert.Equal("23.05.5", board.Value!.Release!.Version);
        Assert.Contains(interfaces.Value!.Interfaces!, x => x.Interface == "MT" && x.Proto == "l2tp" && x.Up);
        Assert.False(string.IsNullOrEmpty(await SsidOf("wifinet1")));
    }

    [Fact]
    public async Task UpdateSSIDAndWPA_AreReadBackFromTheRouter()
    {
        // The first six hex characters of a new Guid make the SSID differ from whatever an earlier
        // test left.
        var ssid = await _services.UpdateSSIDAsync("DEFAULT", Host, "Guest-" + Guid.NewGuid().ToString("N")[..6]);
        var wpa = await _services.UpdateWPAAsync("DEFAULT", Host, "key-of-test-6");
        var wireless = await _ubus.PostAsync<string>("DEFAULT", Host, "uci", "get", new { config = "wireless" }, "", false);

        Assert.True(ssid.Value);
        Assert.True(wpa.Value);
        // The updated SSID shows up in the default_radio0 section.
        Assert.StartsWith("Guest-", await SsidOf("default_radio0"));
        // The key is checked in the raw config text, because the parsed wireless devices are only
        // read for SSIDs here.
        Assert.Contains("\"key\":\"key-of-test-6\"", wireless.Value);
    }

    [Fact]
    public async Task UpdateWPA_RefusesAKeyUnderEightCharacters_AndLeavesTheRouterAlone()
    {
        var before = await _ubus.PostAsync<string>("DEFAULT", Host, "uci", "get", new { config = "wireless" }, "", false);

        // "abcde" has five characters, so the job refuses it before writing anything; the equal
        // before and after texts confirm this.
        var result = await _services.UpdateWPAAsync("DEFAULT", Host, "abcde");
        var after = await _ubus.PostAsync<string>("DEFAULT", Host, "uci", "get", new { config = "wireless" }, "", false);

        Assert.False(result.IsSuccess);
        Assert.Equal("The WPA password must be at least 8 characters long", result.Message);
        Assert.Equal(before.Value, after.Value);
    }

    [Fact]
    public async Task WiFiBandwidth_IsReadChangedAndReadBack()
    {
        var before = await _services.GetWiFiBandwidthAsync("DEFAULT", Host);

        // The rates are passed as strings and read back unchanged.
        var update = await _services.UpdateWifiBandwidthAsync("DEFAULT", Host, "512", "2048");
        var after = await _services.GetWiFiBandwidthAsync("DEFAULT", Host);

        // The section name is the same after the update, so the existing section is edited and no
        // new one is added.
        Assert.Equal("cfg01f8b1", before.Value!.SectionName);
        Assert.True(update.Value);
        Assert.Equal(("cfg01f8b1", "512", "2048"), (after.Value!.SectionName, after.Value.UploadRate, after.Value.DownloadRate));
    }

    [Fact]
    public async Task Reboot_Succeeds()
    {
        var result = await _services.RebootRouterAsync("DEFAULT", Host);

        Assert.True(result.IsSuccess);
        Assert.True(result.Value);
    }

    [Fact]
    public async Task SystemAndKernelLog_AreSplitIntoLines()
    {
        var system = await _services.GetSystemLogAsync("DEFAULT", Host);
        var kernel = await _services.GetKernelLogAsync("DEFAULT", Host);

        // Each log comes back split into lines, and the router serves four lines for each.
        Assert.Equal(4, system.Value!.Length);
        Assert.Contains("Interface 'MT' is now up", system.Value[2]);
        Assert.Equal(4, kernel.Value!.Length);
        Assert.StartsWith("<6>[    0.000000] Booting Linux", kernel.Value[0]);
    }

    [Fact]
    public async Task RefusedSessionsAndWrongPassword_AreErrors()
    {
        var wrongPassword = new Backend(Backend.Settings("VCG", ("DEFAULT", fixture.Router.Username, "wrong")));

        // A well-formed but unknown 32-hex session id is refused by the router with "Access
        // denied".
        var unknownSession = await _ubus.PostAsync<UbusInfoResultDataResponse>("DEFAULT", Host, "system", "info", new { }, "0123456789abcdef0123456789abcdef");
        // The same unknown session sent through cgi-exec fails as well.
        var cgi = await new OpenWRTCGIServiceClient().PostAsync<string>(Host, "0123456789abcdef0123456789abcdef", "/bin/dmesg -r", false);
        var info = await wrongPassword.Services.GetSystemInfoAsync("DEFAULT", Host);

        Assert.Equal("Access denied", unknownSession.Message);
        Assert.False(cgi.IsSuccess);
        Assert.False(info.IsSuccess);
        // With the wrong password no session is obtained, so the job fails before reading any
        // system info.
        Assert.Equal("Failed to obtain RPC session", info.Message);
    }
}
