/*
 * Exposes an OnMessageReceived event that subscribers can attach handlers to.
 */
namespace Albeno.Pos.Devices
{
    public class OnMessageReceivedInform : IOnMessageReceivedInform
    {
        public event OnMessageReceivedHandler OnMessageReceived;
    }
}
