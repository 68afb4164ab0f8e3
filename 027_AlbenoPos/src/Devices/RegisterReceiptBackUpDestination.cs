/*
 * Explicit values 0 to 2, passed to IOnLineFiscalizeConfiguration.Validate.
 */
namespace Albeno.Pos.Devices {
    internal enum RegisterReceiptBackUpDestination {
        None = 0,
        Usb = 1,
        Hdd = 2
    }
}
