using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse.CGI.CGIModem;

/// <summary>
/// The reply of "mmcli -m N -J": the "modem" object with its "generic" block.
/// </summary>
public class CGIModemDataResponse
{
	[JsonProperty("modem")]
	public CGIModemResponse? Modem { get; set; }

	/// <summary>
	/// Maps the access technologies and the signal quality (in percent); a missing block gives
	/// null fields, never an exception.
	/// </summary>
	public CGIModemDetailsResponse GetResultData() => new()
	{
		SignalStrength = Modem?.Generic?.SignalQuality?.Value is string quality ? quality + "%" : null,
		NetworkRegistration = new CGIModemNetworkRegistrationResponse
		{
			AccessTechnologies = Modem?.Generic?.AccessTechnologies is List<string> technologies ? string.Join(", ", technologies) : null
		}
	};
}

public class CGIModemResponse
{
	[JsonProperty("generic")]
	public CGIModemGenericResponse? Generic { get; set; }
}

public class CGIModemGenericResponse
{
	[JsonProperty("access-technologies")]
	public List<string>? AccessTechnologies { get; set; }

	[JsonProperty("signal-quality")]
	public CGIModemSignalQualityResponse? SignalQuality { get; set; }
}

public class CGIModemSignalQualityResponse
{
	[JsonProperty("value")]
	public string? Value { get; set; }
}
