using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Albeno.Pos.Discounts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Hosts
{
    // Host's barcode receipt modifiers, apart from Host.FiscalReportsAndLogs.cs: they build the discount modifiers over the
    // receipt control Receipts (UI layer), so they join the build with the discounts and the UI.
    partial class Host
    {
		#region Barcode Discounts Receipt Modifier
		/// <summary>
		/// Returns IReceiptModifier that prints new price, like specific articles have Action price, after scanning barcode lottery
		/// </summary>
		/// <returns>IReceiptModifier with Barcode Action Discount (with New Price)</returns>
		IReceiptModifier GetBarcodeTradeItemFinalPriceReceiptModifier(int id, Receipts receipts, NonFiscalReceiptConfiguration configuration)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Getting GetBarcodeTradeItemFinalPriceReceiptModifier for discountId {0}.", id);
			}

            // Barcode final-price discounts are built only when items accumulate on the receipt
            // and KPos2 is not attached. Otherwise a NullReceiptModifier keeps the caller's
            // modifier chain intact.
            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");
                return new NullReceiptModifier();
            }
			
            SqlCommand sqlCommand = new SqlCommand("sp_PosGetAkcijaPopustArtikalBarkodKonacnaCena", connection);
			sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.CommandTimeout = 60;
			sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
			sqlCommand.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;
			sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
			SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);

			// Fewer than two result sets means the promotion header or its item list is absent, so
			// no modifier is built. The loop over Tables[2] below still expects a third result set
			// whenever this check passes.
			if (dataSet.Tables.Count < 2)
			{
				return new NullReceiptModifier();
			}
            string foo = string.Empty;

			bool onlineProvera = false;
			try
			{
				// A missing column, a DBNull value or an empty header table all fall back to
				// offline validation instead of failing the load.
				onlineProvera = (bool)dataSet.Tables[0].Rows[0]["OnLineAutorizacija"];
			}
			catch
			{
				onlineProvera = false;
			}

			bool allowDiscountOnRegularDiscount;
			try
			{
				// Stacking on top of a regular discount stays off unless the header explicitly
				// allows it.
				allowDiscountOnRegularDiscount = (bool)dataSet.Tables[0].Rows[0]["AllowDiscountOnRegularDiscount"];
			}
			catch
			{
				allowDiscountOnRegularDiscount = false;
			}

			BarcodeTradeItemFinalPriceDiscount discount = new BarcodeTradeItemFinalPriceDiscount(id,
				dataSet.Tables[0].Rows[0]["ID_Akcije"].ToString(),
				Convert.ToDecimal(dataSet.Tables[0].Rows[0]["MinIznosRacuna"]),
				Convert.ToBoolean(dataSet.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]),
				Convert.ToDecimal(dataSet.Tables[0].Rows[0]["MaksCenaArtikla"]),
				user.Point.Sector.DiscountNonFiscalReceipt,
				user.Point.Sector.Unit.CurrencyDisplayShortName,
				new BarCodeDiscountOnLine(new BillDiscountBarcode(foo), onlineProvera, dataSet.Tables[0].Rows[0]["ID_Akcije"].ToString()), allowDiscountOnRegularDiscount);
		
			foreach (DataRow row in dataSet.Tables[1].Rows)
			{
				discount.Items.Add(new BarcodeTradeItemFinalPriceDiscountItem(
					Convert.ToInt32(row["fk_Artikal"]),
					Convert.ToDecimal(row["KolicinaZaKojuVazi"]),
					Convert.ToDecimal(row["Vrednost"]),
					Convert.ToDecimal(row["MinimalnaKolicina"])
					));
			}
			// added series to Discount
			foreach (DataRow series in dataSet.Tables[2].Rows)
			{
				discount.LoyaltySeries.Add(series["Serija"].ToString());
			}
            // The fourth result set with club cards is optional. A missing table or column leaves
            // LoyaltyClubCards empty.
            try
            {
                foreach (DataRow cardClub in dataSet.Tables[3].Rows)
                {
                    discount.LoyaltyClubCards.Add(cardClub["CardClub"].ToString());
                }
            }
            catch
            {
            }
			return new BarcodeTradeItemFinalPriceReceiptModifier(discount, loyaltyComparator, receipts, configuration, this);
		}
		#endregion

		#region BarcodeTradeItemReceiptReceiptModifier
		IReceiptModifier GetBarcodeTradeItemReceiptReceiptModifier(NonFiscalReceiptConfiguration configuration)
		{
			return new BarcodeTradeItemReceiptReceiptModifier(user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
		}

		#endregion

		#region IReceiptModifier Api
        IReceiptModifier GetLoyaltyDraftReceiptReceiptModifier()
        {
            return new LoyaltyDraftReceiptReceiptModifier(User.Point.LoyaltyDisplayText, user.Point.Sector.LoyaltyCard);
        }
		IReceiptModifier GetDisplayMessageBarcodeReceiptModifier(IDiscountReporter discountReporter)
		{
			return new DisplayMessageBarcodeReceiptModifier(discountReporter);
		}

        IReceiptModifier GetUnusedBarcodesReceiptModifier()
        {
            return new UnusedBarcodesReceiptModifier();
        }

        IReceiptModifier GetManualDiscountReportReceiptModifier(NonFiscalReceiptConfiguration configuration)
        {
            return new ManualDiscountReportReceiptModifier(user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
        }

		IReceiptModifier GetExternalLoyaltyReceiptModifier(string caption, string nonFiscalText)
		{
			return new ExternalLoyaltyReceiptModifier(caption, nonFiscalText);
		}

		IReceiptModifier GetOnLineCardRedemptionReceiptModifier()
		{
			if (user.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
			{
				return new GarraNorRedemptionReceiptModifier(this);
			}
			return new SuperCardRedemptionReceiptModifier(this);
		}
		
		IReceiptModifier GetRecordAlmostExpiredDiscountDraftReceiptModifier()
		{
			return new RecordAlmostExpiredDiscountDraftReceiptModifier();
		}
		#endregion
		
    }
}
