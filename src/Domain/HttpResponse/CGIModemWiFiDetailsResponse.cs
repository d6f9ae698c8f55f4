/*
 * Flat status object for a Wi-Fi gateway with no logic. Every property is nullable, so a missing
 * key leaves null. Unlike most response types here, it uses System.Text.Json attributes, so these
 * camelCase names apply only when System.Text.Json does the deserializing.
 */
using System.Text.Json.Serialization;

namespace Prireto.Integration.OpenWRT.Domain.HttpResponse;

public class CGIModemWiFiDetailsResponse
{
	[JsonPropertyName("version")]
	public string? Version { get; set; }

	[JsonPropertyName("uptime")]
	public string? Uptime { get; set; }

	[JsonPropertyName("gatewayName")]
	public string? GatewayName { get; set; }

	/// <summary>
	/// DebugLevel, MaxHtmlPageSize and the client counters are typed ints, so System.Text.Json
	/// needs JSON numbers for them.
	/// </summary>
	[JsonPropertyName("debugLevel")]
	public int? DebugLevel { get; set; }

	[JsonPropertyName("gatewayFqdn")]
	public string? GatewayFQDN { get; set; }

	[JsonPropertyName("managedInterface")]
	public string? ManagedInterface { get; set; }

	[JsonPropertyName("upstreamGatewayStatus")]
	public string? UpstreamGatewayStatus { get; set; }

	[JsonPropertyName("mhdServer")]
	public string? MHDServer { get; set; }

	[JsonPropertyName("maxHtmlPageSize")]
	public int? MaxHtmlPageSize { get; set; }

	/// <summary>
	/// A nullable bool, so null stays distinct from false.
	/// </summary>
	[JsonPropertyName("isPreemptiveAuthEnabled")]
	public bool? IsPreemptiveAuthEnabled { get; set; }

	[JsonPropertyName("binauthScript")]
	public string? BinauthScript { get; set; }

	[JsonPropertyName("preauthScript")]
	public string? PreauthScript { get; set; }

	[JsonPropertyName("fas")]
	public string? FAS { get; set; }

	/// <summary>
	/// Intervals, timeouts, rate limits and quotas are kept as strings, so any units or formatting
	/// pass through unparsed. With its default settings, System.Text.Json rejects a JSON number
	/// sent for a string property.
	/// </summary>
	[JsonPropertyName("clientCheckInterval")]
	public string? ClientCheckInterval { get; set; }

	[JsonPropertyName("rateCheckWindow")]
	public string? RateCheckWindow { get; set; }

	[JsonPropertyName("preauthenticatedClientIdleTimeout")]
	public string? PreauthenticatedClientIdleTimeout { get; set; }

	[JsonPropertyName("authenticatedClientIdleTimeout")]
	public string? AuthenticatedClientIdleTimeout { get; set; }

	[JsonPropertyName("downloadRateLimit")]
	public string? DownloadRateLimit { get; set; }

	[JsonPropertyName("uploadRateLimit")]
	public string? UploadRateLimit { get; set; }

	[JsonPropertyName("downloadQuota")]
	public string? DownloadQuota { get; set; }

	[JsonPropertyName("uploadQuota")]
	public string? UploadQuota { get; set; }

	/// <summary>
	/// The totals use long, so values above int's 2,147,483,647 still fit.
	/// </summary>
	[JsonPropertyName("totalDownload")]
	public long? TotalDownload { get; set; }

	[JsonPropertyName("totalUpload")]
	public long? TotalUpload { get; set; }

	[JsonPropertyName("clientAuthenticationsSinceStart")]
	public int? ClientAuthenticationsSinceStart { get; set; }

	[JsonPropertyName("currentClients")]
	public int? CurrentClients { get; set; }

	/// <summary>
	/// Trusted MAC addresses arrive as one string rather than a list, and any separator inside it
	/// is left for the caller to handle. The walled-garden fields are handled the same way.
	/// </summary>
	[JsonPropertyName("trustedMacAddresses")]
	public string? TrustedMacAddresses { get; set; }

	[JsonPropertyName("walledGardenFqdns")]
	public string? WalledGardenFQDNs { get; set; }

	[JsonPropertyName("walledGardenPorts")]
	public string? WalledGardenPorts { get; set; }

	/// <summary>
	/// Elapsed time is a string, so it is not converted to a TimeSpan.
	/// </summary>
	[JsonPropertyName("timeElapsed")]
	public string? TimeElapsed { get; set; }
}
