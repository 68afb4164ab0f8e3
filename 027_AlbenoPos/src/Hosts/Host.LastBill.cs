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
using Albeno;
using Albeno.Fiscal;
using Albeno.Fiscal.Common;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Forms;
using Albeno.StartLife;
using Albeno.StartLife.Members;
using ProfitAppAPIv2;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;

namespace Albeno.Pos.Hosts
{
    // Host's last-bill reading and the ProfitApp header that uses it, apart from Host.14.cs and Host.5.cs:
    // they read the fiscal printer's last receipt (FiscalReceipt, device layer), so they join the build with it.
    partial class Host
    {
		/// <summary>
		/// Returns last cached bill numbers.
		/// </summary>
		/// <remarks>
		/// <paramref name="posNumber"/> is set to POS number on which hosted process last printed receipt.
		/// </remarks>
		public Errors GetLastBill(Albeno.Pos.Devices.ThermalPrinter.FiscalReceipt receipt, out int posNumber, out long receiptNumber)
		{
			try
			{
				if (null == connection) connection = new SqlConnection(connectionString);
				if (ConnectionState.Open != connection.State) connection.Open();

				SqlCommand command = new SqlCommand("sp_PosGetRacunPoslednji", connection);
				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;
				command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = user.Point.Sector.Unit.Ptr;
				command.Parameters.Add("@brojKase", SqlDbType.Int).Value = this.PosNumber;

				SqlDataAdapter adapter = new SqlDataAdapter(command);
				DataSet dataSet = new DataSet();
				adapter.Fill(dataSet);

				posNumber = (int)dataSet.Tables[0].Rows[0]["BrojKase"];
				receiptNumber = (long)dataSet.Tables[0].Rows[0]["BrojRacuna"];
				receipt.IKOF = dataSet.Tables[0].Rows[0]["IKOF"].ToString();
				receipt.JIKR = dataSet.Tables[0].Rows[0]["JIKR"].ToString();
                receipt.QRCODE_URL = dataSet.Tables[0].Rows[0]["QRCODE_URL"].ToString();

                try
                {
                    receipt.DatumZatvaranjaRacuna = (DateTime)dataSet.Tables[0].Rows[0]["Datum_ZatvaranjaRacuna"];
                }
                catch
                {
                    receipt.DatumZatvaranjaRacuna = DateTime.Now;
                }
                try
                {
                    // A missing or non-Guid ID_GUID leaves the receipt with Guid.Empty instead of
                    // aborting the reprint.
                    receipt.GuidReceipt = (Guid)dataSet.Tables[0].Rows[0]["ID_GUID"];
                }
                catch { receipt.GuidReceipt = Guid.Empty; }

				foreach (DataRow row in dataSet.Tables[1].Rows)
				{
					receipt.Add(new Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptItem(
						(string)row["NazivArtikla"],
						(decimal)row["ProdajnaCena"],
						(short)row["FiskalnaSifra"],
						(decimal)row["Kolicina"],
						(decimal)row["OriginalnaCena"],
						0,
						(string)row["JME"],
						(string)string.Empty,
						(decimal)row["FixMpCena"]));
				}

				foreach (DataRow row in dataSet.Tables[2].Rows)
				{
					Albeno.Pos.Devices.PaymentType paymentType = Albeno.Pos.Devices.PaymentType.Cash;

					// Payment groups other than cash, cheque and prepaid card match no case and
					// keep the Cash default set above.
					switch ((int)row["ZbirnaSifra"])
					{
						case (int)Payment.PaymentTypeId.Cash:
							{
								paymentType = Albeno.Pos.Devices.PaymentType.Cash;
								break;
							}
						case (int)Payment.PaymentTypeId.Cheque:
							{
								paymentType = Albeno.Pos.Devices.PaymentType.Cheque;
								break;
							}
						case (int)Payment.PaymentTypeId.UsePrePaidCard:
							{
								paymentType = Albeno.Pos.Devices.PaymentType.Card;
								break;
							}
					}

					receipt.Add(new Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptPayment(
						new Payment(0, (decimal)row["Iznos"], paymentType),
						(decimal)row["Iznos"]));
				}

				return null;
			}
			catch (SqlException e)
			{
				posNumber = 0;
				receiptNumber = 0;
				return new Errors(e.Message);
			}
			finally
			{
				Stop();
			}
		}

        /// <summary>
        /// Insert data about ProfitApp payment from other forms while payment type is type is Profit chosen on.
        /// </summary>
        /// <param name="cashBacks"></param>
        /// <param name="profitAppPaysCancel"></param>
        /// <returns></returns>
        public Errors InsertRacunZaglavljeProfitApp(PaymentsCashBack cashBacks, long transactionIdReference, decimal profitAppPaysCancel)
        {
            //Get guidReceivt
            FiscalReceipt lastBill = new FiscalReceipt();
            int count;
            long total;
            // If the last bill cannot be read, its GUID is still used, as the log message says,
            // and the insert goes ahead.
            Errors error = GetLastBill(lastBill, out count, out total);
            if (error != null)
            {
                Logger.Log.Error("ERROR on getLastBill GUID: EmptyGuid will be used as parameter. " + error.Message);
            }

            if (connection == null)
            {
                connection = new SqlConnection(connectionString);
            }

            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            // This command runs outside any receipt transaction, so its rows stand on their own.
            SqlCommand command = new SqlCommand("sp_posInsertRacunZaglavljeProfitApp", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            return InsertRacunZaglavljeProfitApp(command, cashBacks, lastBill.GuidReceipt,
                                                 transactionIdReference, profitAppPaysCancel);
        }

    }
}
