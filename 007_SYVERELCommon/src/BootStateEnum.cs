/*
 * Enumerates boot states; Ok comes first, so it is the default value zero.
 */
namespace SYVEREL.Common
{
    public enum BootStateEnum
    {
        Ok,
        DatabaseConfiguration,
        CardReaderDetection,
        LicenseCheck,
        WebServer,
        TimerConfiguration,

        WmiUsbDetection,
        AlreadyPresentCard,
        CardMonitor
    }
}
