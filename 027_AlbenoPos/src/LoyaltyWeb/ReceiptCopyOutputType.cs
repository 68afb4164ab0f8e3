/*
 * Enumerates receipt copy output targets, with None set to -1.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum ReceiptCopyOutputType
    {
        None = -1,
        LaserPrinter = 0,
        FiscalPrinter = 1,
        Both = 2,
        FiscalizationService = 3
    }
}
