/*
 * Read-only QR text, plus extra lines as a StringCollection.
 */
namespace Albeno.Pos.Devices {
    using System.Collections.Specialized;

    internal interface IPrinterCustomText{
        string QrCodeText { get; }

        StringCollection AdditionalText { get; }

    }
}
