/*
 * Configuration used when the printer does not fiscalize online. Both ConfigurationOK and Validate
 * return null, which means no error, and every path property returns an empty string.
 */
namespace Albeno.Pos.Devices
{
    internal class OnLineFiscalizeConfigurationNone : IOnLineFiscalizeConfiguration
    {
        public Errors ConfigurationOK()
        {
            return null;
        }

        public string UsbDriveName4Log
        {
            get
            {
                return string.Empty;
            }
        }

        public string HDDrivePath4Log
        {
            get
            {
                return string.Empty;
            }
        }

        public string FiscalizeServicePath
        {
            get
            {
                return string.Empty;
            }
        }

        public Errors Validate(RegisterReceiptBackUpDestination backUpDestination)
        {
            return null;
        }
    }
}
