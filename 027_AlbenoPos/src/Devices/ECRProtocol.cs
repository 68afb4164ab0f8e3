/*
 * Enums for fiscal item discount display modes, numbered 0 to 3 with Default first, and for a
 * fiscal writer option whose default is None.
 */
using System.IO.Ports;

using Albeno.Pos.Configuration;

using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    public enum FiscalItemDiscountDisplay
    {
        Default = 0,
        DiscountAmount = 1,
        DiscountPercentageAndAmount = 2,
        NoDiscountRedemptionIfAny = 3
    }

    internal enum FiscalWriterType
    {
        None = 0,
        PrintBarCodeExitOnSco = 7455
    }
}
