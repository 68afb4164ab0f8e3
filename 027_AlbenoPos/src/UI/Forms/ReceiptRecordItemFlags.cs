using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Bits of a receipt record's Flags.
    /// </summary>
    [Flags]
    internal enum ReceiptRecordItemFlags : long
    {
        /// <summary>
        /// Weighed (bulk) item from the scales: the weight is in the barcode.
        /// </summary>
        Scales = 4
    }
}
