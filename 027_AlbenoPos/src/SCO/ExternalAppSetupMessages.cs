/*
 * Holds two parallel sets of user-facing Serbian messages for launching an external application.
 * The APP_ set is read by ExternalAppSetup and the NCR_ set by NcrExternalAppSetup. Each set has
 * one text each for a missing executable, an already running process, the wait dialog, a
 * successful start and a start failure. ExternalAppSetupConfigurator shows or logs these texts and
 * wraps the failure texts in Errors.
 */
namespace Albeno.Pos.SCO
{
    internal class ExternalAppSetupMessages
    {
        internal const string APP_PathDoesNotExists = "Ne postoji instalirana aplikacija zadata u podešavanjima";
        internal const string APP_ProcessAlreadyRunning = "Aplikacija već pokrenuta.";
        internal const string APP_ProcessStartingWait = "Aplikacija se pokreće...";
        internal const string APP_ProcessRunningOk = "Aplikacija uspešno pokrenuta.";
        internal const string APP_ProcessStartingError = "Greška prilikom pokretanja aplikacije";

        internal const string NCR_PathDoesNotExists = "Ne postoji instalirana aplikacija za nadzor i rad sa samouslužnim kasama NCR";
        internal const string NCR_ProcessAlreadyRunning = "Aplikacija za nadzor i rad sa samouslužnim kasama NCR već pokrenuta.";
        internal const string NCR_ProcessStartingWait = "Aplikacija za nadzor i rad sa samouslužnim kasama NCR se pokreće...";
        internal const string NCR_ProcessRunningOk = "Aplikacija za nadzor i rad sa samouslužnim kasama NCR pokrenuta. [RapAsServiceClient.exe]";
        internal const string NCR_ProcessStartingError = "Greška prilikom pokretanja aplikacije za nadzor i rad sa samouslužnim kasama NCR";
    }
}
