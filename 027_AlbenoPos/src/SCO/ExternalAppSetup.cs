/*
 * Supplies the generic message set for launching an external application. Each property returns
 * the matching APP_ text from ExternalAppSetupMessages. IdButton returns the fixed id 948, which
 * ExternalAppSetupConfigurator passes through unchanged.
 */
namespace Albeno.Pos.SCO
{
    internal class ExternalAppSetup : IExternalAppSetup
    {
        public string PathDoesNotExists
        { get { return ExternalAppSetupMessages.APP_PathDoesNotExists; } }

        public string ProcessAlreadyRunning
        { get { return ExternalAppSetupMessages.APP_ProcessAlreadyRunning; } }

        public string ProcessStartingWait
        { get { return ExternalAppSetupMessages.APP_ProcessStartingWait; } }

        public string ProcessRunningOk
        { get { return ExternalAppSetupMessages.APP_ProcessRunningOk; } }

        public string ProcessStartingError
        { get { return ExternalAppSetupMessages.APP_ProcessStartingError; } }

        public int IdButton { get { return 948; } }
    }
}
