/*
 * Models nested modem JSON: modem, then signal, then one optional entry each for 5g, gsm and lte.
 * The three technology types add nothing to their shared base of error rate and RSSI.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class UbusModemResponse
{
	[JsonProperty("modem")]
	public UbusModemSignalResponse? Modem { get; set; }
}

public class UbusModemSignalResponse
{
	[JsonProperty("signal")]
	public UbusSignalResponse? Signal { get; set; }
}

public class UbusSignalResponse
{
	/// <summary>
	/// The underscore is needed because a C# identifier cannot start with a digit.
	/// </summary>
	[JsonProperty("5g")]
	public UbusModem5gResponse? _5G { get; set; }

	[JsonProperty("gsm")]
	public UbusModemGsmResponse? GSM { get; set; }

	[JsonProperty("lte")]
	public UbusModemLteResponse? LTE { get; set; }
}

public class UbusModem5gResponse : UbusModemBase;

public class UbusModemBase
{
	[JsonProperty("error-rate")]
	public string? ErrorRate { get; set; }

	/// <summary>
	/// RSSI starts empty, so it is null only when the JSON sends an explicit null.
	/// </summary>
	[JsonProperty("rssi")]
	public string RSSI { get; set; } = string.Empty;
}

public class UbusModemGsmResponse : UbusModemBase;

public class UbusModemLteResponse : UbusModemBase;
