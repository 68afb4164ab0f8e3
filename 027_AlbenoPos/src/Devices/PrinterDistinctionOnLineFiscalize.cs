/*
 * Tells whether the configured printer name, compared case-insensitively, is one of two models
 * counted as fiscalizing online; a null Name throws.
 */
using System;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal class PrinterDistinctionOnLineFiscalize
    {
        public static bool OnlineFiscalization(IPrinterConfiguration printer)
        {
            if ((printer.Name.ToUpper() == "NCR7199") || (printer.Name.ToUpper() == "EP700"))
                return true;
            else
                return false;
        }
    }
}
