// Stand-in for the Fortigate firewall, a device that is not rebuilt here: it reads the VPN
// connections from a JSON file (an array of {"XAuthUser": ".."}) instead of asking the firewall.
using Prireto.Common.Core;
using Prireto.Common.Core.Utils;
using Prireto.Integration.Fortigate.Domain;
using Prireto.Integration.Fortigate.Interfaces;

namespace Prireto.Integration.Fortigate.Services
{
    public class FortigateServices : IFortigateServices
    {
        private readonly string _connectionsFilePath;

        public FortigateServices(string connectionsFilePath)
        {
            _connectionsFilePath = connectionsFilePath;
        }

        public Response<IList<VPNConnection>> LoadConnectionInfo()
        {
            try
            {
                List<VPNConnection>? connections = MTJsonConvert.DeserializeObject<List<VPNConnection>>(File.ReadAllText(_connectionsFilePath));
                return Response<IList<VPNConnection>>.Success(connections, string.Empty, nameof(LoadConnectionInfo));
            }
            catch (Exception e)
            {
                return Response<IList<VPNConnection>>.Error(e.Message, nameof(LoadConnectionInfo));
            }
        }
    }
}
