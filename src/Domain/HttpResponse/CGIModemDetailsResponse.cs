using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

/// <summary>
/// Modem summary built from the mmcli replies: signal, registration, SIM and the seconds the
/// reads took.
/// </summary>
public class CGIModemDetailsResponse
{
	[JsonProperty("signalStrength")]
	public string? SignalStrength { get; set; }

	[JsonProperty("networkRegistration")]
	public CGIModemNetworkRegistrationResponse? NetworkRegistration { get; set; }

	[JsonProperty("sim")]
	public CGIModemSIMDetailsResponse? SIM { get; set; }

	[JsonProperty("elapsed")]
	public string? Elpased { get; set; }
}

public class CGIModemNetworkRegistrationResponse
{
	/// <summary>
	/// The technologies the modem is on, joined with ", ", for example "lte".
	/// </summary>
	[JsonProperty("accessTechnologies")]
	public string? AccessTechnologies { get; set; }
}

public class CGIModemSIMDetailsResponse
{
	[JsonProperty("operatorName")]
	public string? OperatorName { get; set; }

	[JsonProperty("active")]
	public string? Active { get; set; }

	[JsonProperty("imsi")]
	public string? IMSI { get; set; }

	[JsonProperty("iccid")]
	public string? ICCID { get; set; }
}
