/*
 * Chooses which sale slip layout to build from the response's currency.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    internal class PrintBullSaleFactory
    {
        /// <summary>
        /// A CurrencySymbol of "eur" in any case selects NonFiscalPrintBullSale, and every other
        /// currency selects NonFiscalPrintBullSaleRs. If anything throws, such as a null
        /// CurrencySymbol, the message is logged and the euro layout is returned as the fallback.
        /// </summary>
        internal INonFiscalPrintManager Create(Host host, AuthorizationReponse response, int installments, int width)
        {
            try
            {
                if(response.CurrencySymbol.ToLower() == "eur")
                {
                    Logger.Log.Info("PrintBullSaleFactory.Create ==> NonFiscalPrintBullSale: INonFiscalPrintManager ==> CurrencySymbol = eur");
					return new NonFiscalPrintBullSale(host, response, installments, width);
                }
                else
                {
                    Logger.Log.Info("PrintBullSaleFactory.Create ==> NonFiscalPrintBullSaleRs: INonFiscalPrintManager");
					return new NonFiscalPrintBullSaleRs(host, response, installments, width);
                }
            }
            catch(System.Exception ex)
            {
                Logger.Log.Info("PrintBullSaleFactory.Create ==> NonFiscalPrintBullSale: INonFiscalPrintManager ==> OnException: " + ex.Message);
				return new NonFiscalPrintBullSale(host, response, installments, width);
            }	
		}
    }
}
