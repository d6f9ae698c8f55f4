/*
 * Holds the SIM property set that Newtonsoft reads from the "properties" object, using hyphenated
 * JSON names. Every value is a nullable string or string list, so an absent key stays null.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class CGIModemSIMPropertiesResponse
{
	/// <summary>
	/// Active is a string, not a bool, and GetResultData passes it on unparsed.
	/// </summary>
	[JsonProperty("active")]
	public string? Active { get; set; }

	[JsonProperty("eid")]
	public string? Eid { get; set; }

	[JsonProperty("emergency-numbers")]
	public List<string>? EmergencyNumbers { get; set; }

	[JsonProperty("esim-status")]
	public string? EsimStatus { get; set; }

	[JsonProperty("gid1")]
	public string? Gid1 { get; set; }

	[JsonProperty("gid2")]
	public string? Gid2 { get; set; }

	[JsonProperty("iccid")]
	public string? ICCID { get; set; }

	[JsonProperty("imsi")]
	public string? IMSI { get; set; }

	[JsonProperty("operator-code")]
	public string? OperatorCode { get; set; }

	[JsonProperty("operator-name")]
	public string? OperatorName { get; set; }

	[JsonProperty("removability")]
	public string? Removability { get; set; }

	/// <summary>
	/// Unlike its hyphenated neighbours, this key is camelCase in the JSON.
	/// </summary>
	[JsonProperty("simType")]
	public string? SimType { get; set; }
}
