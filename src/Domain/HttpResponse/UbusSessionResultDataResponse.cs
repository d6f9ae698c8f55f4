/*
 * Models a session login result: the session token string, timeout and expiry integers, per-scope
 * access maps and the session username.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class UbusSessionAclsResponse
{
	/// <summary>
	/// Each scope maps a name to a list of strings. A scope missing from the JSON leaves its
	/// dictionary null rather than empty.
	/// </summary>
	[JsonProperty("access-group")]
	public Dictionary<string, List<string>>? AccessGroup { get; set; }

	[JsonProperty("cgi-io")]
	public Dictionary<string, List<string>>? CgiIo { get; set; }

	[JsonProperty("file")]
	public Dictionary<string, List<string>>? File { get; set; }

	[JsonProperty("ubus")]
	public Dictionary<string, List<string>>? Ubus { get; set; }

	[JsonProperty("uci")]
	public Dictionary<string, List<string>>? Uci { get; set; }
}

public class UbusSessionDataResponse
{
	[JsonProperty("username")]
	public string? Username { get; set; }
}

public class UbusSessionResultDataResponse
{
	[JsonProperty("ubus_rpc_session")]
	public string? UbusRpcSession { get; set; }

	/// <summary>
	/// Timeout and Expires are non-nullable ints, so a missing value reads as 0 and cannot be told
	/// from a real 0.
	/// </summary>
	[JsonProperty("timeout")]
	public int Timeout { get; set; }

	[JsonProperty("expires")]
	public int Expires { get; set; }

	[JsonProperty("acls")]
	public UbusSessionAclsResponse? Acls { get; set; }

	[JsonProperty("data")]
	public UbusSessionDataResponse? Data { get; set; }
}
