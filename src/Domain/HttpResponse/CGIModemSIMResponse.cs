/*
 * Wraps one SIM entry: its "dbus-path" string and the nested properties object that GetResultData
 * reads from.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class CGIModemSIMResponse
{
	[JsonProperty("dbus-path")]
	public string? DbusPath { get; set; }

	[JsonProperty("properties")]
	public CGIModemSIMPropertiesResponse? Properties { get; set; }
}
