/*
 * Sends a 16-byte message over TCP to the host address configured in the user's sector, on port
 * 5156. It returns a string-table index: okMsg once the send succeeds, nokMsg if any step throws.
 * The constructor switches both indexes to a second pair when _gratis is false.
 */
using System.Net;
using System.Net.Sockets;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    internal class GratisService : IGratisService
    {
        private Host host;
        private readonly int okMsg = 209;
        private readonly int nokMsg = 210;

        internal GratisService(Host _host, bool _gratis)
        {
            this.host = _host;

            if (!_gratis)
            {
                this.okMsg = 942;
                this.nokMsg = 943;
            }
        }

        public int GratisShow()
        {
            try
            {
                // Bytes 0, 1 and the last byte are fixed markers. Bytes 2 to 5 hold the POS
                // number, most significant byte first, and the rest stay zero. For example,
                // PosNumber 258 gives bytes 2 to 5 as 0, 0, 1, 2.
                byte[] data = new byte[16];

                data[0] = 3;
                data[1] = 1;

                data[2] = (byte)(this.host.PosNumber >> 24);
                data[3] = (byte)(this.host.PosNumber >> 16);
                data[4] = (byte)(this.host.PosNumber >> 8);
                data[5] = (byte)this.host.PosNumber;

                data[data.Length - 1] = 5;

                // IPAddress.Parse throws on a malformed or missing address, which ends in nokMsg.
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(this.host.User.Point.Sector.GratisHost), 5156);

                Socket scoket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // Only the send timeout is set, at 5000 ms; Connect runs with the default timeout.
                scoket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 5000);
                scoket.Connect(endPoint);
                scoket.Send(data, 0, data.Length, SocketFlags.None);
                // A failing shutdown is ignored, so the close and the ok result still follow.
                try
                {
                    scoket.Shutdown(SocketShutdown.Both);
                }
                catch { }
                scoket.Close();

                return this.okMsg;
            }
            catch { }

            return this.nokMsg;
        }
    }
}
