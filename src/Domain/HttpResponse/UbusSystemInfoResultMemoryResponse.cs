/*
 * Models a system information result: local time, uptime, a load list, memory counters, and three
 * disk-space blocks (root, tmp, swap) that share one type.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class UbusInfoDiskSpaceResponse
{
	/// <summary>
	/// Disk figures are int while memory figures are long. A disk value above 2,147,483,647 makes
	/// Newtonsoft fail the conversion.
	/// </summary>
	[JsonProperty("total")]
	public int Total { get; set; }

	[JsonProperty("free")]
	public int Free { get; set; }

	[JsonProperty("used")]
	public int Used { get; set; }

	[JsonProperty("avail")]
	public int Avail { get; set; }
}

public class UbusInfoMemoryResponse
{
	/// <summary>
	/// Memory counters are non-nullable longs, so any counter missing from the JSON reads as 0.
	/// </summary>
	[JsonProperty("total")]
	public long Total { get; set; }

	[JsonProperty("free")]
	public long Free { get; set; }

	[JsonProperty("shared")]
	public long Shared { get; set; }

	[JsonProperty("buffered")]
	public long Buffered { get; set; }

	[JsonProperty("available")]
	public long Available { get; set; }

	[JsonProperty("cached")]
	public long Cached { get; set; }
}

public class UbusInfoResultDataResponse
{
	/// <summary>
	/// LocalTime is a long and is not converted to a DateTime here.
	/// </summary>
	[JsonProperty("localtime")]
	public long LocalTime { get; set; }

	[JsonProperty("uptime")]
	public int Uptime { get; set; }

	/// <summary>
	/// Load values must be whole numbers to fit int.
	/// </summary>
	[JsonProperty("load")]
	public List<int>? Load { get; set; }

	[JsonProperty("memory")]
	public UbusInfoMemoryResponse? Memory { get; set; }

	/// <summary>
	/// Null when the JSON has no such block, because these are not pre-created.
	/// </summary>
	[JsonProperty("root")]
	public UbusInfoDiskSpaceResponse? Root { get; set; }

	[JsonProperty("tmp")]
	public UbusInfoDiskSpaceResponse? Tmp { get; set; }

	[JsonProperty("swap")]
	public UbusInfoDiskSpaceResponse? Swap { get; set; }
}
