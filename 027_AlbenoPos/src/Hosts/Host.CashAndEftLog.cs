/*
 * Database access for the cash register and EFT card terminal: fiscalization settings, cash
 * deposit and sales totals, end-of-day terminal reports and per-transaction terminal records, all
 * read or written through stored procedures. Most methods share one pattern: create the shared
 * connection field if it is null, open it if it is not open, run one procedure with a 60-second
 * timeout, read the first result row or the return value, call Stop and return null for success or
 * an Errors object for failure. EftCloseDayLog instead opens its own connection and wraps a header
 * insert and its item inserts in one transaction. SetEftTransactionDataReceived can run on a
 * command supplied by the caller, and then it leaves Stop to that caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Properties;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using Logger=Albeno.Pos.Logger;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    internal partial class Host
    {
        /// <summary>
        /// FiscalizationOnLineConfiguration
        /// </summary>
        /// <param name="putanjaServisa">putanjaServisa</param>
        /// <returns>IFiscalizationOnLineConfiguration</returns>
        public IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration(string putanjaServisa)
        {
            // With no service path, no database call is made and a default configuration is
            // returned.
            if (string.IsNullOrEmpty(putanjaServisa))
            {
                return new FiscalizationOnLineConfiguration();
            }

            try
            {
                // The connection field is shared by the methods of this class: it is created on
                // first use and reopened when it is not in the Open state.
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                SqlCommand command = new SqlCommand("sp_PosGetOnLineFiscalizationConfiguration", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                // The company, language and work session of the signed-in user identify the
                // configuration row.
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.BigInt).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@jezik_id", SqlDbType.BigInt).Value = User.Point.Sector.Unit.Lang;
                command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;

                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                DataSet table = new DataSet();
                // The procedure must return at least two result sets: the first holds the codes in
                // its first row and the second holds the payment mapping; if either is missing,
                // the indexers throw and the catch below returns a default configuration.
                dataAdapter.Fill(table);

                // Only the first row of the first table is read; ToString turns a DBNull column
                // into an empty string, not a null.
                string businessUnitCode = table.Tables[0].Rows[0]["BusinessUnitCode"].ToString();
                string operatorCode = table.Tables[0].Rows[0]["OperatorCode"].ToString();
                string tcrCode = table.Tables[0].Rows[0]["TcrCode"].ToString();

                Dictionary<int, string> payments = new Dictionary<int, string>();

                // Each row maps an integer payment code to its text value, e.g. rows (1, "A") and
                // (2, "B") give {1: "A", 2: "B"}; a repeated or non-numeric Sifra throws in Add or
                // int.Parse, which ends the whole load with the default configuration.
                foreach (DataRow row in table.Tables[1].Rows)
                {
                    payments.Add(int.Parse(row["Sifra"].ToString()), row["PUNacinPlacanja"].ToString());
                }
                var fiscalizationOnlineConfiguration = new FiscalizationOnLineConfiguration() { BusinessUnitCode = businessUnitCode, OperatorCode = operatorCode, TcrCode = tcrCode, 
                    PutanjaServisa = putanjaServisa,
                    PaymentsPos2PU=payments

                };
                // Stop is also called by the finally block, so it runs twice on this success path.
                Stop();
                return fiscalizationOnlineConfiguration;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.FiscalizationOnLineConfiguration()", ex);
            }
            finally
            {
                Stop();
                
            }

            // Reached only after an exception, so callers get an empty configuration rather than
            // an exception and cannot tell this from the empty-path case above.
            return new FiscalizationOnLineConfiguration();

        }


        /// <summary>
        /// Ažurira depozit na knjiškoj raspoloživosti novca u kasi
        /// </summary>
        /// <param name="deposit">deposit</param>
        /// <param name="amount">amount</param>
        /// <param name="user">user</param>
        /// <param name="update">update</param>
        /// <returns>null=ok or Errors(message)</returns>
        public Errors UpdateDeposit(int deposit, decimal amount, int user, bool update)
        {
            // Stays empty unless an exception occurs, so a non-zero procedure result comes back as
            // Errors with an empty message.
            string message = string.Empty;
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand command = new SqlCommand("sp_posUpdateRacunFinTransakcija_Kolekcija", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = deposit;
                command.Parameters.Add("@fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;
                command.Parameters.Add("@Iznos", SqlDbType.Decimal).Value = amount;
                // The timestamp is the local clock of the register, taken when the call is made.
                command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = DateTime.Now;
                command.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;
                // The update flag is passed straight through as the procedure's bit parameter; the
                // choice between its two cases is made inside the procedure.
                command.Parameters.Add("@DaLiUpis", SqlDbType.Bit).Value = update;

                // The procedure's integer return value is the outcome: zero means success and
                // anything else is a failure.
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                DataSet table = new DataSet();
                dataAdapter.Fill(table);

                // Parsing the return value through its string form throws if it is DBNull, which
                // lands in the catch below.
                long idReturn = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

                // Only a zero return value gives null; Stop is called on this path and again
                // before the error return below on every other path.
                if (idReturn == 0)
                {
                    Stop();
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.UpdateDeposit()", ex);
                message = ex.Message;
            }
            Stop();
            return new Errors(message);

        }

        /// <summary>
        /// Vraća vrednost prodaje u prijavi rada u valuti domicilne države i vraća null ako nema greške ili new Errors(83) ako ima greške
        /// </summary>
        /// <param name="cash">cash (out)</param>
        /// <returns>null=Errors(0) or Errors(83)</returns>
        public Errors GetTotalSaleOnSessionDay(out decimal cash)
        {
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand command = new SqlCommand("sp_GetSumaProdajeNaDanPrijave", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                // Unlike the other reads here, the session is identified by its Id (a GUID) rather
                // than by its Ptr.
                command.Parameters.Add("@GUID_SESIJE", SqlDbType.UniqueIdentifier).Value = user.Session.Id;

                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                DataSet table = new DataSet();
                dataAdapter.Fill(table);

                // The direct cast throws InvalidCastException when the column is DBNull or not a
                // decimal, and that failure is reported as Errors(83) with cash set to zero.
                cash = (decimal)table.Tables[0].Rows[0]["trenutnaProdaja"];
                Stop();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetTotalSaleOnSessionDay()", ex);
            }
            finally
            {
                Stop();
            }

            // The out parameter must be assigned on every path that leaves normally, so a failed
            // read reports zero.
            cash = 0M;
            return new Errors(83);
        }


        /// <summary>
        /// Vraća stanje novca u kasi i vraća null ako nema greške ili new Errors(83) ako ima greške
        /// </summary>
        /// <returns>null=Errors(0) or Errors(83)</returns>
        public Errors GetCashInRegister(CheckStatusCash checkStatusCash)
        {
            // The caller supplies the CheckStatusCash object and this method fills it in place; on
            // failure all its fields are reset to zero or false.
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand command = new SqlCommand("sp_PosGetStanjeNovcaUKasi", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                // The register is identified by the company, this register's PosNumber and the
                // current work session.
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.BigInt).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@brojKase", SqlDbType.Int).Value = PosNumber;
                command.Parameters.Add("@fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;

                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                DataSet table = new DataSet();
                dataAdapter.Fill(table);

                // Converter.Convert2Decimal is used here, not a direct cast, so column values are
                // converted rather than cast as in the other reads.
                checkStatusCash.StanjeDepozit = Converter.Convert2Decimal(table.Tables[0].Rows[0]["StanjeDepozit"]);
                checkStatusCash.IzlazGotovine = Converter.Convert2Decimal(table.Tables[0].Rows[0]["IzlazGotovine"]);
                checkStatusCash.Gotovina = Converter.Convert2Decimal(table.Tables[0].Rows[0]["Gotovina"]);
                checkStatusCash.StanjeKase = Converter.Convert2Decimal(table.Tables[0].Rows[0]["StanjeKase"]);
                // These two columns are read in their own try blocks so that a result set without
                // them still succeeds: a missing StanjeKase_Minus_DepozitGift falls back to the
                // StanjeKase value, and a missing DaLiDepozitGift becomes false.
                try
                {
                    checkStatusCash.StanjeKase_Minus_DepozitGift = Converter.Convert2Decimal(table.Tables[0].Rows[0]["StanjeKase_Minus_DepozitGift"]);
                }
                catch
                {
                    checkStatusCash.StanjeKase_Minus_DepozitGift = Converter.Convert2Decimal(table.Tables[0].Rows[0]["StanjeKase"]);
                }
                try
                {
                    checkStatusCash.DaLiDepozitGift = Converter.Convert2Bool(table.Tables[0].Rows[0]["DaLiDepozitGift"]);
                }
                catch
                {
                    checkStatusCash.DaLiDepozitGift = false;
                }
                Stop();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetCashInRegister()", ex);
            }
            finally
            {
                Stop();
            }

            // Reached only after an exception; every field is cleared so that values partly copied
            // before the failure are not left behind.
            checkStatusCash.StanjeDepozit = 0;
            checkStatusCash.IzlazGotovine= 0;
            checkStatusCash.Gotovina = 0;
            checkStatusCash.StanjeKase = 0;
            checkStatusCash.StanjeKase_Minus_DepozitGift = 0;
            checkStatusCash.DaLiDepozitGift = false;

            return new Errors(83);
        }

        /// <summary>
        /// Vraća trenutni depozit na knjiškoj raspoloživosti novca u kasi i vraća null ako nema greške ili new Errors(83) ako ima greške.
        /// </summary>
        /// <param name="cash">cash (out)</param>
        /// <returns>null=Errors(0) or Errors(83)</returns>
        public Errors GetDeposit(out decimal cash)
        {
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                
                SqlCommand command = new SqlCommand("sp_PosGetStanjeGotovine", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                // The cash amount is looked up by company and register number only, with no
                // session parameter.
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.BigInt).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@brojKase", SqlDbType.Int).Value = PosNumber;

                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                DataSet table = new DataSet();
                dataAdapter.Fill(table);

                // As in GetTotalSaleOnSessionDay, a DBNull or non-decimal IznosGotovine makes the
                // cast throw, giving zero and Errors(83).
                cash = (decimal)table.Tables[0].Rows[0]["IznosGotovine"];
                Stop();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetDeposit()", ex);
            }
            finally
            {
                Stop();
            }
            cash = 0M;
            return new Errors(83);
        }

        /// <summary>
        /// Dnevni izvještaj EFT-PoS terminala  sp_InsertPosTerminalKrajDanaZaglavlje, sp_InsertPosTerminalKrajDanaStavke
        /// </summary>
        /// <param name="response">response</param>
        /// <returns>null=ok or Erros(83)=error</returns>
        public Errors EftCloseDayLog(AuthorizationReponse response)
        {
            // Set to false by any failure inside the transaction; the finally block uses it to
            // choose between commit and rollback, and the end of the method uses it to choose the
            // return value.
            bool poQueryOk = true;
            // Holds the procedure currently running, so the error log in the catch names the
            // header or item procedure that failed.
            string procedureName = "sp_InsertPosTerminalKrajDanaZaglavlje";

            // A null response is logged and null is returned without touching the database.
            if(response == null)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.EftCloseDayLog()...AuthorizationReponse parameter is null");
                return null;
            }

            // The new GUID is the header key; every item row passes it as @Guid_Id_Zaglavlje so
            // the items link to this header.
            Guid guid = Guid.NewGuid();

            DateTime datetime;
            try
            {
                // The terminal's date text is parsed with the culture of the company's LCID, so
                // the expected day and month order follows that setting.
                datetime = DateTime.Parse(response.TransactionDate, new System.Globalization.CultureInfo(this.GetCompany.Lcid));
            }
            catch (Exception ex)
            {
                // On a parse failure the date becomes today at 00:00:00, and the response's
                // TransactionDate text is rewritten in yyyy-MM-ddTHH:mm:ss form so that later
                // readers of the response see the same fallback value.
                datetime = DateTime.Now.Date;
                try
                {
                    response.TransactionDate = datetime.ToString("yyyy-MM-ddTHH:mm:ss");
                }
                catch
                {
                    // This fixed text is used only if formatting the fallback date itself throws.
                    response.TransactionDate = "01.01.2000 00:00:00";
                }
                Logger.Log.Error("Albeno.Pos.Hosts.Host.EftCloseDayLog()...on @datumVrijeme parameter parse", ex);
            }
            // The info log is wrapped in its own try so that a failure while formatting the log
            // values cannot stop the insert.
            if (Logger.Log.IsInfoEnabled)
            {
                try
                {
                    Logger.Log.InfoFormat("exec {0}. @Guid_Id={1}, @ID_PrijavaRada={2},@DatumVrijeme={3},@BID={4},@TID={5}, @KrajDanaTotal={6}",
                    procedureName, guid, this.User.Session.Id, datetime, response.BatchNumber, response.TID, response.Amount1);
                }
                catch(Exception ex)
                {
                    Logger.Log.Error("Albeno.Pos.Hosts.Host.EftCloseDayLog()...on parse log parameters ERROR", ex);
                }
                
            }

            // A separate connection is used here instead of the shared field so that the header
            // and its items run in one transaction of their own; the using block disposes it on
            // every path.
            using (SqlConnection cn = new SqlConnection(this.connectionString))
            {
               
                
                // Opening the connection and starting the transaction happen outside the try, so a
                // failure there propagates to the caller instead of becoming Errors(83).
                if (cn.State != ConnectionState.Open) { cn.Open(); }

                SqlCommand command = new SqlCommand(procedureName, cn);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                using (SqlTransaction transaction = cn.BeginTransaction())
                {
                    try
                    {
                        // The command must be enlisted in the transaction before it runs, because
                        // the connection has a pending local transaction.
                        command.Transaction = transaction;
                        //zaglavlje
                        command.Parameters.Add("@Guid_Id", SqlDbType.UniqueIdentifier).Value = guid;
                        command.Parameters.Add("@ID_PrijavaRada", SqlDbType.UniqueIdentifier).Value = this.User.Session.Id;
                        command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = datetime;
                        command.Parameters.Add("@BID", SqlDbType.NVarChar, 50).Value = response.BatchNumber;
                        command.Parameters.Add("@TID", SqlDbType.NVarChar, 50).Value = response.TID;
                        // Amount1 carries the day total and Amount2 the total transaction count
                        // from the terminal's close-day response.
                        command.Parameters.Add("@KrajDanaTotal", SqlDbType.Decimal).Value = response.Amount1;
                        command.Parameters.Add("@KrajDanaUkupnoTransakcija", SqlDbType.Int).Value = response.Amount2;
                        command.Parameters.Add("@ECRProtocolType", SqlDbType.TinyInt).Value = (short)response.ECRProtocolType;
                        command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                        command.ExecuteNonQuery();

                        long idReturn = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                        // A zero return value is a failed insert; throwing sends control to the
                        // catch, which marks the query as failed so the finally block rolls back.
                        if (idReturn == 0)
                        {
                            throw new Exception();
                        }

                        //stavke
                        command.Parameters.Clear();

                        procedureName = "sp_InsertPosTerminalKrajDanaStavke";
                        command.CommandText = procedureName;

                        // The item parameters are added once without values and then refilled for
                        // each item, so every execution sends the full set.
                        command.Parameters.Add("@Guid_Id_Zaglavlje", SqlDbType.UniqueIdentifier).Value = guid;
                        command.Parameters.Add("@TipKartice", SqlDbType.NVarChar, 50);
                        command.Parameters.Add("@Naplaceno", SqlDbType.Decimal);
                        command.Parameters.Add("@NaplacenoBrojTransakcija", SqlDbType.Int);
                        command.Parameters.Add("@Isplaceno", SqlDbType.Decimal);
                        command.Parameters.Add("@IsplacenoBrojTransakcija", SqlDbType.Int);
                        command.Parameters.Add("@Storno", SqlDbType.Decimal);
                        command.Parameters.Add("@StornoBrojTransakcija", SqlDbType.Int);
                        command.Parameters.Add("@Ukupno", SqlDbType.Decimal);
                        command.Parameters.Add("@UkupnoTransakcija", SqlDbType.Int);
                        command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                        // Each TotalV3 entry becomes one item row; an empty list leaves only the
                        // header, which is still committed.
                        foreach (TotalV3 item in response.TotalV3)
                        {
                            if (Logger.Log.IsInfoEnabled)
                            {
                                Logger.Log.InfoFormat(
                                    "exec {0}: @Guid_Id_Zaglavlje={1}, @TipKartice={2}, @Naplaceno={3}, @NaplacenoBrojTransakcija={4}, @Isplaceno={5}, @IsplacenoBrojTransakcija={6}, @Storno={7}, @StornoBrojTransakcija={8}, @Ukupno={9}, @UkupnoTransakcija={10}", 
                                    procedureName,
                                    guid, item.AcquirerName,
                                    item.DebitTransactionAmount, item.DebitTransactionCount,
                                    item.RefundTransactionAmount, item.RefundTransactionCount,
                                    item.SpdhHostTotals, item.SpdhTerminalTotals,
                                    item.AcquirerTransactionAmount, item.AcquirerTransactionCount);
                            }
                            // For each amount, an empty text gives 0 for the amount and "0" for
                            // its count, and otherwise the amount is parsed with the local number
                            // format and the count text is passed as-is to the int parameter.
                            command.Parameters["@TipKartice"].Value = item.AcquirerName;
                            command.Parameters["@Naplaceno"].Value = string.IsNullOrEmpty(item.DebitTransactionAmount) ? 0M : decimal.Parse(item.DebitTransactionAmount, Albeno.Pos.Formats.Digits.Local);
                            command.Parameters["@NaplacenoBrojTransakcija"].Value = string.IsNullOrEmpty(item.DebitTransactionAmount) ? "0" : item.DebitTransactionCount;
                            command.Parameters["@Isplaceno"].Value = string.IsNullOrEmpty(item.RefundTransactionAmount) ? 0M : decimal.Parse(item.RefundTransactionAmount, Albeno.Pos.Formats.Digits.Local);
                            command.Parameters["@IsplacenoBrojTransakcija"].Value = string.IsNullOrEmpty(item.RefundTransactionAmount) ? "0" : item.RefundTransactionCount;
                            // The reversal amount comes from SpdhHostTotals and its count from
                            // SpdhTerminalTotals, and both are zeroed when SpdhHostTotals is
                            // empty.
                            command.Parameters["@Storno"].Value = string.IsNullOrEmpty(item.SpdhHostTotals) ? 0M : decimal.Parse(item.SpdhHostTotals, Albeno.Pos.Formats.Digits.Local);
                            command.Parameters["@StornoBrojTransakcija"].Value = string.IsNullOrEmpty(item.SpdhHostTotals) ? "0" : item.SpdhTerminalTotals;
                            command.Parameters["@Ukupno"].Value = string.IsNullOrEmpty(item.AcquirerTransactionAmount) ? 0M : decimal.Parse(item.AcquirerTransactionAmount, Albeno.Pos.Formats.Digits.Local);
                            command.Parameters["@UkupnoTransakcija"].Value = string.IsNullOrEmpty(item.AcquirerTransactionAmount) ? "0" : item.AcquirerTransactionCount; 
                            
                            command.ExecuteNonQuery();
                            // Any item with a zero return value aborts the loop, so either the
                            // header and all items are committed or the rollback removes all of
                            // them.
                            if (long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) == 0)
                            {
                                throw new Exception();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        poQueryOk = false;
                        Logger.Log.Error(procedureName, ex);
                    }
                    finally
                    {
                        // The commit or rollback decision rests on poQueryOk, so every failure
                        // path inside the try must set it to false through the catch.
                        if (poQueryOk)
                        {
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                    }
                }

            }

            // The outcome is reported after the connection has been disposed: Errors(83) for a
            // rolled-back log, null for a committed one.
            if(!poQueryOk)
            {
                return new Errors(83);
            }

            return null;
        }

        /// <summary>
        /// Čita prodaje EFT-POS terminala po transakcijama
        /// </summary>
        /// <param name="total">total</param>
        /// <param name="transactionType">transactionType</param>
        /// <returns>null or Errors</returns>
        public Errors EftTransactionTotal(IList<AdministrativeResponseTotal> total, EftTransactionType transactionType)
        {
            // Starts with code 0; it is replaced by the procedure's return value, then by 719 when
            // a successful call returns no rows.
            Errors errors = new Errors(0);

            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SqlCommand command = new SqlCommand("sp_PosGetTerminalTransakcijaKumulativ", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                // The transaction type's enum value is sent as its integer id, so the enum values
                // must match the ids the procedure expects.
                command.Parameters.Add("@TransactionId", SqlDbType.Int).Value = (int)transactionType;
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = this.User.Point.Sector.Unit.Ptr;

                command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = this.User.Session.Ptr;

                command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = this.User.Point.Sector.Unit.Lang;

                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                DataSet table = new DataSet();
                dataAdapter.Fill(table);

                // A non-zero return value is kept in errors.Ptr and returned as is, and the total
                // list is left unchanged.
                errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

                if (errors.Ptr == 0)
                {
                    // The caller's list is cleared and refilled only when rows came back, so an
                    // empty result keeps the previous contents.
                    if (table.Tables[0].Rows.Count > 0)
                    {
                        total.Clear();

                        foreach (DataRow row in table.Tables[0].Rows)
                        {
                            // Amount is always set to 0; the per-card sum goes into Amount2, and
                            // the row's TransactionId is cast back to the enum.
                            total.Add(new AdministrativeResponseTotal()
                            {
                                CardName = row["CardType"].ToString(),
                                Amount = 0,
                                Amount2 = Converter.Convert2Decimal(row["Amount2"]),
                                EftTransactionType = (EftTransactionType)Converter.Convert2Int(row["TransactionId"]),
                                Count = Converter.Convert2Int(row["TransactionCount"])
                            });
                        }
                        Stop();
                        return null;
                    }
                    // A successful call with no rows is reported as Errors(719) rather than null.
                    errors.Ptr = 719;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are not logged here; the message is stored on the returned object,
                // and Ptr keeps whatever value it held when the exception occurred.
                errors.Message = ex.Message;
            }

            Stop();
            return errors;

        }

        /// <summary>
        /// ažurira tabelu TrTerminalTransakcija podacima vezanim za EFT-POS transatkciju
        /// sp_InsertTrTerminalTransakcija
        /// </summary>
        /// <param name="eftTransactionDataReceived">zapis u tabeli  TrTerminalTransakcija</param>
        /// <param name="idheaderreceipt">Založni broj pod kojim je blagajničko poravnanje zatvoreno u Pos Kasi</param>
        /// <returns>null (Errors(0))=ok or Errors(83)=error</returns>
        public Errors SetEftTransactionDataReceived(EftTransactionDataReceived eftTransactionDataReceived, SqlCommand externalcommand, long idheaderreceipt)
        {
            // The insert either runs on the shared connection or, when externalcommand is given,
            // on the caller's command, which lets the caller run it inside its own connection and
            // transaction.
            try
            {
                decimal total2 = 0;
                // Total2 is read in its own try so that a failing read of that value records 0
                // instead of aborting the insert.
                try
                {
                    total2 = eftTransactionDataReceived.Total2;
                }
                catch
                {
                    total2 = 0;
                }

                SqlCommand command = null;
                // A reused command keeps the connection, transaction, command type and timeout the
                // caller set; only its parameters and text are replaced here, so the caller must
                // have set it up for stored procedures.
                if (externalcommand != null)
                {
                    command = externalcommand;
                    command.Parameters.Clear();
                    command.CommandText = "sp_InsertTrTerminalTransakcija";
                }
                else
                {
                    if (connection == null)
                    {
                        connection = new SqlConnection(connectionString);
                    }
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }


                    command = new SqlCommand("sp_InsertTrTerminalTransakcija", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 60;
                }



                command.Parameters.Add("@fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;
                command.Parameters.Add("@TransactionId", SqlDbType.Int).Value = (int)eftTransactionDataReceived.Id;
                command.Parameters.Add("@TransactionName", SqlDbType.NVarChar).Value = eftTransactionDataReceived.Name;
                command.Parameters.Add("@CardType", SqlDbType.NVarChar).Value = eftTransactionDataReceived.CardType;
                command.Parameters.Add("@CardNumber", SqlDbType.NVarChar).Value = eftTransactionDataReceived.CardNumber;
                command.Parameters.Add("@TransactionNumber", SqlDbType.NVarChar).Value = eftTransactionDataReceived.TransactionNumber;
                command.Parameters.Add("@AuthorizationCode", SqlDbType.NVarChar).Value = eftTransactionDataReceived.AuthorizationCode;
                command.Parameters.Add("@Amount", SqlDbType.Decimal).Value = eftTransactionDataReceived.Total;
                command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = DateTime.Now;

                command.Parameters.Add("@StateError", SqlDbType.TinyInt).Value = eftTransactionDataReceived.ErrorState;

                // idheaderreceipt links this terminal record to the receipt header under which the
                // payment was closed.
                command.Parameters.Add("@Fk_ZaglavljeRacuna", SqlDbType.BigInt).Value = idheaderreceipt;
                command.Parameters.Add("@TransactionIdentifier", SqlDbType.NVarChar, 50).Value = eftTransactionDataReceived.TransactionIdentifier;

                // Amount2 and Installments are sent only when positive; otherwise they are left
                // out of the call entirely.
                if (total2 > 0)
                {
                    command.Parameters.Add("@Amount2", SqlDbType.Decimal).Value = total2;
                }
                if (eftTransactionDataReceived.Installments > 0)
                {
                    command.Parameters.Add("@Installments", SqlDbType.SmallInt).Value = eftTransactionDataReceived.Installments;
                }
                command.Parameters.Add("@Sequence", SqlDbType.SmallInt).Value = eftTransactionDataReceived.Sequence;
                // The slip fields are sent only when the authorization response is present; each
                // text value goes through the converter, and the three merchant and bank fields
                // become DBNull when empty.
                if (eftTransactionDataReceived.AuthorizationReponse != null)
                {
                    command.Parameters.Add("@TransactionFlag", SqlDbType.NVarChar, 2).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.TransactionFlag);
                    command.Parameters.Add("@TransactionNameHeader", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.TransactionName);
                    command.Parameters.Add("@MidNumber", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.MidNumber);
                    command.Parameters.Add("@TID", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.TID);
                    command.Parameters.Add("@TransactionDate", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.TransactionDate);
                    command.Parameters.Add("@TransactionTime", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.TransactionTime);
                    command.Parameters.Add("@CurrencySymbol", SqlDbType.NVarChar, 10).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.CurrencySymbol);
                    command.Parameters.Add("@BatchNumber", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.BatchNumber);
                    command.Parameters.Add("@Acquirer", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.Acquirer);
                    command.Parameters.Add("@ExpirationDate", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.ExpirationDate);
                    command.Parameters.Add("@Aid", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.Aid);
                    command.Parameters.Add("@CompanyName", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.CompanyName);
                    command.Parameters.Add("@DisplayMessage", SqlDbType.NVarChar, 30).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.DisplayMessage);
                    command.Parameters.Add("@SignatureLine", SqlDbType.NVarChar, 2).Value = PrintSlipLogAuthorizationReponseConverter.InputStringAsObject(eftTransactionDataReceived.AuthorizationReponse.SignatureLine);
                    command.Parameters.Add("@RemainingValue", SqlDbType.Decimal).Value = PrintSlipLogAuthorizationReponseConverter.InputDecimalAsObject(eftTransactionDataReceived.AuthorizationReponse.RemainingValue);
                    command.Parameters.Add("@ECRProtocolType", SqlDbType.TinyInt, 2).Value = (short)eftTransactionDataReceived.AuthorizationReponse.ECRProtocolType;

                    command.Parameters.Add("@MerchantName", System.Data.SqlDbType.NVarChar, 50).Value = string.IsNullOrEmpty(eftTransactionDataReceived.AuthorizationReponse.MerchantName) ? System.Convert.DBNull : eftTransactionDataReceived.AuthorizationReponse.MerchantName;
                    command.Parameters.Add("@MerchantAddress", System.Data.SqlDbType.NVarChar, 500).Value = string.IsNullOrEmpty(eftTransactionDataReceived.AuthorizationReponse.MerchantAddress) ? System.Convert.DBNull : eftTransactionDataReceived.AuthorizationReponse.MerchantAddress;
                    command.Parameters.Add("@Bank", System.Data.SqlDbType.NVarChar, 25).Value = string.IsNullOrEmpty(eftTransactionDataReceived.AuthorizationReponse.Bank) ? System.Convert.DBNull : eftTransactionDataReceived.AuthorizationReponse.Bank;

                }

                // The return value is checked as the result: zero means the row was written.
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                int returnId = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

                // Stop is called only when this method used the shared connection; with an
                // external command the caller keeps control of its connection and transaction.
                if (returnId == 0)
                {
                    if (externalcommand == null)
                    {
                        Stop();
                    }
                    
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.SetEftTransactionDataReceived()", ex);
            }
            // Reached after a non-zero return value or an exception; the same rule for Stop
            // applies before Errors(83) is returned.
            if (externalcommand == null)
            {
                Stop();
            }
            
            return new Errors(83);

        }

    }
}
