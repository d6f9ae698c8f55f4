/*
 * Holds one section's upload and download rates as strings, mapped by System.Text.Json attribute
 * names rather than by Newtonsoft.
 */
using System.Text.Json.Serialization;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class CGIModemWifiBandwithResponse
{
	[JsonPropertyName("sectionName")]
	public string? SectionName { get; set; }

	[JsonPropertyName("uploadRate")]
	public string? UploadRate { get; set; }

	[JsonPropertyName("downloadRate")]
	public string? DownloadRate { get; set; }
}
