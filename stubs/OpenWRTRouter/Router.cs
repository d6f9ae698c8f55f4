// Stand-in for an OpenWRT router (a device, not rebuilt here): it answers ubus JSON-RPC and
// cgi-exec over HTTP from its data/ folder and from a uci state held in memory; Router.Ssh.cs is
// its SSH side.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json.Nodes;

namespace OpenWRTRouter;

public sealed partial class Router : IAsyncDisposable
{
    private const int StatusOk = 0, StatusMethodNotFound = 3, StatusNotFound = 4, StatusPermissionDenied = 6;

    /// <summary>
    /// In this stub, sessions last for the life of the process and never expire, although login
    /// announces a 300-second timeout. A real OpenWRT rpcd drops a session once its timeout passes
    /// without use.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _sessions = new();
    private readonly JsonObject _uci;
    private WebApplication? _http;

    public string DataFolder { get; } = Path.Combine(AppContext.BaseDirectory, "data");
    public string Username { get; }
    public string Password { get; }
    public CancellationToken Stopping => _http!.Lifetime.ApplicationStopping;

    private Router()
    {
        JsonNode login = ReadJson("login.json");
        Username = (string)login["username"]!;
        Password = (string)login["password"]!;
        _uci = ReadJson("uci.json").AsObject();
        LandingPageRoot = CopyOfLandingPages(DataFolder);
    }

    public static async Task<Router> StartAsync(IPAddress address)
    {
        var router = new Router();
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(options => options.Listen(address, 80));
        WebApplication http = builder.Build();
        http.MapPost("/ubus", router.UbusAsync);
        http.MapPost("/cgi-bin/cgi-exec", router.CgiExecAsync);
        await http.StartAsync();
        router._http = http;
        await router.StartSshAsync(address);
        return router;
    }

    public async ValueTask DisposeAsync()
    {
        if (_http != null)
            await _http.DisposeAsync();
        _ssh?.Dispose();
        Directory.Delete(LandingPageRoot, true);
    }

    private string ReadData(string name) => File.ReadAllText(Path.Combine(DataFolder, name));

    private JsonNode ReadJson(string name) => JsonNode.Parse(ReadData(name))!;

    /// <summary>
    /// JSON-RPC "call" with params [session, object, method, arguments].
    /// </summary>
    private async Task<IResult> UbusAsync(HttpRequest request)
    {
        JsonNode body = (await JsonNode.ParseAsync(request.Body))!;
        JsonArray call = body["params"]!.AsArray();
        string session = (string)call[0]!, service = (string)call[1]!, method = (string)call[2]!;
        JsonObject arguments = call[3] as JsonObject ?? new JsonObject();

        var reply = new JsonObject { ["jsonrpc"] = "2.0", ["id"] = body["id"]?.DeepClone() };
        if (service == "session" && method == "login")
            reply["result"] = Login(arguments);
        else if (!_sessions.ContainsKey(session))
            reply["error"] = new JsonObject { ["code"] = -32002, ["message"] = "Access denied" };
        else
            reply["result"] = Call(service, method, arguments);

        return Results.Text(reply.ToJsonString(), "application/json");
    }

    private JsonArray Login(JsonObject arguments)
    {
        if ((string?)arguments["username"] != Username || (string?)arguments["password"] != Password)
            return new JsonArray(StatusPermissionDenied);

        string session = Guid.NewGuid().ToString("N");
        _sessions[session] = Username;
        return new JsonArray(StatusOk, new JsonObject
        {
            ["ubus_rpc_session"] = session,
            ["timeout"] = 300,
            ["expires"] = 300,
            ["acls"] = new JsonObject { ["ubus"] = new JsonObject { ["*"] = new JsonArray("*") }, ["uci"] = new JsonObject { ["*"] = new JsonArray("read", "write") } },
            ["data"] = new JsonObject { ["username"] = Username }
        });
    }

    private JsonArray Call(string service, string method, JsonObject arguments)
    {
        lock (_uci)
        {
            // In this stub, system reboot only answers OK without restarting anything. Likewise,
            // uci set changes the in-memory state at once, and apply and confirm do nothing. A
            // real router reboots, and its uci set stages changes until they are committed and
            // applied.
            return (service, method) switch
            {
                ("system", "info") => new JsonArray(StatusOk, ReadJson("system-info.json")),
                ("system", "board") => new JsonArray(StatusOk, ReadJson("system-board.json")),
                ("system", "reboot") => new JsonArray(StatusOk),
                ("network.interface", "dump") => new JsonArray(StatusOk, ReadJson("network-interfaces.json")),
                ("luci-rpc", "getNetworkDevices") => new JsonArray(StatusOk, ReadJson("network-devices.json")),
                ("luci-rpc", "getWirelessDevices") => new JsonArray(StatusOk, WirelessDevices()),
                ("uci", "get") when _uci[(string?)arguments["config"] ?? ""] is JsonObject config =>
                    new JsonArray(StatusOk, new JsonObject { ["values"] = config.DeepClone() }),
                ("uci", "set") => UciSet(arguments),
                ("uci", "apply") or ("uci", "confirm") => new JsonArray(StatusOk),
                ("uci", _) => new JsonArray(StatusNotFound),
                _ => new JsonArray(StatusMethodNotFound)
            };
        }
    }

    private JsonArray UciSet(JsonObject arguments)
    {
        if (_uci[(string?)arguments["config"] ?? ""]?[(string?)arguments["section"] ?? ""] is not JsonObject section
            || arguments["values"] is not JsonObject values)
            return new JsonArray(StatusNotFound);

        foreach ((string option, JsonNode? value) in values)
            section[option] = value?.DeepClone();

        return new JsonArray(StatusOk);
    }

    /// <summary>
    /// Each wifi-device of the wireless config with the wifi-iface sections that name it.
    /// </summary>
    private JsonObject WirelessDevices()
    {
        var devices = new JsonObject();
        IEnumerable<JsonObject> sections = _uci["wireless"]!.AsObject().Select(s => s.Value!.AsObject());

        foreach (JsonObject radio in sections.Where(s => (string?)s[".type"] == "wifi-device"))
        {
            string name = (string)radio[".name"]!;
            var interfaces = new JsonArray();
            foreach (JsonObject iface in sections.Where(s => (string?)s[".type"] == "wifi-iface" && (string?)s["device"] == name))
                interfaces.Add(new JsonObject { ["section"] = iface[".name"]!.DeepClone(), ["config"] = Options(iface), ["vlans"] = new JsonArray(), ["stations"] = new JsonArray() });

            devices[name] = new JsonObject
            {
                ["up"] = true, ["pending"] = false, ["autostart"] = true, ["disabled"] = false, ["retry_setup_failed"] = false,
                ["config"] = Options(radio), ["interfaces"] = interfaces
            };
        }

        return devices;
    }

    private static JsonObject Options(JsonObject section) =>
        new(section.Where(option => !option.Key.StartsWith('.')).Select(option => KeyValuePair.Create(option.Key, option.Value?.DeepClone())));

    /// <summary>
    /// cgi-exec: runs the command for a known session; here the two log readers, from data/.
    /// </summary>
    private async Task<IResult> CgiExecAsync(HttpRequest request)
    {
        IFormCollection form = await request.ReadFormAsync();

        if (!_sessions.ContainsKey(form["sessionid"].ToString()))
            return Results.StatusCode(StatusCodes.Status403Forbidden);

        string? dataFile = form["command"].ToString() switch
        {
            "/sbin/logread -e ^" => "logread.txt",
            "/bin/dmesg -r" => "dmesg.txt",
            _ => null
        };

        return dataFile is null ? Results.Text("command not found\n", "text/plain", statusCode: StatusCodes.Status404NotFound)
            : Results.Text(ReadData(dataFile), "text/plain");
    }
}
