/*
 * Picks the QR left margin by paper width: Size80 gets four spaces, and every other width gets an
 * empty margin through PadStringMarginCenter(0).
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    class PadStringMarginFactory
    {
        internal IPadStringMargin Create(ThermalPrinterPaperWidth paperSize)
        {
            if (paperSize == ThermalPrinterPaperWidth.Size80)
            {
                int pad = 4;
                return new PadStringMarginCenter(pad);
            }

            return new PadStringMarginCenter(0);
        }
    }
}
