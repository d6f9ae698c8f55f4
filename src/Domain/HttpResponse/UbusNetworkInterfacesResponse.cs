/*
 * Per-interface traffic summary read by Newtonsoft. Uptime is int while the byte-style counters
 * are long, and the "PhysicalInterface" key is capitalised unlike the rest.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class UbusNetworkInterfacesResponse
{
	[JsonProperty("PhysicalInterface")]
	public string? PhysicalInterface { get; set; }

	[JsonProperty("name")]
	public string? Name { get; set; }

	/// <summary>
	/// Online is a string, not a bool.
	/// </summary>
	[JsonProperty("online")]
	public string? Online { get; set; }

	[JsonProperty("uptime")]
	public int? Uptime { get; set; }

	[JsonProperty("download")]
	public long? Download { get; set; }

	[JsonProperty("upload")]
	public long? Upload { get; set; }

	[JsonProperty("total")]
	public long? Total { get; set; }
}
