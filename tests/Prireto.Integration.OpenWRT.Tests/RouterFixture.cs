using System.Net;
using OpenWRTRouter;

namespace Prireto.Integration.OpenWRT.Tests;

/// <summary>
/// The router stand-in on the tests' own loopback address, started once for the tests of the
/// "router" collection, with a back end whose DEFAULT user has the router's login.
/// </summary>
public sealed class RouterFixture : IAsyncLifetime
{
    public const string Host = "127.0.0.3";

    private Router? _router;

    public Backend Backend { get; private set; } = null!;
    public Router Router => _router!;

    public async Task InitializeAsync()
    {
        _router = await Router.StartAsync(IPAddress.Parse(Host));
        Backend = new Backend(Backend.Settings("VCG", ("DEFAULT", _router.Username, _router.Password)));
    }

    public async Task DisposeAsync() => await _router!.DisposeAsync();
}

[CollectionDefinition("router")]
public class RouterCollection : ICollectionFixture<RouterFixture>;
