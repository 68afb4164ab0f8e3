/*
 * Name checks that decide which printer options apply. Validated matches NCR7199 or EP700 in any
 * letter case, while the fiscalization type, training mode and paper size checks all require the
 * exact name held in srbFiscalization.
 */
using Albeno.Pos.Configuration;
using System;

namespace Albeno.Pos.Configurator.UI.Forms
{
    class PrinterDistinctionOnLineFiscalize: IPrinterDistinctionHelper
    {
        public static string srbFiscalization = "TMSRB";

        public bool Validated(IPrinterConfiguration printer)
        {
            // Both sides are upper-cased, so "ep700" also matches. A null printer or a null Name
            // throws here.
            if (printer.Name.ToUpper() == "NCR7199"
                || printer.Name.ToUpper() == "EP700") {
                return true;
             }
            return false;
        }

        public bool ValidatedFiscalizationType(IPrinterConfiguration printer)
        {
            // This is an exact, case-sensitive comparison, unlike Validated, so "tmsrb" gives
            // false.
            if (printer.Name == srbFiscalization)
            {
                return true;
            }
            return false;
        }

        public bool ValidatedTrainingMode(IPrinterConfiguration printer)
        {
            if (printer.Name == srbFiscalization)
            {
                return true;
            }
            return false;
        }

        public bool ValidatedPaperSize(IPrinterConfiguration printer)
        {
            if (printer.Name == srbFiscalization)
            {
                return true;
            }
            return false;
        }
    }
}
