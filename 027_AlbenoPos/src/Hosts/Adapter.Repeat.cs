/*
 * Lists the machine's Ethernet adapters with their hardware addresses by calling the Windows IP
 * Helper function GetAdaptersInfo. Get allocates an unmanaged buffer and grows it once if the API
 * reports it too small. It then walks the native linked list of IP_ADAPTER_INFO records through
 * their Next pointers, copying each record into a managed struct. Only Ethernet entries become
 * Adapter objects. The private structs mirror the native layout, so field order and fixed sizes
 * must match it for PtrToStructure to read the right bytes.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Albeno.Pos.Hosts
{
    internal class Adapter
    {
        #region Fields (3) 

        public string Address;
        public string Description;
        public string Name;

        #endregion Fields 

        #region Constructors (1) 

        public Adapter(string address, string name, string description)
        {
            Address = address;
            Description = description;
            Name = name;
        }

        #endregion Constructors 
    }

    internal class AdapterCollection : CollectionBase
    {
        #region Constants (5) 

        private const int ERROR_BUFFER_OVERFLOW = 111;
        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
        private const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
        private const int MAX_ADAPTER_NAME_LENGTH = 256;
        private const int MIB_IF_TYPE_ETHERNET = 6;

        #endregion Constants 

        #region Methods (3) 

        // Public Methods (2) 

        public void Add(Adapter item)
        {
            if (item != null)
            {
                List.Add(item);
            }
        }

        public static AdapterCollection Get()
        {
            AdapterCollection collection = new AdapterCollection();
            // Starts with room for one adapter record. When that is not enough, GetAdaptersInfo
            // writes the size it actually needs back into length.
            long length = Marshal.SizeOf(typeof(IP_ADAPTER_INFO));
            IntPtr ptr = Marshal.AllocHGlobal(new IntPtr(length));
            int result = GetAdaptersInfo(ptr, ref length);
            // Result 111 means the buffer was too small, so it is reallocated to the reported size
            // and the call is repeated once. Any other nonzero result skips the loop and returns
            // an empty collection.
            if (result == ERROR_BUFFER_OVERFLOW) // --> ERROR_BUFFER_OVERFLOW
            {
                ptr = Marshal.ReAllocHGlobal(ptr, new IntPtr(length));
                result = GetAdaptersInfo(ptr, ref length);
            }
            if (result == 0)
            {
                IntPtr node = ptr;
                do
                {
                    // PtrToStructure copies the record out of the native buffer, strings and
                    // address array included, so the copy stays usable after the buffer is freed.
                    IP_ADAPTER_INFO info = (IP_ADAPTER_INFO)Marshal.PtrToStructure(node, typeof(IP_ADAPTER_INFO));
                    // Type 6 is the Ethernet interface type. Other adapters are skipped, but their
                    // Next pointer is still followed.
                    if (info.Type == MIB_IF_TYPE_ETHERNET)
                    {
                        string address = string.Empty;
                        // Every byte but the last gets a trailing dash, and the last is appended
                        // without one. For example, six bytes 00 1A 2B 3C 4D 5E give
                        // "00-1A-2B-3C-4D-5E". Only the first AddressLength bytes of the 8-byte
                        // array are used.
                        for (int i = 0; i < info.AddressLength - 1; i++)
                        {
                            address += string.Format("{0:X2}-", info.Address[i]);
                        }
                        collection.Add(new
                            Adapter(string.Format("{0}{1:X2}", address, info.Address[info.AddressLength - 1]),
                                    info.AdapterName, info.AdapterDescription));
                    }
                    node = info.Next;
                } while (node != IntPtr.Zero);
            }
            // Freed only after the whole list is read, because the Next pointers point inside this
            // same buffer.
            Marshal.FreeHGlobal(ptr);
            return collection;
        }

        // Private Methods (1) 

        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        private static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref long pBufOutLen);
        #endregion Methods 

        #region Properties (1) 

        public Adapter this[int index]
        {
            get
            {
                // Negative or too-large indexes return null instead of throwing.
                return index <= -1 || index >= List.Count ? null : (Adapter)List[index];
            }
        }

        #endregion Properties 

        #region Structs (3) 

        private struct IP_ADAPTER_INFO
        {
            public IntPtr Next;
            public int ComboIndex;

            /// <summary>
            /// The name holds 256 + 4 = 260 inline characters and the description 128 + 4 = 132;
            /// changing either size shifts every later field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_NAME_LENGTH + 4)]
            public string AdapterName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
            public string AdapterDescription;

            public uint AddressLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_ADDRESS_LENGTH)]
            public byte[] Address;

            public int Index;
            public uint Type;
            public uint DhcpEnabled;
            public IntPtr CurrentIpAddress;
            public IP_ADDR_STRING IpAddressList;
            public IP_ADDR_STRING GatewayList;
            public IP_ADDR_STRING DhcpServer;
            public bool HaveWins;
            public IP_ADDR_STRING PrimaryWinsServer;
            public IP_ADDR_STRING SecondaryWinsServer;
            public int LeaseObtained;
            public int LeaseExpires;
        }

        private struct IP_ADDRESS_STRING
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Address;
        }

        private struct IP_ADDR_STRING
        {
            public IntPtr Next;
            public IP_ADDRESS_STRING IpAddress;
            public IP_ADDRESS_STRING Mask;
            public int Context;
        }

        #endregion Structs 
    }
}
