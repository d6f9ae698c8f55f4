namespace Prireto.Integration.OpenWRT.Domain
{
	/// <summary>
	/// The login pair used for both the ubus session and the SSH connection of a router.
	/// </summary>
	public class AuthCredentials
	{
		public string? Username { get; set; }
		public string? Password { get; set; }
	}
}
