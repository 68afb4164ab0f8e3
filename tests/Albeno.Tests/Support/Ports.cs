using System.Net;
using System.Net.Sockets;

namespace Albeno.Tests.Support
{
    internal static class Ports
    {
        /// <summary>A loopback TCP port that nothing listens on now.</summary>
        internal static int Free()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
