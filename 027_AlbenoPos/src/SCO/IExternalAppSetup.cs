using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Supplies strings for the external process states (missing path, already running, starting,
    /// running, start error) and a button id.
    /// </summary>
    internal interface IExternalAppSetup
    {
        string PathDoesNotExists { get; }
        string ProcessAlreadyRunning { get; }
        string ProcessStartingWait { get; }
        string ProcessRunningOk { get; }
        string ProcessStartingError { get; }
        int IdButton { get; }
    }
}
