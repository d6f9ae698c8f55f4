/*
 * Builds the service graph that a test talks to. It writes the given settings, and optionally a
 * list of VPN users, as JSON files in a new temporary folder. It then wires one settings provider
 * into the password manager and into OpenWRTServices, and the ubus and SSH clients get that same
 * password manager. Settings makes a settings object with the given server name, the operator key
 * "OPKEY" and one registered user per tuple.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Prireto.Common.Core.Utils;
using Prireto.Integration.Fortigate.Services;
using Prireto.Integration.OpenWRT.Domain;
using Prireto.Integration.OpenWRT.Services;

namespace Prireto.Integration.OpenWRT.Tests;

/// <summary>
/// The library joined as a back end joins it: settings and VPN connections in files of a fresh
/// folder, the real password manager, clients and OpenWRTServices.
/// </summary>
public sealed class Backend
{
    public readonly OpenWRTPasswordManagerServices PasswordManager;
    public readonly OpenWRTServices Services;

    public Backend(OpenWRTServicesSettings settings, string[]? vpnUsers = null)
    {
        // Each Backend gets its own new folder, so tests never see each other's settings or
        // connections files.
        string folder = Directory.CreateTempSubdirectory("openwrt-tests").FullName;
        string settingsFile = Path.Combine(folder, "settings.json");
        string connectionsFile = Path.Combine(folder, "connections.json");
        File.WriteAllText(settingsFile, MTJsonConvert.SerializeJsonObject(settings, false, ""));
        // Without vpnUsers no connections file is written, so FortigateServices fails to read it.
        // The list-of-routers test expects that failure. For example, ["shop-1"] is written as
        // [{"XAuthUser":"shop-1"}], which matches VPNConnection.
        if (vpnUsers != null)
            File.WriteAllText(connectionsFile, MTJsonConvert.SerializeJsonObject(vpnUsers.Select(user => new { XAuthUser = user }), false, ""));

        var settingsProvider = new OpenWRTServicesSettingsProvider(settingsFile);
        PasswordManager = new OpenWRTPasswordManagerServices(settingsProvider);
        Services = new OpenWRTServices(NullLoggerFactory.Instance, new FortigateServices(connectionsFile),
            new OpenWRTUbusServicesClient(NullLoggerFactory.Instance, PasswordManager), settingsProvider,
            new OpenWRTCGIServiceClient(), new OpenWRTSSHServiceClient(NullLoggerFactory.Instance, PasswordManager));
    }

    /// <summary>
    /// Each tuple becomes one registered user, in the order given.
    /// </summary>
    public static OpenWRTServicesSettings Settings(string? serverName, params (string xAuthUser, string username, string password)[] users) => new()
    {
        ServerName = serverName,
        OperatorKey = "OPKEY",
        RegisteredUser = users.Select(u => new OpenWRTRegisteredUser { XAuthUser = u.xAuthUser, Username = u.username, Password = u.password }).ToList()
    };
}
