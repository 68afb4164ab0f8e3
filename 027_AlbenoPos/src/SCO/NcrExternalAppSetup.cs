/*
 * Supplies the NCR_ message set from ExternalAppSetupMessages. ExternalAppManager picks it when
 * "ncr.client.path" is set. IdButton returns the fixed id 938, passed through unchanged by
 * ExternalAppSetupConfigurator.
 */
namespace Albeno.Pos.SCO
{
    internal class NcrExternalAppSetup : IExternalAppSetup
    {
        public string PathDoesNotExists
        { get { return ExternalAppSetupMessages.NCR_PathDoesNotExists; } }

        public string ProcessAlreadyRunning
        { get { return ExternalAppSetupMessages.NCR_ProcessAlreadyRunning; } }

        public string ProcessStartingWait
        { get { return ExternalAppSetupMessages.NCR_ProcessStartingWait; } }

        public string ProcessRunningOk
        { get { return ExternalAppSetupMessages.NCR_ProcessRunningOk; } }

        public string ProcessStartingError
        { get { return ExternalAppSetupMessages.NCR_ProcessStartingError; } }

        public int IdButton { get { return 938; } }
    }

}
