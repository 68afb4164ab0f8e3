/*
 * Reads fiscal report totals, the last printed receipt and pre-login static configuration from SQL
 * Server stored procedures, and writes cashier, drawer, price-list and auto-update log records.
 * The instance readers (GetReport, GetLastBill, GetStaticItems) share the connection field: each
 * creates and opens it only when needed and ends by calling Stop, which closes it and sets it to
 * null, so the next call builds a new connection from connectionString. The four public report
 * methods differ only in the report type code and date range they pass to GetReport. The static
 * and logging methods instead open their own connection from a connection string argument and
 * dispose it themselves. Most log writers return at once when Configuration.JE_SCO is set.
 */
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
	/// <summary>
	/// Class that communicates with POS and other hosts.
	/// </summary>
    partial class Host
    {

		public bool ShowAuthorizationTouchScreen()
		{
			// With no logged-in user or no point attached to the user, the touch-screen
			// authorization is shown by default.
			if (user == null || user.Point == null)
			{
				return true;
			}

			return user.Point.ShowAuthorizationTouchScreen;
		}


		#region Fiscal

		/// <summary>
		/// Each report wrapper passes DateTime.MinValue for both dates, which GetReport sends as
		/// NULL; the type codes are 0 session, 1 X, 2 Z and 3 periodic.
		/// </summary>
		public Errors GetSessionReport(Albeno.Pos.Devices.ThermalPrinter.Report report)
		{
			return GetReport(report, 0, DateTime.MinValue, DateTime.MinValue);
		}

		public Errors GetZReport(Albeno.Pos.Devices.ThermalPrinter.Report report)
		{
			return GetReport(report, 2, DateTime.MinValue, DateTime.MinValue);
		}

		public Errors GetXReport(Albeno.Pos.Devices.ThermalPrinter.Report report)
		{
			return GetReport(report, 1, DateTime.MinValue, DateTime.MinValue);
		}

		public Errors GetPeriodicReport(Albeno.Pos.Devices.ThermalPrinter.Report report, DateTime from, DateTime to)
		{
			return GetReport(report, 3, from, to);
		}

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
				// Shares the connection field with GetReport and GetStaticItems; the finally
				// block's Stop closes it and sets it to null again.
				if (null == connection) connection = new SqlConnection(connectionString);
				if (ConnectionState.Open != connection.State) connection.Open();

				SqlCommand command = new SqlCommand("sp_PosGetRacunPoslednji", connection);
				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;
				command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = user.Point.Sector.Unit.Ptr;
				command.Parameters.Add("@brojKase", SqlDbType.Int).Value = this.PosNumber;

				SqlDataAdapter adapter = new SqlDataAdapter(command);
				DataSet dataSet = new DataSet();
				// The procedure is expected to return three result sets: table 0 holds the receipt
				// header row, table 1 the items and table 2 the payments.
				adapter.Fill(dataSet);

				// These reads assume at least one header row; an empty set throws an exception
				// that is not a SqlException, so it reaches the caller, although Stop still runs.
				posNumber = (int)dataSet.Tables[0].Rows[0]["BrojKase"];
				receiptNumber = (long)dataSet.Tables[0].Rows[0]["BrojRacuna"];
				receipt.IKOF = dataSet.Tables[0].Rows[0]["IKOF"].ToString();
				receipt.JIKR = dataSet.Tables[0].Rows[0]["JIKR"].ToString();
                receipt.QRCODE_URL = dataSet.Tables[0].Rows[0]["QRCODE_URL"].ToString();

                try
                {
                    // A failed cast, for example from a DBNull closing date, falls back to the
                    // current local time.
                    receipt.DatumZatvaranjaRacuna = (DateTime)dataSet.Tables[0].Rows[0]["Datum_ZatvaranjaRacuna"];
                }
                catch
                {
                    receipt.DatumZatvaranjaRacuna = DateTime.Now;
                }
                try
                {
                    // A missing or non-Guid ID_GUID leaves the receipt with Guid.Empty.
                    receipt.GuidReceipt = (Guid)dataSet.Tables[0].Rows[0]["ID_GUID"];
                }
                catch { receipt.GuidReceipt = Guid.Empty; }

				foreach (DataRow row in dataSet.Tables[1].Rows)
				{
					// Each item is built with a fixed 0 and an empty string in two of its
					// arguments; only the named columns come from the row.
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
					// Any ZbirnaSifra code other than cash, cheque or prepaid card keeps this Cash
					// default.
					Albeno.Pos.Devices.PaymentType paymentType = Albeno.Pos.Devices.PaymentType.Cash;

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

					// The row amount is used both inside the Payment and as the amount paid.
					receipt.Add(new Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptPayment(
						new Payment(0, (decimal)row["Iznos"], paymentType),
						(decimal)row["Iznos"]));
				}

				return null;
			}
			catch (SqlException e)
			{
				// The out values are reset to 0 only here; other exceptions leave the method
				// without any return value.
				posNumber = 0;
				receiptNumber = 0;
				return new Errors(e.Message);
			}
			finally
			{
				Stop();
			}
		}

		Errors GetReport(Albeno.Pos.Devices.ThermalPrinter.Report report, int reportType, DateTime from, DateTime to)
		{
			try
			{
				if (null == connection) connection = new SqlConnection(connectionString);
				if (ConnectionState.Open != connection.State) connection.Open();
				// The receipt count, dates and working day all come from sp_PosGetXZIzvestaj,
				// whichever of the four report types is requested.
				SqlCommand command = new SqlCommand("sp_PosGetXZIzvestaj", connection);
				command.CommandType = CommandType.StoredProcedure;
				// This timeout is far above the 60 seconds used by the other commands in this
				// file.
				command.CommandTimeout = 2147483646;
				command.Parameters.Add("@brojKase", SqlDbType.Int).Value = this.PosNumber;
				command.Parameters.Add("@tipIzvestaja", SqlDbType.TinyInt).Value = reportType;
                // DateTime.MinValue means "no date given" and is sent as DBNull, so the X, Z and
                // session reports always pass NULL for both bounds.
                if (from != DateTime.MinValue)
                {
                    command.Parameters.Add("@datumOd", SqlDbType.DateTime).Value = from;
                }
                else
                {
                    command.Parameters.Add("@datumOd", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (to != DateTime.MinValue)
                {
                    command.Parameters.Add("@datumDo", SqlDbType.DateTime).Value = to;
                }
                else
                {
                    command.Parameters.Add("@datumDo", SqlDbType.DateTime).Value = DBNull.Value;
                }
				// Only the session report (type 0) is limited to the current user's session,
				// through User.Session.Ptr.
				if (reportType == 0)
				{
					command.Parameters.Add("@fk_Prijavarada", SqlDbType.BigInt).Value = User.Session.Ptr;
				}
				SqlDataAdapter adapter = new SqlDataAdapter(command);
				DataSet dataSet = new DataSet();
				adapter.Fill(dataSet);
				// Rows are appended to whatever report.Items already holds; this method does not
				// clear it.
				foreach (DataRow row in dataSet.Tables[0].Rows)
				{
                    report.Items.Add(new Albeno.Pos.Devices.ThermalPrinter.TaxRateItem(
						(short)row["FiskalnaSifra"],
						(string)row["Naziv"],
						(decimal)row["Procenat"],
						(decimal)row["IznosPoreza"],
						(decimal)row["ProdajnaVrednost"]));
				}
				// Any failure while reading payment rows is swallowed, so the report can come back
				// with no payment items, or only those read before the failing row.
				try
				{
					foreach (DataRow paymentItemsRows in dataSet.Tables[1].Rows)
					{
						report.PaymentItems.Add(new Albeno.Pos.Devices.ThermalPrinter.PaymentItemHelper(
							(string)paymentItemsRows["Naziv"],
							(decimal)paymentItemsRows["Iznos"],
							(int)paymentItemsRows["ZbirnaSifra"],
							Albeno.Pos.Devices.ThermalPrinter.ItemHelperType.PaymentsByGroupId));
					}
				}
				catch { }
				
				string workingDay = string.Empty;

				try
				{
					// For types 0 to 2 the line reads "label: dd.MM.yyyy", with the label being
					// the user's name for a session report and Strings.List[895] otherwise; the
					// date comes from RadniDan in the first row of table 1.
					if (reportType < 3)
						workingDay = string.Format("{0}: {1}", reportType == 0 ? User.Name : Strings.List[895], Convert.ToDateTime(dataSet.Tables[1].Rows[0]["RadniDan"]).ToString("dd.MM.yyyy"));
				}
				catch
				{
					// A missing table, row or unparsable date leaves the working-day title empty,
					// as does the periodic report (type 3).
					workingDay = string.Empty;
				}

				report.Title2 = workingDay;
				report.TitlePosNumber = string.Format("{0}: {1}", Strings.List[514], PosNumber);
				return null;
			}
			catch (SqlException e)
			{
				return new Errors(e.Message);
			}
			finally
			{
				Stop();
			}
		}

		public Errors GetStaticItems()
		{
			// Starts with code 0; Ptr then carries the procedure's return value, or -1 or -2 after
			// an exception.
			Errors errors = new Errors(0);

			try
			{
				if (connection == null)
					connection = new SqlConnection(connectionString);

				if (connection.State != ConnectionState.Open)
					connection.Open();

				SqlCommand sqlCommand = new SqlCommand("sp_PosGetStaticneStavkeKonfiguracijaPreLogin", connection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@BrojKase", SqlDbType.Int).Value = PosNumber;
				// The return value parameter can only be read after Fill has consumed the results.
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

				SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				adapter.Fill(dataSet);

				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				// Items are loaded only when the procedure returns 0; any other value is passed
				// back to the caller as the Errors code with an empty message.
				if (errors.Ptr == 0)
				{
					foreach (DataRow row in dataSet.Tables[0].Rows)
					{
						StaticItem item = new StaticItem(
							(StaticItemType)row["Fk_StaticneStavke"],
							(StaticItemDataType)row["TipPodatka"],
							(string)row["Parametar"]);

						// Items are keyed by their type; an exception raised here is caught below
						// like any other and turns into Ptr -2.
						staticItems.Add(item.ItemType, item);
					}
					Stop();
					return null;
				}
			}
			catch (Exception e)
			{
				errors.Message = e.Message;
				// A SqlException with Number 17 is reported as -1; every other exception, SQL or
				// not, becomes -2.
				errors.Ptr = (e is SqlException && ((SqlException)e).Number == 17) ? -1 : -2;
			}
			Stop();
			return errors;
		}

		public static object ReceiptRecover(
			long brojRacuna, string brojKarticeLoyalty, string brojSaKupona, string barKod, decimal kolicina, int parametar, string connectionstring, short pair)
		{
            // When running as SCO or with receipt recovery disabled, a new empty object is
            // returned rather than a DataSet or string, so callers must check the returned type.
            if (Albeno.Pos.SCO.Configuration.JE_SCO || Albeno.Pos.SCO.Configuration.DisableReceiptRecovery || Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy)
            {
                return new object();
            }

			string result = string.Empty;

			var conn = new SqlConnection(connectionstring);
			// The connection is opened before the try block, so a failure to open reaches the
			// caller instead of becoming a returned message.
			if (ConnectionState.Open != conn.State) conn.Open();
			var command = new SqlCommand("sp_posRacunLogRecover", conn);
			var da = new SqlDataAdapter(command);
			var ds = new DataSet();

			command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;
			command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = brojRacuna;
			command.Parameters.Add("@BrojKarticeLoyalty", SqlDbType.VarChar, 30).Value = brojKarticeLoyalty;
			command.Parameters.Add("@BrojSaKupona", SqlDbType.VarChar, 30).Value = brojSaKupona;
			command.Parameters.Add("@BarKod", SqlDbType.NVarChar, 25).Value = barKod;
			command.Parameters.Add("@Kolicina", SqlDbType.Decimal).Value = kolicina;
			command.Parameters.Add("@parametar", SqlDbType.SmallInt).Value = parametar;
			command.Parameters.Add("@pair", SqlDbType.SmallInt).Value = pair;
			command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

			try
			{
				// Values below 5 read data and return the filled DataSet; 5 and above only run the
				// procedure and return an empty string.
				if (parametar < 5)
				{
					da.Fill(ds);
					return ds;
				}
				else
				{
					command.ExecuteNonQuery();
					result = string.Empty;
				}
			}
			catch (SqlException ex)
			{
				// On a SQL error the method returns the error text as a string instead of a
				// DataSet.
				result = ex.Message;
				ds = new DataSet();
			}
			finally
			{
				da.Dispose();
				conn.Dispose();
			}
			
			return result;
		}

		public static void InsertPriceListLog(int idItem, long idCashier, int posNumber, long receiptNo, string connectionstring, long idSector)
		{
			// Self-checkout builds skip price-list logging entirely.
			if (Albeno.Pos.SCO.Configuration.JE_SCO) return;

			var conn = new SqlConnection(connectionstring);
			if (ConnectionState.Open != conn.State) conn.Open();
			var command = new SqlCommand("sp_posInsertCenovnikLog", conn);
			command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

			// The cashier id is a long but is sent as an Int parameter, and posNumber is sent as
			// SmallInt.
			command.Parameters.Add("@Fk_Kasir", SqlDbType.Int).Value = idCashier;
			command.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = posNumber;
			command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = receiptNo;
			command.Parameters.Add("@Fk_Artikal", SqlDbType.Int).Value = idItem;
			command.Parameters.Add("@Fk_OrgJedinica", SqlDbType.Int).Value = idSector;
			command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

			try
			{
				command.ExecuteNonQuery();
				// The info line is written only after the procedure succeeds; a SQL error is
				// logged as a warning and not passed back to the caller.
				Logger.Log.InfoFormat("Logger - sp_posInsertCenovnikLog: CashierId {0},idItem {1},posNumber {2},receiptNo {3}, idSector {4}", idCashier, idItem, posNumber, receiptNo, idSector);
			}
			catch (SqlException ex)
			{
				Logger.Log.Warn("Error while logging - sp_posInsertCenovnikLog", ex);
			}
			finally
			{
				conn.Dispose();
			}
		}

		public void InsertOpenDrawerLog(Guid idSession, long idCashierAuthorized, string connectionstring)
		{
			if (Albeno.Pos.SCO.Configuration.JE_SCO) return;

			var conn = new SqlConnection(connectionstring);
			if (ConnectionState.Open != conn.State) conn.Open();
			var command = new SqlCommand("sp_posInsertOtvaranjeFijokeLog", conn);
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = 60;

			command.Parameters.Add("@ID_SesijePrijavaRada", SqlDbType.UniqueIdentifier).Value = idSession;
			command.Parameters.Add("@Fk_KasirAutorizovao", SqlDbType.Int).Value = idCashierAuthorized;
			command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

			try
			{
				// Unlike the price-list log, the info line here is written before the procedure
				// runs, so it appears even when the insert then fails.
				Logger.Log.InfoFormat("Logger - sp_posInsertOtvaranjeFijokeLog: @ID_SesijePrijavaRada {0},Fk_KasirAutorizovao {1}", idSession, idCashierAuthorized);
				command.ExecuteNonQuery();
			}
			catch (SqlException ex)
			{
				Logger.Log.Warn("Error while logging - sp_posInsertOtvaranjeFijokeLog", ex);
			}
			finally
			{
				conn.Dispose();
			}
		}

		public Errors InsertAutorizacijaKasir(Guid idSession, long idCashierAuthorized, Albeno.Pos.Devices.AutorizacijaKasirType autorizacijaKasirType, string buffer, string connectionstring)
		{
			Errors errors = null;
			// Returns null both for self-checkout builds and for a successful insert, so null does
			// not mean the row was written.
			if (Albeno.Pos.SCO.Configuration.JE_SCO) return errors;

			var conn = new SqlConnection(connectionstring);
			if (ConnectionState.Open != conn.State) conn.Open();
			var command = new SqlCommand("sp_posInsertAutorizacijaKasir", conn);
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = 60;

			command.Parameters.Add("@ID_SesijePrijavaRada", SqlDbType.UniqueIdentifier).Value = idSession;
			command.Parameters.Add("@TipAutorizacije", SqlDbType.SmallInt).Value = (short)autorizacijaKasirType;
			command.Parameters.Add("@Fk_KasirAutorizovao", SqlDbType.Int).Value = idCashierAuthorized;
			// An empty or null buffer leaves @Opis out of the call altogether.
			if (!string.IsNullOrEmpty(buffer))
			{
				command.Parameters.Add("@Opis", SqlDbType.NVarChar, 200).Value = buffer;
			}
			command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

			try
			{
				Logger.Log.InfoFormat("Logger - sp_posInsertAutorizacijaKasir: @ID_SesijePrijavaRada {0},Fk_KasirAutorizovao {1}", idSession, idCashierAuthorized);
				command.ExecuteNonQuery();
			}
			catch (SqlException ex)
			{
				// SQL errors are both returned to the caller and logged; open failures before the
				// try propagate instead.
				errors = new Errors(ex.Message);
				Logger.Log.Warn("Error while logging - sp_posInsertAutorizacijaKasir", ex);
			}
			finally
			{
				conn.Dispose();
			}
			
			return errors;
		}


		#endregion

        public void Stop()
        {
            try
            {
                if (null != connection)
                {
                    // Setting the field to null makes the next reader method create a new
                    // SqlConnection; errors while closing are logged, not thrown.
                    if (ConnectionState.Closed != connection.State) connection.Close();
                    connection = null;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn("Exception has been caught while closing connection.", e);
            }
        }

		/// <summary>
		/// Logs client informations during automatic update.
		/// </summary>
		/// <param name="version">Update version</param>
		/// <param name="sector">POS sector</param>
		/// <param name="posNumber">POS number</param>
		/// <param name="description">Description by <see cref="Strings"/> class.</param>
		/// <param name="errorInfo">Error details.</param>
		/// <param name="connectionstring">Database connection string.</param>
		public static Errors AutomaticUpdateLogger(string version, int sector, int posNumber, string description, string errorInfo, string connectionstring)
		{
			try
			{
				using (var connection = new SqlConnection(connectionstring))
				{
					if (ConnectionState.Open != connection.State) connection.Open();
					var command = new SqlCommand("sp_UpisUtablicuUpdateKaseLogZaglavlje", connection);
					command.CommandType = CommandType.StoredProcedure;
					command.CommandTimeout = 150;
					// The header and line inserts share one transaction, so a failed line insert
					// also rolls back its header.
					using (var transaction = connection.BeginTransaction())
					{
                        DateTime now = DateTime.Now;
						string log = string.Empty;

						try
						{
							command.Transaction = transaction;
							command.Parameters.Add("@Verzija", SqlDbType.VarChar).Value = version;
                            // @Datum gets only the date part of now (time 00:00:00), while
                            // @DatumVreme below gets the full time; both come from the same
                            // captured moment.
                            command.Parameters.Add("@Datum", SqlDbType.DateTime).Value = now.Date.ToString("yyyy-MM-ddTHH:mm:ss");
							command.Parameters.Add("@OrgJed_ID", SqlDbType.Int).Value = sector;
							command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = posNumber;
							command.Parameters.Add("@Uspelo", SqlDbType.Bit).Value = false;

							var adapter = new SqlDataAdapter(command);
							DataSet dataSet = new DataSet();
							adapter.Fill(dataSet);

							// The first cell of the header result is the new header id; 0 is
							// treated as a failed insert.
							int updateKaseLogZaglavljePtr = int.Parse(dataSet.Tables[0].Rows[0][0].ToString());
							if (updateKaseLogZaglavljePtr == 0)
							{
								transaction.Rollback();
								connection.Close();

								log = "error on insert into table /pos_UpdateKaseLogZaglavlje/";
								
								Logger.Log.InfoFormat("[AutoUpdate ERROR]={0}", log);
								
								return new Errors(log);
							}

							// The same command and transaction are reused for the line insert, so
							// the header parameters must be cleared first.
							command.CommandText = "sp_UpisUtablicuUpdateKaseLogStavka";

							command.Parameters.Clear();
							command.Parameters.Add("@FK_UpdateKaseLogZaglavlje", SqlDbType.Int).Value = updateKaseLogZaglavljePtr;
                            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = now.ToString("yyyy-MM-ddTHH:mm:ss");
							// The description and error text go into NVarChar parameters sized 50
							// and 1000.
							command.Parameters.Add("@Opis", SqlDbType.NVarChar, 50).Value = description;
							command.Parameters.Add("@Zapis", SqlDbType.NVarChar, 1000).Value = errorInfo;

							command.ExecuteNonQuery();
							transaction.Commit();
							connection.Close();
						}
						catch (Exception ex)
						{
							// Any exception in the two inserts rolls back the transaction and is
							// returned as an Errors message.
							transaction.Rollback();
							connection.Close();

							Logger.Log.Error("[AutoUpdate ERROR/Exception-1]=", ex);
							
							return new Errors(ex.Message);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Catches failures outside the inner block, such as opening the connection or
				// starting the transaction.
				Logger.Log.Error("[AutoUpdate ERROR/Exception-2]=", ex);

				return new Errors(ex.Message);
			}
			// Null means both the header and line rows were committed.
			return null;
		}
    }
}
