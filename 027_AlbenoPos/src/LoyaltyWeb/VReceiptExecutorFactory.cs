/*
 * Picks the receipt executor by printer name, upper-cased so letter case is ignored: one name gets
 * the journal executor, all others get the regular one.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.LoyaltyWeb
{
    class VReceiptExecutorFactory
    {
        internal IVReceiptExecutor Create(IPrinterConfiguration printerConfiguration)
        {
            if (printerConfiguration.Name.ToUpper() == "TMSRB")
                return new VReceiptJournal();

            return new VReceiptRegular();
        }
    }
}
