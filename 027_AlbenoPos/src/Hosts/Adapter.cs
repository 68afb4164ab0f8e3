/*
 * Declares managed copies of the native IP Helper adapter records, plus a small Adapter holder for
 * address, name and description. The structs list the fields in native order, with inline strings
 * and the address array sized by SizeConst. This lets Marshal.PtrToStructure read an
 * IP_ADAPTER_INFO node and follow Next and the IP_ADDR_STRING lists.
 */
using System.Runtime.InteropServices;

namespace Albeno.Pos.Hosts
{
    struct IP_ADDRESS_STRING
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4 * 4)]
        public string Address;
    }

    struct IP_ADDR_STRING
    {
        public System.IntPtr Next;
        public IP_ADDRESS_STRING IpAddress;
        public IP_ADDRESS_STRING Mask;
        public int Context;
    }

    struct IP_ADAPTER_INFO
    {
        public System.IntPtr Next;
        public int ComboIndex;
        /// <summary>
        /// 260 is the 256-character name limit plus 4, and 128 + 4 does the same for the
        /// description. Changing either size shifts every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string AdapterName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128 + 4)]
        public string AdapterDescription;
        public uint AddressLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Address;
        public int Index;
        public uint Type;
        public uint DhcpEnabled;
        public System.IntPtr CurrentIpAddress;
        public IP_ADDR_STRING IpAddressList;
        public IP_ADDR_STRING GatewayList;
        public IP_ADDR_STRING DhcpServer;
        public bool HaveWins;
        public IP_ADDR_STRING PrimaryWinsServer;
        public IP_ADDR_STRING SecondaryWinsServer;
        public int LeaseObtained;
        public int LeaseExpires;
    }

    class Adapter
    {
        public string Address;
        public string Description;
        public string Name;

        public Adapter(string address, string name, string description)
        {
            this.Address = address;
            this.Description = description;
            this.Name = name;
        }
    }
}
