/*
 * Per-card totals row for one EFT transaction type; the total managers look rows up by type and
 * CardName and read Amount2 and Count.
 */
using System; 

namespace Albeno.Pos.Devices
{
    internal class AdministrativeResponseTotal
    {
        internal Albeno.Pos.UI.Forms.EftTransactionType EftTransactionType { get; set; }
        internal string CardName { get; set; }
        internal decimal Amount { get; set; }
        internal decimal Amount2 { get; set; }
        internal Int32 Count { get; set; }
    }
}
