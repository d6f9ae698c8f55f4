// Stand-in for an OpenWRT router (a device, not rebuilt here). Usage: OpenWRTRouter ADDRESS, with a
// loopback address such as 127.0.0.2; it serves HTTP on ADDRESS:80 and SSH on ADDRESS:22 until it is stopped.
using System.Net;
using OpenWRTRouter;

if (args.Length != 1 || !IPAddress.TryParse(args[0], out IPAddress? address) || !IPAddress.IsLoopback(address))
{
    Console.Error.WriteLine("usage: OpenWRTRouter LOOPBACK_ADDRESS   (for example 127.0.0.2)");
    return 2;
}

await using Router router = await Router.StartAsync(address);
Console.WriteLine($"OpenWRT router stand-in on {address}: HTTP port 80, SSH port 22, login {router.Username}. Ctrl+C stops it.");

// The web host's console lifetime turns Ctrl+C and SIGTERM into its stopping token.
var stopped = new TaskCompletionSource();
router.Stopping.Register(() => stopped.TrySetResult());
await stopped.Task;
return 0;
