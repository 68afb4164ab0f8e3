/*
 * Prints a StringCollection document and returns Errors; the PrintDateTimeFooter flag can be set.
 */
namespace Albeno.Pos.Devices {
    using System.Collections.Specialized;

    internal interface IPrintNonFiscalFacade {
        Errors WrapPrintsSlip(StringCollection document);
        bool PrintDateTimeFooter { get; set; }
    }
}
