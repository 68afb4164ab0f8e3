using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class NonFiscalPrintFactory
    {
        /// <summary>
        /// Order matters. Printer flag "1" means no slip (null), and Gift wins over the protocol
        /// type. Asseco takes every transaction type, while a Bull void goes to its own factory.
        /// Dratetia gets its sale slip, and everything else goes to the Bull sale factory.
        /// </summary>
        internal INonFiscalPrintManager Create(Host host, AuthorizationReponse response, EftTransactionType eftTransactionType, string amount, int installments, int width, IPosTerminal posTerminal)
        {
            if (posTerminal.PrinterFlag == "1") return null;
            if (eftTransactionType == EftTransactionType.Gift)
            {
                return new NonFiscalPrintBullGift(host, response, width);
            }
            if(response.ECRProtocolType == ECRProtocolType.Asseco)
            {
                return new NonFiscalPrintAssecoSale(host, response, eftTransactionType, amount, installments);
            }
            if (response.ECRProtocolType == ECRProtocolType.Bull && eftTransactionType == EftTransactionType.VoidLast)
            {
                return new PrintBullVoidFactory().Create(host, response, width);
            }
            if (response.ECRProtocolType == ECRProtocolType.Dratetia)
            {
                // The Dratetia slip always gets 0 installments, whatever the installments argument
                // holds.
                return new NonFiscalPrintDratetiaSale(response, 0, width);
            }
            return new PrintBullSaleFactory().Create(host, response, installments, width);
        }
    }
}
