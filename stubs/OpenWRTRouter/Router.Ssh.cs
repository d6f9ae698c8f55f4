// Stand-in for an OpenWRT router (a device, not rebuilt here): its SSH side on port 22, with
// password login and exec of the commands the library runs (mmcli, ndsctl, ls, scp), answered from
// data/ and from a copy of data/htdocs that stands for the landing-page folder.
using System.Diagnostics;
using System.Net;
using System.Security.Claims;
using System.Text;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Messages;
using Microsoft.DevTunnels.Ssh.Tcp;

namespace OpenWRTRouter;

public sealed partial class Router
{
    private const string LandingPageFolder = "/opt/mnp/webfas/htdocs";
    private static readonly byte[] Ack = { 0 };

    private SshServer? _ssh;

    /// <summary>
    /// A fresh copy of data/htdocs for this run, so that uploads leave the shipped data alone.
    /// </summary>
    public string LandingPageRoot { get; }

    private static string CopyOfLandingPages(string dataFolder)
    {
        string root = Directory.CreateTempSubdirectory("openwrt-router-htdocs").FullName;
        string source = Path.Combine(dataFolder, "htdocs");
        foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(root, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        return root;
    }

    private async Task StartSshAsync(IPAddress address)
    {
        var server = new SshServer(new SshSessionConfiguration(), new TraceSource(nameof(Router)))
        {
            Credentials = new SshServerCredentials(SshAlgorithms.PublicKey.ECDsaSha2Nistp384.GenerateKeyPair())
        };
        server.SessionAuthenticating += (_, e) =>
        {
            // Leaving the task unset refuses the login.
            if (e.AuthenticationType == SshAuthenticationType.ClientPassword && e.Username == Username && e.Password == Password)
                e.AuthenticationTask = Task.FromResult<ClaimsPrincipal?>(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, Username) }, "password")));
        };
        server.ChannelOpening += (_, e) =>
        {
            // The channel is wrapped at once: a channel that nobody reads blocks the session.
            var stream = new SshStream(e.Channel);
            e.Channel.Request += (_, request) =>
            {
                if (request.RequestType != ChannelRequestTypes.Command)
                    return;

                string command = request.Request.ConvertTo<CommandRequestMessage>().Command;
                request.IsAuthorized = true;
                request.ResponseContinuation = _ => RunAsync(stream, command);
            };
        };

        _ssh = server;
        Task accepting = server.AcceptSessionsAsync(22, address);
        if (accepting.IsCompleted)
            await accepting;
    }

    private async Task RunAsync(SshStream stream, string command)
    {
        uint exitStatus;
        try
        {
            exitStatus = await ExecuteAsync(stream, Words(command));
        }
        catch (Exception e)
        {
            exitStatus = await WriteAsync(stream, $"sh: {e.Message}\n", 2);
        }

        try
        {
            await stream.Channel.SendAsync(Microsoft.DevTunnels.Ssh.Buffer.Empty, CancellationToken.None);
            await stream.Channel.CloseAsync(exitStatus);
        }
        catch (Exception)
        {
            // The client closed the channel first.
        }
        stream.Dispose();
    }

    private async Task<uint> ExecuteAsync(SshStream stream, List<string> argv)
    {
        if (argv is ["/usr/bin/mmcli", "-m" or "-i", string index, ..])
        {
            // Only modem 0 (and its SIM 0) is there.
            string? dataFile = index != "0" ? null : (argv[1], string.Join(' ', argv.Skip(3))) switch
            {
                ("-m", "-J --output-json") => "mmcli-modem.json",
                ("-i", "-J --output-json") => "mmcli-sim.json",
                ("-m", "--signal-get --output-json") => "mmcli-signal.json",
                ("-m", "--signal-setup=10") => "mmcli-signal-setup.txt",
                _ => null
            };
            return dataFile is null ? await WriteAsync(stream, $"error: couldn't find modem or SIM '{index}'\n", 1)
                : await WriteAsync(stream, ReadData(dataFile), 0);
        }

        return argv switch
        {
            ["ndsctl", "status"] => await WriteAsync(stream, ReadData("ndsctl-status.txt"), 0),
            ["ls", "-p", string path] => await ListAsync(stream, path),
            ["scp", .., string path] when argv.Contains("-f") => await ScpSendAsync(stream, path),
            ["scp", .., string path] when argv.Contains("-t") => await ScpReceiveAsync(stream, path, argv.Contains("-d")),
            _ => await WriteAsync(stream, $"sh: {argv.FirstOrDefault()}: not found\n", 127)
        };
    }

    /// <summary>
    /// The local path of a path under the landing-page folder; null for any other path.
    /// </summary>
    private string? LocalPath(string remotePath)
    {
        if (!remotePath.StartsWith(LandingPageFolder) || remotePath.Length > LandingPageFolder.Length && remotePath[LandingPageFolder.Length] != '/')
            return null;

        string local = Path.GetFullPath(Path.Combine(LandingPageRoot, remotePath[LandingPageFolder.Length..].TrimStart('/')));
        return local == LandingPageRoot || local.StartsWith(LandingPageRoot + Path.DirectorySeparatorChar) ? local : null;
    }

    /// <summary>
    /// ls -p of a folder gives its entries' names, one a line, folders with a trailing '/'.
    /// </summary>
    private async Task<uint> ListAsync(SshStream stream, string path)
    {
        string? local = LocalPath(path);

        if (local != null && Directory.Exists(local))
            return await WriteAsync(stream, string.Concat(Directory.EnumerateFileSystemEntries(local)
                .Select(entry => Path.GetFileName(entry) + (Directory.Exists(entry) ? "/" : "") + "\n").Order(StringComparer.Ordinal)), 0);

        return await WriteAsync(stream, $"ls: {path}: No such file or directory\n", 1);
    }

    /// <summary>
    /// scp source (-f): wait for the client, send "C0644 size name", the bytes and a zero byte.
    /// </summary>
    private async Task<uint> ScpSendAsync(SshStream stream, string path)
    {
        string? local = LocalPath(path);
        if (local is null || !File.Exists(local))
            return await WriteAsync(stream, $"\x01scp: {path}: No such file or directory\n", 1);

        byte[] content = await File.ReadAllBytesAsync(local);
        await ReadAckAsync(stream);
        await WriteAsync(stream, $"C0644 {content.Length} {Path.GetFileName(local)}\n", 0);
        await ReadAckAsync(stream);
        await stream.WriteAsync(content);
        await stream.WriteAsync(Ack);
        await ReadAckAsync(stream);
        return 0;
    }

    /// <summary>
    /// scp sink (-t): one file, into the folder (-d, or a folder that exists) under the name of
    /// its "C0644 size name" line, else as the path itself; a "T" times line is acknowledged.
    /// </summary>
    private async Task<uint> ScpReceiveAsync(SshStream stream, string path, bool intoFolder)
    {
        string? local = LocalPath(path);
        intoFolder |= local != null && Directory.Exists(local);
        string? folder = intoFolder ? local : Path.GetDirectoryName(local);
        if (folder is null || !Directory.Exists(folder))
            return await WriteAsync(stream, $"\x01scp: {path}: No such file or directory\n", 1);

        await stream.WriteAsync(Ack);
        string line = await ReadLineAsync(stream);
        if (line.StartsWith('T'))
        {
            await stream.WriteAsync(Ack);
            line = await ReadLineAsync(stream);
        }

        string[] header = line.Split(' ', 3);
        if (header.Length != 3 || !header[0].StartsWith('C') || header[2].Contains('/') || header[2] == "..")
            return await WriteAsync(stream, $"\x01scp: protocol error: unexpected '{line}'\n", 1);

        await stream.WriteAsync(Ack);
        byte[] content = new byte[long.Parse(header[1]) + 1];
        await stream.ReadExactlyAsync(content);
        await File.WriteAllBytesAsync(intoFolder ? Path.Combine(folder, header[2]) : local!, content[..^1]);
        await stream.WriteAsync(Ack);
        return 0;
    }

    private static async Task ReadAckAsync(SshStream stream)
    {
        byte[] answer = new byte[1];
        await stream.ReadExactlyAsync(answer);
        if (answer[0] != 0)
            throw new IOException("scp: the client did not acknowledge");
    }

    private static async Task<string> ReadLineAsync(SshStream stream)
    {
        var line = new List<byte>();
        byte[] next = new byte[1];
        while (await stream.ReadAsync(next) == 1 && next[0] != '\n')
            line.Add(next[0]);
        return Encoding.UTF8.GetString(line.ToArray());
    }

    private static async Task<uint> WriteAsync(SshStream stream, string text, uint exitStatus)
    {
        await stream.WriteAsync(Encoding.UTF8.GetBytes(text));
        return exitStatus;
    }

    /// <summary>
    /// Splits a command line into words as a shell does for plain words, '...', "..." and \x.
    /// </summary>
    private static List<string> Words(string command)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool inWord = false;

        for (int i = 0; i < command.Length; i++)
        {
            char c = command[i];
            if (c == ' ')
            {
                if (inWord)
                    words.Add(word.ToString());
                word.Clear();
                inWord = false;
                continue;
            }

            inWord = true;
            if (c == '\'')
            {
                int end = command.IndexOf('\'', i + 1);
                if (end < 0)
                    throw new FormatException("unterminated quoted string");
                word.Append(command, i + 1, end - i - 1);
                i = end;
            }
            else if (c == '"')
            {
                for (i++; command[i] != '"'; i++)
                {
                    if (command[i] == '\\' && "\"\\$`".Contains(command[i + 1]))
                        i++;
                    word.Append(command[i]);
                }
            }
            else
            {
                word.Append(c == '\\' ? command[++i] : c);
            }
        }

        if (inWord)
            words.Add(word.ToString());
        return words;
    }
}
