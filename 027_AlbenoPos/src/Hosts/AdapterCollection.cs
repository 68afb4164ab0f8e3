/*
 * Builds a list of Ethernet network adapters by calling the Windows IP Helper function
 * GetAdaptersInfo and walking the linked list of native adapter records it fills in. Get allocates
 * an unmanaged buffer and grows it once if the call reports the buffer is too small. It then reads
 * each record, formats the hardware address as dash-separated hex bytes, and frees the buffer
 * before returning. Records of any other interface type are skipped, and the indexer returns null
 * instead of throwing for an index out of range.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Albeno.Pos.Hosts
{
    class AdapterCollection : System.Collections.CollectionBase
    {
        private const int ERROR_BUFFER_OVERFLOW = 111;
        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
        private const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
        private const int MAX_ADAPTER_NAME_LENGTH = 256;
        private const int MIB_IF_TYPE_ETHERNET = 6;

        /// <summary>
        /// Null items are silently dropped, so the collection never holds a null entry.
        /// </summary>
        public void Add(Adapter item)
        {
            if (item != null)
            {
                List.Add(item);
            }
        }

        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        private static extern int GetAdaptersInfo(System.IntPtr pAdapterInfo, ref long pBufOutLen);

        public Adapter this[int index]
        {
            get
            {
                if (index > -1 && index < List.Count)
                {
                    return (Adapter)List[index];
                }
                else
                {
                    return null;
                }
            }
        }

        public static AdapterCollection Get()
        {
            AdapterCollection result = new AdapterCollection();

            // The first buffer holds only one record, so with several adapters the first call
            // usually reports overflow.
            long structSize = Marshal.SizeOf(typeof(IP_ADAPTER_INFO));
            System.IntPtr pArray = Marshal.AllocHGlobal(new System.IntPtr(structSize));

            // When the buffer is too small, the call writes the required byte count back into
            // structSize, which sizes the reallocation below.
            int ret = GetAdaptersInfo(pArray, ref structSize);

            if (ret == ERROR_BUFFER_OVERFLOW)
            {
                pArray = Marshal.ReAllocHGlobal(pArray, new System.IntPtr(structSize));
                ret = GetAdaptersInfo(pArray, ref structSize);
            }

            // Only a return of 0 fills the list; any other code leaves it empty, and the buffer is
            // still freed below.
            if (ret == 0)
            {
                System.IntPtr pEntry = pArray;

                do
                {
                    IP_ADAPTER_INFO entry = (IP_ADAPTER_INFO)
                        Marshal.PtrToStructure(pEntry,
                        typeof(IP_ADAPTER_INFO));

                    if (entry.Type == MIB_IF_TYPE_ETHERNET)
                    {
                        string address = string.Empty;

                        // Every byte but the last gets a trailing dash. For AddressLength 6 with
                        // bytes 00 1A 2B 3C 4D 5E, the loop writes "00-1A-2B-3C-4D-" and the line
                        // after the loop adds "5E".
                        for (int i = 0; i < entry.AddressLength - 1; i++)
                        {
                            address += string.Format("{0:X2}-",
                                entry.Address[i]);
                        }
                        address += string.Format("{0:X2}",
                            entry.Address[entry.AddressLength - 1]);

                        result.Add(new Adapter(address,
                            entry.AdapterName,
                            entry.AdapterDescription));
                    }

                    // Next points to the following record in the same buffer; a zero pointer ends
                    // the walk.
                    pEntry = entry.Next;

                } while (pEntry != System.IntPtr.Zero);
            }

            Marshal.FreeHGlobal(pArray);

            return result;
        }
    }
}
