/*
 * Builds void-last parameters to suit the terminal's type and passes them to the terminal's
 * VoidLast. A DratetiaEcrApiPosTerminal gets the invoice number and authorized amount. Any other
 * terminal gets the authorization code and transaction number.
 */
namespace Albeno.Pos.Devices
{
    class PosTerminalVoidLastManager
    {
        internal static AuthorizationReponse VoidLast(IPosTerminal posTerminal, string authorizationCode, string transactionNumber, int invoiceNo, decimal authorizedAmount)
        {
            if (posTerminal is DratetiaEcrApiPosTerminal)
            {
                return posTerminal.VoidLast(new PosTerminalVoidLastParameters(invoiceNo, authorizedAmount));
            }
            else
            {
                return posTerminal.VoidLast(new PosTerminalVoidLastParameters(authorizationCode, transactionNumber));
            }

        }
    }
}
