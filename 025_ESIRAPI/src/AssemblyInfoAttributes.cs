/*
 * Holds assembly and fiscal device details as plain strings; Configuration fills the first group
 * from the file version info and the device group from the service status reply.
 */
namespace ESIR_API
{
    /// <summary>
    /// Struktura koja sadrži osnovne informacije o assembly-u
    /// </summary>
    public class AssemblyInfoAttributes
    {
        public string AssemblyTitle { get; set; }
        public string AssemblyDescription { get; set; }
        public string AssemblyCompany { get; set; }
        public string AssemblyProduct { get; set; }
        public string AssemblyCopyright { get; set; }
        public string AssemblyVersion { get; set; }
        public string FileVersion { get; set; }
        public string SerialNumber { get; set; }
        public string Uid { get; set; }
        public string Model { get; set; }
        public string SecureElementVersion { get; set; }
        public string SoftWareVersion { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string LastInvoiceNumber { get; set; }
    }
}
