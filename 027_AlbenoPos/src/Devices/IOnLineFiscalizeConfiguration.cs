/*
 * Exposes log and service paths; Validate takes a RegisterReceiptBackUpDestination (None, Usb or
 * Hdd) and returns Errors.
 */
namespace Albeno.Pos.Devices {
    internal interface IOnLineFiscalizeConfiguration {
        Errors ConfigurationOK();

        string UsbDriveName4Log { get; }

        string HDDrivePath4Log { get; }

        string FiscalizeServicePath { get; }

        Errors Validate(RegisterReceiptBackUpDestination backUpDestination);
    }
}
