/*
 * Holds the fiscalization service path and two log destinations, a USB drive name and a local disk
 * path. It reports which of them are invalid. ConfigurationOK checks that the service path is
 * non-empty and runs Validate for both destinations. It joins every failure into a single Errors
 * whose text lists one entry per problem. Validate passes a single path to
 * DiskPathConfigurationCheck and wraps any error in a destination-specific header. A null result
 * from either method means no problem was found.
 */
namespace Albeno.Pos.Devices
{
    internal class OnLineFiscalizeConfiguration : IOnLineFiscalizeConfiguration
    {
        #region Constants
        /// <summary>
        /// These are the header texts for error entries. ConfigurationOK and Validate prepend them
        /// to the lines they report.
        /// </summary>
        internal const string MSG_INVALID_CONFIGURATION_SERVICE = " * Putanja servisa za fiskalizaciju";
        internal const string MSG_INVALID_CONFIGURATION_USB = " * Flash drive konfiguracija za logovanje";
        internal const string MSG_INVALID_CONFIGURATION_HDD = " * Putanja za logovanje na lokalnom disku";

        #endregion

        private Errors configurationOK = null;
        private string usbDriveName = string.Empty;
        private string hdDrivePath4Log = string.Empty;
        private string fiscalizeServicePath = string.Empty;

        internal OnLineFiscalizeConfiguration(string fiscalizeServicePath, string usbDriveName, string hdDrivePath4Log)
        {
            this.usbDriveName = usbDriveName;
            this.hdDrivePath4Log = hdDrivePath4Log;
            this.fiscalizeServicePath = fiscalizeServicePath;
        }


        public Errors ConfigurationOK()
        {
            string error = string.Empty;
            
            if (string.IsNullOrEmpty(this.fiscalizeServicePath))
            {
                 error = error + MSG_INVALID_CONFIGURATION_SERVICE + System.Environment.NewLine;               
            }
            
            
            // Each failing check adds its own text and a newline, so several problems are reported
            // together. For example, an empty service path plus a bad disk path gives two entries,
            // with no USB entry.
            Errors usbValidateError = this.Validate(RegisterReceiptBackUpDestination.Usb);
            if (usbValidateError != null)
            {
                error = error + usbValidateError.Message + System.Environment.NewLine;
            }
            
            Errors hddValidateError = this.Validate(RegisterReceiptBackUpDestination.Hdd);
            if (hddValidateError != null)
            {
                error = error + hddValidateError.Message + System.Environment.NewLine;
            }

            // Empty text means all three checks passed, and null is returned as success.
            if (!string.IsNullOrEmpty(error))
            {
                return new Errors(error);
            }
            
            



            return null;
        }


        public string UsbDriveName4Log
        {
            get
            {
                return this.usbDriveName;
            }
        }

        public string HDDrivePath4Log
        {
            get
            {
                return this.hdDrivePath4Log;
            }
        }

        public string FiscalizeServicePath
        {
            get
            {
                return this.fiscalizeServicePath;
            }
        }

        public Errors Validate(RegisterReceiptBackUpDestination backUpDestination)
        {

            // A new validator is created on each call. Only the branch matching backUpDestination
            // runs, so any other destination value returns null.
            IDiskPathConfigurationCheck diskpathvalidator = new DiskPathConfigurationCheck();

            if (backUpDestination == RegisterReceiptBackUpDestination.Usb)
            {
                Errors usbValidateError = diskpathvalidator.Validate(this.usbDriveName);
                if (usbValidateError != null)
                {
                    // The validator's message is lowercased and put between slashes under the
                    // header. A message such as "Bad Path" appears as "/bad path/".
                    return new Errors(MSG_INVALID_CONFIGURATION_USB + System.Environment.NewLine +  string.Format("/{0}/", usbValidateError.Message.ToLower()));
                }
            }

            if (backUpDestination == RegisterReceiptBackUpDestination.Hdd)
            {
                Errors hddValidateError = diskpathvalidator.Validate(this.hdDrivePath4Log);
                if (hddValidateError != null)
                {
                    return new Errors(MSG_INVALID_CONFIGURATION_HDD + System.Environment.NewLine + string.Format("/{0}/", hddValidateError.Message.ToLower()));
                }
            }


            return null;
        }


    }
}
