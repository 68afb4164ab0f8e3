/*
 * Returns custom footer lines as a StringCollection.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    using System.Collections.Specialized;

    internal interface IEndOfReceiptFooterText {
        StringCollection CustomText();
    }
}
