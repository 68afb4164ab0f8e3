/*
 * Public event source for OnMessageReceivedHandler, inherited by IOnLineFiscalize.
 */
namespace Albeno.Pos.Devices {
    public interface IOnMessageReceivedInform {
        event OnMessageReceivedHandler OnMessageReceived;
    }
}
