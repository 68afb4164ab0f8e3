/*
 * Writes point-of-sale records to SQL Server by calling stored procedures and checking each one's
 * return value. The records are loyalty rows for a draft, a daily receipt with its items,
 * payments, payment tags and change, removal of a daily receipt, end of day, Z report logs, free
 * items and cashier logon checks. The Draft2 overloads and the loyalty inserts reuse a command the
 * caller supplies, so the caller chooses the connection, the transaction and the stored-procedure
 * command type. The caller must insert the receipt header first, because later calls take its id.
 * Methods that query on their own open the shared connection field on demand, build their own
 * command and call Stop before most of their returns.
 */
namespace Albeno.Pos.Hosts {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;

    internal partial class Host {
        
        private void InsertDraftLoyaltyTotal(SqlCommand command, Draft draft, LoyaltyCardType loyaltyCard) {
            command.CommandText = "sp_posInsertRacunBod";
            command.Parameters.Clear();
            command.Parameters.Add("@fk_RacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            command.Parameters.Add("@BrojKartice", SqlDbType.VarChar, 20).Value = draft.Loyalty.CustomerIdentifier;
            // For SuperCard the total is summed from the per-item points instead of being taken
            // from draft.Loyalty.Points. For example, items with 10 and 15 points send 25, and an
            // empty item list sends 0.
            if (loyaltyCard == LoyaltyCardType.SuperCard) {//SuperCard
                decimal TotalPoints = 0;
                foreach (TradeItemLoyaltyInfo item in draft.Loyalty.TradeItems) {
                        TotalPoints += item.Points;                    
                }
                command.Parameters.Add("@UkupanBrojBodova", SqlDbType.Int).Value = TotalPoints;
            } else {
                command.Parameters.Add("@UkupanBrojBodova", SqlDbType.Int).Value = draft.Loyalty.Points;
            }
            // The procedure reports the new row id through its return value, which is parsed from
            // its string form, so a non-numeric value throws before the id check.
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            long id = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (id > 0) {
                draft.Ptr = id;
                return;
            }
            throw new Exception();
        }

        /// <summary>
        /// Records how loyalty points were spent with one payment method. SuperCard cards write
        /// nothing here and return at once. Like the other loyalty inserts, it needs draft.Ptr set
        /// and replaces it with the returned id on success.
        /// </summary>
        private void InsertDraftLoyaltyPaymentMethod(SqlCommand command, Draft draft, PaymentMethodLoyaltyInfo method, LoyaltyCardType loyaltyCard) {
            if (loyaltyCard == LoyaltyCardType.SuperCard) {//SuperCard
                return;
            }
            command.CommandText = "sp_posInsertRacunBodPlacanje";
            command.Parameters.Clear();
            command.Parameters.Add("@fk_RacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr; 
            // method.Code is compared as a string below but sent to an Int parameter, so it has to
            // hold a whole number when the command runs.
            command.Parameters.Add("@SifraVrstePlacanja", SqlDbType.Int).Value = method.Code;
            command.Parameters.Add("@BrojBodova", SqlDbType.Int).Value = method.Points;
            // Only payment code "201" carries a description, taken from method.Tag; every other
            // code sends NULL for @Opis.
            if (method.Code == "201") {
                command.Parameters.Add("@Opis", SqlDbType.NVarChar, 30).Value = method.Tag;
            } else {
                command.Parameters.Add("@Opis", SqlDbType.NVarChar, 30).Value = DBNull.Value;
            }
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            long id = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (id > 0) {
                draft.Ptr = id;
                return;
            }
            throw new Exception();
        }

        /// <summary>
        /// Inserts the points earned by one article under draft.Ptr. As in the other loyalty
        /// inserts, the returned id then becomes draft.Ptr, and a non-positive id throws.
        /// </summary>
        private void InsertDraftLoyaltyTradeItem(SqlCommand command, Draft draft, TradeItemLoyaltyInfo item) {
            command.CommandText = "sp_posInsertRacunBodArtikal";
            command.Parameters.Clear();
            command.Parameters.Add("@fk_RacunZaglavlje", SqlDbType.BigInt).Value = draft.Ptr;
            command.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = item.Id;
            command.Parameters.Add("@BrojBodova", SqlDbType.Int).Value = item.Points;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            long id = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
            if (id > 0) {
                draft.Ptr = id;
                return;
            }
            throw new Exception();
        }

        /// <summary>
        /// Inserts the daily receipt header for the current session (User.Session.Ptr) and hands
        /// its id back through billId, which the item, payment and change overloads then take as
        /// their ptr argument. The command must already be set up as a stored-procedure command,
        /// because only its text and parameters are reset here.
        /// </summary>
        public void Draft2(SqlCommand command, long receipt, long fiscal, DateTime date, DateTime created, decimal total, ref long billId) {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunZaglavlje";
            command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = User.Session.Ptr;
            command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = receipt;
            // The fiscal number sent is whatever GetFiscalReceiptSugested returns for the given
            // value, not the argument itself.
            command.Parameters.Add("@BrojRacunaFiskalnog", SqlDbType.BigInt).Value = OnLineFiscalizationReceiptCounter.GetFiscalReceiptSugested(fiscal);
            command.Parameters.Add("@DatumOtvaranjaRacuna", SqlDbType.DateTime).Value = date;
            command.Parameters.Add("@DatumZatvaranjaRacuna", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("@IznosRacuna", SqlDbType.Decimal).Value = total;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            // billId is assigned before the check, so on a return of zero or less the caller's
            // variable already holds that value when the exception is thrown.
            if( ( billId = long.Parse( command.Parameters[ "RETURN_VALUE" ].Value.ToString() ) ) <= 0 ) {
                throw new Exception();
            }
        }

        /// <summary>
        /// Inserts one receipt line under header ptr, with count as its position number on the
        /// receipt; a return of zero or less throws.
        /// </summary>
        public void Draft2(SqlCommand command, long ptr, int count, Kpos2.Box.Item item) {
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDnevniRacunStavka";
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = item.Ptr;
            command.Parameters.Add("@Fk_KasirStorno", SqlDbType.BigInt).Value = item.User;
            command.Parameters.Add("@Fk_EanArtikla", SqlDbType.BigInt).Value = item.Ean;
            command.Parameters.Add("@PLU", SqlDbType.Int).Value = item.Fiscal.Ptr;
            command.Parameters.Add("@Kolicina", SqlDbType.Decimal).Value = item.Count;
            command.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal).Value = item.Price;
            command.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal).Value = item.Off;
            command.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal).Value = item.Fiscal.Price;
            command.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int).Value = item.Tariff;
            // Only bit 0 of item.Flags sets this bit parameter: Flags 3 sends true, and Flags 2
            // sends false.
            command.Parameters.Add("@DaLiKaucija", SqlDbType.Bit).Value = ((item.Flags & 1L) == 1L);
            // When item.User, the same value sent as @Fk_KasirStorno, is positive, the time sent
            // is item.DateUser; otherwise it is item.Date.
            command.Parameters.Add("@VremeUnosa", SqlDbType.DateTime).Value = ( item.User > 0 ? item.DateUser : item.Date );
            command.Parameters.Add("@RedniBrojStavke", SqlDbType.Int).Value = count;
            // A discount with no recorded origin is sent with origin 5. For example, Off 10 with
            // OriginOff 0 gives 5, Off 0 with OriginOff 0 gives 0, and any non-zero OriginOff is
            // sent as it is.
            command.Parameters.Add( "@PorekloPopusta", SqlDbType.Int ).Value = item.Off > 0 && item.OriginOff == 0 ? 5 : item.OriginOff;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();
            if( long.Parse( command.Parameters[ "RETURN_VALUE" ].Value.ToString() ) <= 0 ) {
                throw new Exception();
            }
        }

        /// <summary>
        /// Inserts one payment for header ptr using the payment's own transaction code and amount,
        /// then stores its tags under the id of the new payment row. Both writes use the same
        /// command, so they share its transaction.
        /// </summary>
        public void Draft2(SqlCommand command, long ptr, DateTime created, Payment payment) {
            command.Parameters.Clear();

            command.CommandText = "sp_posInsertDnevniRacunFinTransakcija";
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = payment.Id;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = payment.Total;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            long paid = long.Parse( command.Parameters["RETURN_VALUE"].Value.ToString() );
            if ( paid <= 0 ) {
                throw new Exception();
            }

            // Tags are written only when the collection exists and is non-empty, so a payment
            // without tags creates no analytics row.
            if (payment.Tags != null && payment.Tags.Count > 0) {
                Draft2(command, paid, payment.Tags);
            }
        }

        /// <summary>
        /// Writes tags in two steps: one analytics row tied to payment id paid, then one data row
        /// per tag tied to that analytics id. Called directly with an empty collection, it still
        /// creates the analytics row but no data rows.
        /// </summary>
        public void Draft2(SqlCommand command, long paid, Payment.TagCollection tags) {
            
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDneRacFinTransAnalitika";
            command.Parameters.Add("@fk_DnRacFinTransakcija", SqlDbType.BigInt).Value = paid;
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            long analytics = long.Parse( command.Parameters["RETURN_VALUE"].Value.ToString() );
            if( analytics <= 0 ) {
                throw new Exception();
            }

            // The data procedure's parameters are added once, and only their values change per
            // tag, so the loop relies on the collection not being cleared between executions.
            command.Parameters.Clear();
            command.CommandText = "sp_posInsertDneRacFinTransAnaPodatak";
            command.Parameters.Add("@Fk_DneRacFinTransAnalitika", SqlDbType.BigInt).Value = analytics;
            command.Parameters.Add("@Fk_St_146", SqlDbType.Int);
            command.Parameters.Add("@Podatak", SqlDbType.NVarChar, 60);
            command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

            foreach ( Payment.Tag tag in tags ) {
                command.Parameters["@Fk_St_146"].Value = tag.Ptr.Ptr;
                command.Parameters["@Podatak" ].Value = tag.Buffer;
                command.ExecuteNonQuery();
                // Here only a return of exactly zero throws; a negative value passes, unlike the
                // zero-or-less checks in the other inserts of this file.
                if( long.Parse( command.Parameters["RETURN_VALUE"].Value.ToString() ) == 0 ) {
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// Records the change given back on receipt ptr as a payment row, using the current
        /// sector's cash transaction code (User.Point.Sector.Cashs.Id) and the amount back; a
        /// return of zero or less throws.
        /// </summary>
        public void Draft2( SqlCommand command, long ptr, DateTime created, decimal back ) {
            command.Parameters.Clear();

            command.CommandText = "sp_posInsertDnevniRacunFinTransakcija";
            command.Parameters.Add("@sifra_FinansijskaTransakcija", SqlDbType.Int).Value = User.Point.Sector.Cashs.Id;
            command.Parameters.Add("@fk_DnevniRacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@IznosPlacanja", SqlDbType.Decimal).Value = back;
            command.Parameters.Add("@DatumVreme", SqlDbType.DateTime).Value = created;
            command.Parameters.Add( "RETURN_VALUE", SqlDbType.BigInt ).Direction = ParameterDirection.ReturnValue;
            command.ExecuteNonQuery();

            if( long.Parse( command.Parameters[ "RETURN_VALUE" ].Value.ToString() ) <= 0 ) {
                throw new Exception();
            }
        }

        /// <summary>
        /// Removes a daily receipt, sending ptr always and the header GUID only when it is not
        /// Guid.Empty. The public overloads pass 0 for ptr or Guid.Empty for the GUID, so each call
        /// names the receipt by one key. Returns true on success, or false after logging any
        /// exception; Stop runs on both paths.
        /// </summary>
        private bool DraftDrop(long ptr, Guid receiptHeader) {
            try {
                if ( ( connection == null ) ) {
                    connection = new SqlConnection( connectionString );
                }
                if ( connection.State != ConnectionState.Open ) {
                    connection.Open();
                }
                SqlCommand command = new SqlCommand( "sp_posUkloniDnevniRacun", connection );
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add( "@fk_DnevniRacunZaglavlje", SqlDbType.BigInt ).Value = ptr;
                if (receiptHeader != Guid.Empty) {
                    command.Parameters.Add("@Pk_GUID_Header", SqlDbType.UniqueIdentifier).Value = receiptHeader;
                }
                // The procedure runs through SqlDataAdapter.Fill, and the filled DataSet is not
                // read afterwards.
                SqlDataAdapter adapter = new SqlDataAdapter( command );
                DataSet data = new DataSet();
                adapter.Fill( data );
                // The point's receipt counter advances only after the procedure has succeeded; an
                // exception skips it.
                User.Point.Receipt++;
                Stop();

                if ( Logger.Log.IsWarnEnabled ) Logger.Log.WarnFormat( "Albeno.Pos.Hosts.Host.DraftDrop([{0}]) OK", ptr );

                return true;
            }
            catch ( Exception ex ) {
                Logger.Log.Error( string.Format( "Albeno.Pos.Hosts.Host.DraftDrop([{0}])", ptr ), ex );
            }
            Stop();
            return false;
        }

        public bool DraftDrop(Guid receiptHeader) {
            return DraftDrop(0, receiptHeader);
        }

        public bool DraftDrop(long ptr) {
            return DraftDrop(ptr, Guid.Empty);
        }

        /// <summary>
        /// Runs the end-of-day procedure for date last and this register's PosNumber. Returns null
        /// on success. Otherwise it returns an Errors whose Ptr is the procedure's non-zero return
        /// code, or whose Message is the text of a thrown exception.
        /// </summary>
        public Errors Finish(Finish finish, DateTime last) {
            Errors errors = new Errors( 0 );
            try {
                if ( connection == null ) {
                    connection = new SqlConnection( connectionString );
                }
                if ( connection.State != ConnectionState.Open ) {
                    connection.Open();
                }
                SqlCommand command = new SqlCommand("sp_posKrajDana", connection );
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add( "@datum", SqlDbType.DateTime ).Value = last;
                command.Parameters.Add( "@BrojKase", SqlDbType.Int ).Value = PosNumber;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet data = new DataSet();
                adapter.Fill(data);
                errors.Ptr = int.Parse( command.Parameters[ "RETURN_VALUE" ].Value.ToString() );
                // On a zero return, the first result set fills finish.Sessions from columns 0 to
                // 2, and the second fills finish.Fiscals with integers. If either set is missing
                // or malformed, the exception path is taken, and rows already added stay in
                // finish.
                if ( errors.Ptr == 0 ) {
                    foreach (DataRow row in data.Tables[0].Rows) {
                        finish.Sessions.Add(new Finish.Session(long.Parse(row[0].ToString()), row[1].ToString(), (DateTime)row[2]));
                    }
                    foreach (DataRow row in data.Tables[1].Rows) {
                        finish.Fiscals.Add(int.Parse(row[0].ToString()));
                    }
                    Stop();
                    return null;
                }
            }
            catch ( Exception ex ) {
                errors.Message = ex.Message;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Insert Z report log.
        /// </summary>
        public Errors InsertLogZReport(ReportZResultFiscal reportZResultFiscal, int fkKasir, int fkorgjed, IFiscal fiscal) {
            // Returns null without touching the database when there is no report or its number is
            // 0, the same value a successful write returns. Otherwise the header and its tax-rate
            // rows are written in one transaction, and any failure returns Errors(83).
            try {
                if (reportZResultFiscal == null) {
                    return null;
                }
                if (reportZResultFiscal.ReportNumber == 0) {
                    return null;
                }
                if (connection == null) {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open) {
                    connection.Open();
                }
                // Header and items share this command and transaction. InsertLogZReportItems
                // clears and reuses the same command, so its rows stay inside the transaction.
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                Guid keyID = Guid.Empty;
                //insert header
                if (Logger.Log.IsInfoEnabled) {
                    Logger.Log.InfoFormat("Inserting sp_InsertIzvestajFiskalLog, Date = {0}.", DateTime.Now);
                }
                command.CommandText = "sp_InsertIzvestajFiskalLog";
                command.Parameters.Add("@Fk_Kasir", SqlDbType.Int).Value = fkKasir;
                command.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = PosNumber;
                command.Parameters.Add("@Fk_OrgJed", SqlDbType.SmallInt).Value = fkorgjed;
                command.Parameters.Add("@DatumKasa", SqlDbType.DateTime).Value = DateTime.Now;
                command.Parameters.Add("@DatumFiskal", SqlDbType.DateTime).Value = reportZResultFiscal.FiscalDateTime;
                // For an Fp600 device the report number comes from GetReportNumber; for any other
                // device it comes from ReportNumber.
                command.Parameters.Add("@RedniBroj_BD", SqlDbType.Int).Value = (fiscal is Fp600 ? reportZResultFiscal.GetReportNumber : reportZResultFiscal.ReportNumber);
                command.Parameters.Add("@PreostaliBroj_BP", SqlDbType.Int).Value = reportZResultFiscal.GetReportsFreeSpace;
                SqlParameter Ptr_ID = command.Parameters.Add("@ID_HEADER", SqlDbType.UniqueIdentifier);
                Ptr_ID.Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                // A DBNull or other non-GUID output makes the cast throw and becomes Guid.Empty,
                // which then rolls back the header and returns Errors(83).
                try {
                    keyID = (Guid)Ptr_ID.Value;
                } catch {
                    keyID = Guid.Empty;
                }
                if (keyID == Guid.Empty) {
                    transaction.Rollback();
                    Stop();
                    return new Errors(83);
                }
                //insert items
                ReportFiscalTaxRates[] reportFiscalTaxRates = new ReportFiscalTaxRates[9]{ 
                    reportZResultFiscal.TotalTaxRate1,
                    reportZResultFiscal.TotalTaxRate2,
                    reportZResultFiscal.TotalTaxRate3,
                    reportZResultFiscal.TotalTaxRate4,
                    reportZResultFiscal.TotalTaxRate5,
                    reportZResultFiscal.TotalTaxRate6,
                    reportZResultFiscal.TotalTaxRate7,
                    reportZResultFiscal.TotalTaxRate8,
                    reportZResultFiscal.TotalTaxRate9
                };
                // Each of the nine tax-rate slots is passed in turn, and only a result above zero
                // aborts. The -1 returned for a missing or zero-total slot just skips it, so slots
                // with totals 100, 0 and 50 write two rows.
                foreach (ReportFiscalTaxRates current in reportFiscalTaxRates) {
                    int errorCode = InsertLogZReportItems(command, current, keyID);
                    if (errorCode > 0) {
                        transaction.Rollback();
                        Stop();
                        return new Errors(83);
                    }
                }
                transaction.Commit();
                Stop();
                return null;
            }
            catch (Exception ex) {
                Logger.Log.Error("Error during free trade items insert.", ex);
            }
            Stop();
            return new Errors(83);
        }

        /// <summary>
        /// Insert Z report log items.
        /// </summary>
        public int InsertLogZReportItems(SqlCommand command, ReportFiscalTaxRates reportFiscalTaxRates, Guid idheader) {
            // Writes one tax-rate line under header idheader and reports the outcome as a code
            // instead of an exception. It returns -1 when the slot is null or its TotalTaxRate is
            // 0 (nothing written), 0 when the procedure returns a positive id, and 1 on a
            // non-positive id or any exception.
            try {
                if (reportFiscalTaxRates == null) {
                    return -1;
                }
                if (reportFiscalTaxRates.TotalTaxRate == 0) {
                    return -1;
                }
                if (Logger.Log.IsInfoEnabled) {
                    Logger.Log.InfoFormat("Inserting sp_InsertIzvestajFiskalLogStavke for ID = {0}.", idheader );
                }
                // Clearing removes the header's parameters, including its output GUID, from the
                // shared command before this procedure's parameters are added.
                command.Parameters.Clear();
                command.CommandText = "sp_InsertIzvestajFiskalLogStavke";
                command.Parameters.Add("@ID_HEADER", SqlDbType.UniqueIdentifier).Value = idheader;
                command.Parameters.Add("@SifraTarife", SqlDbType.Int).Value = reportFiscalTaxRates.Ptr;
                command.Parameters.Add("@StopaPDV", SqlDbType.Decimal).Value = reportFiscalTaxRates.TaxRate;
                command.Parameters.Add("@IznosPDV", SqlDbType.Decimal).Value = reportFiscalTaxRates.TotalTax;
                command.Parameters.Add("@Iznos", SqlDbType.Decimal).Value = reportFiscalTaxRates.TotalTaxRate;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();
                long id = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (id > 0) {
                    return 0;
                }
                return 1;
            }
            catch {
                return 1;
            }
        }

        /// <summary>
        /// Inserts each free item with its quantity for the current session in one transaction. An
        /// empty list commits nothing and returns null. A zero return for any item rolls everything
        /// back and returns Errors(83), and any exception also returns Errors(83).
        /// </summary>
        public Errors InsertFreeTradeItems(IList<FreeTradeItem> items) {
            try {
                if (connection == null) {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open) {
                    connection.Open();
                }
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand( "sp_posInsertGratisArtikalIzdat", connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add("@Fk_PrijavaRada", SqlDbType.BigInt).Value = user.Session.Ptr;
                // Article and quantity parameters are created once without values and refilled for
                // every item.
                command.Parameters.Add("@Fk_Artikal", SqlDbType.Int);
                command.Parameters.Add("@Kolicina", SqlDbType.Int);
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                foreach ( FreeTradeItem item in items ) {
                    command.Parameters["@Fk_Artikal"].Value = item.Id;
                    command.Parameters["@Kolicina"   ].Value = item.Quantity;
                    command.ExecuteNonQuery();
                    // Only zero counts as failure here; any other return, negative included, moves
                    // on to the next item.
                    if( ( int ) command.Parameters[ "RETURN_VALUE" ].Value == 0 ) {
                        transaction.Rollback();
                        Stop();
                        return new Errors( 83 );
                    }
                }
                transaction.Commit();
                Stop();
                return null;
            }
            catch ( Exception ex ) {
                Logger.Log.Error( "Error during free trade items insert.", ex);
            }
            Stop();
            return new Errors( 83 );
        }

        /// <summary>
        /// Chooses how a cashier logs on: through the local open-session check, the server ticket
        /// service or the plain local logon. A null or empty password returns Errors(0) without
        /// querying anything.
        /// </summary>
        public Errors Logon(string password, int sector) {
            if ( string.IsNullOrEmpty( password ) ) {
                return new Errors( 0 );
            }
            // When open-session login is configured, SessionLocals decides first. Any error other
            // than -123 is returned, null goes straight to Logon(password, false, sector), and
            // only -123 falls through to the server check below.
            if ( ( Server != null ) && ( staticItems.GetInteger( StaticItemType.OpenSessionLogin ) > 0 ) ) {
                Errors errors = SessionLocals( password );
                if ( ( errors != null ) && ( errors.Ptr != -123 ) ) {
                    //nisam za slucaj -123 jer ova provera u sp vraca nadjena radnika koji treba da
                    //se logujue, ali pored toga nam vraca i da li je nadjena otvorena prijava
                    return errors;
                }
                if ( ( errors == null ) || ( errors.Ptr != -123 ) ) {
                    return Logon( password, false, sector );
                }
            }
            // The ticket path runs only with a server whose Tickets is above 0 and with the
            // pos.temporaryLocal setting at 0; otherwise the last line logs on with true.
            if ( ( Server != null ) && ( Server.Tickets > 0 ) && Setup.Get( "pos.temporaryLocal", 0 ) == 0 ) {
                Errors errors;
                // Unless the unconditional server check is configured, a logon with false is tried
                // first. Its result, null included, is returned unless its Ptr is 15, which goes
                // on to the ticket request.
                if ( !(staticItems.GetBoolean( StaticItemType.UnconditionalServerWorkRegistrationCheck )) ) {
                    //provera radnika na serveru da li je uspesna
                    //postoji mogucnost da se realizuje sa lokalnim radnikom.
                    errors = Logon( password, false, sector );
                    if ( ( errors == null ) || ( errors.Ptr != 15 ) ) {
                        return errors;
                    }
                }
                Ticket ticket = new Ticket();
                // A null result means the ticket was filled in, and the logon continues with it. A
                // -1 result falls back to Logon(password, true, sector) only when Server.Tickets
                // is 2; any other error is returned as it is.
                errors = Server.Ticket( ticket, password, PosNumber, connectionString, staticItems.GetBoolean( StaticItemType.UnconditionalServerWorkRegistrationCheck ) );
                if ( errors == null ) {
                    return Logon( password, ticket, sector );
                }
                if ( errors.Ptr == -1 ) {//ne zna se stanje servera
                    if (Server.Tickets != 2) {
                        return errors;
                    }
                    return Logon(password, true, sector);
                }
                return errors;
            }
            return Logon( password, true, sector );
        }

        /// <summary>
        /// Asks sp_posInsertPrijavaRada about an open session for this password on this register.
        /// On a zero return code, PostojiPrijava 2 gives Ptr -123, 3 gives a message with the
        /// Radnik column appended, and anything else gives null. A non-zero code is returned as
        /// Ptr. An exception sets Message and sets Ptr to -1 for SqlException number 17, otherwise
        /// to -2.
        /// </summary>
        private Errors SessionLocals(string password) {
            Errors errors = new Errors(0);
            try {
                if ((connection == null)) {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open) {
                    connection.Open();
                }
                SqlCommand command = new SqlCommand("sp_posInsertPrijavaRada", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = PosNumber;
                command.Parameters.Add("@SamoProveraOtvorenePrijave", SqlDbType.Bit).Value = false;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet data = new DataSet();
                adapter.Fill(data);
                errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0) {
                    // A zero return code with no rows in the first table throws here and is
                    // reported through the catch as -2.
                    int postojiPrijava = int.Parse(data.Tables[0].Rows[0]["PostojiPrijava"].ToString());
                    Stop();
                    if (postojiPrijava == 2) {
                        errors.Ptr = -123;
                        return errors;
                    }
                    if (postojiPrijava == 3) {
                        string napomena;
                        try {
                            // If the Radnik value cannot be read, the note is empty and the
                            // message is still returned.
                            napomena = String.Format("{0}{1}", Environment.NewLine, data.Tables[0].Rows[0]["Radnik"].ToString());
                        } catch {
                            napomena = String.Empty;
                        }
                        errors.Message = "Prijavljen je drugi radnik, otvaranje nove prijave nije dozvoljeno. " + napomena;
                        return errors;
                    }
                    return null;
                }
            } catch (Exception ex) {
                errors.Message = ex.Message;
                errors.Ptr = (ex is SqlException && ((SqlException)ex).Number == 17) ? -1 : -2;
            }
            Stop();
            return errors;
        }

        /// <summary>
        /// Lists earlier sessions for this register and password, adding to sessionBasics only rows
        /// whose logovaniKasir converts to false. Returns null on a zero return code. Otherwise it
        /// returns that code, or -1 or -2 after an exception as in SessionLocals.
        /// </summary>
        public Errors OldSessionLocals(string password, IList<SessionBasics> sessionBasics) {
            Errors errors = new Errors(0);
            try {
                if ((connection == null)) {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open) {
                    connection.Open();
                }
                SqlCommand command = new SqlCommand("sp_posPrijavaRadaPregled", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = PosNumber;
                command.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                command.Parameters.Add("@PrijaveUProslosti", SqlDbType.Bit).Value = true;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet data = new DataSet();
                adapter.Fill(data);
                errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                // The list is cleared only after the procedure has run. A non-zero code leaves it
                // empty, while an exception from the call itself leaves the caller's earlier
                // contents in place.
                sessionBasics.Clear();
                if (errors.Ptr == 0) {
                    if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0) {
                        foreach (DataRow row in data.Tables[0].Rows) {
                            if (!Albeno.Pos.SCO.Converter.Convert2Bool(row["logovaniKasir"])) {
                                // Guid.Parse throws on a malformed Id_Sesije, which sends control
                                // to the catch with the rows already added still in the list.
                                sessionBasics.Add(new SessionBasics {
                                    CashierName     = row["ImePrezimeRadnik"].ToString(),
                                    SessionDateTime = Albeno.Pos.SCO.Converter.Convert2Datum(row["VremePrijave"]),
                                    CashierPassword = row["Lozinka"].ToString(),
                                    SessionGuid     = Guid.Parse(row["Id_Sesije"].ToString())
                                });
                            }
                        }
                    }
                    
                    Stop();
                    return null;
                }
            } catch (Exception ex) {
                errors.Message = ex.Message;
                errors.Ptr = (ex is SqlException && ((SqlException)ex).Number == 17) ? -1 : -2;
                Logger.Log.Error("Error during free trade items insert.", ex);
            }
            Stop();
            return errors;
        }
    }
}
