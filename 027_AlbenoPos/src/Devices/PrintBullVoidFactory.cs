/*
 * Chooses the void slip layout from the response's currency.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    internal class PrintBullVoidFactory
    {
        /// <summary>
        /// "eur" in any case reuses the sale layout NonFiscalPrintBullSale with 0 installments, and
        /// other currencies get NonFiscalPrintBullVoidRs. Any exception, such as a null
        /// CurrencySymbol, is logged and falls back to that same euro sale layout.
        /// </summary>
        internal INonFiscalPrintManager Create(Host host, AuthorizationReponse response, int width)
        {
            try
            {
                if(response.CurrencySymbol.ToLower() == "eur")
                {
                    Logger.Log.Info("PrintBullVoidFactory.Create ==> NonFiscalPrintBullSale: INonFiscalPrintManager ==> CurrencySymbol = eur");
					return new NonFiscalPrintBullSale(host, response, 0, width);
                }
                else
                {
                    Logger.Log.Info("PrintBullVoidFactory.Create ==> NonFiscalPrintBullVoidRs: INonFiscalPrintManager");
					return new NonFiscalPrintBullVoidRs(host, response, width);
                }
            }
            catch(System.Exception ex)
            {
                Logger.Log.Info("PrintBullVoidFactory.Create ==> NonFiscalPrintBullSale: INonFiscalPrintManager ==> OnException: " + ex.Message);
				return new NonFiscalPrintBullSale(host, response, 0, width);
            }			
		}
    }
}
