/*
 * Returns the no-op insert when ismers is true or newModel is false. Otherwise it returns the
 * centered notice built with the given formatter and paper width.
 */
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.ApiComponent
{
    internal class SuperCardSetTransactionAnnualText
    {
        internal ICustomNonFiscalSlipTextInsert Create(bool ismers, IFormatLiner formatLiner, int papertWidth, bool newModel)
        {
            if (ismers || !newModel)
            {
                return new SuperCardSetTransactionAnnualNone();
            }

            return new SuperCardSetTransactionAnnualMne(formatLiner, papertWidth);
        }
    }
}
