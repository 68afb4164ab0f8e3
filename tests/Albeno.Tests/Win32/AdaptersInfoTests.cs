using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Xunit;

namespace Albeno.Tests.Win32
{
    public class AdaptersInfoTests
    {
        // Declared as Albeno.Pos.Hosts.AdapterCollection declares it (that class is not in the build yet).
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        private static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref long pBufOutLen);

        [Fact]
        public void AdaptersInfoListsThisMachinesAdaptersInTheLayoutTheTillReads()
        {
            long length = 0;
            Assert.Equal(111, GetAdaptersInfo(IntPtr.Zero, ref length)); // ERROR_BUFFER_OVERFLOW gives the size
            IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(length));
            try
            {
                Assert.Equal(0, GetAdaptersInfo(buffer, ref length));
                // Offsets of AdapterName, AddressLength, Address, Type and IpAddressList.IpAddress
                // in the IP_ADAPTER_INFO that AdapterCollection marshals (64-bit).
                var adapters = new Dictionary<string, (string Mac, uint Type, string Ip)>();
                for (IntPtr e = buffer; e != IntPtr.Zero; e = Marshal.ReadIntPtr(e))
                {
                    var mac = new byte[Marshal.ReadInt32(e, 404)];
                    Marshal.Copy(e + 408, mac, 0, mac.Length);
                    adapters[Marshal.PtrToStringAnsi(e + 12)] = (BitConverter.ToString(mac), (uint)Marshal.ReadInt32(e, 420), Marshal.PtrToStringAnsi(e + 448));
                }
                Assert.Equal("127.0.0.1", adapters["lo"].Ip);
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                {
                    Assert.Equal(6u, adapters[ni.Name].Type);
                    Assert.Equal(BitConverter.ToString(ni.GetPhysicalAddress().GetAddressBytes()), adapters[ni.Name].Mac);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
