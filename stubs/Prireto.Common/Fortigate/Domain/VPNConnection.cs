// Stand-in replacement of the maker's Prireto.Integration.Fortigate library (not served by any
// registry): only the members that src/ calls.
namespace Prireto.Integration.Fortigate.Domain
{
    /// <summary>
    /// One VPN connection on the firewall, named by the caller (XAuth user) that opened it.
    /// </summary>
    public class VPNConnection
    {
        public string? XAuthUser { get; set; }
    }
}
