/*
 * Connect here returns Errors, unlike the void IPosTerminal.Connect.
 */
namespace Albeno.Pos.Devices {
    internal interface IPosTerminalConnectionOffLine {
        Errors Connect();
    }
}
