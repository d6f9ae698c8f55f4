/*
 * Two flat Newtonsoft objects that share no code: a detailed router snapshot with its network
 * interfaces and fetch timing, and a shorter report with overlapping metrics. The same figure can
 * have a different type in each; router uptime is int in the snapshot and long in the report. The
 * Online and Success flags are strings rather than bools.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class UbusRouterDetailResponse
{
	[JsonProperty("name")]
	public string? Name { get; set; }

	[JsonProperty("ipAddress")]
	public string? IPAddress { get; set; }

	[JsonProperty("port")]
	public int? Port { get; set; }

	[JsonProperty("version")]
	public string? Version { get; set; }

	[JsonProperty("online")]
	public string? Online { get; set; }

	[JsonProperty("ipStatus")]
	public string? IPStatus { get; set; }

	[JsonProperty("ping")]
	public string? Ping { get; set; }

	/// <summary>
	/// PingTime, like the report's PingRoundtripTime, is a nullable long.
	/// </summary>
	[JsonProperty("pingTime")]
	public long? PingTime { get; set; }

	[JsonProperty("ssid")]
	public string? SSID { get; set; }

	[JsonProperty("hiddenSsid")]
	public string? HiddenSSID { get; set; }

	[JsonProperty("download")]
	public long? Download { get; set; }

	[JsonProperty("upload")]
	public long? Upload { get; set; }

	[JsonProperty("totalTransfer")]
	public long? TotalTransfer { get; set; }

	[JsonProperty("routerUptime")]
	public int? RouterUptime { get; set; }

	[JsonProperty("activeWifiUser")]
	public int? ActiveWifiUser { get; set; }

	[JsonProperty("vpnUptime")]
	public int? VPNUptime { get; set; }

	[JsonProperty("signalLevel")]
	public string? SignalLevel { get; set; }

	[JsonProperty("networkType")]
	public string? NetworkType { get; set; }

	/// <summary>
	/// Both the key and the property are uppercase "ICCD", unlike the camelCase keys around them.
	/// </summary>
	[JsonProperty("ICCD")]
	public string? ICCD { get; set; }

	/// <summary>
	/// Newtonsoft turns date strings such as ISO 8601 into DateTime here.
	/// </summary>
	[JsonProperty("startFetchingTime")]
	public DateTime? StartFetchingTime { get; set; }

	[JsonProperty("endFetchingTime")]
	public DateTime? EndFetchingTime { get; set; }

	/// <summary>
	/// Expects a string in TimeSpan format such as "00:00:01.5". This class does not compute it
	/// from the start and end times.
	/// </summary>
	[JsonProperty("fetchingTime")]
	public TimeSpan? FetchingTime { get; set; }

	/// <summary>
	/// Reuses the per-interface traffic type, so each entry has the same fields as that summary.
	/// </summary>
	[JsonProperty("networkInterfaces")]
	public List<UbusNetworkInterfacesResponse>? NetworkInterfaces { get; set; }
}

public class UbusRouterReportResponse
{
	[JsonProperty("success")]
	public string? Success { get; set; }

	[JsonProperty("pingRoundtripTime")]
	public long? PingRoundtripTime { get; set; }

	[JsonProperty("activeUserCount")]
	public int? ActiveUserCount { get; set; }

	[JsonProperty("download")]
	public long? Download { get; set; }

	[JsonProperty("upload")]
	public long? Upload { get; set; }

	[JsonProperty("networkType")]
	public string? NetworkType { get; set; }

	[JsonProperty("signalLevel")]
	public string? SignalLevel { get; set; }

	/// <summary>
	/// These uptimes are long, whereas the detailed snapshot uses int for router and VPN uptime.
	/// </summary>
	[JsonProperty("routerUptime")]
	public long? RouterUptime { get; set; }

	[JsonProperty("vpnUptime")]
	public long? VpnUptime { get; set; }

	[JsonProperty("modemUptime")]
	public long? ModemUptime { get; set; }
}
