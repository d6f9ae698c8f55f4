/*
 * Mirrors a network interface status dump. NetworkInterfaceResultResponse holds an id and a list
 * under the "interface" key, and each entry describes one interface with its addresses, routes,
 * DNS servers, DHCP data and errors. All classes are plain Newtonsoft objects with no logic.
 * Non-nullable ints and bools become 0 or false when a key is absent, so for them a missing value
 * cannot be told from a real zero.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class NetworkInterfaceDataResponse
{
	[JsonProperty("dhcpserver")]
	public string? Dhcpserver { get; set; }

	/// <summary>
	/// Leasetime is a non-nullable int and reads as 0 when the DHCP data omits it.
	/// </summary>
	[JsonProperty("leasetime")]
	public int Leasetime { get; set; }

	[JsonProperty("ntpserver")]
	public string? Ntpserver { get; set; }
}

public class NetworkInterfaceDetailsResponse
{
	[JsonProperty("interface")]
	public string? Interface { get; set; }

	/// <summary>
	/// These flags default to false when absent.
	/// </summary>
	[JsonProperty("up")]
	public bool Up { get; set; }

	[JsonProperty("pending")]
	public bool Pending { get; set; }

	[JsonProperty("available")]
	public bool Available { get; set; }

	[JsonProperty("autostart")]
	public bool Autostart { get; set; }

	[JsonProperty("dynamic")]
	public bool Dynamic { get; set; }

	[JsonProperty("uptime")]
	public int Uptime { get; set; }

	[JsonProperty("l3_device")]
	public string? L3Device { get; set; }

	[JsonProperty("proto")]
	public string? Proto { get; set; }

	[JsonProperty("device")]
	public string? Device { get; set; }

	/// <summary>
	/// Updated is a list of strings, so each entry is kept as raw text.
	/// </summary>
	[JsonProperty("updated")]
	public List<string>? Updated { get; set; }

	/// <summary>
	/// Metric and DnsMetric are nullable, unlike Uptime, so an absent metric stays null.
	/// </summary>
	[JsonProperty("metric")]
	public int? Metric { get; set; }

	[JsonProperty("dns_metric")]
	public int? DnsMetric { get; set; }

	[JsonProperty("delegation")]
	public bool Delegation { get; set; }

	[JsonProperty("ipv4-address")]
	public List<NetworkInterfaceIpv4AddressResponse>? Ipv4Address { get; set; }

	[JsonProperty("route")]
	public List<NetworkInterfaceRouteResponse>? Route { get; set; }

	[JsonProperty("dns-server")]
	public List<string>? DnsServer { get; set; }

	[JsonProperty("data")]
	public NetworkInterfaceDataResponse? Data { get; set; }

	/// <summary>
	/// Codes are strings, so numeric codes are read as text.
	/// </summary>
	[JsonProperty("errors")]
	public List<NetworkInterfaceErrorResponse>? Errors { get; set; }

	[JsonProperty("ipv6-prefix-assignment")]
	public List<NetworkInterfaceIpv6PrefixAssignmentResponse>? Ipv6PrefixAssignment { get; set; }
}

public class NetworkInterfaceErrorResponse
{
	[JsonProperty("subsystem")]
	public string? Subsystem { get; set; }

	[JsonProperty("code")]
	public string? Code { get; set; }
}

public class NetworkInterfaceIpv4AddressResponse
{
	[JsonProperty("address")]
	public string? Address { get; set; }

	[JsonProperty("mask")]
	public int Mask { get; set; }
}

public class NetworkInterfaceIpv6PrefixAssignmentResponse
{
	[JsonProperty("address")]
	public string? Address { get; set; }

	/// <summary>
	/// This mask is nullable, unlike the IPv4 and route masks, so an absent mask stays null instead
	/// of 0.
	/// </summary>
	[JsonProperty("mask")]
	public int? Mask { get; set; }

	[JsonProperty("local-address")]
	public NetworkInterfaceLocalAddressResponse? LocalAddress { get; set; }
}

public class NetworkInterfaceLocalAddressResponse
{
	[JsonProperty("address")]
	public string? Address { get; set; }

	[JsonProperty("mask")]
	public int? Mask { get; set; }
}

public class NetworkInterfaceResultResponse
{
	[JsonProperty("id")]
	public int? Id { get; set; }

	/// <summary>
	/// The property name is plural, but the JSON key is the singular "interface".
	/// </summary>
	[JsonProperty("interface")]
	public List<NetworkInterfaceDetailsResponse>? Interfaces { get; set; }
}

public class NetworkInterfaceRouteResponse
{
	[JsonProperty("target")]
	public string? Target { get; set; }

	/// <summary>
	/// A non-nullable int, so a route without a mask reads as 0.
	/// </summary>
	[JsonProperty("mask")]
	public int Mask { get; set; }

	[JsonProperty("nexthop")]
	public string? Nexthop { get; set; }

	[JsonProperty("source")]
	public string? Source { get; set; }
}
