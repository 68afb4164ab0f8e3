/*
 * Each method returns a raw printer command as a byte array.
 */
namespace Albeno.Pos.Devices {
    internal interface IPrinterSetupCommands {
        byte[] SetDens();
        byte[] SetCodePageCyr();
        byte[] SetAline();
    }
}
