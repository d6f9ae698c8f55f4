/*
 * Models wireless status JSON. The radio wrapper holds one named radio, whose device object
 * carries state flags, a radio config and a list of interfaces, each with its own config, VLAN
 * list and station list. Constructors pre-create the nested objects and lists, so a key missing
 * from the JSON leaves them empty rather than null. Only the "radio0" key is mapped, and
 * Newtonsoft skips any other radio keys by default.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class UbusWirelessDevicesConfigResponse
{
	[JsonProperty("path")]
	public string? Path { get; set; }

	/// <summary>
	/// Channel is a string, so numeric and text values from the JSON are both accepted.
	/// </summary>
	[JsonProperty("channel")]
	public string? Channel { get; set; }

	[JsonProperty("band")]
	public string? Band { get; set; }

	[JsonProperty("htmode")]
	public string? Htmode { get; set; }

	/// <summary>
	/// CellDensity, Txpower and the antenna fields are non-nullable ints and read as 0 when absent.
	/// </summary>
	[JsonProperty("cell_density")]
	public int CellDensity { get; set; }

	[JsonProperty("txpower")]
	public int Txpower { get; set; }
	
	[JsonProperty("country")]
	public string? Country { get; set; }

	[JsonProperty("rxantenna")]
	public int Rxantenna { get; set; }

	[JsonProperty("txantenna")]
	public int Txantenna { get; set; }
}

public class UbusWirelessDevicesInterfaceConfigResponse
{
	/// <summary>
	/// Network starts as an empty list, so an absent "network" key leaves it empty, while an
	/// explicit JSON null still sets it to null.
	/// </summary>
	public UbusWirelessDevicesInterfaceConfigResponse() => Network = new List<string>();

	[JsonProperty("mode")]
	public string? Mode { get; set; }

	[JsonProperty("ssid")]
	public string? Ssid { get; set; }

	[JsonProperty("encryption")]
	public string? Encryption { get; set; }

	[JsonProperty("network")]
	public List<string> Network { get; set; }
}

public class UbusWirelessDevicesInterfaceResponse
{
	/// <summary>
	/// Pre-creating Config and both lists lets callers read into them without null checks when the
	/// JSON omits those keys.
	/// </summary>
	public UbusWirelessDevicesInterfaceResponse()
	{
		Config = new UbusWirelessDevicesInterfaceConfigResponse();
		Vlans = new List<string>();
		Stations = new List<string>();
	}

	[JsonProperty("section")]
	public string? Section { get; set; }

	[JsonProperty("config")]
	public UbusWirelessDevicesInterfaceConfigResponse Config { get; set; }

	[JsonProperty("vlans")]
	public List<string> Vlans { get; set; }

	[JsonProperty("stations")]
	public List<string> Stations { get; set; }
}

public class UbusWirelessRadioResponse
{
	[JsonProperty("radio0")]
	public UbusWirelessDevicesResponse? Radio0 { get; set; }
}

public class UbusWirelessDevicesResponse
{
	/// <summary>
	/// Pre-creating Config and Interfaces keeps them non-null unless the JSON sends an explicit
	/// null.
	/// </summary>
	public UbusWirelessDevicesResponse()
	{
		Config = new UbusWirelessDevicesConfigResponse();
		Interfaces = new List<UbusWirelessDevicesInterfaceResponse>();
	}

	[JsonProperty("up")]
	public bool Up { get; set; }

	[JsonProperty("pending")]
	public bool Pending { get; set; }

	[JsonProperty("autostart")]
	public bool Autostart { get; set; }

	[JsonProperty("disabled")]
	public bool Disabled { get; set; }

	[JsonProperty("retry_setup_failed")]
	public bool RetrySetupFailed { get; set; }

	[JsonProperty("config")]
	public UbusWirelessDevicesConfigResponse Config { get; set; }

	/// <summary>
	/// Declared nullable even though the constructor fills it, so it is null only when the JSON
	/// sets null.
	/// </summary>
	[JsonProperty("interfaces")]
	public List<UbusWirelessDevicesInterfaceResponse>? Interfaces { get; set; }
}
