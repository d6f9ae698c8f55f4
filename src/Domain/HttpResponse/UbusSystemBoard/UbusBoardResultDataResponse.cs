/*
 * Holds system board details read by Newtonsoft, with release fields in a nested class. Snake_case
 * keys such as board_name map to PascalCase properties.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse.UbusSystemBoard;

public class UbusBoardResultDataResponse
{
	[JsonProperty("kernel")]
	public string? Kernel { get; set; }

	[JsonProperty("hostname")]
	public string? Hostname { get; set; }

	/// <summary>
	/// Inside this class, the property named System hides the System namespace, so code added here
	/// must write global::System to reach it.
	/// </summary>
	[JsonProperty("system")]
	public string? System { get; set; }

	[JsonProperty("model")]
	public string? Model { get; set; }

	[JsonProperty("board_name")]
	public string? BoardName { get; set; }

	[JsonProperty("rootfs_type")]
	public string? RootFsType { get; set; }

	[JsonProperty("release")]
	public ReleaseInfo? Release { get; set; }

	/// <summary>
	/// This class is nested, so code outside must call it UbusBoardResultDataResponse.ReleaseInfo.
	/// </summary>
	public class ReleaseInfo
	{
		[JsonProperty("distribution")]
		public string? Distribution { get; set; }

		[JsonProperty("version")]
		public string? Version { get; set; }

		[JsonProperty("revision")]
		public string? Revision { get; set; }

		[JsonProperty("target")]
		public string? Target { get; set; }

		[JsonProperty("description")]
		public string? Description { get; set; }
	}
}
