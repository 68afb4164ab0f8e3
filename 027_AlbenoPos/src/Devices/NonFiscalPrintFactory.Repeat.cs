/*
 * Chooses the slip builder for a terminal transaction. If the terminal's printer flag is "1", it
 * returns null. Gift transactions get the gift builder. Otherwise the choice follows the
 * response's protocol type and, for the Bull protocol, whether the transaction is a void.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class NonFiscalPrintFactory
    {
        internal INonFiscalPrintManager Create(Host host, AuthorizationReponse response, EftTransactionType eftTransactionType,
            string amount, int installments, int width, IPosTerminal posTerminal)
        {
            // With flag "1" no slip builder is returned, so nothing is printed through this path.
            if (posTerminal.PrinterFlag == "1")
            {
                return null;
            }

            // POKLON KUPON
            if (eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.Gift)
            {
                return new NonFiscalPrintBullGift(host, response, width);
            }

            // Asseco responses use the sale builder for every transaction type. Bull responses use
            // the void factory only for VoidLast; other Bull and unmatched protocols fall to the
            // sale factory.
            if (response.ECRProtocolType == ECRProtocolType.Asseco)
                return new NonFiscalPrintAssecoSale(host, response, eftTransactionType, amount, installments);
            else if (response.ECRProtocolType == ECRProtocolType.Bull && eftTransactionType == Albeno.Pos.UI.Forms.EftTransactionType.VoidLast)
                return new PrintBullVoidFactory().Create(host, response, width);
            else if (response.ECRProtocolType == ECRProtocolType.Dratetia)
                return new NonFiscalPrintDratetiaSale(response, 0, width);
            else
                return new PrintBullSaleFactory().Create(host, response, installments, width);
        }
    }
}
