using System.Net;
using System.Net.Sockets;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class AgentRequestTests
    {
        [Fact]
        public void OnDemandRequestIsRefusedWhenTheAgentIsNotRunning()
        {
            using (var taken = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
            {
                // Bound and not listening: nothing answers on the agent's port 5151.
                taken.Bind(new IPEndPoint(IPAddress.Loopback, 5151));

                var manager = new PosConfigurationManagerFactory().Create();
                IPosConfiguration configuration = manager.Create();
                configuration.Server = manager.CreateServer();
                configuration.Server.ServerType = "sql";
                configuration.Server.AgentIp = "127.0.0.1";
                var host = new Host(configuration, null, null, null, null, null);

                IRequestOnDemand request = new RequestOnDemandFactory().Create(host, configuration.Server.AgentIp);
                Assert.IsType<RequestOnDemandAgent>(request);
                Assert.False(request.Request());
                Assert.False(request.RequestSingle(5));
            }
        }
    }
}
