/*
 * SetSize returns a single size byte chosen from the given string.
 */
namespace Albeno.Pos.Devices {
    internal interface IQrCodeSizeByte {
        byte SetSize(string buffer);
    }
}
