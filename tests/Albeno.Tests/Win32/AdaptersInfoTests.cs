using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using Albeno.Pos.Hosts;
using Xunit;

namespace Albeno.Tests.Win32
{
    /// <summary>
    /// 027's AdapterCollection.Get (the adapters the till's start registers with its server), through GetAdaptersInfo of stubs/Win32.
    /// </summary>
    public class AdaptersInfoTests
    {
        private static IEnumerable<NetworkInterface> Ethernet()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
        }

        private static bool Ip(string arguments)
        {
            var ip = Process.Start(new ProcessStartInfo("ip", arguments) { UseShellExecute = false });
            ip.WaitForExit();
            return ip.ExitCode == 0;
        }

        [Fact]
        public void GetListsThisMachinesEthernetAdaptersWithTheirHardwareAddresses()
        {
            // A run in a network namespace of its own has the loopback alone: a veth pair gives it two Ethernet adapters.
            bool made = !Ethernet().Any() && Ip("link add albeno0 type veth peer name albeno1");
            try
            {
                var expected = Ethernet().ToDictionary(n => n.Name, n => BitConverter.ToString(n.GetPhysicalAddress().GetAddressBytes()));
                Assert.NotEmpty(expected);

                var adapters = AdapterCollection.Get().Cast<Adapter>().ToDictionary(a => a.Name, a => a.Address);

                Assert.Equal(expected.OrderBy(e => e.Key), adapters.OrderBy(e => e.Key));
            }
            finally
            {
                if (made) Ip("link del albeno0");
            }
        }
    }
}
