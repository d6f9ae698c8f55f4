/*
 * Checks the jobs of OpenWRTServices and the password manager that need no router: filtering VPN
 * connections against registered users, pinging, and choosing credentials per caller. Every test
 * builds its own Backend, so the tests share no files or state.
 */
using Prireto.Integration.OpenWRT.Domain;

namespace Prireto.Integration.OpenWRT.Tests;

/// <summary>
/// Jobs that need no router: the list of routers, ping, and the credentials per caller.
/// </summary>
public class BackendTests
{
    [Fact]
    public async Task ListRouters_KeepsOnlyConnectionsOfRegisteredUsers_IgnoringCase()
    {
        // Shop-1 and DEFAULT are registered. Of the three connections, "stranger" matches neither,
        // while "shop-1" and "SHOP-1" match Shop-1 ignoring case and are kept in file order.
        var backend = new Backend(Backend.Settings("VCG", ("Shop-1", "root", "a"), ("DEFAULT", "root", "b")), new[] { "shop-1", "stranger", "SHOP-1" });

        var result = await backend.Services.GetlistRouterAsync();

        Assert.True(result.IsSuccess);
        Assert.Equal(new[] { "shop-1", "SHOP-1" }, result.Value!.Select(x => x.XAuthUser));
    }

    [Fact]
    public async Task ListRouters_WithoutConnectionSource_IsNoDataFound()
    {
        // No vpnUsers are given, so the connections file does not exist and reading it fails.
        var backend = new Backend(Backend.Settings("VCG", ("Shop-1", "root", "a")));

        var result = await backend.Services.GetlistRouterAsync();

        Assert.False(result.IsSuccess);
        Assert.Equal("No data found", result.Message);
    }

    [Fact]
    public async Task Ping_AnswersForLoopback_AndFailsForEmptyHost()
    {
        var backend = new Backend(Backend.Settings("VCG"));

        var online = await backend.Services.PingRouterAsync("DEFAULT", "127.0.0.1");
        // An empty host fails the ping outright instead of giving a success with Online false.
        var empty = await backend.Services.PingRouterAsync("DEFAULT", "");

        Assert.True(online.IsSuccess);
        Assert.True(online.Value!.Online);
        Assert.False(empty.IsSuccess);
    }

    [Fact]
    public void GetCredentials_TakesOwnUser_ElseDefault_ElseRefuses()
    {
        var backend = new Backend(Backend.Settings("VCG", ("Shop-1", "shop", "own"), ("DEFAULT", "root", "fallback")));
        // This back end has no DEFAULT user, so an unknown caller has no fallback and must throw.
        var noDefault = new Backend(Backend.Settings("VCG", ("Shop-1", "shop", "own")));

        AuthCredentials own = backend.PasswordManager.GetCredentials("Shop-1");
        // Here the name must match exactly: "shop-1" differs in case from "Shop-1", so it gets
        // DEFAULT's login. The router list, by contrast, ignores case.
        AuthCredentials other = backend.PasswordManager.GetCredentials("shop-1");

        Assert.Equal(("shop", "own"), (own.Username, own.Password));
        Assert.Equal(("root", "fallback"), (other.Username, other.Password));
        Assert.Equal("User settings not found", Assert.Throws<Exception>(() => noDefault.PasswordManager.GetCredentials("Shop-2")).Message);
    }

    [Fact]
    public void GetCredentials_OnEmangoServer_DerivesFromCallerAndIgnoresRegisteredUsers()
    {
        // On this server name the registered user Shop-1 is not used.
        var backend = new Backend(Backend.Settings("EMANGO", ("Shop-1", "shop", "own")));

        // The caller is the operator key "OPKEY" followed by "Shop-1". The username is the whole
        // caller, and the password ends with the part after the key.
        AuthCredentials credentials = backend.PasswordManager.GetCredentials("OPKEYShop-1");

        Assert.Equal("OPKEYShop-1", credentials.Username);
        Assert.Equal("<PASSWORD_PREFIX>Shop-1", credentials.Password);
    }
}
