/*
 * Creates an IPosTerminal from its configuration and the Host.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.Hosts;

    internal interface IPosTerminalFactory {
        IPosTerminal Create(IPosTerminalConfiguration configuration, Host host);
    }
}
