/*
 * No-op slip insert: PrepareNonFiscalReport leaves the report unchanged.
 */
namespace Albeno.Pos.ApiComponent
{
    internal class SuperCardSetTransactionAnnualNone : ICustomNonFiscalSlipTextInsert
    {
        public void PrepareNonFiscalReport(ref System.Collections.Specialized.StringCollection report)
        {
        }
    }
}
