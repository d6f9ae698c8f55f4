// Stand-in replacement of the maker's Prireto.Integration.Fortigate library (not served by any
// registry): only the members that src/ calls.
using Prireto.Common.Core;
using Prireto.Integration.Fortigate.Domain;

namespace Prireto.Integration.Fortigate.Interfaces
{
    public interface IFortigateServices
    {
        Response<IList<VPNConnection>> LoadConnectionInfo();
    }
}
