/*
 * Derives machine-bound codes from hardware data read through WMI (System.Management) and the
 * environment. getActCode concatenates a fixed stem, the MAC addresses of PCI physical adapters,
 * the serial of physical drive 0, the processor count and the machine name, and then shortens the
 * MD5 of that text. calculateProdKey hashes a fixed product name plus that activation code the
 * same way, so the product key changes whenever any of the hardware inputs change.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Management;

namespace ECR
{
    static class hwid
    {
        public static string getActCode()
        {
            string concatedHWID = "";
            string actCode = "";
            string stem = "ZALSATEC SEE 2019 CBU";

            // Order matters: the hash is taken over this exact concatenation, so a change to any
            // part or to their order gives a different code.
            concatedHWID = stem + GetMacAddressPhysicalNetworkInterface() + getHddSerial() + Convert.ToString(Environment.ProcessorCount) + Environment.MachineName;

            // GetMD5 returns 32 lowercase hex characters; Substring(11, 12) keeps characters 11 to
            // 22, which are then uppercased into a 12-character code.
            actCode = GetMD5(concatedHWID).Substring(11, 12).ToUpper();
            return actCode;
        }


        public static string GetMacAddressPhysicalNetworkInterface()
        {
            string macAddresses = "";
            // Only adapters that have a MAC address, are flagged physical and have a PCI device id
            // are selected. Their addresses are joined in enumeration order, and if none match the
            // result is "".
            ManagementObjectSearcher objquery = new ManagementObjectSearcher("Select MACAddress FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PhysicalAdapter = true AND PNPDeviceID LIKE 'PCI%'");
            ManagementObjectCollection objvalue = objquery.Get();
            foreach (ManagementObject queryObj in objvalue)
            {
                macAddresses += Convert.ToString(queryObj["MACAddress"]);
            }
            return macAddresses;
        }

        private static string getMacAddress()
        {
            string macAddresses = "";
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                macAddresses = GetMacAddressPhysicalNetworkInterface();
                macAddresses = "";
                switch (adapter.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.Ethernet:
                        {
                            macAddresses += adapter.GetPhysicalAddress().ToString();
                            break;
                        }
                    case NetworkInterfaceType.Ethernet3Megabit:
                        {
                            macAddresses += adapter.GetPhysicalAddress().ToString();
                            break;
                        }
                    case NetworkInterfaceType.FastEthernetFx:
                        {
                            macAddresses += adapter.GetPhysicalAddress().ToString();
                            break;
                        }
                    case NetworkInterfaceType.FastEthernetT:
                        {
                            macAddresses += adapter.GetPhysicalAddress().ToString();
                            break;
                        }
                    case NetworkInterfaceType.GigabitEthernet:
                        {
                            macAddresses += adapter.GetPhysicalAddress().ToString();
                            break;
                        }
                    case NetworkInterfaceType.Wireless80211:
                        {
                            macAddresses += adapter.GetPhysicalAddress().ToString();
                            break;
                        }
                }
            }

            return macAddresses;
        }

        private static string getHddSerial() //got use 1st hard disk
        {
            string diskIDs = "";
            // Only the drive tagged PHYSICALDRIVE0 is read; a null SerialNumber adds "" because
            // Convert.ToString of a null object returns an empty string.
            ManagementObjectSearcher objquery = new ManagementObjectSearcher("select * from Win32_PhysicalMedia where Tag like '%PHYSICALDRIVE0%'");
            ManagementObjectCollection objvalue = objquery.Get();
            foreach (ManagementObject queryObj in objvalue)
            {
                diskIDs += Convert.ToString(queryObj["SerialNumber"]);
            }
            return diskIDs;
        }

        private static string getCpuId()
        {
            string cpuInfo = ""; ManagementClass managementClass = new ManagementClass("win32_processor");
            ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                if (cpuInfo == "")
                {
                    cpuInfo = managementObject.Properties["processorID"].Value.ToString();
                    break;
                }
            }
            return cpuInfo;
        }

        public static string GetMD5(string text)
        {
            // The text is hashed as UTF-16 little-endian bytes, so the digest differs from an MD5
            // of the same text in ASCII or UTF-8.
            UnicodeEncoding ue = new UnicodeEncoding();
            byte[] hashValue;
            byte[] message = ue.GetBytes(text);
            MD5 hashString = new MD5CryptoServiceProvider();
            string hex = "";

            hashValue = hashString.ComputeHash(message);
            foreach (byte x in hashValue)
            {
                // Each byte becomes two lowercase hex digits, which gives 32 characters for the
                // 16-byte digest.
                hex += String.Format("{0:x2}", x);
            }
            return hex;
        }

        internal static string calculateProdKey()
        {
            string productName = "ZALSATEC POS-ECR DLL";
            string productNameAndActCode = "";
            string productKey = "";
            // The product key is built from getActCode's output, so it inherits every hardware
            // input and the same 12-character slicing.
            productNameAndActCode = productName + getActCode();
            productKey = GetMD5(productNameAndActCode).Substring(11, 12).ToUpper();
            return productKey;
        }
    }
}
