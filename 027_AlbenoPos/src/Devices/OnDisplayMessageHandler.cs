/*
 * Handlers get the sender and a plain message string, as used by IPosTerminal.OnDisplayMessage.
 */
namespace Albeno.Pos.Devices
{
    public delegate void OnDisplayMessageHandler(object sender, string message);
}
