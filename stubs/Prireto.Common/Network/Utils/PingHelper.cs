// Stand-in replacement of the maker's Prireto.Common.Network library (not served by any registry):
// only the members that src/ calls, on System.Net.NetworkInformation.Ping.
using System.Net.NetworkInformation;
using Prireto.Common.Core;

namespace Prireto.Common.Network.Utils
{
    public class PingInfo
    {
        public bool Online { get; set; }

        /// <summary>
        /// Milliseconds of the echo's round trip; 0 when no reply came.
        /// </summary>
        public long RoundtripTime { get; set; }
    }

    public static class PingHelper
    {
        private const int TimeoutMilliseconds = 2000;

        /// <summary>
        /// Sends one ICMP echo. A host that does not answer gives a success with Online false; a
        /// host that cannot be pinged at all (empty, unknown) gives an error.
        /// </summary>
        public static Response<PingInfo> Execute(string? host)
        {
            try
            {
                using var ping = new Ping();
                PingReply reply = ping.Send(host!, TimeoutMilliseconds);
                bool online = reply.Status == IPStatus.Success;

                return Response<PingInfo>.Success(new PingInfo { Online = online, RoundtripTime = online ? reply.RoundtripTime : 0 },
                    reply.Status.ToString(), nameof(Execute));
            }
            catch (Exception e)
            {
                return Response<PingInfo>.Error(e.InnerException?.Message ?? e.Message, nameof(Execute));
            }
        }
    }
}
