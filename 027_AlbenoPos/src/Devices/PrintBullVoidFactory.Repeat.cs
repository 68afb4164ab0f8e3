/*
 * Picks the void slip printer by currency. A CurrencySymbol equal to "eur" in any letter case
 * reuses the sale printer NonFiscalPrintBullSale with 0 instalments, and anything else gives
 * NonFiscalPrintBullVoidRs. Any exception while choosing or constructing is logged and answered
 * with that same sale printer and 0 instalments.
 */
using System;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
	internal class PrintBullVoidFactory
	{
		#region internal methods


		internal INonFiscalPrintManager Create(Host host, AuthorizationReponse response, int width)
		{
			try
			{
				if (response.CurrencySymbol.ToLower() == "eur")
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
			catch (Exception exception)
			{
				Logger.Log.Info("PrintBullVoidFactory.Create ==> NonFiscalPrintBullSale: INonFiscalPrintManager ==> OnException: " + exception.Message);
				return new NonFiscalPrintBullSale(host, response, 0, width);
			}
		}


		#endregion
	}
}
