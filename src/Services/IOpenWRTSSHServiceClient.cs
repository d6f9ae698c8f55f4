/*
 * Declares SSH access to a router: running commands, downloading a file as bytes and uploading a
 * local file.
 */
using Prireto.Common.Core;
using Prireto.Integration.OpenWRT.Constants;
using Microsoft.Extensions.Logging;
using Renci.SshNet;
using Renci.SshNet.Common;
using Prireto.Integration.OpenWRT.Interfaces;
using Prireto.Integration.OpenWRT.Domain;

namespace Prireto.Integration.OpenWRT.Services
{
	public interface IOpenWRTSSHServiceClient
	{
        Task<Response<string>> ExecuteAsync(string host, string xAuthUser, string command);

        Task<Response<byte[]>> DownloadAsync(string host, string xAuthUser, string filePath);

		/// <summary>
		/// Takes xAuthUser before host, the reverse of the other members that take a host, so
		/// positional callers must keep this order.
		/// </summary>
		Task<Response<bool>> UploadAsync(string xAuthUser, string host, string localFilePath, string remoteFilePath);

        /// <summary>
        /// Runs on a client the caller already holds, so several commands can share one connection.
        /// </summary>
        Task<Response<string>> ExecuteAsync(SshClient client, string command);
        AuthCredentials GetCredentials(string xAuthUser);
    }
}
