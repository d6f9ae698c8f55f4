namespace Prireto.Integration.OpenWRT.Domain
{
	/// <summary>
	/// A caller (XAuthUser) and the router login that its routers take.
	/// </summary>
	public class OpenWRTRegisteredUser
	{
		public string? XAuthUser { get; set; }
		public string? Username { get; set; }
		public string? Password { get; set; }
	}
}
