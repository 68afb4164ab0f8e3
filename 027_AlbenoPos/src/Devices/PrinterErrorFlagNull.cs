/*
 * Checker that never produces a message and sets DoNotify to false.
 */
namespace Albeno.Pos.Devices
{
    internal class PrinterErrorFlagNull : IPrinterErrorFlagCheck
    {
        public MessageReceivedDisplay MessageReceived(byte[] flags, MessageReceivedDisplayType infoType)
        {
            return null;
        }

        public bool DoNotify
        {
            get { return false; }
        }
    }
}
