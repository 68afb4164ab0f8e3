using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Albeno.Tests.Support;
using MITAVEL;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.Mitavel
{
    public class ScoListenerTests
    {
        private const string ItemSold = "<message name=\"ItemSold\" msgid=\"B1\"><fields><field name=\"UPC\">8600001</field></fields></message>";

        private static ScoListener StartListener(int port, out EpOnMessageNcrCommuniqueEventArgs[] received, out ManualResetEventSlim message, out ManualResetEventSlim lost)
        {
            var listener = new ScoListener(port, "127.0.0.1");
            var box = new EpOnMessageNcrCommuniqueEventArgs[1];
            var gotMessage = new ManualResetEventSlim();
            var gotLost = new ManualResetEventSlim();
            listener.EpOnMessageNcrCommunique += (s, e) => { box[0] = e; gotMessage.Set(); };
            listener.EpOnMessageNcr_OnLostConnectionRestartPos += (s, e) => gotLost.Set();
            Assert.True(listener.OnStart());
            Assert.Equal(ScoUtilListenerStreamStatus.Running, listener.scoUtilListenerStreamStatus);
            received = box; message = gotMessage; lost = gotLost;
            return listener;
        }

        private static NcrLane Connect(int port, bool raw)
        {
            for (int i = 0; ; i++)
            {
                try { return new NcrLane("127.0.0.1", port, raw); }
                catch (SocketException) when (i < 50) { Thread.Sleep(100); }
            }
        }

        [Fact]
        public void FramedMessageIsParsedAndB2ReplyReachesTheLaneAndDropIsReported()
        {
            int port = Ports.Free();
            var listener = StartListener(port, out var received, out var message, out var lost);
            using (var lane = Connect(port, false))
            {
                lane.Send(ItemSold);
                Assert.True(message.Wait(5000));
                var parser = new NcrXmlParser(received[0].MessageCommunique);
                Assert.True(parser.isMessage("ItemSold"));
                Assert.Equal("8600001", parser.GetFieldData("UPC", ""));
                Assert.StartsWith("length-prefixed", listener.FramingInfo);

                var reply = Encoding.UTF8.GetBytes(NcrMessages.PosStateB2("inactive").GetXML());
                var length = System.BitConverter.GetBytes(reply.Length);
                System.Array.Reverse(length);
                var frame = NcrMessages.Combine(length, reply);
                received[0].ScoUtilListenerStream.NetworkStreamer.Write(frame, 0, frame.Length);
                var answer = new NcrXmlParser(lane.Receive());
                Assert.True(answer.isMessage("PosState"));
                Assert.Equal("inactive", answer.GetFieldData("State", ""));
            }
            Assert.True(lost.Wait(5000));
        }

        [Fact]
        public void RawXmlMessageIsParsed()
        {
            int port = Ports.Free();
            var listener = StartListener(port, out var received, out var message, out _);
            using (var lane = Connect(port, true))
            {
                lane.Send(ItemSold);
                Assert.True(message.Wait(5000));
                Assert.Equal(ItemSold, received[0].MessageCommunique);
                Assert.StartsWith("raw", listener.FramingInfo);
            }
        }
    }
}
