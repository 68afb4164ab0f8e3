/*
 * Turns raw flag bytes into a MessageReceivedDisplay of the requested type; DoNotify is read-only.
 */
namespace Albeno.Pos.Devices {
    internal interface IPrinterErrorFlagCheck {
        MessageReceivedDisplay MessageReceived(byte[] flags, MessageReceivedDisplayType infoType);
        bool DoNotify { get; }

    }
}
