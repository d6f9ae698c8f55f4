/*
 * Runs shell commands and scp transfers on a router through SSH.NET, opening a new connection for
 * each call with the login the password manager gives for the caller. The host-based ExecuteAsync
 * connects and hands the open client to the client-based overload, which turns the exit status
 * into success or error. DownloadAsync and UploadAsync connect through ConnectScpAsync. No
 * exception leaves a public method: each one is logged and returned as an error Response named
 * after the method.
 */
using Microsoft.Extensions.Logging;
using Prireto.Common.Core;
using Prireto.Integration.OpenWRT.Domain;
using Prireto.Integration.OpenWRT.Interfaces;
using Renci.SshNet;

namespace Prireto.Integration.OpenWRT.Services;

/// <summary>
/// Runs commands and copies files (scp) on the router over SSH, port 22, with the caller's
/// credentials from the password manager.
/// </summary>
public class OpenWRTSSHServiceClient : IOpenWRTSSHServiceClient
{
    /// <summary>
    /// Used as the connect timeout of every SshClient and ScpClient this class opens.
    /// </summary>
    private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(Constants.OpenWRT.DEFAULT_TIMEOUT);

    private readonly ILogger<OpenWRTSSHServiceClient> _logger;
    private readonly IOpenWRTPasswordManagerServices _passwordManagerServices;

    public OpenWRTSSHServiceClient(ILoggerFactory loggerFactory, IOpenWRTPasswordManagerServices passwordManagerServices)
    {
        _logger = loggerFactory.CreateLogger<OpenWRTSSHServiceClient>();
        _passwordManagerServices = passwordManagerServices;
    }

    public AuthCredentials GetCredentials(string xAuthUser)
    {
        return _passwordManagerServices.GetCredentials(xAuthUser);
    }

    public async Task<Response<string>> ExecuteAsync(string host, string xAuthUser, string command)
    {
        try
        {
            AuthCredentials credentials = GetCredentials(xAuthUser);
            using var client = new SshClient(host, credentials.Username, credentials.Password);
            client.ConnectionInfo.Timeout = ConnectionTimeout;
            await client.ConnectAsync(CancellationToken.None);

            // Awaited inside the using scope, so the connection stays open until the command ends
            // and is disposed right after.
            return await ExecuteAsync(client, command);
        }
        catch (Exception e)
        {
            // The inner overload catches its own errors, so this catch mostly sees credential,
            // host and connect failures.
            _logger.LogError(e, "ExecuteAsync -> Error [{errorMessage}]", e.Message);
            return Response<string>.Error(e.Message, nameof(ExecuteAsync));
        }
    }

    /// <summary>
    /// A command that exits non-zero is an error, with its error output (else its output) as the
    /// message.
    /// </summary>
    public async Task<Response<string>> ExecuteAsync(SshClient client, string command)
    {
        try
        {
            using SshCommand sshCommand = client.CreateCommand(command);
            await sshCommand.ExecuteAsync();

            if (sshCommand.ExitStatus != 0)
            {
                string message = !string.IsNullOrWhiteSpace(sshCommand.Error) ? sshCommand.Error : sshCommand.Result;
                // For example, exit status 1 with error text "no such modem\n" gives "no such
                // modem". If both outputs are blank, it gives "Exit status 1".
                return Response<string>.Error(string.IsNullOrWhiteSpace(message) ? $"Exit status {sshCommand.ExitStatus}" : message.Trim(), nameof(ExecuteAsync));
            }

            // On success the standard output is returned untrimmed, trailing newline included.
            return Response<string>.Success(sshCommand.Result, string.Empty, nameof(ExecuteAsync));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "ExecuteAsync -> Error [{errorMessage}]", e.Message);
            return Response<string>.Error(e.Message, nameof(ExecuteAsync));
        }
    }

    public async Task<Response<byte[]>> DownloadAsync(string host, string xAuthUser, string filePath)
    {
        try
        {
            using ScpClient client = await ConnectScpAsync(host, xAuthUser);
            // The whole remote file is buffered in memory before it is returned.
            using var content = new MemoryStream();
            // The scp calls are synchronous, so they run on the thread pool to keep the caller's
            // await from blocking a thread.
            await Task.Run(() => client.Download(filePath, content));

            return Response<byte[]>.Success(content.ToArray(), string.Empty, nameof(DownloadAsync));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "DownloadAsync -> Error [{errorMessage}]", e.Message);
            return Response<byte[]>.Error(e.Message, nameof(DownloadAsync));
        }
    }

    /// <summary>
    /// The argument order here is xAuthUser then host, while DownloadAsync and ExecuteAsync take
    /// host then xAuthUser; each caller must match its own order.
    /// </summary>
    public async Task<Response<bool>> UploadAsync(string xAuthUser, string host, string localFilePath, string remoteFilePath)
    {
        try
        {
            using ScpClient client = await ConnectScpAsync(host, xAuthUser);
            await Task.Run(() => client.Upload(new FileInfo(localFilePath), remoteFilePath));

            return Response<bool>.Success(true, string.Empty, nameof(UploadAsync));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "UploadAsync -> Error [{errorMessage}]", e.Message);
            return Response<bool>.Error(e.Message, nameof(UploadAsync));
        }
    }

    /// <summary>
    /// Remote paths are sent in single quotes, as the landing-page listing quotes them.
    /// </summary>
    private async Task<ScpClient> ConnectScpAsync(string host, string xAuthUser)
    {
        // The connected client is handed to the caller, which owns and disposes it; both callers
        // do so with using.
        AuthCredentials credentials = GetCredentials(xAuthUser);
        var client = new ScpClient(host, credentials.Username, credentials.Password, RemotePathTransformation.ShellQuote);
        client.ConnectionInfo.Timeout = ConnectionTimeout;
        await client.ConnectAsync(CancellationToken.None);
        return client;
    }
}
