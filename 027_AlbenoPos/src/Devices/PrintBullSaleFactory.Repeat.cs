/*
 * Picks the sale slip printer by currency. A CurrencySymbol equal to "eur" in any letter case
 * gives NonFiscalPrintBullSale, and anything else gives NonFiscalPrintBullSaleRs. Any exception
 * while choosing or constructing, such as a null CurrencySymbol failing on ToLower, is logged and
 * answered by constructing NonFiscalPrintBullSale as the fallback.
 */
using System;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
	internal class PrintBullSaleFactory
	{
		#region internal methods


		internal INonFiscalPrintManager Create(Host host, AuthorizationReponse response, int installments, int width)
		{
			try
			{
				if (response.CurrencySymbol.ToLower() == "eur")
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
			catch (Exception exception)
			{
				Logger.Log.Info("PrintBullSaleFactory.Create ==> NonFiscalPrintBullSale: INonFiscalPrintManager ==> OnException: " + exception.Message);
				return new NonFiscalPrintBullSale(host, response, installments, width);
			}
		}


		#endregion
	}
}
