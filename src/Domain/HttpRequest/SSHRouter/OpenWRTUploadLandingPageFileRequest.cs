/*
 * Carries one landing-page upload: the caller identity, the router address, the destination path,
 * and the file as an ASP.NET Core IFormFile bound from a form post.
 */
using Microsoft.AspNetCore.Http;
using System.Text.Json.Serialization;

namespace Prireto.Integration.OpenWRT.Domain.HttpRequest.SSHRouter
{
	public class OpenWRTUploadLandingPageFileRequest
	{
		[JsonPropertyName("xAuthUser")]
		public string XAuthUser {  get; set; }
		[JsonPropertyName("ipAddress")]
		public string IpAddress { get; set; }
		[JsonPropertyName("destinationFilePath")]
		public string DestinationFilePath { get; set; }
		[JsonPropertyName("file")]
		public IFormFile File { get; set; }
	}
}
