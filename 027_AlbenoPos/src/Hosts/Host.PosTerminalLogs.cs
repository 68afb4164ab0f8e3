/*
 * Reads and writes POS records for Host through SQL Server stored procedures. The lookup, retry
 * and Get*Log paths share one pattern: create the `connection` field if it is null, open it if
 * needed, run a stored-procedure command, fill a DataSet and read RETURN_VALUE. A code of 0 maps
 * rows onto caller-supplied objects or lists and returns null; 1 returns Errors(75); any other
 * code returns the Errors created at the start; Stop is called before each return. Each public
 * Get*Log method forwards to Server when it is set and otherwise runs its private On* counterpart.
 * The insert helpers either reuse a caller's SqlCommand, resetting its parameters, or open a
 * private connection that they dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.SCO;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Forms;
using Albeno.StartLife.Members;

namespace Albeno.Pos.Hosts
{
    partial class Host
    {
        /// <summary>
        /// Looks up an article by code through sp_PosGetArtikalSifra and copies the first result
        /// row into the builder. It returns null when the procedure returns 0, and an Errors
        /// instance otherwise.
        /// </summary>
        public Errors GetItemByPtr(GiftCardServiceExceptionalItemsOnReceiptBuilder exceptionalItemsOnReceipt, String ptr, int fkst22)
        {
            Errors result = new Errors();

            try
            {
                // The connection is kept in a field and reused across calls. It is created only
                // when null and opened only when not already open, so back-to-back calls share one
                // physical connection.
                if (connection == null) connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open) connection.Open();

                SqlCommand command;

                command = new SqlCommand("sp_PosGetArtikalSifra", this.connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                // The company key and language come from
                // exceptionalItemsOnReceipt.host.User.Point.Sector.Unit. Every link in that chain
                // must be non-null. A null link throws NullReferenceException, which the outer
                // catch turns into an Errors carrying the exception message.
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = exceptionalItemsOnReceipt.host.User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = exceptionalItemsOnReceipt.host.User.Point.Sector.Unit.Lang;
                command.Parameters.Add("@Sifra", SqlDbType.NVarChar, 25).Value = ptr;
                command.Parameters.Add("@fk_st_22", SqlDbType.Int).Value = fkst22;
                // The procedure's integer return code arrives in this parameter. It is read only
                // after Fill has consumed the result set, which is when SqlClient populates return
                // values.
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);

                // The return code is parsed from its string form. A DBNull value becomes an empty
                // string, which makes Int32.Parse throw FormatException, and that exception is
                // handled by the outer catch.
                int retval = Int32.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (retval == 0)
                {
                    // A return code of 0 is taken to mean at least one row exists. An empty first
                    // table throws IndexOutOfRangeException, which the outer catch reports.
                    DataRow dr = dataset.Tables[0].Rows[0];
                    //Set properties on init                     
                    try
                    {
                        // Each column is copied inside its own try block. A missing column, a
                        // DBNull value or a type mismatch leaves only that property unchanged, and
                        // the remaining columns are still applied.
                        exceptionalItemsOnReceipt.Id = (int)dr["fk_artikal"];
                    }
                    catch (Exception e) { }
                            
                    try
                    {
                        exceptionalItemsOnReceipt.IdEan = (int)dr["fk_artikalEan"];

                    }
                    catch (Exception e) { }
                            
                    try
                    {
                        exceptionalItemsOnReceipt.Name = dr["NazivArt"].ToString();
                    }
                    catch (Exception e) { }

                    try
                    {
                        exceptionalItemsOnReceipt.Barcode = dr["Barkod"].ToString();

                    }
                    catch (Exception e) { }

                    try
                    {
                        // The unboxing cast needs the column to be exactly decimal. An int or
                        // float column throws InvalidCastException, and Count keeps its previous
                        // value.
                        exceptionalItemsOnReceipt.Count = (decimal)dr["VaziZa"];

                    }
                    catch (Exception e) { }
                    // FkSt22 is always taken from the argument, even when some of the column
                    // copies above failed.
                    exceptionalItemsOnReceipt.FkSt22 = fkst22;
                        
                    Logger.Log.InfoFormat(@"Set GiftCardServiceExceptionalItemsOnReceiptBuilder: fk_artikal {0} fk_artikalEan {1} NazivArt {2} Barkod {3} VaziZa {4}",
                            exceptionalItemsOnReceipt.Id,
                            exceptionalItemsOnReceipt.IdEan,
                            exceptionalItemsOnReceipt.Name,
                            exceptionalItemsOnReceipt.Barcode,
                            exceptionalItemsOnReceipt.Count);


                    this.Stop();

                    // Null is the success signal that callers test for.
                    return null;
                }
                if (retval == 1)
                {
                    // Only return code 1 is mapped to Errors(75). Codes such as 2 fall through and
                    // return the Errors instance created at the top.
                    result = new Errors(75);
                    Logger.Log.Error(String.Format("Albeno.Pos.Hosts.Host.GetItemByPtr() {0}", result));
                }

                this.Stop();

                return result;
            }
            catch (Exception e)
            {
                // The exception text is copied into the result. Control then continues to the Stop
                // call and return below, so exceptions never escape this method.
                result.Message = e.Message;
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetItemByPtr()", e);
            }
            this.Stop();
            return result;
        }


        /// <summary>
        /// Stores a receipt's loyalty transaction payload, error text, completion flag and
        /// operation type through sp_SetLayaltyTransactionForRetry. Any execution that does not
        /// throw returns null. An exception returns Errors carrying its message.
        /// </summary>
        public Errors OnSetLayaltyTransactionForRetry(Guid guidReceipt, string payLoad, string errorInfo, bool finished, int transactionFlag, int operationType)
        {
            Errors result = new Errors();

            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);


                if (connection.State != ConnectionState.Open) connection.Open();

                SqlCommand command;

                command = new SqlCommand("sp_SetLayaltyTransactionForRetry", this.connection);
                command.CommandType = CommandType.StoredProcedure;
                // The timeout is int.MaxValue - 1 seconds, which is 2,147,483,646 seconds or
                // roughly 68 years. In practice the call waits for the procedure to finish.
                command.CommandTimeout = int.MaxValue - 1;

                command.Parameters.Add("@Pk_GuidRacunZaglavlje", SqlDbType.UniqueIdentifier).Value = guidReceipt;
                // A size of -1 maps the parameter to NVARCHAR(MAX), so the payload is not
                // length-limited here. The error text below is declared as NVarChar(500).
                command.Parameters.Add("@MetaData", SqlDbType.NVarChar, -1).Value = payLoad;
                command.Parameters.Add("@Poslato", SqlDbType.Bit).Value = finished;
                command.Parameters.Add("@TransactionFlag", SqlDbType.Int).Value = transactionFlag;
                command.Parameters.Add("@ErrorInfo", SqlDbType.NVarChar, 500).Value = errorInfo;
                command.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = operationType;

                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                this.Stop();
                return null;
               
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                Logger.Log.Error("Albeno.Pos.Hosts.Host.OnSetLayaltyTransactionForRetry()", e);
            }

            this.Stop();
            return result;

        }


        /// <summary>
        /// Collects terminal IDs, either through Server when one is set or by querying the local
        /// database. The caller's tidList receives the IDs, and the returned Errors reports failure
        /// or an empty result.
        /// </summary>
        public Errors GetPosTransactionTidLog(PosTransactionPrintLogParameters logParameters, List<string> tidList)
        {
            if (this.Server != null) return this.Server.GetPosTransactionTidLog(logParameters, tidList);
            return this.OnGetPosTransactionTidLog(logParameters, tidList);
        }

        private Errors OnGetPosTransactionTidLog(PosTransactionPrintLogParameters logParameters, List<string> tidList)
        {

            Errors result = new Errors();

            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open) connection.Open();

                SqlCommand command;

                command = new SqlCommand("sp_GetPosTrTerminalTransakcijaLog", this.connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = int.MaxValue - 1;
                command.Parameters.Add("@TID", SqlDbType.NVarChar, 30).Value = string.Empty;
                // The date is sent as text in year-month-day T hour:minute:second form. The
                // DateTime-typed parameter converts it back when the command executes.
                command.Parameters.Add("@Datum", SqlDbType.DateTime).Value = logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                command.Parameters.Add("@CardType", SqlDbType.NVarChar, 25).Value = string.Empty;
                command.Parameters.Add("@Amount", SqlDbType.Decimal).Value = 0;
                // Only this TID listing sends @model, with the value 1. The full transaction log
                // query further down leaves it out.
                command.Parameters.Add("@model", SqlDbType.Decimal).Value = 1;
                command.Parameters.Add("@Fk_Orgjed", SqlDbType.Int).Value = logParameters.SectorId;
         

                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);

                int retval = Int32.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (retval == 0)
                {
                    foreach (DataRow dr in dataset.Tables[0].Rows)
                    {
                        // DBNull.ToString() yields an empty string, so both NULL and blank TID
                        // values are skipped.
                        if (!string.IsNullOrEmpty(dr["TID"].ToString()))
                        {
                            tidList.Add(dr["TID"].ToString());
                        }
                    }
                    Stop();

                    // The count includes any entries the caller already put into tidList. A
                    // pre-filled list therefore never produces the message error, even when the
                    // query added nothing.
                    return tidList.Count == 0 ? new Errors("Ne postoje zabeleženi TID u logovima za izabrani period.") : null;
                }
                if (retval == 1)
                {
                    result = new Errors(75);
                    Logger.Log.Error(String.Format("Albeno.Pos.Hosts.Host.OnGetPosTransactionTidLog() {0}", result));
                }

                Stop();
                return result;

            }
            catch (Exception e)
            {
                result.Message = e.Message;
                Logger.Log.Error("Albeno.Pos.Hosts.Host.OnGetPosTransactionTidLog()", e);
            }

            Stop();
            return result;
        }

        /// <summary>
        /// Fills reponses with card transaction log entries for the given filters. Server is used
        /// when set, otherwise the local query.
        /// </summary>
        public Errors GetPosTransactionLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {
            if (this.Server != null) return this.Server.GetPosTransactionLog(logParameters, reponses);
            return this.OnGetPosTransactionLog(logParameters, reponses);
        }




        /// <summary>
        /// Filters sp_GetPosTrTerminalTransakcijaLog by TID, date, card type, amount and sector,
        /// and turns each returned row into an AuthorizationReponse appended to reponses. If an
        /// exception occurs mid-loop, the rows added so far stay in the caller's list.
        /// </summary>
        private Errors OnGetPosTransactionLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {

            Errors result = new Errors();

            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open) connection.Open();

                SqlCommand command;

                command = new SqlCommand("sp_GetPosTrTerminalTransakcijaLog", this.connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = int.MaxValue - 1;
                command.Parameters.Add("@TID", SqlDbType.NVarChar, 30).Value = logParameters.TID;
                command.Parameters.Add("@Datum", SqlDbType.DateTime).Value = logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                command.Parameters.Add("@CardType", SqlDbType.NVarChar, 25).Value = logParameters.CardType;
                command.Parameters.Add("@Amount", SqlDbType.Decimal).Value = logParameters.Amount; 
                command.Parameters.Add("@Fk_Orgjed", SqlDbType.Int).Value = logParameters.SectorId;
         

                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);

                int retval = Int32.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (retval == 0)
                {
                    AuthorizationReponse response=null;
                    foreach (DataRow dr in dataset.Tables[0].Rows)
                    {
                        response = new AuthorizationReponse();
                        // Text columns are read with ToString. A NULL value therefore becomes an
                        // empty string rather than null.
                        response.AuthorizationCode = dr["AuthorizationCode"].ToString();
                        response.TransactionNumber = dr["TransactionNumber"].ToString();
                        response.CardType = dr["CardType"].ToString();
                        response.CardNumber = dr["CardNumber"].ToString();
                        response.TransactionIdentifier = dr["TransactionIdentifier"].ToString();
                        response.TID = dr["TID"].ToString();
                        response.MerchantName = dr["MerchantName"].ToString();
                        response.MerchantAddress = dr["MerchantAddress"].ToString();
                        response.TransactionName = dr["TransactionNameHeader"].ToString();
                        response.BatchNumber = dr["BatchNumber"].ToString();
                        response.TransactionDate = dr["TransactionDate"].ToString();
                        response.TransactionTime = dr["TransactionTime"].ToString();
                        response.ExpirationDate = dr["ExpirationDate"].ToString();
                        response.MidNumber = dr["MidNumber"].ToString();                        
                        response.CompanyName = dr["CompanyName"].ToString();
                        response.SignatureLine = dr["SignatureLine"].ToString();
                        response.CurrencySymbol = dr["CurrencySymbol"].ToString();
                        response.Aid = dr["Aid"].ToString();
                        response.DisplayMessage = dr["DisplayMessage"].ToString();
                        // The Amount column is stored in Amount1, and the Amount2 column in
                        // Amount2.
                        response.Amount1 = Converter.Convert2Decimal(dr["Amount"].ToString());
                        response.Amount2 = Converter.Convert2Decimal(dr["Amount2"].ToString());
                        response.Acquirer = dr["Acquirer"].ToString();
                        // Casting an int to an enum does not validate the value. A number with no
                        // matching ECRProtocolType member is kept as that raw number.
                        response.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(dr["ECRProtocolType"].ToString());
                        response.TransactionFlag = dr["TransactionFlag"].ToString();
                        // The card reader info, PIN entry status and terminal ID fields are not
                        // part of the result set. They are given fixed defaults instead.
                        response.CardReaderInfo = "";
                        response.PinEntryStatus = false;
                        response.RemainingValue = Converter.Convert2Decimal(dr["RemainingValue"].ToString());
                        response.Installments = Converter.Convert2Int(dr["Installments"].ToString());
                        // The EFT transaction type comes from the TransactionId column.
                        response.EftTransactionType = (EftTransactionType)Converter.Convert2Int(dr["TransactionId"].ToString());
                        response.TherminalId ="";
                        reponses.Add(response);
                    }
                    Stop();

                    // As in the TID listing, entries that were in reponses before the call count
                    // toward this emptiness check.
                    return reponses.Count == 0 ? new Errors("Ne postoje realizovane POS transakcije za izabrane uslove.") :null;
                }
                if (retval == 1)
                {
                    result = new Errors(75);
                    Logger.Log.Error(String.Format("Albeno.Pos.Hosts.Host.GetPosTransactionLog() {0}", result));
                }

                Stop();
                return result;

            }
            catch (Exception e)
            {
                result.Message = e.Message;
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetPosTransactionLog()", e);
            }

            Stop();
            return result;
        }

        /// <summary>
        /// Fills reponses with close-of-day header entries. Server is used when set, otherwise the
        /// local query.
        /// </summary>
        public Errors GetPosCloseDayHeaderLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {
            if (this.Server != null) return this.Server.GetPosCloseDayHeaderLog(logParameters, reponses);
            return this.OnGetPosCloseDayHeaderLog(logParameters, reponses);
        }




        /// <summary>
        /// Loads close-of-day headers for a TID and date. Each row becomes an AuthorizationReponse
        /// whose GuidParameterHelper holds the header key that OnGetPosCloseDayDetailsLog later
        /// needs. Unlike the transaction log, an empty result still returns null.
        /// </summary>
        private Errors OnGetPosCloseDayHeaderLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {

            Errors result = new Errors();

            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open) connection.Open();

                SqlCommand command;

                command = new SqlCommand("sp_GetPosTrTerminalKrajDanaZaglavljeLog", this.connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = int.MaxValue - 1;
                command.Parameters.Add("@TID", SqlDbType.NVarChar, 50).Value = logParameters.TID;
                command.Parameters.Add("@Datum", SqlDbType.DateTime).Value = logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);

                int retval = Int32.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (retval == 0)
                {
                    AuthorizationReponse response = null;
                    foreach (DataRow dr in dataset.Tables[0].Rows)
                    {
                        response = new AuthorizationReponse();
                        response.TID = dr["TID"].ToString();
                        response.BatchNumber = dr["BID"].ToString();
                        response.TransactionDate = dr["DatumVreme"].ToString();
                        response.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(dr["ECRProtocolType"].ToString());
                        // new Guid(string) throws FormatException when Guid_Id is NULL or
                        // malformed. Rows added before that point remain in reponses, and the
                        // outer catch produces the Errors.
                        response.GuidParameterHelper = new Guid(dr["Guid_Id"].ToString());
                        // Acquirer holds a fixed summary label. Amount1 carries the day total and
                        // Amount2 the transaction count, both taken from the header columns.
                        response.Acquirer = "SVEUKUPNO:";
                        response.Amount1 = Converter.Convert2Decimal(dr["KrajDanaTotal"].ToString());
                        response.Amount2 = Converter.Convert2Decimal(dr["KrajDanaUkupnoTransakcija"].ToString());
                        reponses.Add(response);
                    }
                    Stop();

                    return null;
                }
                if (retval == 1)
                {
                    result = new Errors(75);
                    Logger.Log.Error(String.Format("Albeno.Pos.Hosts.Host.GetPosTransactionLog() {0}", result));
                }

                Stop();
                return result;

            }
            catch (Exception e)
            {
                result.Message = e.Message;
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetPosTransactionLog()", e);
            }

            Stop();
            return result;
        }

        /// <summary>
        /// Adds close-of-day detail lines to a header entry. Server is used when set, otherwise the
        /// local query.
        /// </summary>
        public Errors GetPosCloseDayDetailsLog(AuthorizationReponse reponses)
        {
            if (this.Server != null) return this.Server.GetPosCloseDayDetailsLog(reponses);
            return this.OnGetPosCloseDayDetailsLog(reponses);
        }



        /// <summary>
        /// Expects a header produced by OnGetPosCloseDayHeaderLog: GuidParameterHelper selects the
        /// detail rows, and TotalV3 must already be a non-null list. Each row becomes a TotalV3
        /// appended to that list, with every amount and count kept as a string.
        /// </summary>
        private Errors OnGetPosCloseDayDetailsLog(AuthorizationReponse reponses)
        {

            Errors result = new Errors();

            try
            {
                if (connection == null) connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open) connection.Open();

                SqlCommand command;

                command = new SqlCommand("sp_GetPosTrTerminalKrajDanaStavkeLog", this.connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = int.MaxValue - 1;
                command.Parameters.Add("@Guid_Id_Zaglavlje", SqlDbType.UniqueIdentifier).Value = reponses.GuidParameterHelper;                
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset);

                int retval = Int32.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (retval == 0)
                {
                    TotalV3 totalV3 = null;
                    foreach (DataRow dr in dataset.Tables[0].Rows)
                    {
                        totalV3 = new TotalV3();
                        totalV3.AcquirerName = dr["TipKartice"].ToString();

                        totalV3.DebitTransactionAmount = dr["Naplaceno"].ToString();
                        totalV3.DebitTransactionCount = dr["NaplacenoBrojTransakcija"].ToString();

                        totalV3.RefundTransactionAmount = dr["Isplaceno"].ToString();
                        totalV3.RefundTransactionCount = dr["IsplacenoBrojTransakcija"].ToString();

                        // The reversal amount and reversal count columns are stored in the
                        // SpdhHostTotals and SpdhTerminalTotals fields.
                        totalV3.SpdhHostTotals = dr["Storno"].ToString();
                        totalV3.SpdhTerminalTotals = dr["StornoBrojTransakcija"].ToString();

                        totalV3.AcquirerTransactionAmount = dr["Ukupno"].ToString();
                        totalV3.AcquirerTransactionCount = dr["UkupnoTransakcija"].ToString();
                        reponses.TotalV3.Add(totalV3);
                    }
                    Stop();

                    return null;
                }
                if (retval == 1)
                {
                    result = new Errors(75);
                    Logger.Log.Error(String.Format("Albeno.Pos.Hosts.Host.GetPosTransactionLog() {0}", result));
                }

                Stop();
                return result;

            }
            catch (Exception e)
            {
                result.Message = e.Message;
                Logger.Log.Error("Albeno.Pos.Hosts.Host.GetPosTransactionLog()", e);
            }

            Stop();
            return result;
        }




        /// <summary>
        /// Walks the draft's items and, for each qualifying gift-card item, records its EFT data
        /// through SetEftTransactionDataReceived using the shared command and draft.Ptr. Errors are
        /// logged, not returned. An exception stops the loop, so the remaining items are not
        /// processed.
        /// </summary>
        private void DraftItemGiftCard(SqlCommand command, Draft draft)
        {

            try
            {
                Errors error;
                foreach (DraftItem draftItem in draft.Items)
                { 
                    // An item qualifies only when User is zero or negative and its additional data
                    // exists and is of the GiftCard type.
                    if(draftItem.User <= 0 && 
                        draftItem.AdditionalDataOnReceiptItem != null &&
                        draftItem.AdditionalDataOnReceiptItem.AdditionalDataOnReceiptItemType == AdditionalDataOnReceiptItemType.GiftCard )
                    { 
                          error = this.SetEftTransactionDataReceived(draftItem.AdditionalDataOnReceiptItem.EftTransactionData, command, draft.Ptr);
                          if (error != null && Logger.Log.IsErrorEnabled)
                          {
                              Logger.Log.ErrorFormat("Error while executing procedure (OnGiftCardLog)... {0}, for idreceiptheader {1}", error.Message, draft.Ptr);
                          }
                        
                    }
                }
            }
            catch (Exception e)
            {
                if (Logger.Log.IsErrorEnabled) Logger.Log.ErrorFormat("Exception while executing procedure (OnGiftCardLog)... {0}, for idreceiptheader {1}", e.Message,draft.Ptr);
            }
        }

        /// <summary>
        /// Saves one receipt-header data entry through the caller's command, so it runs on whatever
        /// connection and transaction that command already has. The caller must have set
        /// CommandType to StoredProcedure, because this method does not. It returns null when there
        /// is nothing to save, when the key is missing, or on success.
        /// </summary>
        public Errors InsertRacunZaglavljePodatak(SqlCommand command, Draft draft)
        {
            if (draft.RacunZaglavljePodatak == null) return null;
            long fk_racunZaglavlje = draft.RacunZaglavljePodatak.Ptr;
            // The key falls back to the draft's own Ptr. For example, a RacunZaglavljePodatak.Ptr
            // of 0 with a draft.Ptr of 1500 stores the entry under 1500. Only when both are 0 is
            // the save skipped.
            if (fk_racunZaglavlje == 0) fk_racunZaglavlje = draft.Ptr; //New receipt
            if (fk_racunZaglavlje == 0)
            {
                Logger.Log.InfoFormat("Logger - sp_posInsertRacunZaglavljePodatak aborted: Fk_RacunZaglavlje {0},Fk_St_652 {1},Podatak {2}",
                    fk_racunZaglavlje,
                    (int)draft.RacunZaglavljePodatak.FlagType,
                    draft.RacunZaglavljePodatak.Buffer);
                return null; //Cannot save without fk_racun
            }
            if(Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Logger - sp_posInsertRacunZaglavljePodatak: Fk_RacunZaglavlje {0},Fk_St_652 {1},Podatak {2}", 
                fk_racunZaglavlje,
                (int)draft.RacunZaglavljePodatak.FlagType,
                draft.RacunZaglavljePodatak.Buffer);
            // The command is reused from earlier procedures, so its old parameters are cleared
            // first. Without this, stale parameters would be sent to this procedure.
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertRacunZaglavljePodatak";
            command.Parameters.Add("@Fk_RacunZaglavlje", SqlDbType.BigInt).Value = fk_racunZaglavlje;
            command.Parameters.Add("@Fk_St_652", SqlDbType.Int).Value = (int)draft.RacunZaglavljePodatak.FlagType;
            // The buffer text is sent as NVarChar(100).
            command.Parameters.Add("@Podatak", SqlDbType.NVarChar,100).Value = draft.RacunZaglavljePodatak.Buffer;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            // Any return code above 0 is treated as failure. A code of 0 or a negative code counts
            // as success.
            long errorCode = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (errorCode > 0)
            {
                if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Error while executing sp_posInsertRacunZaglavljePodatak: Fk_RacunZaglavlje {0},Fk_St_652 {1},Podatak {2}",
                    fk_racunZaglavlje,
                    (int)draft.RacunZaglavljePodatak.FlagType,
                    draft.RacunZaglavljePodatak.Buffer);
                return new Errors("Error while executing sp_posInsertRacunZaglavljePodatak");
            }
            return null;//success
        }



        /// <summary>
        /// Records an API protocol entry. When command is null, this method opens its own
        /// connection and command with a 60-second timeout and disposes the connection in finally.
        /// A command passed in stays owned by the caller and is not disposed. Only SqlException is
        /// converted into Errors here; other exceptions reach the caller.
        /// </summary>
        public Errors InsertPosInsertApiProtocolError(SqlCommand command,
            Guid guid, string bufferRequest, string bufferResponse,
            Albeno.Pos.ApiComponent.ApiProtocolLogType tip,
            string bufferNo, Albeno.Pos.StartLife.ApiResponseStatusType status)
        {
            Errors result = new Errors();
            // This local variable shadows the connection field, so a call without a command leaves
            // the shared Host connection untouched.
            SqlConnection connection = null;
            try
            {
                if (command == null)
                {
                    connection = new SqlConnection(this.connectionString);
                    if (connection.State != ConnectionState.Open) connection.Open();

                    command = new SqlCommand("", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 60;
                }

                result = this.OnInsertApiProtocolError(command, guid, bufferRequest, bufferResponse, tip, bufferNo, status);
            }
            catch (SqlException ex)
            {
                if (Logger.Log.IsWarnEnabled) Logger.Log.Warn("Error while logging - sp_PosInsertApiProtocol...outer exception", ex);
                result = new Errors(ex.Message);
            }
            finally
            {
                if (connection != null) connection.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Skips and returns null for responses whose status is Warning; every other status is
        /// written to sp_PosInsertApiProtocolError on the supplied command. It returns null after a
        /// successful execution, and an Errors with the SQL message on SqlException.
        /// </summary>
        private Errors OnInsertApiProtocolError(
            SqlCommand command,
            Guid guid, string bufferRequest,
            string bufferResponse,
            Albeno.Pos.ApiComponent.ApiProtocolLogType tip,
            string bufferNo, Albeno.Pos.StartLife.ApiResponseStatusType status)
        {

            if (status == Albeno.Pos.StartLife.ApiResponseStatusType.Warning)
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat(
                        "Logger - sp_PosInsertApiProtocolError aborted. status == LifeStartStatusType.Warning Pk_GuidRacun: {0},TipOperacije: {1},RequestPayload: {2},ResponsePayload: {3}, BufferId: {4}",
                        guid,
                        tip,
                        bufferRequest,
                        bufferResponse,
                        bufferNo);
                return null; 
            }
            Errors result = new Errors();

            command.Parameters.Clear();
            command.CommandText = "sp_PosInsertApiProtocolError";

            // The enum value is converted to int and then to short before being assigned to the
            // TinyInt parameter.
            command.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = (short)(int)tip;
            command.Parameters.Add("@RequestPayload", SqlDbType.NVarChar, -1).Value = bufferRequest;
            command.Parameters.Add("@ResponsePayload", SqlDbType.NVarChar, -1).Value = bufferResponse;
             
            // Guid.Empty is stored as SQL NULL. The cast to object lets the conditional expression
            // mix DBNull and Guid.
            command.Parameters.Add("@Pk_GuidRacun", SqlDbType.UniqueIdentifier).Value = guid == Guid.Empty ? DBNull.Value: (object)guid;

            command.Parameters.Add("@BufferId", SqlDbType.NVarChar, 100).Value = bufferNo;
            // The status is sent twice: as @ResponseStatus, and as its numeric value in
            // @ResponseStatusId.
            command.Parameters.Add("@ResponseStatus", SqlDbType.NVarChar,30).Value = status;
            command.Parameters.Add("@ResponseStatusId", SqlDbType.TinyInt).Value =(short) (int) status;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            try
            {
                command.ExecuteNonQuery();
                if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Logger - sp_PosInsertApiProtocolError: Pk_GuidRacun: {0},TipOperacije: {1},RequestPayload: {2},ResponsePayload: {3}, BufferId: {4}",
                     guid,
                     tip,
                     bufferRequest,
                     bufferResponse,
                     bufferNo);
                return null;
            }
            catch (SqlException ex)
            {
                if (Logger.Log.IsWarnEnabled) Logger.Log.Warn("Error while logging - sp_PosInsertApiProtocolError", ex);
                result = new Errors(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Follows the same connection ownership pattern as InsertPosInsertApiProtocolError. If no
        /// command is supplied, a private connection and a stored-procedure command with a
        /// 60-second timeout are created and then disposed in finally. The insert itself is
        /// delegated to OnInsertStartLife, and only SqlException is caught here.
        /// </summary>
        public Errors InsertPosStartLife(SqlCommand command, 
            Guid guidReceipt, 
            LifeStartResponse result, LifeStartSetPointsRequest request)
        {
            Errors errors = new Errors();
            SqlConnection connection = null;
            try
            {
                if (command == null)
                {
                    connection = new SqlConnection(this.connectionString);
                    if (connection.State != ConnectionState.Open) connection.Open();

                    command = new SqlCommand("", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 60;
                }

                errors = this.OnInsertStartLife(command, guidReceipt, result,request);
            }
            catch (SqlException ex)
            {
                if (Logger.Log.IsWarnEnabled) Logger.Log.Warn("Error while logging - InsertPosStartLife...outer exception", ex);
                errors = new Errors(ex.Message);
            }
            finally
            {
                if (connection != null) connection.Dispose();
            }
            return errors;
        }
    }
}
