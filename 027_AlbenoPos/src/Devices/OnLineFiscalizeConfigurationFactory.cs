/*
 * Builds the online-fiscalization configuration for a printer. Printers that do not fiscalize
 * online get the variant whose checks always pass. For the others, it collects the service path
 * from a path validator and reads the USB and disk log locations from host static items. Any read
 * that throws leaves that location empty. A setup flag can replace the USB name with "-".
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Hosts;

    internal class OnLineFiscalizeConfigurationFactory
    {
        #region Constants

        internal const string MSG_INVALID_CONFIGURATION_SERVICE = " * Putanja servisa za fiskalizaciju";
        internal const string MSG_INVALID_CONFIGURATION_USB = " * Flash drive konfiguracija za logovanje";
        internal const string MSG_INVALID_CONFIGURATION_HDD = " * Putanja za logovanje na lokalnom disku";
        private const string POS_CONFIGURATION_DISABLE_USB_MEMORY_CHECK_FLAG = "e.NoUsbCheck";
        #endregion

        internal static IOnLineFiscalizeConfiguration Create(IPrinterConfiguration printerConfiguration, Host host)
        {
            if (!PrinterDistinctionOnLineFiscalize.OnlineFiscalization(printerConfiguration))
            {
                return new OnLineFiscalizeConfigurationNone();
            }

            string fiscalizeServicePath = string.Empty;
            string usbDriveName = string.Empty;
            string hdDrivePathLog = string.Empty;
            
            
            // The service path comes from a validator built for this printer configuration and
            // host, and is taken as that validator reports it.
            Albeno.Pos.UI.Forms.FiscalizationServicePathConfigValidator validator = new Pos.UI.Forms.FiscalizationServicePathConfigValidator(true, printerConfiguration, host);
            fiscalizeServicePath = validator.FiscalizationServicePath;

            try
            {
                usbDriveName = host.StaticItems.GetString(StaticItemType.UsbFlashPartitionForBackUp);

                // When the setup value is absent it defaults to 0. Only the value 1 replaces the
                // read drive name with "-".
                if (Setup.Get(POS_CONFIGURATION_DISABLE_USB_MEMORY_CHECK_FLAG, 0) == 1)
                {
                    usbDriveName = "-";

                }

            }
            catch
            {
                // This also runs if Setup.Get throws, so a drive name that was read successfully
                // is still discarded in that case.
                usbDriveName = string.Empty;
            }

            try
            {
                hdDrivePathLog = host.StaticItems.GetString(StaticItemType.HddFolderForBackUp);
            }
            catch
            {
                hdDrivePathLog = string.Empty;
            }

            return new OnLineFiscalizeConfiguration(fiscalizeServicePath, usbDriveName, hdDrivePathLog);
        }
    }
}
