namespace Prireto.Integration.OpenWRT.Domain
{
	/// <summary>
	/// ServerName selects the credential rule; OperatorKey is only used by the EMANGO rule, and
	/// RegisteredUser lists the callers that own routers.
	/// </summary>
	public class OpenWRTServicesSettings
	{
		public string? ServerName { get; set; }
		public string OperatorKey { get; set; } = string.Empty;
		public List<OpenWRTRegisteredUser>? RegisteredUser { get; set; }
	}
}
