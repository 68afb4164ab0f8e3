/*
 * PrintSlip takes a slip number and returns the slip as lines in a StringCollection.
 */
namespace Albeno.Pos.Devices {
    using System.Collections.Specialized;
    internal interface INonFiscalPrintManager {
        StringCollection PrintSlip(int brojSlipa);
    }
}
