/*
 * Reads JSON whose "sim" key holds SIM data and flattens four of its properties into a details
 * object.
 */
using Newtonsoft.Json;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse.CGI.CGIModem;

public class CGIModemSIMDataResponse
{
	[JsonProperty("sim")]
	public CGIModemSIMResponse? SIM { get; set; }

	/// <summary>
	/// Null-conditional access means a missing sim or properties object gives null fields, not an
	/// exception.
	/// </summary>
	public CGIModemSIMDetailsResponse GetResultData() => new()
	{
		OperatorName = SIM?.Properties?.OperatorName,
		Active = SIM?.Properties?.Active,
		IMSI = SIM?.Properties?.IMSI,
		ICCID = SIM?.Properties?.ICCID
	};
}
