/*
 * Shared by IFiscal, IOnLineFiscalize and IOnMessageReceivedInform; it carries a
 * MessageReceivedDisplay.
 */
namespace Albeno.Pos.Devices {
    public delegate void OnMessageReceivedHandler(object sender, MessageReceivedDisplay messageReceivedDisplay);
}
