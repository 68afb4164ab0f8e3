/*
 * Runs the point of sale's back-office requests as SQL Server stored-procedure calls. Each call
 * either reads result tables into the caller's collections or writes documents inside a
 * transaction. Almost every instance method opens its own connection from the connection string
 * built in the constructor, adds a RETURN_VALUE parameter and treats 0 as success, returning null
 * then and an Errors object otherwise. Writing methods call a header procedure first, take the new
 * document id and type id from its first row, then call a line procedure per basket item and
 * commit only after every line succeeds. Static helpers share one lazily loaded configuration and
 * choose an SQL or web-service implementation by its server type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Albeno.Pos.SCO;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using System.Collections;
using System.Drawing;
using Albeno.Pos.Devices;
using Albeno.Pos.ProfitApp;
using System.Data.SqlClient;
using Albeno.Fiscal.Common;
using Albeno.Displays.Ocd.Client;
using System.Net.NetworkInformation;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Albeno.Pos.Hosts
{
	/// <summary>
	/// The public methods that return Errors share one contract: null means success, and a non-null
	/// Errors carries a numeric code in Ptr, a Message, or both. Codes come straight from the
	/// procedure's RETURN_VALUE unless a method replaces them. Several writers turn any code
	/// outside 1 to Strings.List.Length - 1 into 149, which keeps Ptr inside the bounds of
	/// Strings.List.
	/// </summary>
	internal class Sql : IServer
	{
        /// <summary>
        /// Read-only link to the owning Host. AdvanceFiscalsItems, GetDocument, Gratis and the
        /// proforma-loading Basket overload read the current user, or its point's sector, through
        /// it with no null check, so they all assume a user with a point and a sector is set. Each
        /// of these reacts to a missing user through its own catch rules.
        /// </summary>
        private readonly Host host;

        /// <summary>
        /// The raw server name passed to the constructor, kept as given. Ptr exposes it, and
        /// Adapters builds its own connection string from it against a different catalog than the
        /// one in point.
        /// </summary>
        private readonly string ptr;

        /// <summary>
        /// Full connection string built once in the constructor and used by almost every instance
        /// method. Methods that take an int parameter named point reach this field as this.point. A
        /// bare point inside those methods is the parameter, the register number sent to the
        /// procedure.
        /// </summary>
        private readonly string point;

        /// <summary>
        /// Stored from the constructor and only exposed through Tickets.
        /// </summary>
        private readonly uint tickets;

        /// <summary>
        /// Shared by every instance and by the static helpers. It is loaded from
        /// PosConfigurationManagerFactory the first time a static helper needs it and reused
        /// afterwards, so configuration changes made after that first load are not seen by these
        /// helpers.
        /// </summary>
        private static IPosConfiguration posConfiguration;

        public string Ptr
        {
            get
            {
                return this.ptr;
            }
        }

        public uint Tickets
        {
            get
            {
                return this.tickets;
            }
        }

		/// <summary>
		/// Puts point in the data source of a connection string that has a fixed catalog and a
		/// fixed login. A point of srv01 gives data source=srv01, and srv01\inst gives data
		/// source=srv01\inst, each followed by the same fixed remainder. The raw point is also kept
		/// in ptr so that Adapters can target another catalog on the same server.
		/// </summary>
		public Sql(Host host, string point, uint tickets)
		{
			this.point = "data source=" + point + ";initial catalog=hubie_pos;user id=posnet;password=DB_PASSWORD_PLACEHOLDER";
            this.host = host;
            this.ptr = point;
            this.tickets = tickets;
		}

        /// <summary>
        /// Records each network adapter of this machine through a log procedure, one call per
        /// adapter, together with the machine name and the OS platform and version. A null or empty
        /// collection does nothing. Every failure is swallowed, so the caller never learns whether
        /// any row was written. When one adapter's insert throws, the rest of the adapters are
        /// skipped, but the connection is still closed because the inner catch lets execution reach
        /// Close.
        /// </summary>
        public void Adapters(AdapterCollection adapters)
        {
            if (adapters != null && adapters.Count > 0)
            {
                try
                {
                    // Built from ptr with a different catalog than this.point, so this log goes to
                    // a separate database on the same server.
                    SqlConnection sqlConnection = new SqlConnection("data source=" + this.ptr + ";initial catalog=hubie;user id=posnet;password=DB_PASSWORD_PLACEHOLDER");
                    SqlCommand sqlCommand = new SqlCommand("sp_InsUpdKorisnikAplLog", sqlConnection);
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 60;
                    // The subsystem code is fixed at 1 for every call made from here.
                    sqlCommand.Parameters.Add("@Podsistem", SqlDbType.SmallInt).Value = (short)1;
                    sqlCommand.Parameters.Add("@MachineName", SqlDbType.NVarChar, 100).Value = Environment.MachineName;
                    sqlCommand.Parameters.Add("@OSPlatform", SqlDbType.NVarChar, 50).Value = Environment.OSVersion.Platform.ToString();
                    sqlCommand.Parameters.Add("@OSVersion", SqlDbType.NVarChar, 50).Value = Environment.OSVersion.Version.ToString();
                    // The three per-adapter parameters are declared once without values and
                    // overwritten on each pass of the loop, so one command object is executed
                    // repeatedly with changing values.
                    sqlCommand.Parameters.Add("@AdapterDescription", SqlDbType.NVarChar, 200);
                    sqlCommand.Parameters.Add("@AdapterName", SqlDbType.NVarChar, 100);
                    sqlCommand.Parameters.Add("@MACAddress", SqlDbType.NVarChar, 50);

                    // Opened inside the outer try. If the server cannot be reached, the outer
                    // catch swallows the error and no adapter is logged.
                    sqlConnection.Open();
                    // This inner try lets an exception from one ExecuteNonQuery skip the remaining
                    // adapters while still falling through to Close below.
                    try
                    {
                        foreach (Adapter adapter in adapters)
                        {
                            sqlCommand.Parameters["@AdapterDescription"].Value = adapter.Description;
                            sqlCommand.Parameters["@AdapterName"].Value = adapter.Name;
                            sqlCommand.Parameters["@MACAddress"].Value = adapter.Address;
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                    }
                    sqlConnection.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Loads an imported back-office document for a refund: lines go into backs, payments into
        /// payments, and header fields onto backs. The procedure must return the lines in table 0,
        /// one header row in table 1 and payments in table 2. The result is null on success, the
        /// procedure's code when RETURN_VALUE is nonzero, 126 when it is zero but table 0 has no
        /// rows, and an Errors with the exception message when anything throws.
        /// </summary>
        public Errors Back(BackCollection backs, IList<PaymentInfo> payments, int point, long documentId, int unit, int lang, int sector, DateTime maxDupd)
        {
            // Starting at 0 matters. An exception can only occur before RETURN_VALUE is parsed or
            // after it parsed as 0, so on every exception path Ptr is still 0 and only Message
            // tells the failure apart from success.
            Errors errors = new Errors(0);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_VratiStavkeDokumentaZaImportPOS", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                // @Kor_Id is always 1 here, while BackFinish passes the real user.
                sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = 1;
                sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentId;
                sqlCommand.Parameters.Add("@MAX_DUPD", SqlDbType.DateTime).Value = maxDupd;
                // This point is the int parameter, the register number, not the connection-string
                // field.
                sqlCommand.Parameters.Add("@brojKase", SqlDbType.Int).Value = point;
                sqlCommand.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = sector;
                // As a return-value parameter it receives the procedure's RETURN status, which is
                // read only after Fill has consumed all result tables.
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                // SqlDataAdapter.Fill opens a closed connection itself and closes it again when it
                // finishes, which is why the read-only methods never call Open or Close.
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                // The value is converted through its text form. An empty value, such as DBNull,
                // fails int.Parse and lands in the catch below with Ptr still 0.
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Only table 0 is checked here. Every table 1 read below has its own try, but
                    // table 2 is read unguarded, so a result without a third table throws into the
                    // outer catch after backs has already been refilled.
                    if ((dataSet.Tables.Count > 0) && (dataSet.Tables[0].Rows.Count > 0))
                    {
                        // These locals keep their defaults for every line in this overload. Card
                        // number, loyalty points, transaction code, deposit flag, bonus amounts
                        // and seller are not read from the result, so each Back gets empty
                        // strings, zeros or false for them.
                        string itemTagFiscal = string.Empty;
                        string stampaTab = string.Empty;
                        string transactionCode = string.Empty;
                        int pointLoyalty = 0;
                        int kasir_prodavac = 0;
                        string kasir_prodavac_naziv = string.Empty;
                        string brojKartice = string.Empty;
                        bool hasDeposit = false;
                        decimal placenobonusBodovima = 0m;
                        decimal zbirFormula = 0m;
                        Guid guidReceiptHeader = Guid.Empty;
                        // Each header field is read in its own try. A missing table 1, a missing
                        // column or a DBNull that fails the cast then resets only that one field
                        // instead of failing the import. Casts such as (Guid) throw on DBNull and
                        // fall back, while ToString on DBNull returns an empty string, so text
                        // fields become empty without reaching the catch.
                        try
                        {
                            guidReceiptHeader = (Guid)dataSet.Tables[1].Rows[0]["Pk_GUID_Racun"];
                        }
                        catch
                        {
                            guidReceiptHeader = Guid.Empty;
                        }
                        // Always false in this overload; the receipt overload reads AgentForced
                        // from the header instead.
                        bool agentForced = false;
                        string ikof = string.Empty;
                        try
                        {
                            ikof = dataSet.Tables[1].Rows[0]["IKOF"].ToString();
                        }
                        catch
                        {
                            ikof = string.Empty;
                        }
                        string jikr = string.Empty;
                        try
                        {
                            jikr = dataSet.Tables[1].Rows[0]["JIKR"].ToString();
                        }
                        catch
                        {
                            jikr = string.Empty;
                        }
                        string groupTaxId = string.Empty;
                        try
                        {
                            groupTaxId = dataSet.Tables[1].Rows[0]["PIB_Kupca"].ToString();
                        }
                        catch
                        {
                            groupTaxId = string.Empty;
                        }
                        DateTime mrezniDatumRacuna;
                        try
                        {
                            // The column must be a datetime for the cast. Both dates fall back to
                            // the current time rather than a fixed value when the column is
                            // missing or not a DateTime.
                            mrezniDatumRacuna = (DateTime)dataSet.Tables[1].Rows[0]["DatumVremeRef"];
                        }
                        catch
                        {
                            mrezniDatumRacuna = DateTime.Now;
                        }
                        DateTime datum_ZatvaranjaRacuna;
                        try
                        {
                            datum_ZatvaranjaRacuna = (DateTime)dataSet.Tables[1].Rows[0]["Datum_ZatvaranjaRacuna"];
                        }
                        catch
                        {
                            datum_ZatvaranjaRacuna = DateTime.Now;
                        }
                        int backsNotAllowedOnReceipt = 0;
                        try
                        {
                            // The unboxing cast needs the column to be exactly an int. A smallint,
                            // a bigint or DBNull throws and leaves 0.
                            backsNotAllowedOnReceipt = (int)dataSet.Tables[1].Rows[0]["NeMozePovratRacunaSaKase"];
                        }
                        catch
                        {
                            backsNotAllowedOnReceipt = 0;
                        }
                        Guid guidDocumentReference = Guid.Empty;
                        try
                        {
                            guidDocumentReference = (Guid)dataSet.Tables[1].Rows[0]["Pk_Guid_Dokumenta"];
                        }
                        catch
                        {
                            guidDocumentReference = Guid.Empty;
                        }
                        // The caller's collection is emptied first, so backs ends up holding only
                        // this document's lines, never lines left from an earlier call.
                        backs.Clear();
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            // Per-line optional columns are read in try blocks like the header
                            // fields. Each row that lacks one resets it to an empty string or
                            // false, so values never carry over from the previous row.
                            try
                            {
                                itemTagFiscal = dataRow["ItemTagFiscal"].ToString();
                            }
                            catch
                            {
                                itemTagFiscal = string.Empty;
                            }
                            try
                            {
                                stampaTab = dataRow["IdItem"].ToString();
                            }
                            catch
                            {
                                stampaTab = string.Empty;
                            }
                            bool neaktivan_7893 = false;
                            try
                            {
                                // Any nonzero value from Converter.Convert2Short marks the line,
                                // so both 1 and -1 give true.
                                neaktivan_7893 = Converter.Convert2Short(dataRow["Flag_Neaktivan_7893"]) != 0;
                            }
                            catch
                            {
                                neaktivan_7893 = false;
                            }
                            // Columns 0 to 9 are read by position and cast directly, so the
                            // procedure's column order and SQL types are part of the contract: 0,
                            // 2, 3 and 8 must be int, 4 to 7 decimal, and 9 bit. Columns 7 and 6
                            // are passed in that order, opposite to their positions. One failing
                            // cast aborts the whole import through the outer catch.
                            backs.Add(new Back((int)dataRow[0], dataRow[1].ToString(), (decimal)dataRow[4],
                                (decimal)dataRow[5], (decimal)dataRow[7], (decimal)dataRow[6], (int)dataRow[8],
                                (int)dataRow[2], (int)dataRow[3], (bool)dataRow[9], Converter.Convert2Decimal(dataRow["Poreska_Stopa"]),
                                Converter.Convert2Int(dataRow["Tarifa_Fiskalna"]), dataRow["BarKod"].ToString(), dataRow["JME"].ToString(),
                                Converter.Convert2Datum(dataRow["datumRacuna"].ToString()), brojKartice, pointLoyalty,
                                transactionCode, hasDeposit, placenobonusBodovima, itemTagFiscal, stampaTab.ToString(), kasir_prodavac, kasir_prodavac_naziv,
                                zbirFormula, neaktivan_7893, new DraftItemNullFlags(), new DraftPropertyItem()));
                        }
                        // Payments are likewise replaced rather than appended.
                        payments.Clear();
                        foreach (DataRow dataRow2 in dataSet.Tables[2].Rows)
                        {
                            int zbirnaSifra = (int)dataRow2["ZbirnaSifra"];
                            // The payment code is parsed from text, so a DBNull code fails
                            // int.Parse and ends the import in the outer catch.
                            int paymentCode = int.Parse(dataRow2["Sifra_VrstaPlacanja"].ToString());
                            string paymentName = dataRow2["Naziv_VrstaPlacanja"].ToString();
                            PaymentType paymentType;
                            // ZbirnaSifra 1 becomes cash and 2 becomes cheque. Every other value,
                            // for example 3 or 0, becomes card.
                            switch (zbirnaSifra)
                            {
                                case 1:
                                    paymentType = PaymentType.Cash;
                                    break;
                                case 2:
                                    paymentType = PaymentType.Cheque;
                                    break;
                                default:
                                    paymentType = PaymentType.Card;
                                    break;
                            }
                            // The amount is taken from column 4 by position and must be a decimal,
                            // while the other payment columns are read by name.
                            decimal amount = (decimal)dataRow2[4];
                            payments.Add(new PaymentInfo(new Payment(paymentCode, amount, paymentType), paymentName));
                        }
                        // This overload reads no ProfitApp data, so an empty
                        // ProfitAppResponseOnBacks is attached; the receipt overload fills one
                        // from the result instead.
                        backs.ProfitAppOnBacks = new ProfitAppResponseOnBacks();
                        backs.GuidReceiptHeader = guidReceiptHeader;
                        backs.AgentForced = agentForced;
                        backs.IKOF = ikof;
                        backs.Datum_ZatvaranjaRacuna = datum_ZatvaranjaRacuna;
                        backs.BacksNotAllowedOnReceipt = backsNotAllowedOnReceipt;
                        backs.JIKR = jikr;
                        backs.DatumVremeRef = mrezniDatumRacuna;
                        backs.PIB = groupTaxId;
                        backs.GuidDocumentReference = guidDocumentReference;
                        backs.BufferCodeStartLife = string.Empty;
                        // The header fields are copied onto backs only on this path, which is the
                        // only path that returns the success value null.
                        return null;
                    }
                    // Reached only when RETURN_VALUE was 0 but table 0 was missing or empty.
                    errors.Ptr = 126;
                }
            }
            catch (Exception ex)
            {
                // Ptr keeps 0 here, as explained at the start, so only Message carries the
                // failure.
                errors.Message = ex.Message;
            }
            return errors;
        }

        /// <summary>
        /// Asks the back office whether a document can be imported, without reading any result
        /// table. Returns null when RETURN_VALUE is 0 and an Errors holding the procedure's code
        /// otherwise. On an exception it returns an Errors built from the exception message, which
        /// replaces the initial 149.
        /// </summary>
        public Errors BackCheck(long documentId, int unit, int lang, DateTime maxDupd)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_ProveraDokumentaZaImportPOS", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = 1;
                sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentId;
                sqlCommand.Parameters.Add("@MAX_DUPD", SqlDbType.DateTime).Value = maxDupd;
                // Declared as BigInt but parsed into an int. A return value beyond the int range
                // fails int.Parse and is reported as the exception message instead of as a code.
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();
                // Fill is used even though no table is read; it still runs the procedure and sets
                // the return value.
                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                    return null;
                return errors;
            }
            catch (Exception ex)
            {
                errors = new Errors(ex.Message);
            }
            return errors;
        }

        /// <summary>
        /// Marks an imported document as processed, tying it to the refund receipt identified by
        /// backsGuid and recording the real user and the register number. Outcome rules match
        /// BackCheck: null on 0, the code otherwise, and the exception message on failure.
        /// </summary>
        public Errors BackFinish(long documentId, int unit, int lang, int user, int pointId, Guid backsGuid)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_ObradaDokumentaImportPOS", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = user;
                sqlCommand.Parameters.Add("@Broj_Kase", SqlDbType.Int).Value = pointId;
                sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentId;
                // Guid.Empty is sent as an all-zero value rather than as NULL here, unlike
                // SetDocumentRefundFinish.
                sqlCommand.Parameters.Add("@Pk_Guid_Racuna", SqlDbType.UniqueIdentifier).Value = backsGuid;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                    return null;
                return errors;
            }
            catch (Exception ex)
            {
                errors = new Errors(ex.Message);
            }
            return errors;
        }

		/// <summary>
		/// Loads the lines of a receipt issued on register point for a refund. It reads more header
		/// and per-line fields than the document overload: loyalty card, transaction code, deposit,
		/// bonus points, seller, item flags and a ProfitAppResponseOnBacks. Result codes follow the
		/// document overload, with one extra rule at the end: code 127 gets a fixed message.
		/// </summary>
		public Errors Back(BackCollection backs, int point, long receipt, int model, int unit, int lang)
		{
            Errors errors = new Errors(0);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_posGetStavkeRacuna", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@brojKase", SqlDbType.Int).Value = point;
                sqlCommand.Parameters.Add("@brojRacuna", SqlDbType.BigInt).Value = receipt;
                // model is passed straight through as @DaliKaucije.
                sqlCommand.Parameters.Add("@DaliKaucije", SqlDbType.Int).Value = model;
                // @lokalniUpit is always false from this class.
                sqlCommand.Parameters.Add("@lokalniUpit", SqlDbType.Bit).Value = false;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                // Same result rule as the document overload: 0 with lines fills backs, and 0
                // without lines gives 126.
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    if ((dataSet.Tables.Count > 0) && (dataSet.Tables[0].Rows.Count > 0))
                    {
                        string itemTagFiscal = string.Empty;
                        int pointLoyalty = 0;
                        string stampaTab = string.Empty;
                        string brojKartice = string.Empty;
                        int fk_KasirProdavac = 0;
                        string kasirProdavac = string.Empty;
                        string transactionCode = string.Empty;
                        bool hasDeposit = false;
                        decimal placenobonusBodovima = 0M;
                        // Header values are read once from row 0 of table 1 and then copied into
                        // every Back built below, so all lines of one receipt share them.
                        try
                        {
                            brojKartice = dataSet.Tables[1].Rows[0]["BrojKartice"].ToString();
                        }
                        catch
                        {
                            brojKartice = string.Empty;
                        }
                        try
                        {
                            transactionCode = dataSet.Tables[1].Rows[0]["TransactionCodeSuperCard"].ToString();
                        }
                        catch
                        {
                            transactionCode = string.Empty;
                        }
                        try
                        {
                            // The cast needs a bit column. Any other type or DBNull leaves false.
                            hasDeposit = (bool)dataSet.Tables[1].Rows[0]["imamKaucijuNaRacunu"];
                        }
                        catch
                        {
                            hasDeposit = false;
                        }
                        try
                        {
                            // The cast needs a decimal column. placenoBodovima is a different
                            // column from placenobonusBodovima, which the loop below reads for
                            // zbirFormula.
                            placenobonusBodovima = (decimal)dataSet.Tables[1].Rows[0]["placenoBodovima"];
                        }
                        catch
                        {
                            placenobonusBodovima = 0M;
                        }
                        Guid guidReceiptHeader = Guid.Empty;
                        try
                        {
                            guidReceiptHeader = (Guid)dataSet.Tables[1].Rows[0]["Pk_GUID_Racun"];
                        }
                        catch
                        {
                            guidReceiptHeader = Guid.Empty;
                        }
                        bool agentForced = false;
                        try
                        {
                            agentForced = (bool)dataSet.Tables[1].Rows[0]["AgentForced"];
                        }
                        catch
                        {
                            agentForced = false;
                        }
                        string ikof = string.Empty;
                        try
                        {
                            ikof = dataSet.Tables[1].Rows[0]["IKOF"].ToString();
                        }
                        catch
                        {
                            ikof = string.Empty;
                        }
                        string jikr = string.Empty;
                        try
                        {
                            jikr = dataSet.Tables[1].Rows[0]["JIKR"].ToString();
                        }
                        catch
                        {
                            jikr = string.Empty;
                        }
                        // This overload reads the tax id from Poreski_Broj, while the document and
                        // refund-instruction overloads read PIB_Kupca.
                        string groupTaxId = string.Empty;
                        try
                        {
                            groupTaxId = dataSet.Tables[1].Rows[0]["Poreski_Broj"].ToString();
                        }
                        catch
                        {
                            groupTaxId = string.Empty;
                        }
                        DateTime mrezniDatumRacuna;
                        try
                        {
                            mrezniDatumRacuna = (DateTime)dataSet.Tables[1].Rows[0]["DatumVremeRef"];
                        }
                        catch
                        {
                            mrezniDatumRacuna = DateTime.Now;
                        }
                        DateTime datum_ZatvaranjaRacuna;
                        try
                        {
                            datum_ZatvaranjaRacuna = (DateTime)dataSet.Tables[1].Rows[0]["Datum_ZatvaranjaRacuna"];
                        }
                        catch
                        {
                            datum_ZatvaranjaRacuna = DateTime.Now;
                        }
                        int backsNotAllowedOnReceipt = 0;
                        try
                        {
                            backsNotAllowedOnReceipt = (int)dataSet.Tables[1].Rows[0]["NeMozePovratRacunaSaKase"];
                        }
                        catch
                        {
                            backsNotAllowedOnReceipt = 0;
                        }
                        // Copied to backs.BufferCodeStartLife. The other refund loaders always set
                        // an empty string there.
                        string bufferCodeStartLife = string.Empty;
                        try
                        {
                            bufferCodeStartLife = dataSet.Tables[1].Rows[0]["bufferCodeStartLife"].ToString();
                        }
                        catch
                        {
                            bufferCodeStartLife = string.Empty;
                        }
                        int paymentBacksSpecial = 0;
                        try
                        {
                            // Read through Converter.Convert2Int inside a try, so a missing
                            // special refund payment column leaves backs.PaymentBacksSpecial at 0.
                            paymentBacksSpecial = Converter.Convert2Int(dataSet.Tables[1].Rows[0]["sifraPlacanjePovratWolt"]);
                        }
                        catch
                        {
                            paymentBacksSpecial = 0;
                        }
                        backs.Clear();
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            // pointLoyalty, fk_KasirProdavac and the other per-line values are
                            // reassigned on every row. A row lacking a column therefore gets the
                            // fallback value, not the previous row's value.
                            try
                            {
                                pointLoyalty = Converter.Convert2Int(dataRow["PointLoyalty"]);
                            }
                            catch
                            {
                                pointLoyalty = 0;
                            }
                            try
                            {
                                itemTagFiscal = dataRow["ItemTagFiscal"].ToString();
                            }
                            catch
                            {
                                itemTagFiscal = string.Empty;
                            }
                            try
                            {
                                stampaTab = dataRow["IdItem"].ToString();
                            }
                            catch
                            {
                                stampaTab = string.Empty;
                            }
                            try
                            {
                                fk_KasirProdavac = Converter.Convert2Int(dataRow["Fk_KasirProdavac"]);
                            }
                            catch
                            {
                                // A missing seller column gives -1 here, although the local starts
                                // at 0. Either way the value passed to Back comes from the current
                                // row.
                                fk_KasirProdavac = -1;
                            }
                            try
                            {
                                kasirProdavac = dataRow["KasirProdavac"].ToString();
                            }
                            catch
                            {
                                kasirProdavac = string.Empty;
                            }
                            decimal zbirFormula = 0M;
                            try
                            {
                                // Read from table 1, not from the line row, so every line gets the
                                // same header amount. A missing column or a non-decimal value
                                // gives 0.
                                zbirFormula = (decimal)dataSet.Tables[1].Rows[0]["placenobonusBodovima"];
                            }
                            catch
                            {
                                zbirFormula = 0M;
                            }
                            bool neaktivan_7893 = false;
                            try
                            {
                                neaktivan_7893 = Converter.Convert2Short(dataRow["Flag_Neaktivan_7893"]) != 0;
                            }
                            catch
                            {
                                neaktivan_7893 = false;
                            }
                            // Not wrapped in a try. If the factory throws for a row, the whole
                            // import fails through the outer catch.
                            IDraftItemFlags draftItemFlags = (new DraftItemFlagsFactory()).Create(dataRow);
                            bool daLiStartLife;
                            try
                            {
                                daLiStartLife = Converter.Convert2Bool(dataRow["DaLiStartLife"]);
                            }
                            catch
                            {
                                daLiStartLife = false;
                            }
                            // Each line carries a StartLifeDiscountItem property whose flag is
                            // true only when DaLiStartLife converts to true.
                            DraftPropertyItem draftPropertyItem = new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, daLiStartLife);
                            // The same positional columns 0 to 9 as in the document overload. The
                            // difference is that the per-receipt and per-line values read above
                            // are passed instead of fixed defaults.
                            backs.Add(new Back((int)dataRow[0], dataRow[1].ToString(), (decimal)dataRow[4],
                                (decimal)dataRow[5], (decimal)dataRow[7], (decimal)dataRow[6], (int)dataRow[8],
                                (int)dataRow[2], (int)dataRow[3], (bool)dataRow[9], Converter.Convert2Decimal(dataRow["Poreska_Stopa"]),
                                Converter.Convert2Int(dataRow["Tarifa_Fiskalna"]), dataRow["BarKod"].ToString(), dataRow["JME"].ToString(),
                                Converter.Convert2Datum(dataRow["datumRacuna"].ToString()), brojKartice,
                                pointLoyalty, transactionCode, hasDeposit, placenobonusBodovima, itemTagFiscal,
                                stampaTab.ToString(), fk_KasirProdavac, kasirProdavac, zbirFormula,neaktivan_7893, draftItemFlags,draftPropertyItem));
                        }
                        // The whole DataSet is handed over, so the manager picks its own tables
                        // from it.
                        backs.ProfitAppOnBacks = ProfitAppResponseOnBacksManager.Manage(dataSet);
                        backs.GuidReceiptHeader = guidReceiptHeader;
                        backs.AgentForced = agentForced;
                        backs.IKOF = ikof;
                        backs.Datum_ZatvaranjaRacuna = datum_ZatvaranjaRacuna;
                        backs.BacksNotAllowedOnReceipt = backsNotAllowedOnReceipt;
                        backs.JIKR = jikr;
                        backs.DatumVremeRef = mrezniDatumRacuna;
                        backs.PIB = groupTaxId;
                        backs.BufferCodeStartLife = bufferCodeStartLife;
                        backs.PaymentBacksSpecial = paymentBacksSpecial;
                        return null;
                    }
                    errors.Ptr = 126;
                }
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
            }
            // errors is never null here. On the exception path Ptr is 0, so only a 127 returned by
            // the procedure gets this message in place of any other.
            if (errors != null && errors.Ptr == 127)
            {
                errors.Message = "POVRAT KOD KOMBINOVANOG WOLT PLAĆANJA NIJE DOZVOLJEN";
            }
            return errors;
		}

        public Errors GetPosTransactionTidLog(PosTransactionPrintLogParameters logParameters, List<string> tidList)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_GetPosTrTerminalTransakcijaLog", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // 2147483646 is one less than int.MaxValue seconds, so the call effectively never
                // times out and the caller waits until the procedure ends.
                sqlCommand.CommandTimeout = 2147483646;
                sqlCommand.Parameters.Add("@TID", SqlDbType.NVarChar, 30).Value = string.Empty;
                // The date is sent as text in the sortable yyyy-MM-ddTHH:mm:ss form and converted
                // back to a DateTime when the command runs. Fractions of a second are dropped, so
                // a time of 10:15:30.750 is sent as 10:15:30.
                sqlCommand.Parameters.Add("@Datum", SqlDbType.DateTime).Value = logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                sqlCommand.Parameters.Add("@CardType", SqlDbType.NVarChar, 25).Value = string.Empty;
                sqlCommand.Parameters.Add("@Amount", SqlDbType.Decimal).Value = 0;
                sqlCommand.Parameters.Add("@model", SqlDbType.Decimal).Value = 1;
                sqlCommand.Parameters.Add("@Fk_Orgjed", SqlDbType.Int).Value = logParameters.SectorId;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Only table 0 is read. A result without it throws into the catch and gives
                    // 149.
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        if (!string.IsNullOrEmpty(dataRow["TID"].ToString()))
                            tidList.Add(dataRow["TID"].ToString());
                    }
                    // tidList is appended to, not cleared, so entries the caller already had also
                    // keep this count above zero.
                    if (tidList.Count == 0)
                        return new Errors("Ne postoje zabeleženi TID u logovima za izabrani period.");
                    return null;
                }
                errors = new Errors(75);
                Logger.Log.Error(string.Format("GetPosTransactionTidLog() return value not zero {0}, error: {1}", errors.Ptr, errors));
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Sql.GetPosTransactionTidLog Exception.Error: ", ex);
                errors = new Errors(149);
            }
            return errors;
        }

        public Errors GetPosTransactionLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_GetPosTrTerminalTransakcijaLog", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 2147483646;
                // Unlike the TID lookup, every filter comes from logParameters and no @model is
                // sent.
                sqlCommand.Parameters.Add("@TID", SqlDbType.NVarChar, 30).Value = logParameters.TID;
                sqlCommand.Parameters.Add("@Datum", SqlDbType.DateTime).Value = logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                sqlCommand.Parameters.Add("@CardType", SqlDbType.NVarChar, 25).Value = logParameters.CardType;
                sqlCommand.Parameters.Add("@Amount", SqlDbType.Decimal).Value = logParameters.Amount;
                sqlCommand.Parameters.Add("@Fk_Orgjed", SqlDbType.Int).Value = logParameters.SectorId;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    AuthorizationReponse authorizationReponse = null;
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        authorizationReponse = new AuthorizationReponse();
                        authorizationReponse.AuthorizationCode = dataRow["AuthorizationCode"].ToString();
                        authorizationReponse.TransactionNumber = dataRow["TransactionNumber"].ToString();
                        authorizationReponse.CardType = dataRow["CardType"].ToString();
                        authorizationReponse.CardNumber = dataRow["CardNumber"].ToString();
                        authorizationReponse.TransactionIdentifier = dataRow["TransactionIdentifier"].ToString();
                        authorizationReponse.TID = dataRow["TID"].ToString();
                        authorizationReponse.MerchantName = dataRow["MerchantName"].ToString();
                        authorizationReponse.MerchantAddress = dataRow["MerchantAddress"].ToString();
                        authorizationReponse.TransactionName = dataRow["TransactionNameHeader"].ToString();
                        authorizationReponse.BatchNumber = dataRow["BatchNumber"].ToString();
                        authorizationReponse.TransactionDate = dataRow["TransactionDate"].ToString();
                        authorizationReponse.TransactionTime = dataRow["TransactionTime"].ToString();
                        authorizationReponse.ExpirationDate = dataRow["ExpirationDate"].ToString();
                        authorizationReponse.MidNumber = dataRow["MidNumber"].ToString();
                        authorizationReponse.CompanyName = dataRow["CompanyName"].ToString();
                        authorizationReponse.SignatureLine = dataRow["SignatureLine"].ToString();
                        authorizationReponse.CurrencySymbol = dataRow["CurrencySymbol"].ToString();
                        authorizationReponse.Aid = dataRow["Aid"].ToString();
                        authorizationReponse.DisplayMessage = dataRow["DisplayMessage"].ToString();
                        // Amounts, protocol type, remaining value, installments and transaction
                        // type go through the column's text form into Converter, so a DBNull
                        // becomes an empty string before it is converted.
                        authorizationReponse.Amount1 = Converter.Convert2Decimal(dataRow["Amount"].ToString());
                        authorizationReponse.Amount2 = Converter.Convert2Decimal(dataRow["Amount2"].ToString());
                        authorizationReponse.Acquirer = dataRow["Acquirer"].ToString();
                        // The integer is cast to the enum without a range check, so an unknown
                        // number gives an enum value with no named member.
                        authorizationReponse.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(dataRow["ECRProtocolType"].ToString());
                        authorizationReponse.TransactionFlag = dataRow["TransactionFlag"].ToString();
                        // Fields that the log does not store get fixed values: no card reader
                        // info, no PIN entry and an empty terminal id.
                        authorizationReponse.CardReaderInfo = "";
                        authorizationReponse.PinEntryStatus = false;
                        authorizationReponse.RemainingValue = Converter.Convert2Decimal(dataRow["RemainingValue"].ToString());
                        authorizationReponse.Installments = Converter.Convert2Int(dataRow["Installments"].ToString());
                        // The transaction type comes from the TransactionId column.
                        authorizationReponse.EftTransactionType = (EftTransactionType)Converter.Convert2Int(dataRow["TransactionId"].ToString());
                        authorizationReponse.TherminalId = string.Empty;
                        reponses.Add(authorizationReponse);
                    }
                    // reponses is not cleared first, so entries that were already in it count
                    // toward this check.
                    if (reponses.Count == 0)
                        return new Errors("Ne postoje realizovane POS transakcije za izabrane uslove.");
                    return null;
                }
                errors = new Errors(75);
                Logger.Log.Error(string.Format("sp_GetPosTrTerminalTransakcijaLog() return value not zero {0}, error: {1}", errors.Ptr, errors));
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Sql.sp_GetPosTrTerminalTransakcijaLog Exception.Error: ", ex);
                errors = new Errors(149);
            }
            return errors;
        }

        /// <summary>
        /// Loads end-of-day summaries for one TID and date, one AuthorizationReponse per row. Each
        /// holds TID, batch, time, protocol type, the summary's Guid, a fixed acquirer label and
        /// the two totals. GetPosCloseDayDetailsLog uses that Guid to fetch the per-card lines of
        /// the same summary, so this call must come first.
        /// </summary>
        public Errors GetPosCloseDayHeaderLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_GetPosTrTerminalKrajDanaZaglavljeLog", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 2147483646;
                sqlCommand.Parameters.Add("@TID", SqlDbType.NVarChar, 50).Value = logParameters.TID;
                sqlCommand.Parameters.Add("@Datum", SqlDbType.DateTime).Value = logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    AuthorizationReponse authorizationReponse = null;
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        authorizationReponse = new AuthorizationReponse();
                        authorizationReponse.TID = dataRow["TID"].ToString();
                        authorizationReponse.BatchNumber = dataRow["BID"].ToString();
                        authorizationReponse.TransactionDate = dataRow["DatumVreme"].ToString();
                        authorizationReponse.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(dataRow["ECRProtocolType"].ToString());
                        // new Guid throws on an empty or malformed string, including the empty
                        // text of a DBNull, so one bad row turns the whole call into 149.
                        authorizationReponse.GuidParameterHelper = new Guid(dataRow["Guid_Id"].ToString());
                        // A fixed label rather than data. Amount1 and Amount2 then hold the day's
                        // total and its transaction count.
                        authorizationReponse.Acquirer = "SVEUKUPNO:";
                        authorizationReponse.Amount1 = Converter.Convert2Decimal(dataRow["KrajDanaTotal"].ToString());
                        authorizationReponse.Amount2 = Converter.Convert2Decimal(dataRow["KrajDanaUkupnoTransakcija"].ToString());
                        reponses.Add(authorizationReponse);
                    }
                    if (reponses.Count == 0)
                        return new Errors("Nema podataka o zaključku dana za izabrani datum i TID.");
                    return null;
                }
                errors = new Errors(75);
                Logger.Log.Error(string.Format("GetPosCloseDayHeaderLog() return value not zero {0}, error: {1}", errors.Ptr, errors));
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Sql.sp_GetPosTrTerminalKrajDanaZaglavljeLog Exception.Error: ", ex);
                errors = new Errors(149);
            }
            return errors;
        }

        /// <summary>
        /// Appends the per-acquirer totals of one end-of-day summary to reponses.TotalV3, selected
        /// by the GuidParameterHelper that GetPosCloseDayHeaderLog set. Each column is copied as
        /// text. Unlike the other log readers, it returns null even when no row comes back, so an
        /// empty TotalV3 counts as success.
        /// </summary>
        public Errors GetPosCloseDayDetailsLog(AuthorizationReponse reponses)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_GetPosTrTerminalKrajDanaStavkeLog", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 2147483646;
                sqlCommand.Parameters.Add("@Guid_Id_Zaglavlje", SqlDbType.UniqueIdentifier).Value = reponses.GuidParameterHelper;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    TotalV3 totalV3 = null;
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        totalV3 = new TotalV3();
                        totalV3.AcquirerName = dataRow["TipKartice"].ToString();
                        totalV3.DebitTransactionAmount = dataRow["Naplaceno"].ToString();
                        totalV3.DebitTransactionCount = dataRow["NaplacenoBrojTransakcija"].ToString();
                        totalV3.RefundTransactionAmount = dataRow["Isplaceno"].ToString();
                        totalV3.RefundTransactionCount = dataRow["IsplacenoBrojTransakcija"].ToString();
                        // The two Spdh fields carry the storno amount column and the storno count
                        // column.
                        totalV3.SpdhHostTotals = dataRow["Storno"].ToString();
                        totalV3.SpdhTerminalTotals = dataRow["StornoBrojTransakcija"].ToString();
                        totalV3.AcquirerTransactionAmount = dataRow["Ukupno"].ToString();
                        totalV3.AcquirerTransactionCount = dataRow["UkupnoTransakcija"].ToString();
                        reponses.TotalV3.Add(totalV3);
                    }
                    return null;
                }
                errors = new Errors(75);
                Logger.Log.Error(string.Format("GetPosCloseDayDetailsLog() return value not zero {0}, error: {1}", errors.Ptr, errors));
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Sql.sp_GetPosTrTerminalKrajDanaStavkeLog Exception.Error: ", ex);
                errors = new Errors(149);
            }
            return errors;
        }

        /// <summary>
        /// Reads the transaction data stored for receipt into backsHelper and, when a second table
        /// has a row, the data for voidReceiptGuid into backsVoidHelper. Both helpers are filled in
        /// place. Returns null when table 0 has a row, 70 when it is empty, the procedure's code
        /// when nonzero, and 149 after logging any exception.
        /// </summary>
        public Errors GetRacunZaglavljeProfitAppOnBacks(Guid receipt,
            BacksLocalHelperProfitAppBase backsHelper, Guid voidReceiptGuid, BacksLocalHelperProfitAppBase backsVoidHelper)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_GetRacunZaglavljeProfitAppOnBacks", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@GUID", SqlDbType.UniqueIdentifier).Value = receipt;
                sqlCommand.Parameters.Add("@GUID_BACKS", SqlDbType.UniqueIdentifier).Value = voidReceiptGuid;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Only table 0 decides success. The void helper is left untouched when table 1
                    // is missing or empty.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        DataRow dataRow = dataSet.Tables[0].Rows[0];

                        // Numbers go through Converter and the two text fields through ToString,
                        // so NULL text becomes an empty string.
                        backsHelper.Pk_Id = Converter.Convert2Long(dataRow["Pk_Id"]);
                        backsHelper.TransactionId_ProfitApp = Converter.Convert2Long(dataRow["TransactionId"]);
                        backsHelper.CashBackBase_ProfitApp = Converter.Convert2Decimal(dataRow["CashBackBase"]);
                        backsHelper.CashBack_ProfitApp = Converter.Convert2Decimal(dataRow["CashBack"]);
                        // The flag is cast to ProfitAppRequestType without a range check.
                        backsHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)Converter.Convert2Int(dataRow["TransactionFlag"]);
                        backsHelper.TransactionFee = Converter.Convert2Decimal(dataRow["TransactionFee"]);
                        backsHelper.ID_Code_ProfitApp = dataRow["ID_Code"].ToString();
                        backsHelper.RequestId = dataRow["RequestId"].ToString();
                        backsHelper.ProfitAppAmount = Converter.Convert2Decimal(dataRow["ProfitAppAmount"]);
                        backsHelper.TransactionIdReference_ProfitApp = Converter.Convert2Long(dataRow["TransactionIdReference"]);

                        if (dataSet.Tables.Count > 1 && dataSet.Tables[1].Rows.Count > 0)
                        {
                            dataRow = dataSet.Tables[1].Rows[0];

                            backsVoidHelper.Pk_Id = Converter.Convert2Long(dataRow["Pk_Id"]);
                            backsVoidHelper.TransactionId_ProfitApp = Converter.Convert2Long(dataRow["TransactionId"]);
                            backsVoidHelper.CashBackBase_ProfitApp = Converter.Convert2Decimal(dataRow["CashBackBase"]);
                            backsVoidHelper.CashBack_ProfitApp = Converter.Convert2Decimal(dataRow["CashBack"]);
                            backsVoidHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)Converter.Convert2Int(dataRow["TransactionFlag"]);
                            backsVoidHelper.TransactionFee = Converter.Convert2Decimal(dataRow["TransactionFee"]);
                            backsVoidHelper.ID_Code_ProfitApp = dataRow["ID_Code"].ToString();
                            backsVoidHelper.RequestId = dataRow["RequestId"].ToString();
                            backsVoidHelper.ProfitAppAmount = Converter.Convert2Decimal(dataRow["ProfitAppAmount"]);
                            backsVoidHelper.TransactionIdReference_ProfitApp = Converter.Convert2Long(dataRow["TransactionIdReference"]);
                        }
                        return null;
                    }
                    // A success code with no header row is reported as 70.
                    errors.Ptr = 70;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Sql.GetRacunZaglavljeProfitAppOnBacks Exception.Error: ", ex);
                errors = new Errors(149);
            }
            return errors;
        }

        /// <summary>
        /// Writes a document with its header and lines in one transaction. The header procedure
        /// returns the new document id and type, then the line procedure runs once per item and
        /// must return 0 each time. Commits and returns null only when every step succeeds;
        /// otherwise rolls back and returns 149 or the header's in-range code. The fiscal receipt
        /// number and ordinal are added to the header only when the generator reports a positive
        /// ordinal.
        /// </summary>
        public Errors Basket(DocumentReceiptHeader header, IList<DocumentReceiptItem> items, string comment, 
            int fkPartner, int user, int unit, int lang,
            Albeno.Pos.Devices.ThermalPrinter.GenerateFiscalizationParameter generateFiscalizationParameter)
        {
            Errors errors = new Errors(0);
            try
            {
                var connection = new SqlConnection(this.point);
                connection.Open();
                // The transaction is attached to the command, so the header and all lines commit
                // or roll back together.
                var transaction = connection.BeginTransaction();
                var command = new SqlCommand("", connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                try
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Executing sp_InsertZaglavljeDokumentRazduzenjeAmbasade @BrojRacuna = {0} @fk_Partner = {1}, @fk_Kasir = {2}",
                        header.BrojRacuna, fkPartner, user);
                    }
                    command.CommandText = "sp_InsertZaglavljeDokumentRazduzenjeAmbasade";
                    command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = unit;
                    command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                    command.Parameters.Add("@BrojRacuna", SqlDbType.BigInt).Value = header.BrojRacuna;
                    command.Parameters.Add("@Pk_Guid", SqlDbType.UniqueIdentifier).Value = header.Pk_Guid;
                    command.Parameters.Add("@Fk_Orgjed", SqlDbType.Int).Value = header.Fk_Orgjed;
                    command.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = header.BrojKase;
                    command.Parameters.Add("@Komentar", SqlDbType.NVarChar, 200).Value = comment;
                    command.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = fkPartner;
                    // The fiscal parameters are optional. A null receipt generator, or an ordinal
                    // of 0 or less, sends neither of them.
                    var receiptFiscalization = generateFiscalizationParameter.GenerateReceiptateReceipt;
                    if (receiptFiscalization != null)
                    {
                        // Both GetFiscalReceipt and Generate are called with false, and the
                        // ordinal alone decides whether the pair is sent.
                        var fiscalizationNo = receiptFiscalization.GetFiscalReceipt(false);
                        if (fiscalizationNo > 0)
                        {
                            command.Parameters.Add("@FiskalniBrojRacuna", SqlDbType.NVarChar, 100).Value = receiptFiscalization.Generate(false);
                            command.Parameters.Add("@FiskalniRedniBroj", SqlDbType.Int).Value = fiscalizationNo;
                        }
                    }
                    command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    var adapter = new SqlDataAdapter(command);
                    var dataSet = new DataSet();
                    // Fill runs the header procedure inside the transaction and returns its first
                    // result table, which holds the new ids.
                    adapter.Fill(dataSet);
                    errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
                    {
                        // Despite its name, this is the numeric document id from column 0 of the
                        // header's first row. Column 1 is the document type, used here only in the
                        // debug log.
                        var guid = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
                        var vrsta = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
                        command.CommandText = "sp_InsertStavkaDokumentRazduzenjeAmbasade";
                        // The header parameters are cleared and the line parameters declared once,
                        // so each loop pass only changes their values.
                        command.Parameters.Clear();
                        command.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                        command.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = guid;
                        command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                        command.Parameters.Add("@fk_artikal", SqlDbType.Int);
                        command.Parameters.Add("@kolicina", SqlDbType.Decimal);
                        command.Parameters.Add("@prodajnacena", SqlDbType.Decimal);
                        command.Parameters.Add("@fk_poreskastopa", SqlDbType.Int);
                        command.Parameters.Add("@sifraPS", SqlDbType.Int);
                        command.Parameters.Add("@prPorez", SqlDbType.Decimal);
                        command.Parameters.Add("@prPorStopa", SqlDbType.Decimal);
                        command.Parameters.Add("@cenaBezPopusta", SqlDbType.Decimal);
                        command.Parameters.Add("@fk_ArtikalEan", SqlDbType.Int);
                        command.Parameters.Add("@DaLiPoslednja", SqlDbType.Bit);
                        // Counts the lines sent so far, and it equals items.Count only on the last
                        // pass. With three items @DaLiPoslednja goes false, false, true.
                        var stavki = 0;
                        foreach (var item in items)
                        {
                            if (Logger.Log.IsDebugEnabled)
                            {
                                Logger.Log.DebugFormat("Executing sp_InsertStavkaDokumentRazduzenjeAmbasade, @fk_Dokument = {0}, @fk_VrstaDokumenta = {1}, @fk_Artikal = {2}, @Kolicina = {3}, @CenaBezPopusta = {4}, @Prodajnacena = {5}, @Fk_poreskastopa = {6}, @Fk_artikalEan = {7}, @PrPorez = {8}",
                                guid, vrsta, item.Fk_artikal, item.Kolicina, item.CenaBezPopusta, item.Prodajnacena, item.Fk_poreskastopa, item.Fk_artikalEan, item.PrPorez);
                            }
                            stavki++;
                            command.Parameters["@fk_artikal"].Value = item.Fk_artikal;
                            command.Parameters["@kolicina"].Value = item.Kolicina;
                            command.Parameters["@prodajnacena"].Value = item.Prodajnacena;
                            command.Parameters["@fk_poreskastopa"].Value = item.Fk_poreskastopa;
                            command.Parameters["@sifraPS"].Value = item.SifraPS;
                            command.Parameters["@prPorez"].Value = item.PrPorez;
                            command.Parameters["@prPorStopa"].Value = item.PrPorStopa;
                            command.Parameters["@cenaBezPopusta"].Value = item.CenaBezPopusta;
                            command.Parameters["@fk_ArtikalEan"].Value = item.Fk_artikalEan;
                            command.Parameters["@DaLiPoslednja"].Value = stavki == items.Count;
                            command.ExecuteNonQuery();
                            // A nonzero line result throws, and the catch below turns it into 149
                            // and a rollback. The lines already sent in this transaction are
                            // undone with it.
                            if (long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) != 0)
                            {
                                Logger.Log.Warn("Last SP execution failed. Aborting creation");
                                throw new Exception(Strings.List[152]);
                            }
                        }
                        Logger.Log.Debug("Commiting server transaction. Closing server connection.");
                        // The commit comes only after the loop ends, so either the header and all
                        // lines exist or, after a rollback, none of them do.
                        transaction.Commit();
                        connection.Close();
                        return null;
                    }
                    Logger.Log.Warn("DokumentRazduzenjeAmbasade creation failed.");
                }
                catch
                {
                    // The bare catch replaces any code with 149 and drops the exception message.
                    errors.Ptr = 149;
                }
                // Keeps Ptr usable as an index into Strings.List. A nonzero header code such as
                // -5, or one at or beyond the list length, becomes 149, while an in-range code is
                // kept.
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
                Logger.Log.Warn("Rolling back transaction. Closing connection.");
                // Reached both when the header returned nonzero and after any exception in the
                // steps above.
                transaction.Rollback();
                connection.Close();
            }
            catch (Exception ex)
            {
                // Covers failures to open, to begin the transaction or to roll back. Ptr keeps its
                // starting value 0 when opening fails, so only Message carries the failure.
                errors.Message = ex.Message;
            }
            return errors;
        }

		/// <summary>
		/// Writes a document through sp_posVirmanKrajZaglavlje and sp_posVirmanKrajStavka in one
		/// transaction. For each line with discount entries it also writes those entries against
		/// the stock row id that the line procedure returns. The type code, receipt Guid and helper
		/// text are sent only when present. On success basket.DropServer receives the new document
		/// id and null is returned; any failure rolls back and returns an in-range code or 149.
		/// </summary>
		public Errors Basket(Basket basket, string documentTypeCode, int unit, int sector, int lang, int year, int user, Guid guidReceipt, string parameterDocHelper)
		{
            Errors errors = new Errors(0);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                sqlConnection.Open();
                SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
                SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // 200 seconds here, against 60 in most other calls.
                sqlCommand.CommandTimeout = 200;
                try
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Executing sp_posVirmanKrajZaglavlje @datum = {0} @fk_Partner = {1}, @fk_Kasir = {2}",
                        basket.Date, basket.Partner, user);
                    }
                    sqlCommand.CommandText = "sp_posVirmanKrajZaglavlje";
                    sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                    sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                    sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                    sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
                    sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                    sqlCommand.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = basket.Partner;
                    sqlCommand.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;
                    if (documentTypeCode != null)
                    {
                        sqlCommand.Parameters.Add("@SifraAlfaDok_Faktura", SqlDbType.NVarChar, 5).Value = documentTypeCode;
                    }
                    // Guid.Empty means no receipt link, and the parameter is left out.
                    if (guidReceipt != Guid.Empty)
                    {
                        sqlCommand.Parameters.Add("@GuidReceipt", SqlDbType.UniqueIdentifier).Value = guidReceipt;
                    }
                    if (!string.IsNullOrEmpty(parameterDocHelper))
                    {
                        sqlCommand.Parameters.Add("@parametar7734", SqlDbType.VarChar,8000).Value = parameterDocHelper;
                    }
                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                    DataSet dataSet = new DataSet();

                    sqlDataAdapter.Fill(dataSet);
                    errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
                    {
                        // Column 0 of the first header row is the new document id and column 1 its
                        // type id; both are sent with every line.
                        long documentId = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
                        int documentTypeId = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
                        int itemsWritten = 0;
                        foreach (Basket.Item ib in basket.Items)
                        {
                            // The line parameters are rebuilt on every pass instead of being
                            // declared once, because the discount-log branch below clears the
                            // collection and replaces it with its own parameters.
                            sqlCommand.CommandText = "sp_posVirmanKrajStavka";
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
                            sqlCommand.Parameters.Add("@fk_VrstaDokumenta", SqlDbType.Int).Value = documentTypeId;
                            sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                            sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                            sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                            sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                            sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@Fk_EanArtikla", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@DaLiPoslednja", SqlDbType.Bit);
                            // Output parameter through which the line procedure returns the id of
                            // the stock row it created. The discount entries are attached to that
                            // id.
                            sqlCommand.Parameters.Add("@fk_zalihaStavkaDokInsert", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                            if (Logger.Log.IsDebugEnabled)
                            {
                                Logger.Log.DebugFormat("Executing sp_posVirmanKrajStavka, @fk_Dokument = {0}, @fk_VrstaDokumenta = {1}, @fk_Artikal = {2}, @Kolicina = {3}, @CenaBezPopusta = {4}, @ProcenatPopusta = {5}, @ProdajnaCena = {6}, @Fk_PoreskaStopaDatum = {7}, @Fk_EanArtikla = {8}",
                                documentId, documentTypeId, ib.Ptr, ib.Count, ib.Price, ib.Off, ib.PriceOff, ib.Tariff, ib.Ean);
                            }
                            ++itemsWritten;
                            sqlCommand.Parameters["@fk_Artikal"].Value = ib.Ptr;
                            sqlCommand.Parameters["@Kolicina"].Value = ib.Count;
                            sqlCommand.Parameters["@CenaBezPopusta"].Value = ib.Price;
                            sqlCommand.Parameters["@ProcenatPopusta"].Value = ib.Off;
                            sqlCommand.Parameters["@ProdajnaCena"].Value = ib.PriceOff;
                            sqlCommand.Parameters["@Fk_PoreskaStopaDatum"].Value = ib.Tariff;
                            sqlCommand.Parameters["@Fk_EanArtikla"].Value = ib.Ean;
                            // itemsWritten counts items written so far, so only the last item sends true.
                            sqlCommand.Parameters["@DaLiPoslednja"].Value = itemsWritten == basket.Items.Count;
                            sqlCommand.ExecuteNonQuery();
                            // A nonzero line code throws with the message at index 152 of
                            // Strings.List. The catch turns it into 149, so that message is not
                            // returned.
                            if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                            {
                                Logger.Log.Warn("Last SP execution failed. Aborting creation");
                                throw new Exception(Strings.List[152]);
                            }
                            // Discount entries are written only when the item has any and the
                            // returned stock row id is positive. An unreadable or non-positive id
                            // skips them without any error.
                            if (ib.BasketItemDiscountLog != null
                                && ib.BasketItemDiscountLog.Count > 0)
                            {
                                long newRecordIdZaliha = 0;
                                try
                                {
                                    // A DBNull output value has an empty text form, which fails
                                    // long.Parse. The empty catch then leaves 0 and the entries
                                    // are skipped.
                                    newRecordIdZaliha = long.Parse(sqlCommand.Parameters["@fk_zalihaStavkaDokInsert"].Value.ToString());
                                }
                                catch { }
                                if (newRecordIdZaliha > 0)
                                {
                                    sqlCommand.CommandText = "sp_InsertZalihaStavkaDokLogAkcija";
                                    sqlCommand.Parameters.Clear();
                                    sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
                                    sqlCommand.Parameters.Add("@fk_ZalihaStavkaDokNova", SqlDbType.BigInt).Value = newRecordIdZaliha;
                                    sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = ib.Ptr;
                                    // The log always records user id 1.
                                    sqlCommand.Parameters.Add("@kor_id", SqlDbType.Int).Value = 1;
                                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                                    sqlCommand.Parameters.Add("@Fk_Akcija", SqlDbType.BigInt);
                                    sqlCommand.Parameters.Add("@TipAkcije", SqlDbType.SmallInt);
                                    sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@CenaCenovnik", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@IznosPopusta", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@AkcijskaCena", SqlDbType.Decimal);

                                    foreach (BasketItemDiscountLog bdLog in ib.BasketItemDiscountLog)
                                    {
                                        // Only the per-entry values change here. The document,
                                        // stock row and article parameters stay the same for all
                                        // entries of this item.
                                        sqlCommand.Parameters["@Fk_Akcija"].Value = bdLog.Fk_Akcija;
                                        sqlCommand.Parameters["@TipAkcije"].Value = bdLog.TipAkcije;
                                        sqlCommand.Parameters["@Kolicina"].Value = bdLog.Kolicina_Izlaz;
                                        sqlCommand.Parameters["@CenaCenovnik"].Value = bdLog.CenaCenovnik;
                                        sqlCommand.Parameters["@IznosPopusta"].Value = bdLog.IznosPopusta;
                                        sqlCommand.Parameters["@ProcenatPopusta"].Value = bdLog.ProcenatPopusta;
                                        sqlCommand.Parameters["@AkcijskaCena"].Value = bdLog.AkcijskaCena;
                                        sqlCommand.ExecuteNonQuery();

                                        // A failed log entry throws with the table name appended,
                                        // and the outer catch turns it into 149 and a rollback of
                                        // the whole document.
                                        if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                                        {
                                            throw new Exception(Strings.List[152] + " log [rt_ZalihaStavkaDokLogAkcija]");
                                        }
                                    }
                                }
                            }
                        }
                        // Set only after every line and log entry has succeeded, just before the
                        // commit.
                        basket.DropServer = documentId;
                        Logger.Log.Debug("Commiting server transaction. Closing server connection.");
                        sqlTransaction.Commit();
                        sqlConnection.Close();
                        return null;
                    }
                    // Header failure: the procedure's code goes on to the bounds check and is kept
                    // if it indexes Strings.List.
                    Logger.Log.Warn("VirmanZaglavlje creation failed.");
                }
                catch
                {
                    errors.Ptr = 149;
                }
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
                Logger.Log.Warn("Rolling back transaction. Closing connection.");
                sqlTransaction.Rollback();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
            }
            return errors;
		}

        /// <summary>
        /// Writes a proforma through sp_posProfakturaZaglavlje and sp_posProfakturaStavka in one
        /// transaction, optionally linked to cartContext.Source.DocumentId, and writes discount
        /// entries per line as the virman overload does. No last-line flag is sent. Returns null
        /// after the commit; otherwise rolls back and returns an in-range procedure code or 149.
        /// </summary>
        public Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, CartContext cartContext)
        {
            Errors errors = new Errors(0);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                sqlConnection.Open();
                SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
                SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 200;
                try
                {
                    sqlCommand.CommandText = "sp_posProfakturaZaglavlje";
                    sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                    sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                    sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                    sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
                    sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                    sqlCommand.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = basket.Partner;
                    sqlCommand.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;
                    if (comment != null)
                    {
                        sqlCommand.Parameters.Add("@komentar", SqlDbType.NVarChar, 200).Value = comment;
                    }
                    // A source document id of 0 or less, or no source at all, sends no link.
                    if (cartContext.Source != null && cartContext.Source.DocumentId > 0L)
                    {
                        sqlCommand.Parameters.Add("@fk_veza_dok1", SqlDbType.BigInt).Value = cartContext.Source.DocumentId;
                    }
                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    var adapter = new SqlDataAdapter(sqlCommand);
                    var dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
                    {
                        var documentId = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
                        var documentTypeId = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
                        // Assigned before the lines are written, so after a line failure and
                        // rollback basket.DropServer still holds the id that the header returned.
                        basket.DropServer = documentId;
                        foreach (var ib in basket.Items)
                        {
                            sqlCommand.CommandText = "sp_posProfakturaStavka";
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
                            sqlCommand.Parameters.Add("@fk_VrstaDokumenta", SqlDbType.Int).Value = documentTypeId;
                            sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                            sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                            sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                            sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                            sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@Fk_EanArtikla", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@fk_zalihaStavkaDokInsert", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                            sqlCommand.Parameters["@fk_Artikal"].Value = ib.Ptr;
                            sqlCommand.Parameters["@Kolicina"].Value = ib.Count;
                            sqlCommand.Parameters["@CenaBezPopusta"].Value = ib.Price;
                            sqlCommand.Parameters["@ProcenatPopusta"].Value = ib.Off;
                            sqlCommand.Parameters["@ProdajnaCena"].Value = ib.PriceOff;
                            sqlCommand.Parameters["@Fk_PoreskaStopaDatum"].Value = ib.Tariff;
                            sqlCommand.Parameters["@Fk_EanArtikla"].Value = ib.Ean;
                            sqlCommand.ExecuteNonQuery();
                            // A nonzero line result throws into the catch, which gives 149 and a
                            // rollback.
                            if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                            {
                                throw new Exception(Strings.List[152]);
                            }
                            if (ib.BasketItemDiscountLog!=null
                                && ib.BasketItemDiscountLog.Count>0)
                            {
                                long newRecordIdZaliha = 0;
                                try
                                {
                                    newRecordIdZaliha = long.Parse(sqlCommand.Parameters["@fk_zalihaStavkaDokInsert"].Value.ToString());
                                }
                                catch { }
                                if (newRecordIdZaliha>0)
                                {
                                    sqlCommand.CommandText = "sp_InsertZalihaStavkaDokLogAkcija";
                                    sqlCommand.Parameters.Clear();
                                    sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
                                    sqlCommand.Parameters.Add("@fk_ZalihaStavkaDokNova", SqlDbType.BigInt).Value = newRecordIdZaliha;
                                    sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = ib.Ptr;
                                    sqlCommand.Parameters.Add("@kor_id", SqlDbType.Int).Value = 1;
                                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                                    sqlCommand.Parameters.Add("@Fk_Akcija", SqlDbType.BigInt);
                                    sqlCommand.Parameters.Add("@TipAkcije", SqlDbType.SmallInt);
                                    sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@CenaCenovnik", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@IznosPopusta", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@AkcijskaCena", SqlDbType.Decimal);

                                    foreach (BasketItemDiscountLog bdLog in ib.BasketItemDiscountLog)
                                    {
                                        sqlCommand.Parameters["@Fk_Akcija"].Value = bdLog.Fk_Akcija;
                                        sqlCommand.Parameters["@TipAkcije"].Value = bdLog.TipAkcije;
                                        sqlCommand.Parameters["@Kolicina"].Value = bdLog.Kolicina_Izlaz;
                                        sqlCommand.Parameters["@CenaCenovnik"].Value = bdLog.CenaCenovnik;
                                        sqlCommand.Parameters["@IznosPopusta"].Value = bdLog.IznosPopusta;
                                        sqlCommand.Parameters["@ProcenatPopusta"].Value = bdLog.ProcenatPopusta;
                                        sqlCommand.Parameters["@AkcijskaCena"].Value = bdLog.AkcijskaCena;
                                        sqlCommand.ExecuteNonQuery();

                                        if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                                        {
                                            throw new Exception(Strings.List[152] + " log [rt_ZalihaStavkaDokLogAkcija]");
                                        }
                                    }
                                }
                            }
                        }
                        sqlTransaction.Commit();
                        sqlConnection.Close();
                        return null;
                    }
                }
                catch
                {
                    // Any exception in the header, the lines or the discount entries ends here
                    // with 149, and its message is discarded.
                    errors.Ptr = 149;
                }
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
                sqlTransaction.Rollback();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
            }
            return errors;
        }

        public Errors Basket(Basket basket, 
            int unit, int sector, int lang, 
            int year, int user, 
            string comment, int partner, 
            string storedprocedureHeader, string storedprocedureDetails) {
            Errors errors = new Errors(0);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                sqlConnection.Open();
                SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
                SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 200;
                try
                {
                    // Both procedure names come from the caller, so any pair of procedures that
                    // accepts these parameter names can be used.
                    sqlCommand.CommandText = storedprocedureHeader;
                    sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                    sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                    sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                    sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
                    sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                    // The partner comes from the partner argument, not from basket.Partner as in
                    // the other overloads.
                    sqlCommand.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = partner;
                    sqlCommand.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;
                    if (comment != null)
                    {
                        sqlCommand.Parameters.Add("@komentar", SqlDbType.NVarChar, 200).Value = comment;
                    }
                    // The card number is sent only when the basket has a card with a non-empty id.
                    if (basket.LoyaltyCardOnBasket != null &&
                        !string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))
                    {
                        sqlCommand.Parameters.Add("@BrojKartice", SqlDbType.VarChar, 30).Value = basket.LoyaltyCardOnBasket.CardId;
                    }
                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    var adapter = new SqlDataAdapter(sqlCommand);
                    var dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
                    {
                        var documentId = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
                        var documentTypeId = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
                        basket.DropServer = documentId;
                        foreach (var ib in basket.Items)
                        {
                            sqlCommand.CommandText = storedprocedureDetails;
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
                            sqlCommand.Parameters.Add("@fk_VrstaDokumenta", SqlDbType.Int).Value = documentTypeId;
                            sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                            sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
                            sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                            sqlCommand.Parameters.Add("@fk_zalihaStavkaDokInsert", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                            sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                            sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal);
                            sqlCommand.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@Fk_EanArtikla", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@PodatakIdAkcija", SqlDbType.Int);
                            sqlCommand.Parameters.Add("@PodatakTipAkcija", SqlDbType.Int);
                            sqlCommand.Parameters["@fk_Artikal"].Value = ib.Ptr;
                            sqlCommand.Parameters["@Kolicina"].Value = ib.Count;
                            sqlCommand.Parameters["@CenaBezPopusta"].Value = ib.Price;
                            sqlCommand.Parameters["@ProcenatPopusta"].Value = ib.Off;
                            sqlCommand.Parameters["@ProdajnaCena"].Value = ib.PriceOff;
                            sqlCommand.Parameters["@Fk_PoreskaStopaDatum"].Value = ib.Tariff;
                            sqlCommand.Parameters["@Fk_EanArtikla"].Value = ib.Ean;
                            // The action id and action type are always sent as NULL from this
                            // overload.
                            sqlCommand.Parameters["@PodatakIdAkcija"].Value = DBNull.Value;
                            sqlCommand.Parameters["@PodatakTipAkcija"].Value = DBNull.Value;
                            sqlCommand.ExecuteNonQuery();
                            if(long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                            {
                                throw new Exception(Strings.List[152]);
                            }
                            if (ib.BasketItemDiscountLog != null
                                    && ib.BasketItemDiscountLog.Count > 0)
                            {
                                long newRecordIdZaliha = 0;
                                try
                                {
                                    newRecordIdZaliha = long.Parse(sqlCommand.Parameters["@fk_zalihaStavkaDokInsert"].Value.ToString());
                                }
                                catch { }
                                if (newRecordIdZaliha > 0)
                                {
                                    sqlCommand.CommandText = "sp_InsertZalihaStavkaDokLogAkcija";
                                    sqlCommand.Parameters.Clear();
                                    sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
                                    sqlCommand.Parameters.Add("@fk_ZalihaStavkaDokNova", SqlDbType.BigInt).Value = newRecordIdZaliha;
                                    sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int).Value = ib.Ptr;
                                    sqlCommand.Parameters.Add("@kor_id", SqlDbType.Int).Value = 1;
                                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                                    sqlCommand.Parameters.Add("@Fk_Akcija", SqlDbType.BigInt);
                                    sqlCommand.Parameters.Add("@TipAkcije", SqlDbType.SmallInt);
                                    sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@CenaCenovnik", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@IznosPopusta", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
                                    sqlCommand.Parameters.Add("@AkcijskaCena", SqlDbType.Decimal);

                                    foreach (BasketItemDiscountLog bdLog in ib.BasketItemDiscountLog)
                                    {
                                        sqlCommand.Parameters["@Fk_Akcija"].Value = bdLog.Fk_Akcija;
                                        sqlCommand.Parameters["@TipAkcije"].Value = bdLog.TipAkcije;
                                        sqlCommand.Parameters["@Kolicina"].Value = bdLog.Kolicina_Izlaz;
                                        sqlCommand.Parameters["@CenaCenovnik"].Value = bdLog.CenaCenovnik;
                                        sqlCommand.Parameters["@IznosPopusta"].Value = bdLog.IznosPopusta;
                                        sqlCommand.Parameters["@ProcenatPopusta"].Value = bdLog.ProcenatPopusta;
                                        sqlCommand.Parameters["@AkcijskaCena"].Value = bdLog.AkcijskaCena;
                                        sqlCommand.ExecuteNonQuery();

                                        if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                                        {
                                            throw new Exception(Strings.List[152] + " log [rt_ZalihaStavkaDokLogAkcija]");
                                        }
                                    }
                                }
                            }
                        }
                        sqlTransaction.Commit();
                        sqlConnection.Close();
                        return null;
                    }
                }
                catch
                {
                    errors.Ptr = 149;
                }
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
                // This runs after the bounds check, so 592 survives only when Strings.List has
                // more than 592 entries; otherwise it has already become 149 and no suffix is
                // added. When Message is null, the result is just the suffix with its leading
                // space.
                if (errors.Ptr == 592)
                {
                    errors.Message += " s_preduzeceparam";
                }
                sqlTransaction.Rollback();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
            }
            return errors;
        }

        /// <summary>
        /// Lists the sectors this register may refund for, one Search.Result per row. Columns 0 and
        /// 1 are parsed as int, column 2 is the text, and column 3 is parsed with bool.Parse and
        /// shown as * when true. Returns null with results, 70 when there are none, the procedure's
        /// code when nonzero, and 149 on any exception.
        /// </summary>
        public Errors GetAvailableSectorRefund(Search.ResultCollection results, int unit, int sector, int lang)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_PosGetDostupneOrgJed", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 200;
                sqlCommand.Parameters.Add("@Sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Fk_OrgJed_Kase", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                var adapter = new SqlDataAdapter(sqlCommand);
                var dataSet = new DataSet();
                adapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Cleared only after a success code, so a nonzero code leaves the caller's
                    // list untouched.
                    results.Clear();
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        // bool.Parse accepts only the text True or False, in any letter case. A
                        // column whose text is 1 or 0 throws, and the call gives 149.
                        results.Add(new Search.Result(int.Parse(dataRow[0].ToString()), int.Parse(dataRow[1].ToString()), dataRow[2].ToString(), bool.Parse(dataRow[3].ToString()) ? "*" : ""));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch
            {
                errors = new Errors(149);
            }
            return errors;
        }
        /// <summary>
        /// Lists documents with refund instructions for a sector. Each result's text holds the
        /// document label, two values in brackets and, on a second line, the date. The amount from
        /// column 9 is formatted with two decimals, and optionals holds column 0, columns 6 and 7,
        /// the date, and columns 5, 11 and 12, in that order.
        /// </summary>
        public Errors GetAvailableDocumentsRefund(Search.ResultCollection results, int unit, int sector, int lang)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_PosGetDokumentaInstrukcijePovracaja", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 200;
                sqlCommand.Parameters.Add("@Sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                var adapter = new SqlDataAdapter(sqlCommand);
                var dataSet = new DataSet();
                adapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    results.Clear();
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        // In the format, {5} is five spaces and {4} a line break. Columns 3, 5 and
                        // 7 holding ABC, 12 and 34 give ABC, five spaces and [12 - 34], then the
                        // date from column 8 as dd.MM.yyyy on the next line.
                        results.Add(new Search.Result(int.Parse(dataRow[1].ToString()), int.Parse(dataRow[2].ToString()),
                            string.Format("{0}{5}[{1} - {2}]{4}{3}",
                                dataRow[3].ToString(),
                                dataRow[5].ToString(),
                                dataRow[7].ToString(),
                                Converter.Convert2DatumShort(dataRow[8]).ToString("dd.MM.yyyy"),
                                Environment.NewLine,
                                new string(' ', 5)),
                            Converter.Convert2Decimal(dataRow[9]).ToString("N2", Formats.Digits.LocalFull),
                            new object[]
								{
									dataRow[0],
									dataRow[6].ToString(),
                                    dataRow[7].ToString(),
                                    Converter.Convert2DatumShort(dataRow[8]),
                                    dataRow[5].ToString(),
                                    dataRow[11].ToString(),
                                    dataRow[12].ToString()
								}));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch (Exception ex)
            {
                // Unlike the sector list, the exception message is returned here rather than a
                // bare 149.
                errors = new Errors(ex.Message);
            }
            return errors;
        }


        public Errors GetDocumentRefund(BackCollection backs, IList<PaymentInfo> payments, int unit, int lang, long documentId)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_PosGetInstrukcijePovracaja", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 200;
                sqlCommand.Parameters.Add("@Sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentId;
                sqlCommand.Parameters.Add("@DaliProveraRaspolozivosti", SqlDbType.Int).Value = 1;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                var adapter = new SqlDataAdapter(sqlCommand);
                var dataSet = new DataSet();
                adapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    if ((dataSet.Tables.Count > 0) && (dataSet.Tables[0].Rows.Count > 0))
                    {
                        string itemTagFiscal = string.Empty;
                        string stampaTab = string.Empty;
                        string brojKartice = string.Empty;
                        int pointLoyalty = 0;
                        int fk_KasirProdavac = 0;
                        string kasirProdavac = string.Empty;
                        string transactionCode = string.Empty;
                        bool hasDeposit = false;
                        decimal placenobonusBodovima = 0M;
                        // Passed to Back in the slot that the receipt overload fills from
                        // placenobonusBodovima, so every line gets 0 there.
                        decimal placenobonusBodovimaNoZone = 0M;
                        try
                        {
                            brojKartice = dataSet.Tables[1].Rows[0]["BrojKartice"].ToString();
                        }
                        catch
                        {
                            brojKartice = string.Empty;
                        }
                        Guid guidReceiptHeader = Guid.Empty;
                        try
                        {
                            guidReceiptHeader = (Guid)dataSet.Tables[1].Rows[0]["Pk_GUID_Racun"];
                        }
                        catch
                        {
                            guidReceiptHeader = Guid.Empty;
                        }
                        bool agentForced = false;
                        string ikof = string.Empty;
                        try
                        {
                            ikof = dataSet.Tables[1].Rows[0]["IKOF"].ToString();
                        }
                        catch
                        {
                            ikof = string.Empty;
                        }
                        string jikr = string.Empty;
                        try
                        {
                            jikr = dataSet.Tables[1].Rows[0]["JIKR"].ToString();
                        }
                        catch
                        {
                            jikr = string.Empty;
                        }
                        string groupTaxId = string.Empty;
                        try
                        {
                            groupTaxId = dataSet.Tables[1].Rows[0]["PIB_Kupca"].ToString();
                        }
                        catch
                        {
                            groupTaxId = string.Empty;
                        }
                        DateTime mrezniDatumRacuna;
                        try
                        {
                            mrezniDatumRacuna = (DateTime)dataSet.Tables[1].Rows[0]["DatumVremeRef"];
                        }
                        catch
                        {
                            mrezniDatumRacuna = DateTime.Now;
                        }
                        DateTime datum_ZatvaranjaRacuna;
                        try
                        {
                            datum_ZatvaranjaRacuna = (DateTime)dataSet.Tables[1].Rows[0]["Datum_ZatvaranjaRacuna"];
                        }
                        catch
                        {
                            datum_ZatvaranjaRacuna = DateTime.Now;
                        }
                        int backsNotAllowedOnReceipt = 0;
                        try
                        {
                            backsNotAllowedOnReceipt = (int)dataSet.Tables[1].Rows[0]["NeMozePovratRacunaSaKase"];
                        }
                        catch
                        {
                            backsNotAllowedOnReceipt = 0;
                        }
                        Guid guidDocumentReference = Guid.Empty;
                        try
                        {
                            guidDocumentReference = (Guid)dataSet.Tables[1].Rows[0]["Pk_Guid_Dokumenta"];
                        }
                        catch
                        {
                            guidDocumentReference = Guid.Empty;
                        }
                        long brojRacuna = 0;
                        try
                        {
                            // The unboxing cast needs a bigint column. An int column throws and
                            // leaves 0 even though a number was present.
                            brojRacuna = (long)dataSet.Tables[1].Rows[0]["BrojRacuna"];
                        }
                        catch
                        {
                            brojRacuna = 0;
                        }
                        short brojKase = 0;
                        try
                        {
                            brojKase = Converter.Convert2Short(dataSet.Tables[1].Rows[0]["Broj_kase"]);
                        }
                        catch
                        {
                            brojKase = 0;
                        }
                        string posNaziv = string.Empty;
                        try
                        {
                            posNaziv = dataSet.Tables[1].Rows[0]["Naziv_Kase"].ToString();
                        }
                        catch
                        {
                            posNaziv = string.Empty;
                        }
                        // These columns are checked by name instead of through try blocks, so a
                        // missing column and a DBNull value both give an empty string. These
                        // Tables[1] accesses have no guard, so a result without table 1 throws
                        // into the outer catch here.
                        bool dt_at1 = dataSet.Tables[1].Columns.Contains("AmbasadePodatak1");
                        bool dt_at2 = dataSet.Tables[1].Columns.Contains("AmbasadePodatak2");
                        bool dt_at3 = dataSet.Tables[1].Columns.Contains("AmbasadePodatak3");
                        bool dt_at4 = dataSet.Tables[1].Columns.Contains("AmbasadePodatak4");
                        bool partnerAmb = dataSet.Tables[1].Columns.Contains("Naziv_PartnerAmbasada");

                        string ambasadePodatak1;
                        if (dt_at1 && (dataSet.Tables[1].Rows[0]["AmbasadePodatak1"] != DBNull.Value))
                        {
                            ambasadePodatak1 = dataSet.Tables[1].Rows[0]["AmbasadePodatak1"].ToString();
                        }
                        else
                        {
                            ambasadePodatak1 = string.Empty;
                        }
                        string ambasadePodatak2;
                        if (dt_at2 && (dataSet.Tables[1].Rows[0]["AmbasadePodatak2"] != DBNull.Value))
                        {
                            ambasadePodatak2 = dataSet.Tables[1].Rows[0]["AmbasadePodatak2"].ToString();
                        }
                        else
                        {
                            ambasadePodatak2 = string.Empty;
                        }
                        string ambasadePodatak3;
                        if (dt_at3 && (dataSet.Tables[1].Rows[0]["AmbasadePodatak3"] != DBNull.Value))
                        {
                            ambasadePodatak3 = dataSet.Tables[1].Rows[0]["AmbasadePodatak3"].ToString();
                        }
                        else
                        {
                            ambasadePodatak3 = string.Empty;
                        }
                        string ambasadePodatak4;
                        if (dt_at4 && (dataSet.Tables[1].Rows[0]["AmbasadePodatak4"] != DBNull.Value))
                        {
                            ambasadePodatak4 = dataSet.Tables[1].Rows[0]["AmbasadePodatak4"].ToString();
                        }
                        else
                        {
                            ambasadePodatak4 = string.Empty;
                        }
                        string naziv_PartnerAmbasada;
                        if (partnerAmb && dataSet.Tables[1].Rows[0]["Naziv_PartnerAmbasada"] != DBNull.Value)
                        {
                            naziv_PartnerAmbasada = dataSet.Tables[1].Rows[0]["Naziv_PartnerAmbasada"].ToString();
                        }
                        else
                        {
                            naziv_PartnerAmbasada = string.Empty;
                        }

                        // From here on backs is refilled. An exception in the payment loop then
                        // leaves backs holding this document's lines and payments only partly
                        // filled.
                        backs.Clear();
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            try
                            {
                                itemTagFiscal = dataRow["ItemTagFiscal"].ToString();
                            }
                            catch
                            {
                                itemTagFiscal = string.Empty;
                            }
                            try
                            {
                                stampaTab = dataRow["IdItem"].ToString();
                            }
                            catch
                            {
                                stampaTab = string.Empty;
                            }
                            bool neaktivan_7893 = false;
                            try
                            {
                                neaktivan_7893 = Converter.Convert2Short(dataRow["Flag_Neaktivan_7893"]) != 0;
                            }
                            catch
                            {
                                neaktivan_7893 = false;
                            }
                            backs.Add(new Back((int)dataRow[0], dataRow[1].ToString(), (decimal)dataRow[4],
                                (decimal)dataRow[5], (decimal)dataRow[7], (decimal)dataRow[6], (int)dataRow[8],
                                (int)dataRow[2], (int)dataRow[3], (bool)dataRow[9], Converter.Convert2Decimal(dataRow["Poreska_Stopa"]),
                                Converter.Convert2Int(dataRow["Tarifa_Fiskalna"]), dataRow["BarKod"].ToString(), dataRow["JME"].ToString(),
                                Converter.Convert2Datum(dataRow["datumRacuna"].ToString()), brojKartice,
                                pointLoyalty, transactionCode, hasDeposit, placenobonusBodovima, itemTagFiscal,
                                stampaTab.ToString(), fk_KasirProdavac, kasirProdavac, placenobonusBodovimaNoZone, neaktivan_7893,
                                new DraftItemNullFlags(), new DraftPropertyItem()));
                        }
                        payments.Clear();
                        // Each optional payment column is looked up once per table and then tested
                        // per row together with DBNull.
                        var hasTID = dataSet.Tables[2].Columns.Contains("ID_Transakcije_IK");
                        var hasCIC = dataSet.Tables[2].Columns.Contains("Fk_InternaKartica");
                        var hasCN = dataSet.Tables[2].Columns.Contains("BrojInterneKartice");
                        var hasCNN = dataSet.Tables[2].Columns.Contains("Naziv_ID_IK");
                        foreach (DataRow dataRow2 in dataSet.Tables[2].Rows)
                        {
                            int groupCode = (int)dataRow2["ZbirnaSifra"];
                            int paymentCode = int.Parse(dataRow2["Sifra_VrstaPlacanja"].ToString());
                            string paymentName = dataRow2["Naziv_VrstaPlacanja"].ToString();
                            PaymentType paymentType;
                            switch (groupCode)
                            {
                                case 1:
                                    paymentType = PaymentType.Cash;
                                    break;
                                case 2:
                                    paymentType = PaymentType.Cheque;
                                    break;
                                default:
                                    paymentType = PaymentType.Card;
                                    break;
                            }
                            decimal amount = (decimal)dataRow2[4];

                            var paymant = new PaymentInfo(new Payment(paymentCode, amount, paymentType), paymentName);
                            // A missing column and a NULL value give the same result: an empty
                            // string or, for the card id, 0.
                            if (hasTID && dataRow2["ID_Transakcije_IK"] != DBNull.Value)
                            {
                                paymant.Transaction_ID = dataRow2["ID_Transakcije_IK"].ToString();
                            }
                            else
                            {
                                paymant.Transaction_ID = string.Empty;
                            }
                            if (hasCIC && dataRow2["Fk_InternaKartica"] != DBNull.Value)
                            {
                                paymant.CardsId = Converter.Convert2Int(dataRow2["Fk_InternaKartica"]);
                            }
                            else
                            {
                                paymant.CardsId = 0;
                            }
                            if (hasCN && dataRow2["BrojInterneKartice"] != DBNull.Value)
                            {
                                paymant.CardsNumber = dataRow2["BrojInterneKartice"].ToString();
                            }
                            else
                            {
                                paymant.CardsNumber = string.Empty;
                            }
                            if (hasCNN && dataRow2["Naziv_ID_IK"] != DBNull.Value)
                            {
                                paymant.CardsName = dataRow2["Naziv_ID_IK"].ToString();
                            }
                            else
                            {
                                paymant.CardsName = string.Empty;
                            }
                            payments.Add(paymant);
                        }
                        // No ProfitApp data is read here, so an empty response is attached.
                        backs.ProfitAppOnBacks = new ProfitAppResponseOnBacks();
                        backs.GuidReceiptHeader = guidReceiptHeader;
                        backs.AgentForced = agentForced;
                        backs.IKOF = ikof;
                        backs.Datum_ZatvaranjaRacuna = datum_ZatvaranjaRacuna;
                        backs.BacksNotAllowedOnReceipt = backsNotAllowedOnReceipt;
                        backs.JIKR = jikr;
                        backs.DatumVremeRef = mrezniDatumRacuna;
                        backs.PIB = groupTaxId;
                        backs.GuidDocumentReference = guidDocumentReference;
                        backs.BufferCodeStartLife = string.Empty;
                        // The receipt number, register number and register name of the source
                        // document, taken from the header row or 0 and empty when missing.
                        backs.ReceiptNumberDocumentRefund = brojRacuna;
                        backs.PointOfSaleNumberDocumentRefund = brojKase;
                        backs.PointOfSaleNameDocumentRefund = posNaziv;
                        backs.AmbasadePodatak1 = ambasadePodatak1;
                        backs.AmbasadePodatak2 = ambasadePodatak2;
                        backs.AmbasadePodatak3 = ambasadePodatak3;
                        backs.AmbasadePodatak4 = ambasadePodatak4;
                        backs.NazivPartnerAmbasada = naziv_PartnerAmbasada;
                        return null;
                    }
                    // A success code with no lines gives 126.
                    errors.Ptr = 126;
                }
            }
            catch (Exception ex)
            {
                errors = new Errors(ex.Message);
            }
            return errors;
        }

        /// <summary>
        /// Records that a refund instruction was carried out, tying the document to the refund
        /// receipt. Guid.Empty is sent as NULL, so a call without a receipt Guid still records the
        /// completion. Result rules match BackCheck.
        /// </summary>
        public Errors SetDocumentRefundFinish(long documentId, int unit, int lang,  Guid backsGuid)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_PosRealizacijaInstrukcijePovracaja", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 200;
                sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentId;
                sqlCommand.Parameters.Add("@Pk_GuidRacunaPovracaja", SqlDbType.UniqueIdentifier).Value = backsGuid == Guid.Empty ? DBNull.Value : (object)backsGuid;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();
                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                    return null;
                return errors;
            }
            catch (Exception ex)
            {
                errors = new Errors(ex.Message);
            }
            return errors;
        }

		public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, int partner, bool includeAll)
		{
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_posProfakturaPartner", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = partner;
                // A bool goes into an Int parameter and is converted to 1 or 0 when the command
                // runs.
                sqlCommand.Parameters.Add("@SveNerealizovane", SqlDbType.Int).Value = includeAll;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    results.Clear();
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        // Columns 0 and 1 go through int.Parse on their text, so a NULL id throws
                        // and the call gives 149.
                        results.Add(new Search.Result(int.Parse(dataRow[0].ToString()), int.Parse(dataRow[1].ToString()), dataRow[2].ToString(),
                            dataRow.IsNull(3) ? null : decimal.Parse(dataRow[3].ToString()).ToString("N2", Formats.Digits.LocalFull),
                            new object[] { dataRow["datumValute"] }));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch
            {
                errors = new Errors(149);
            }
            return errors;
		}

        /// <summary>
        /// Sets basket.Ptr2 to the partner's payment-term days from the first row's
        /// DaniValutacijePartner column. basket.Items is emptied before the call, so the items are
        /// gone even when the call fails. A nonzero code is returned as is; an exception returns
        /// its message behind a fixed prefix.
        /// </summary>
        public Errors PartnerDays(BasketWpos basket, int unit, int partner)
        {
            Errors errors = new Errors(149);
            try
            {
                basket.Items.Clear();
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_PosVratiPartnerValutacija", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Fk_Partner", SqlDbType.Int).Value = partner;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();
                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // A success code with an empty table 0 throws IndexOutOfRangeException here
                    // and ends in the catch with the prefixed message.
                    basket.Ptr2 = long.Parse(dataSet.Tables[0].Rows[0]["DaniValutacijePartner"].ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                errors = new Errors("PODACI O VALUTACIJI PARTNERA NISU DOSTUPNI SA BACK OFFICE-a. " + ex.Message);
            }
            return errors;
        }

        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string documentType)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_VratiDokumentaZaImportPOS", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = 1;
                sqlCommand.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("@VSL", SqlDbType.NVarChar, 5).Value = documentType;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();
                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    results.Clear();
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        int ptr = int.Parse(dataRow[0].ToString());
                        int ptr2 = int.Parse(dataRow[7].ToString());
                        DateTime dateTime = Converter.Convert2Datum(dataRow[8]);

                        // With column 12 holding A-1 the text reads dd.MM.yyyy [A-1]; a NULL
                        // column 12 leaves only the date.
                        var date = dateTime.ToString("dd.MM.yyyy") + (dataRow.IsNull(12) ? string.Empty : (" [" + dataRow[12].ToString() + "]"));
                        string amountText;
                        if (!dataRow.IsNull(17))
                        {
                            decimal amount = decimal.Parse(dataRow[17].ToString());
                            amountText = amount.ToString("N2", Formats.Digits.LocalFull);
                        }
                        else
                        {
                            amountText = null;
                        }
                        results.Add(new Search.Result(ptr, ptr2, date, amountText, new object[] { dataRow[5].ToString(), dataRow["MAX_DUPD"] }, null));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch (Exception ex)
            {
                errors = new Errors(ex.Message);
            }
            return errors;
        }

		/// <summary>
		/// Finds a proforma by number in a sector. When a second table has a row, its partner data
		/// becomes one PartnerInfo shared by every result; otherwise each result gets null. Each
		/// row of table 0 gives a result with two ids, a description, an optional amount, and
		/// optionals holding column 4 as text and column 5 parsed as int.
		/// </summary>
		public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno)
		{
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_posProfakturaBroj", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("@BrojDokumenta", SqlDbType.BigInt).Value = documentno;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // results is cleared before the partner table is read, so a later exception
                    // leaves it empty.
                    results.Clear();
                    PartnerInfo partnerInfo = null;
                    if (dataSet.Tables.Count > 1 && dataSet.Tables[1].Rows.Count > 0)
                    {
                        string address;
                        try
                        {
                            address = dataSet.Tables[1].Rows[0]["Adresa"].ToString();
                        }
                        catch
                        {
                            address = string.Empty;
                        }
                        string zipCode;
                        try
                        {
                            zipCode = dataSet.Tables[1].Rows[0]["Ptt_Broj"].ToString();
                        }
                        catch
                        {
                            zipCode = string.Empty;
                        }
                        string place;
                        try
                        {
                            place = dataSet.Tables[1].Rows[0]["Mesto"].ToString();
                        }
                        catch
                        {
                            place = string.Empty;
                        }
                        int discount;
                        try
                        {
                            // P1 is parsed as an integer from text, so a decimal such as 5.5, or a
                            // NULL, fails and gives 0.
                            discount = int.Parse(dataSet.Tables[1].Rows[0]["P1"].ToString());
                        }
                        catch
                        {
                            discount = 0;
                        }
                        // Naziv is read without a try. A table 1 lacking it throws, and the whole
                        // call gives 149.
                        string name = dataSet.Tables[1].Rows[0]["Naziv"].ToString();
                        bool drPozN;
                        try
                        {
                            drPozN = (bool)dataSet.Tables[1].Rows[0]["OslobodjenPDV"];
                        }
                        catch
                        {
                            drPozN = false;
                        }
                        DateTime dateDue;
                        // PartnerInfo gets the VAT-exempt flag read above, and the discount as a
                        // long. The due date is assigned after construction.
                        partnerInfo = new PartnerInfo(name,
                            address, zipCode,
                            place, (long)discount, string.Empty, 
                            drPozN);
                        try
                        {
                            // The due date goes through its text form into
                            // Converter.Convert2Datum, and any failure gives the current time.
                            dateDue = Converter.Convert2Datum(dataSet.Tables[1].Rows[0]["datumValute"].ToString());
                        }
                        catch
                        {
                            dateDue = DateTime.Now;
                        }
                        partnerInfo.DateDue = dateDue;
                    }
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        int ptr = int.Parse(dataRow[0].ToString());
                        int ptr2 = int.Parse(dataRow[1].ToString());
                        string description = dataRow[2].ToString();
                        string amountText;
                        if (!dataRow.IsNull(3))
                        {
                            decimal amount = decimal.Parse(dataRow[3].ToString());
                            amountText = amount.ToString("N2", Formats.Digits.LocalFull);
                        }
                        else
                        {
                            amountText = null;
                        }                        
                        // The same partnerInfo instance is attached to every result of this call.
                        results.Add(new Search.Result(ptr, ptr2, description, amountText, new object[] { dataRow[4].ToString(), int.Parse(dataRow[5].ToString()) }, partnerInfo));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch
            {
                errors = new Errors(149);
            }
            return errors;
		}

        /// <summary>
        /// The same lookup as the proforma-number overload, but for any document type given by its
        /// alphanumeric code, through a different procedure. The only other difference is that
        /// PartnerInfo always gets false as the VAT-exempt flag, since OslobodjenPDV is not read
        /// here.
        /// </summary>
        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno, string documentType)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_posImportDokumentBroj", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("@BrojDokumenta", SqlDbType.BigInt).Value = documentno;
                sqlCommand.Parameters.Add("@SifraAlfaDok", SqlDbType.NVarChar, 5).Value = documentType;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    results.Clear();
                    PartnerInfo partnerInfo = null;
                    if (dataSet.Tables.Count > 1 && dataSet.Tables[1].Rows.Count > 0)
                    {
                        string address;
                        try
                        {
                            address = dataSet.Tables[1].Rows[0]["Adresa"].ToString();
                        }
                        catch
                        {
                            address = string.Empty;
                        }
                        string zipCode;
                        try
                        {
                            zipCode = dataSet.Tables[1].Rows[0]["Ptt_Broj"].ToString();
                        }
                        catch
                        {
                            zipCode = string.Empty;
                        }
                        string place;
                        try
                        {
                            place = dataSet.Tables[1].Rows[0]["Mesto"].ToString();
                        }
                        catch
                        {
                            place = string.Empty;
                        }
                        int discount;
                        try
                        {
                            discount = int.Parse(dataSet.Tables[1].Rows[0]["P1"].ToString());
                        }
                        catch
                        {
                            discount = 0;
                        }
                        string name = dataSet.Tables[1].Rows[0]["Naziv"].ToString();
                        partnerInfo = new PartnerInfo(name,
                            address, zipCode,
                            place, (long)discount, string.Empty, false);
                        DateTime dateDue;
                        try
                        {
                            dateDue = Converter.Convert2Datum(dataSet.Tables[1].Rows[0]["datumValute"].ToString());
                        }
                        catch
                        {
                            dateDue = DateTime.Now;
                        }
                        partnerInfo.DateDue = dateDue;
                    }
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        int ptr = int.Parse(dataRow[0].ToString());
                        int ptr2 = int.Parse(dataRow[1].ToString());
                        string description = dataRow[2].ToString();
                        string amountText;
                        if (!dataRow.IsNull(3))
                        {
                            decimal amount = decimal.Parse(dataRow[3].ToString());
                            amountText = amount.ToString("N2", Formats.Digits.LocalFull);
                        }
                        else
                        {
                            amountText = null;
                        }
                        results.Add(new Search.Result(ptr, ptr2, description, amountText, new object[] { dataRow[4].ToString(), int.Parse(dataRow[5].ToString()) }, partnerInfo));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch
            {
                errors = new Errors(149);
            }
            return errors;
        }

        /// <summary>
        /// Searches proformas by number and by a name or personal-id text passed in comment, within
        /// a sector. Each result takes its two ids from columns 0 and 1, its text from column 4 and
        /// the date from column 2 as a short date string.
        /// </summary>
        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string comment, long documentno)
        {
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_posGlobalProfakturaFizLice", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
                sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("@BrojProfakture", SqlDbType.BigInt).Value = documentno;
                // NVarChar without a size; SqlClient infers the size from the value.
                sqlCommand.Parameters.Add("@ImePrezimeJMBG", SqlDbType.NVarChar).Value = comment;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    results.Clear();
                    DateTime now = DateTime.Now;
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        try
                        {
                            // Convert.ToDateTime parses with the current culture. An unparsable or
                            // empty value falls back to the current date, so a NULL date shows
                            // today.
                            now = Convert.ToDateTime(dataRow[2].ToString());
                        }
                        catch
                        {
                            now = DateTime.Now;
                        }
                        results.Add(new Search.Result(
                            int.Parse(dataRow[0].ToString()),
                            int.Parse(dataRow[1].ToString()),
                            dataRow[4].ToString(),
                            now.ToShortDateString()
                            ));
                    }
                    return (results.Count > 0) ? null : new Errors(70);
                }
            }
            catch
            {
                errors = new Errors(149);
            }
            return errors;
        }

		/// <summary>
		/// Loads a proforma into basket: the total and loyalty card come from table 0, one
		/// Basket.Item from each row of table 1, and the discount entries from table 2 attach to
		/// the items with the same Fk_artikal. A nonzero RETURN_VALUE and any exception both return
		/// a new 149 at the end, so the procedure's own code is never passed on. Only the quantity
		/// rule returns a different message.
		/// </summary>
		public Errors Basket(Basket basket, int unit, int ptr)
		{
            Errors errors = new Errors(149);
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_posProfaktura", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.Int).Value = ptr;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                DataSet dataSet = new DataSet();

                sqlDataAdapter.Fill(dataSet);
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Items are cleared only after a success code, so a failing call leaves the
                    // basket as it was, while a later failure inside the loop leaves it partly
                    // filled.
                    basket.Items.Clear();
                    basket.Total = Fiscals.CountSafe(decimal.Parse((dataSet.Tables[0].Rows[0][0]).ToString()));
                    // The card is built from the sector's loyalty card settings and the
                    // BrojKartice text, which is empty when the value is NULL. A result without
                    // that column throws and gives 149.
                    basket.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(this.host.User.Point.Sector.LoyaltyCard,
                        dataSet.Tables[0].Rows[0]["BrojKartice"].ToString());

                    // A FlagWebShop of 0 means frozen, and any other number clears it. A missing
                    // or non-numeric value keeps frozen at true.
                    bool itemFrozen = true;
                    try
                    {
                        var source = dataSet.Tables[0].Rows[0]["FlagWebShop"].ToString();
                        itemFrozen = int.Parse(source) == 0;
                    }
                    catch
                    {
                        itemFrozen = true;
                    }

                    foreach (DataRow dataRow in dataSet.Tables[1].Rows)
                    {
                        Decimal quantity = Fiscals.CountSafe(decimal.Parse(dataRow[1].ToString()));

                        // For frozen items, a quantity whose Fiscals.Count text is longer than 5
                        // characters stops the load with the message at index 205 of Strings.List.
                        // Items added before it stay in the basket.
                        if (itemFrozen
                            && Fiscals.Count(quantity).Length > 5)
                        {
                            return new Errors(Strings.List[205]);
                        }
                        // Prices in columns 2 to 4 are rounded to two decimals with banker's
                        // rounding, so 12.345 becomes 12.34 and 12.355 becomes 12.36. Columns 0, 5
                        // and 6 are parsed as int.
                        Basket.Item basketItem = new Basket.Item(int.Parse(dataRow[0].ToString()), quantity,
                            Math.Round(decimal.Parse(dataRow[2].ToString()), 2), Math.Round(decimal.Parse(dataRow[3].ToString()), 2), 
                            Math.Round(decimal.Parse(dataRow[4].ToString()), 2), int.Parse(dataRow[5].ToString()), int.Parse(dataRow[6].ToString()));

                        int fk_artikal = Converter.Convert2Int(dataRow["Fk_artikal"]);
                        bool isOnlinePrice;
                        try
                        {
                            // A flag_WS_6820 value of 1 marks the item as using the online price.
                            // Other values, or a missing column, leave the item's default.
                            isOnlinePrice = (Converter.Convert2Short(dataRow["flag_WS_6820"]) == 1);
                        }
                        catch
                        {
                            isOnlinePrice = false;
                        }
                        if (isOnlinePrice)
                        {
                            basketItem.IsOnLinePrice = true;
                        }
                        
                        // Select filters table 2 with an expression such as Fk_artikal = 17 for
                        // article 17. When an article appears on several lines, each of those
                        // items receives all of its entries.
                        var selectedDiscounts = dataSet.Tables[2].Select("Fk_artikal = " + fk_artikal);

                        if (selectedDiscounts.Length > 0)
                        {
                            foreach (DataRow bdl in selectedDiscounts)
                            {
                                IBasketItemDiscountLog iBasketItemDiscountLog = new BasketItemDiscountLogBase(Converter.Convert2Int(bdl["Fk_artikal"]),
                                    Converter.Convert2Long(bdl["Fk_akcije"]),
                                    Converter.Convert2Int(bdl["TipAkcije"]),
                                    Converter.Convert2Decimal(bdl["Kolicina"]),
                                    Converter.Convert2Decimal(bdl["CenaCenovnik"]),
                                    Converter.Convert2Decimal(bdl["IznosPopusta"]),
                                    Converter.Convert2Decimal(bdl["ProcenatPopusta"]),
                                    Converter.Convert2Decimal(bdl["AkcijskaCena"]));
                                // Each entry attaches itself to the item through DiscountLog
                                // before the item is added to the basket.
                                iBasketItemDiscountLog.DiscountLog(basketItem);
                            }
                            
                        }

                        basket.Items.Add(basketItem);
                    }
                    return null;
                }
            }
            catch
            {
            }
            // Reached after a nonzero code or any exception; both give a new 149 without a
            // message.
            errors = new Errors(149);
            return errors;
		}
        public Errors Basket(int ptr, string documentTypeCode, IWposDocument2ReceiptLink documentLink)
        {
            return Basket(ptr, documentTypeCode, "sp_posProfakturaKraj", documentLink);
        }
		public Errors Basket(int ptr, string documentTypeCode, string procedureName, IWposDocument2ReceiptLink documentLink)
		{
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Calling procedure " + procedureName + " at the back office for invoice {0}.", ptr);
            }

            Errors errors = new Errors(149);
            SqlConnection sqlConnection = new SqlConnection(this.point);
            // The connection and command are created outside the try, so the catch can always call
            // Cancel on the command.
            SqlCommand sqlCommand = new SqlCommand(procedureName, sqlConnection);
            SqlTransaction sqlTransaction = null;
            try
            {
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.Int).Value = ptr;
                if (documentTypeCode != null)
                {
                    sqlCommand.Parameters.Add("@SifraAlfaDok_Faktura", SqlDbType.NVarChar, 5).Value = documentTypeCode;
                }

                // A documentLink with an empty link text sends no @DokumentPodatakRacun, but its
                // fiscal and Guid data are still considered below.
                if (documentLink != null && documentLink.GetLink.Length > 0)
                {
                    sqlCommand.Parameters.Add("@DokumentPodatakRacun", SqlDbType.NVarChar, 50).Value = documentLink.GetLink;
                }
                if (documentLink != null)
                {
                    int fiskRedniBrKasa = documentLink.FiskalniRedniBroj;
                    // The fiscal number and ordinal are sent together and only when the ordinal is
                    // positive.
                    if (fiskRedniBrKasa > 0)
                    {
                        sqlCommand.Parameters.Add("@FiskalniBrojRacuna", SqlDbType.NVarChar, 100).Value = documentLink.FiskalniBrojRacuna;
                        sqlCommand.Parameters.Add("@FiskalniRedniBroj", SqlDbType.Int).Value = fiskRedniBrKasa;
                    }
                    if (!string.IsNullOrEmpty(documentLink.ReceiptGuidString))
                    {
                        sqlCommand.Parameters.Add("@ReceiptGuidString", SqlDbType.NVarChar, 100).Value = documentLink.ReceiptGuidString;
                    }
                    if (documentLink.ParameterHelpManager != null)
                    {
                        // Buffer receives the procedure name, so the helper can return different
                        // text for each procedure. It is called twice, once to test the text and
                        // once to send it.
                        if (!string.IsNullOrEmpty(documentLink.ParameterHelpManager.Buffer(procedureName)))
                        {
                            sqlCommand.Parameters.Add("@parametar7734", SqlDbType.VarChar, 8000).Value = documentLink.ParameterHelpManager.Buffer(procedureName);
                        }
                    }
                }
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                // The connection is opened only after all parameters are prepared, so an exception
                // while reading documentLink above happens before any connection or transaction
                // exists.
                sqlConnection.Open();
                sqlTransaction = sqlConnection.BeginTransaction();
                sqlCommand.Transaction = sqlTransaction;
                sqlCommand.ExecuteNonQuery();
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    errors = null;
                }
                // Committed for zero and nonzero codes alike, so work the procedure did is kept
                // even when it reports a code. errors became null only for 0, and only an
                // exception leads to a rollback.
                sqlTransaction.Commit();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Exception has been detected while trying to call procedure " + procedureName + " at the back office. Cancelling procedure execution. Rolling back transaction.", ex);

                // Cancel runs on the command before the rollback attempt. A failing rollback is
                // swallowed, so the method still returns 149.
                sqlCommand.Cancel();
                try
                {
                    if (sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                }
                catch { }
                Logger.Log.Warn("Error has been detected while trying to call procedure " + procedureName + ". Returning error 149.");
                errors = new Errors(149);
            }
            if (errors != null)
            {
                // The same bounds rule as the writers: a code outside 1 to Strings.List.Length - 1
                // becomes 149. When errors is null, success stays null.
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
            }
            return errors;
		}

		/// <summary>
		/// Marks an imported document as finished through sp_PosDokumentImportKraj, optionally
		/// sending the receipt link text. Transaction, commit and error rules are the same as in
		/// the closing overload above.
		/// </summary>
		public Errors Basket(int ptr, IWposDocument2ReceiptLink documentLink)
		{
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Calling procedure sp_PosDokumentImportKraj at the back office for document finish tag, and link to receipt {0}.", ptr);
            }

            Errors errors = new Errors(149);
            SqlConnection sqlConnection = new SqlConnection(this.point);
            SqlCommand sqlCommand = new SqlCommand("sp_PosDokumentImportKraj", sqlConnection);
            SqlTransaction sqlTransaction = null;
            try
            {
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.Int).Value = ptr;
                if (documentLink != null && documentLink.GetLink.Length > 0)
                {
                    sqlCommand.Parameters.Add("@DokumentPodatakRacun", SqlDbType.NVarChar, 50).Value = documentLink.GetLink;
                }
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                sqlConnection.Open();
                sqlTransaction = sqlConnection.BeginTransaction();
                sqlCommand.Transaction = sqlTransaction;
                sqlCommand.ExecuteNonQuery();
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    errors = null;
                }
                sqlTransaction.Commit();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Exception has been detected while trying to call procedure sp_PosDokumentImportKraj at the back office. Cancelling procedure execution. Rolling back transaction.", ex);
                sqlCommand.Cancel();
                try
                {
                    if (sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                }
                catch { }
                Logger.Log.Warn("Error has been detected while trying to call procedure sp_PosDokumentImportKraj. Returning error 149.");
                errors = new Errors(149);
            }
            if (errors != null)
            {
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
            }
            return errors;
		}

		/// <summary>
		/// Loads the items of one advance document into advanceItemCollection from columns 1 to 8
		/// of each row. Returns null when any item exists, 70 when none does, the procedure's code
		/// when nonzero, and 149 after logging an exception.
		/// </summary>
		public Errors AdvanceItems(Albeno.Pos.UI.Forms.AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_posAvansStavka", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
				sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentno;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					advanceItemCollection.Clear();
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						advanceItemCollection.Add(new Albeno.Pos.UI.Forms.AdvanceItem(Converter.Convert2Int(dataRow[1]),
								 dataRow[2].ToString(), dataRow[3].ToString(), dataRow[4].ToString(), Converter.Convert2Decimal(dataRow[5]),
								 Converter.Convert2Decimal(dataRow[6]), dataRow[7].ToString(), dataRow[8].ToString()));
					}
					return (advanceItemCollection.Count > 0) ? null : new Errors(70);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Warn(string.Format("Error on procedure: sp_posAvansStavka system error >> {0}]", ex.Message));
				errors = new Errors(149);
			}
			return errors;
		}

		/// <summary>
		/// Lists a partner's advances for a sector. Each result uses column 0 for both ids, column
		/// 2 as text and column 3 formatted as 0.00 as its total. Its nine optionals are column 4
		/// formatted, false, columns 3 and 4 as decimals, columns 6, 7 and 1, an empty string, and
		/// column 8 as text. Codes 150 to 152 receive fixed messages after the call.
		/// </summary>
		public Errors Advances(Search.ResultCollection results, int unit, int lang, int sector, int partner)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_posAvansLista", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
				sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
				sqlCommand.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = partner;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					results.Clear();
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						int ptr = Converter.Convert2Int(dataRow[0]);
						int ptr2 = Converter.Convert2Int(dataRow[0]);
						string description = dataRow[2].ToString();
						decimal amount = Converter.Convert2Decimal(dataRow[3]);
						// The format 0.00 gives exactly two decimals with no digit grouping,
						// unlike the N2 format used by the document lists.
						string total = amount.ToString("0.00", Formats.Digits.Local);
						object[] optionals = new object[]
							{
                              Converter.Convert2Decimal(dataRow[4]).ToString("0.00", Formats.Digits.Local),
								false,
								Converter.Convert2Decimal(dataRow[3]),
								Converter.Convert2Decimal(dataRow[4]),
								dataRow[6],
								dataRow[7],
								dataRow[1],
                                string.Empty,
                                dataRow[8].ToString()
							};
						results.Add(new Search.Result(ptr, ptr2, description, total, optionals));
					}
					return (results.Count > 0) ? null : new Errors(70);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Warn(string.Format("Error on procedure: sp_posAvansLista system error >> {0}]", ex.Message));
				errors = new Errors(149);
			}
			// Checked after both paths. An exception sets 149, so only codes returned by the
			// procedure can reach these messages.
			if (errors.Ptr == 150) errors.Message = "Ne postoji vrsta dokumenta";
			if (errors.Ptr == 151) errors.Message = "Konfiguracija dokumenta nije dobra";
            if (errors.Ptr == 152) errors.Message = "Partner ne sadrzi podatak PIB (identifikacioni broj)";
            return errors;
		}

		public Errors AdvanceFiscalsItems(Albeno.Pos.UI.Forms.AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno, DateTime maxDupd)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
				sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = this.host.User.Ptr;
				sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = documentno;
				sqlCommand.Parameters.Add("@MAX_DUPD", SqlDbType.DateTime).Value = maxDupd;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					advanceItemCollection.Clear();
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						advanceItemCollection.Add(new Albeno.Pos.UI.Forms.AdvanceItem(Converter.Convert2Int(dataRow[1]),
								 dataRow[2].ToString(), dataRow[3].ToString(), dataRow[4].ToString(), Converter.Convert2Decimal(dataRow[5]),
								 Converter.Convert2Decimal(dataRow[6]), dataRow[7].ToString(), dataRow[8].ToString()));
					}
					return (advanceItemCollection.Count > 0) ? null : new Errors(70);
				}
			}
			catch (Exception ex)
			{
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke system error >> {0}]", ex.Message));
                errors = new Errors(ex.Message);
                errors.Ptr = 1;
            }
			return errors;
		}

		/// <summary>
		/// Lists a partner's advances that can be fiscalized, or voided when model is Void. Results
		/// carry the same first nine optionals as Advances plus column 9 and the text of column 11.
		/// Exceptions return their message with Ptr 1.
		/// </summary>
		public Errors AdvancesFiscals(Search.ResultCollection results, int unit, int lang, int sector, int partner, ProcessAdvancesType model)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_VratiRaspoloziveAvanseZaFiskalizaciju", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
				sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
				sqlCommand.Parameters.Add("@fk_Partner", SqlDbType.Int).Value = partner;
				// Only Void sends 1; Fiscalize and every other model send 0.
				sqlCommand.Parameters.Add("@DaliStorno", SqlDbType.Int).Value = model == ProcessAdvancesType.Void ? 1 : 0;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					results.Clear();
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						int ptr = Converter.Convert2Int(dataRow[0]);
						int ptr2 = Converter.Convert2Int(dataRow[0]);
						string description = dataRow[2].ToString();
						decimal amount = Converter.Convert2Decimal(dataRow[3]);
						string total = amount.ToString("0.00", Formats.Digits.Local);
						object[] optionals = new object[]
							{
								Converter.Convert2Decimal(dataRow[4]).ToString("0.00", Formats.Digits.Local),
								false,
								Converter.Convert2Decimal(dataRow[3]),
								Converter.Convert2Decimal(dataRow[4]),
								dataRow[6],
								dataRow[7],
								dataRow[1],
                                string.Empty,
                                dataRow[8].ToString(),
                                dataRow[9],
                                dataRow[11].ToString()
							};
						results.Add(new Search.Result(ptr, ptr2, description, total, optionals));
					}
					return (results.Count > 0) ? null : new Errors(70);
				}
			}
			catch (Exception ex)
			{
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiRaspoloziveAvanseZaFiskalizaciju system error >> {0}]", ex.Message));
                errors = new Errors(ex.Message);
                errors.Ptr = 1;
            }
			return errors;
		}

		public Errors AdvancesFiscalsFinish(IAdvancesFiscalsFinish fiscalsFinish)
		{
			Errors errors = new Errors(0);
			int i;
            try
            {
                // Fiscalize gives 1, Void gives 2 and any other model gives 3; the value is sent
                // as @ModelUpisa in the second call.
                i = 3;
                if (fiscalsFinish.Model == ProcessAdvancesType.Fiscalize)
                {
                    i = 1;
                }
                if (fiscalsFinish.Model == ProcessAdvancesType.Void)
                {
                    i = 2;
                }
                SqlConnection sqlConnection = new SqlConnection(this.point);
                sqlConnection.Open();
                SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
                SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                try
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Executing sp_ObradaDokumentaImportPOS FkDokument = {0} ReferenceInvoiceNumber = {1}",
                            fiscalsFinish.FkDokument, fiscalsFinish.ReferenceInvoiceNumber);
                    }
                    sqlCommand.CommandText = "sp_ObradaDokumentaImportPOS";
                    sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = fiscalsFinish.SifraPreduzeca;
                    sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = fiscalsFinish.JezikId;
                    sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = fiscalsFinish.KorId;
                    sqlCommand.Parameters.Add("@Broj_Kase", SqlDbType.Int).Value = fiscalsFinish.BrojKase;
                    sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = fiscalsFinish.FkDokument;
                    // A fresh Guid on every call, so two calls for the same document send
                    // different receipt Guids.
                    sqlCommand.Parameters.Add("@Pk_Guid_Racuna", SqlDbType.UniqueIdentifier).Value = Guid.NewGuid();
                    sqlCommand.Parameters.Add("@DodatniPodatak", SqlDbType.NVarChar, 100).Value = fiscalsFinish.DodatniPodatak;
                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                    DataSet dataSet = new DataSet();
                    sqlDataAdapter.Fill(dataSet);
                    errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
                    {
                        sqlCommand.CommandText = "sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija";
                        sqlCommand.Parameters.Clear();
                        sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = fiscalsFinish.SifraPreduzeca;
                        sqlCommand.Parameters.Add("@Jezik_id", SqlDbType.Int).Value = fiscalsFinish.JezikId;
                        sqlCommand.Parameters.Add("@kor_id", SqlDbType.Int).Value = fiscalsFinish.KorId;
                        // @BrojRacuna receives VerzijaEsir, and @FiskalniBroj receives the
                        // reference invoice number.
                        sqlCommand.Parameters.Add("@BrojRacuna", SqlDbType.NVarChar, 50).Value = fiscalsFinish.VerzijaEsir;
                        sqlCommand.Parameters.Add("@FiskalniBroj", SqlDbType.NVarChar, 50).Value = fiscalsFinish.ReferenceInvoiceNumber;
                        sqlCommand.Parameters.Add("@QR", SqlDbType.NVarChar, -1).Value = fiscalsFinish.VerificationUrl;
                        sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = fiscalsFinish.FkDokument;
                        sqlCommand.Parameters.Add("@vreme", SqlDbType.DateTime).Value = DateTime.Now;
                        sqlCommand.Parameters.Add("@fk_st_726", SqlDbType.Int).Value = fiscalsFinish.FkSt726;
                        // Fields that fiscalsFinish does not supply are sent as empty strings, not
                        // as NULL.
                        sqlCommand.Parameters.Add("@MRC", SqlDbType.NVarChar, 100).Value = string.Empty;
                        sqlCommand.Parameters.Add("@poruka", SqlDbType.NVarChar, -1).Value = string.Empty;
                        sqlCommand.Parameters.Add("@requestedBy", SqlDbType.NVarChar, 100).Value = string.Empty;
                        sqlCommand.Parameters.Add("@signedBy", SqlDbType.NVarChar, 100).Value = string.Empty;
                        sqlCommand.Parameters.Add("@greska", SqlDbType.NVarChar, -1).Value = string.Empty;
                        sqlCommand.Parameters.Add("@total", SqlDbType.Decimal).Value = fiscalsFinish.TotalDokumenta;
                        // The advance payment time is sent when it has a value and as NULL
                        // otherwise.
                        sqlCommand.Parameters.Add("@issue_vreme", SqlDbType.DateTime).Value = fiscalsFinish.DatumVremeUplateAvansa.HasValue ? (object)fiscalsFinish.DatumVremeUplateAvansa : DBNull.Value;
                        sqlCommand.Parameters.Add("@journal", SqlDbType.NVarChar, -1).Value = fiscalsFinish.Journal;
                        sqlCommand.Parameters.Add("@request", SqlDbType.NVarChar, -1).Value = fiscalsFinish.PayLoadRequest;
                        sqlCommand.Parameters.Add("@refNo", SqlDbType.NVarChar, 100).Value = string.IsNullOrEmpty(fiscalsFinish.RefNo) ? DBNull.Value : (object)fiscalsFinish.RefNo;
                        // RefDate is a string sent into a DateTime parameter and converted when
                        // the command runs. Text that does not parse as a date throws into the
                        // catch below and rolls everything back.
                        sqlCommand.Parameters.Add("@refDate", SqlDbType.DateTime).Value = string.IsNullOrEmpty(fiscalsFinish.RefDate) ? DBNull.Value : (object)fiscalsFinish.RefDate;
                        sqlCommand.Parameters.Add("@ModelUpisa", SqlDbType.Int).Value = i;
                        sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                        sqlCommand.ExecuteNonQuery();
                        // A nonzero result from this second call throws, so the first call's work
                        // is rolled back with it.
                        if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                        {
                            Logger.Log.Warn("Last SP execution failed. Aborting creation /sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija/");
                            throw new Exception("Neuspela obrada procedure sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija");
                        }
                        Logger.Log.Debug("Commiting server transaction. Closing server connection.");
                        // Both calls share one transaction, so they commit together here.
                        sqlTransaction.Commit();
                        sqlConnection.Close();
                        return null;
                    }
                    else
                    {
                        // Reached when the first procedure returned nonzero; its code then goes
                        // through the bounds check and the rollback.
                        Logger.Log.Warn("sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija creation failed.");
                    }
                }
                catch (Exception ex)
                {
                    // Keeps the exception message and sets Ptr to 1. Ptr stays 1 through the
                    // bounds check whenever Strings.List has more than one entry, so the message
                    // reaches the caller.
                    errors = new Errors(ex.Message);
                    errors.Ptr = 1;
                }
                if (errors.Ptr <= 0
                     || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
                Logger.Log.Warn("Rolling back transaction. Closing connection.");
                sqlTransaction.Rollback();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                // Catches failures to open, to begin the transaction or to roll back. Ptr keeps
                // its last value, which is 0 when opening failed.
                errors.Message = ex.Message;
            }
			return errors;
		}

        public Errors AdvancesFiscalsFinals(IAdvancesFiscalsFinish fiscalsFinish, IDocumentFlagParameters flagParameters)
        {
            Errors errors = new Errors(0);
            try
            {
                int i = 3;
                if (fiscalsFinish.Model == ProcessAdvancesType.Fiscalize)
                {
                    i = 1;
                }
                if (fiscalsFinish.Model == ProcessAdvancesType.Void)
                {
                    i = 2;
                }
                SqlConnection sqlConnection = new SqlConnection(this.point);
                sqlConnection.Open();
                SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
                SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                try
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Executing sp_PosDokumentFlagovanje FkDokument = {0} ReferenceInvoiceNumber = {1}",
                            fiscalsFinish.FkDokument, fiscalsFinish.ReferenceInvoiceNumber);
                    }
                    sqlCommand.CommandText = "sp_PosDokumentFlagovanje";
                    sqlCommand.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = fiscalsFinish.SifraPreduzeca;
                    sqlCommand.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = fiscalsFinish.JezikId;
                    sqlCommand.Parameters.Add("@Kor_Id", SqlDbType.Int).Value = fiscalsFinish.KorId;
                    sqlCommand.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = fiscalsFinish.FkDokument;
                    sqlCommand.Parameters.Add("@Broj_Kase", SqlDbType.Int).Value = fiscalsFinish.BrojKase;
                    sqlCommand.Parameters.Add("@Fk_St_475", SqlDbType.Int).Value = flagParameters.Fk_St_475;
                    // Each optional text is sent only when non-empty, each under its own parameter
                    // name.
                    if (!string.IsNullOrEmpty(flagParameters.Data1)) sqlCommand.Parameters.Add("@DodatniPodatak", SqlDbType.NVarChar, 100).Value = flagParameters.Data1;
                    if (!string.IsNullOrEmpty(flagParameters.Data2)) sqlCommand.Parameters.Add("@DodatniPodatak1", SqlDbType.NVarChar, 100).Value = flagParameters.Data2;
                    if (!string.IsNullOrEmpty(flagParameters.Data3)) sqlCommand.Parameters.Add("@DodatniPodatak2", SqlDbType.NVarChar, 100).Value = flagParameters.Data3;

                    sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                    DataSet dataSet = new DataSet();
                    sqlDataAdapter.Fill(dataSet);
                    errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
                    {
                        sqlCommand.CommandText = "sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija";
                        sqlCommand.Parameters.Clear();
                        sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = fiscalsFinish.SifraPreduzeca;
                        sqlCommand.Parameters.Add("@Jezik_id", SqlDbType.Int).Value = fiscalsFinish.JezikId;
                        sqlCommand.Parameters.Add("@kor_id", SqlDbType.Int).Value = fiscalsFinish.KorId;
                        sqlCommand.Parameters.Add("@BrojRacuna", SqlDbType.NVarChar, 50).Value = fiscalsFinish.VerzijaEsir;
                        sqlCommand.Parameters.Add("@FiskalniBroj", SqlDbType.NVarChar, 50).Value = fiscalsFinish.ReferenceInvoiceNumber;
                        sqlCommand.Parameters.Add("@QR", SqlDbType.NVarChar, -1).Value = fiscalsFinish.VerificationUrl;
                        sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = fiscalsFinish.FkDokument;
                        sqlCommand.Parameters.Add("@vreme", SqlDbType.DateTime).Value = DateTime.Now;
                        sqlCommand.Parameters.Add("@fk_st_726", SqlDbType.Int).Value = fiscalsFinish.FkSt726;
                        sqlCommand.Parameters.Add("@MRC", SqlDbType.NVarChar, 100).Value = string.Empty;
                        sqlCommand.Parameters.Add("@poruka", SqlDbType.NVarChar, -1).Value = string.Empty;
                        sqlCommand.Parameters.Add("@requestedBy", SqlDbType.NVarChar, 100).Value = string.Empty;
                        sqlCommand.Parameters.Add("@signedBy", SqlDbType.NVarChar, 100).Value = string.Empty;
                        sqlCommand.Parameters.Add("@greska", SqlDbType.NVarChar, -1).Value = string.Empty;
                        sqlCommand.Parameters.Add("@total", SqlDbType.Decimal).Value = fiscalsFinish.TotalDokumenta;
                        // Always NULL here, while AdvancesFiscalsFinish sends the advance payment
                        // time.
                        sqlCommand.Parameters.Add("@issue_vreme", SqlDbType.DateTime).Value = DBNull.Value;
                        sqlCommand.Parameters.Add("@journal", SqlDbType.NVarChar, -1).Value = fiscalsFinish.Journal;
                        sqlCommand.Parameters.Add("@request", SqlDbType.NVarChar, -1).Value = fiscalsFinish.PayLoadRequest;
                        sqlCommand.Parameters.Add("@refNo", SqlDbType.NVarChar, 100).Value = string.IsNullOrEmpty(fiscalsFinish.RefNo) ? DBNull.Value : (object)fiscalsFinish.RefNo;
                        sqlCommand.Parameters.Add("@refDate", SqlDbType.DateTime).Value = string.IsNullOrEmpty(fiscalsFinish.RefDate) ? DBNull.Value : (object)fiscalsFinish.RefDate;
                        sqlCommand.Parameters.Add("@ModelUpisa", SqlDbType.Int).Value = i;
                        sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                        sqlCommand.ExecuteNonQuery();
                        if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
                        {
                            Logger.Log.Warn("Last SP execution failed. Aborting creation /sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija/");
                            throw new Exception("Neuspela obrada procedure sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija");
                        }
                        Logger.Log.Debug("Commiting server transaction. Closing server connection.");
                        sqlTransaction.Commit();
                        sqlConnection.Close();
                        return null;
                    }
                    else
                    {
                        Logger.Log.Warn("sp_POS_UpisiOdgovorServisaZaFiskalizacijuSrbija creation failed.");
                    }
                }
                catch (Exception ex)
                {
                    errors = new Errors(ex.Message);
                    errors.Ptr = 1;
                }
                if (errors.Ptr <= 0
                     || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
                Logger.Log.Warn("Rolling back transaction. Closing connection.");
                sqlTransaction.Rollback();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
            }
            return errors;
        }

		/// <summary>
		/// Searches employees by free text and searchType. Each column is read in its own try, so
		/// an unreadable cell becomes 0 or an empty string instead of failing the search.
		/// Exceptions are logged with the search text and return 149.
		/// </summary>
		public Errors Employee(Search.ResultCollection results, int unit, int lang, string parameterSearch, short searchType)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_posGlobalRadnik", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
				sqlCommand.Parameters.Add("@GlobalSearch", SqlDbType.NVarChar, 200).Value = parameterSearch;
				sqlCommand.Parameters.Add("@SearchType", SqlDbType.SmallInt).Value = searchType;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					results.Clear();
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						int ptr;
						try
						{
							ptr = Converter.Convert2Int(dataRow[0]);
						}
						catch
						{
							ptr = 0;
						}

						int ptr2;
						try
						{
							ptr2 = Converter.Convert2Int(dataRow[1]);
						}
						catch
						{
							ptr2 = 0;
						}

						string id;
						try
						{
							id = dataRow[2].ToString();
						}
						catch
						{
							id = string.Empty;
						}

						string description;
						try
						{
							description = dataRow[3].ToString();
						}
						catch
						{
							description = string.Empty;
						}
						// Search.Result receives the description from column 3 before the id text
						// from column 2.
						results.Add(new Search.Result(ptr, ptr2, description, id));
					}
					return results.Count > 0 ? null : new Errors(70);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Warn(string.Format("Error on search: sp_posGlobalRadnik [parameter >> {0}; system error >> {1}]", parameterSearch, ex.Message));
				errors = new Errors(149);
			}
			return errors;
		}

		/// <summary>
		/// Writes a document tied to employee idemployee through header and line procedures named
		/// by the caller, in one transaction, with an optional comment, loyalty card and receipt
		/// link. Line parameters are declared once and reused for every item. No stock row id is
		/// returned and no discount entries are written. Code 592 gets s_preduzeceparam appended,
		/// under the same bounds condition as the partner overload.
		/// </summary>
		public Errors Employee(Basket basket, int unit, int sector, int lang, int year, int user, int idemployee, string storedprocedureHeader, string storedprocedureDetails, string comment, IWposDocument2ReceiptLink documentLink)
		{
			Errors errors = new Errors(0);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				sqlConnection.Open();
				SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
				SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				try
				{
					sqlCommand.CommandText = storedprocedureHeader;
					sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
					sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
					sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
					sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
					sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
					sqlCommand.Parameters.Add("@fk_Radnik", SqlDbType.Int).Value = idemployee;
					sqlCommand.Parameters.Add("@fk_Kasir", SqlDbType.Int).Value = user;
					if (comment != null)
					{
						sqlCommand.Parameters.Add("@komentar", SqlDbType.NVarChar, 200).Value = comment;

					}
					if (basket.LoyaltyCardOnBasket != null &&
						!string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))
					{
						sqlCommand.Parameters.Add("@BrojKartice", SqlDbType.VarChar, 30).Value = basket.LoyaltyCardOnBasket.CardId;
					}
					if (documentLink != null && documentLink.GetLink.Length > 0)
					{
						sqlCommand.Parameters.Add("@DokumentPodatakRacun", SqlDbType.NVarChar, 50).Value = documentLink.GetLink;
					}
					sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
					SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
					DataSet dataSet = new DataSet();
					sqlDataAdapter.Fill(dataSet);
					errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
					if (errors.Ptr == 0)
					{
						long documentId = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
						int documentTypeId = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
						// Set before the lines are written, so it holds the header's id even if a
						// line fails and the transaction rolls back.
						basket.DropServer = documentId;
						sqlCommand.CommandText = storedprocedureDetails;
						sqlCommand.Parameters.Clear();
						sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
						sqlCommand.Parameters.Add("@fk_VrstaDokumenta", SqlDbType.Int).Value = documentTypeId;
						sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
						sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
						sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
						sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
						sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int);
						sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int);
						sqlCommand.Parameters.Add("@Fk_EanArtikla", SqlDbType.Int);
						sqlCommand.Parameters.Add("@PodatakIdAkcija", SqlDbType.Int);
						sqlCommand.Parameters.Add("@PodatakTipAkcija", SqlDbType.Int);
						// Only the values change per item, since no other procedure runs on this
						// command inside the loop.
						foreach (Basket.Item ib in basket.Items)
						{
							sqlCommand.Parameters["@fk_Artikal"].Value = ib.Ptr;
							sqlCommand.Parameters["@Kolicina"].Value = ib.Count;
							sqlCommand.Parameters["@CenaBezPopusta"].Value = ib.Price;
							sqlCommand.Parameters["@ProcenatPopusta"].Value = ib.Off;
							sqlCommand.Parameters["@ProdajnaCena"].Value = ib.PriceOff;
							sqlCommand.Parameters["@Fk_PoreskaStopaDatum"].Value = ib.Tariff;
							sqlCommand.Parameters["@Fk_EanArtikla"].Value = ib.Ean;
							sqlCommand.Parameters["@PodatakIdAkcija"].Value = DBNull.Value;
							sqlCommand.Parameters["@PodatakTipAkcija"].Value = DBNull.Value;
							sqlCommand.ExecuteNonQuery();
							if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
							{
								throw new Exception(Strings.List[152]);
							}
						}
						sqlTransaction.Commit();
						sqlConnection.Close();
						return null;
					}
				}
				catch
				{
					errors.Ptr = 149;
				}
				if (errors.Ptr <= 0
					|| errors.Ptr >= Strings.List.Length)
				{
					errors.Ptr = 149;
				}
				// As in the partner overload, 592 keeps its suffix only when it indexes
				// Strings.List.
				if (errors.Ptr == 592)
				{
					errors.Message = errors.Message + " s_preduzeceparam";
				}
				sqlTransaction.Rollback();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				errors.Message = ex.Message;
			}
			return errors;
		}

        /// <summary>
        /// Calls the reset procedure for document ptr and returns null whenever the call completes.
        /// No return value is requested, so only an exception, returned as its message, signals
        /// failure.
        /// </summary>
        public Errors BasketWpos(long ptr, int unit)
        {
            try
            {
                SqlConnection sqlConnection = new SqlConnection(this.point);
                SqlCommand sqlCommand = new SqlCommand("sp_wposResetDokumentMpUVp", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@fk_dokument", SqlDbType.Int).Value = ptr;
                var adapter = new SqlDataAdapter(sqlCommand);
                var dataSet = new DataSet();

                adapter.Fill(dataSet);
                return null;
            }
            catch (Exception ex)
            {
                return new Errors(ex.Message);
            }
        }
        /// <summary>
        /// Writes a transfer document in one transaction with no return-value checks. The header's
        /// first row gives basket.Ptr2 and the type id. Each item is then sent with its article,
        /// EAN, quantity, two tag values, fiscal price and a last-line flag. A Ptr2 of 0 or less
        /// skips the lines but still commits and returns null. Any exception rolls back and returns
        /// its message.
        /// </summary>
        public Errors BasketWpos(BasketWpos basket, int unit, int sector, int sector2, int year, int user)
		{
			try
			{
				var sqlConnection = new SqlConnection(this.point);
				sqlConnection.Open();
				var sqlTransaction = sqlConnection.BeginTransaction();
				var sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				// 150 seconds. Line failures show up only as exceptions, since no line result is
				// read.
				sqlCommand.CommandTimeout = 150;
				try
				{
					sqlCommand.CommandText = "sp_wposInsertDokumentMpUVp";
					sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
					sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
					sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
					sqlCommand.Parameters.Add("@fk_kasir", SqlDbType.Int).Value = user;
					sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
					sqlCommand.Parameters.Add("@fk_InternaKartica", SqlDbType.Int).Value = basket.CardPtr;
					sqlCommand.Parameters.Add("@sifraOrgJedIzKOjeIde", SqlDbType.Int).Value = sector2;
					sqlCommand.Parameters.Add("@brojDokumenta", SqlDbType.BigInt).Value = basket.Number;
					var adapter = new SqlDataAdapter(sqlCommand);
					var dataSet = new DataSet();

				    adapter.Fill(dataSet);
				    // basket.Ptr2 is assigned before it is checked, so a non-positive header id
				    // stays in the basket.
				    basket.Ptr2 = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
					int vrsta = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
					if (basket.Ptr2 > 0L)
					{
						sqlCommand.CommandText = "sp_wposInsertStavkaMpUVp";
						sqlCommand.Parameters.Clear();
						sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
						sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
						sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
                        sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
						sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = basket.Ptr2;
						sqlCommand.Parameters.Add("@fk_VrstaDokumenta", SqlDbType.Int).Value = vrsta;
						sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int);
						sqlCommand.Parameters.Add("@Fk_EanArtikla", SqlDbType.Int);
						sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@DaLiPoslednja", SqlDbType.Bit);
						sqlCommand.Parameters.Add("@TagInsert1", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@TagInsert2", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@TagInsert3", SqlDbType.Decimal);// Cena
						int stavki = 0;
						foreach (var item in basket.Items)
						{
							stavki++;
							sqlCommand.Parameters["@fk_Artikal"].Value = item.Ptr;
							sqlCommand.Parameters["@Kolicina"].Value = item.Count;
							sqlCommand.Parameters["@Fk_EanArtikla"].Value = item.Ean;
							sqlCommand.Parameters["@TagInsert1"].Value = item.TagInsert1;
							sqlCommand.Parameters["@TagInsert2"].Value = item.TagInsert2;
							sqlCommand.Parameters["@TagInsert3"].Value = item.Fiscal.Price;
							// True only on the last pass; with two items it is false, then true.
							sqlCommand.Parameters["@DaLiPoslednja"].Value = (stavki == basket.Items.Count);
							// The result of each line is not read, so only an exception stops the
							// loop.
							sqlCommand.ExecuteNonQuery();
						}
					}
					sqlTransaction.Commit();
					sqlConnection.Close();
					return null;
				}
				catch (Exception ex)
				{
					// Undoes the header and every line written in this call.
					sqlTransaction.Rollback();
					sqlConnection.Close();
					Logger.Log.Error("Tester.TEST[1]=", ex);
					return new Errors(ex.Message);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Error("Tester.TEST[2]=", ex);
				return new Errors(ex.Message);
			}
		}

		/// <summary>
		/// Writes an export document. The header goes through sp_PosInsertDokumentZaExport with the
		/// alphanumeric type code and an optional comment of up to 1000 characters. The lines go
		/// through sp_posProfakturaStavka with parameters declared once. Returns null after the
		/// commit; otherwise rolls back and returns an in-range header code or 149, logging
		/// exceptions at info level.
		/// </summary>
		public Errors BasketExport(Basket basket, int unit, int sector, int lang, int year, int user, string comment, string documentTypeCode)
		{
			Errors errors = new Errors(0);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				sqlConnection.Open();
				SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();
				SqlCommand sqlCommand = new SqlCommand("", sqlConnection, sqlTransaction);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				try
				{
					sqlCommand.CommandText = "sp_PosInsertDokumentZaExport";
					sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
					sqlCommand.Parameters.Add("@jezik_id", SqlDbType.Int).Value = lang;
					sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
					sqlCommand.Parameters.Add("@datum", SqlDbType.DateTime).Value = basket.Date;
					sqlCommand.Parameters.Add("@fk_kasir", SqlDbType.Int).Value = user;
					sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector; 
					sqlCommand.Parameters.Add("@SifraAlfaDok", SqlDbType.NVarChar, 5).Value = documentTypeCode;
					if (comment != null)
					{
						sqlCommand.Parameters.Add("@komentar", SqlDbType.NVarChar, 1000).Value = comment;
					}
					sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
					SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
					DataSet dataSet = new DataSet();
					sqlDataAdapter.Fill(dataSet);
					errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                    if (errors.Ptr == 0)
					{
                        long documentId = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
						int documentTypeId = int.Parse(dataSet.Tables[0].Rows[0][1].ToString());
						basket.DropServer = documentId;
						sqlCommand.CommandText = "sp_posProfakturaStavka";
						sqlCommand.Parameters.Clear();
						sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = documentId;
						sqlCommand.Parameters.Add("@fk_VrstaDokumenta", SqlDbType.Int).Value = documentTypeId;
						sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
						sqlCommand.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = year;
						sqlCommand.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = sector;
						sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
						sqlCommand.Parameters.Add("@fk_Artikal", SqlDbType.Int);
						sqlCommand.Parameters.Add("@Kolicina", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@CenaBezPopusta", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@ProcenatPopusta", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@ProdajnaCena", SqlDbType.Decimal);
						sqlCommand.Parameters.Add("@Fk_PoreskaStopaDatum", SqlDbType.Int);
						sqlCommand.Parameters.Add("@Fk_EanArtikla", SqlDbType.Int);
						// Line parameters are declared once, and no output or discount-log
						// parameters are used here.
						foreach (Basket.Item ib in basket.Items)
						{
							sqlCommand.Parameters["@fk_Artikal"].Value = ib.Ptr;
							sqlCommand.Parameters["@Kolicina"].Value = ib.Count;
							sqlCommand.Parameters["@CenaBezPopusta"].Value = ib.Price;
							sqlCommand.Parameters["@ProcenatPopusta"].Value = ib.Off;
							sqlCommand.Parameters["@ProdajnaCena"].Value = ib.PriceOff;
							sqlCommand.Parameters["@Fk_PoreskaStopaDatum"].Value = ib.Tariff;
							sqlCommand.Parameters["@Fk_EanArtikla"].Value = ib.Ean;
							sqlCommand.ExecuteNonQuery();
							if (long.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) != 0L)
							{
								throw new Exception(Strings.List[152]);
							}
						}
						sqlTransaction.Commit();
						sqlConnection.Close();
						return null;
					}
				}
				catch (Exception ex)
				{
					if (Logger.Log.IsInfoEnabled)
					{
						Logger.Log.InfoFormat("Calling procedure sp_PosInsertDokumentZaExport / ERROR: {0}.", ex.Message);
					}

				    // The exception message is only logged at info level and then replaced by 149.
				    errors.Ptr = 149;
				}
				if (errors.Ptr <= 0
				    || errors.Ptr >= Strings.List.Length)
				{
					errors.Ptr = 149;
				}
				sqlTransaction.Rollback();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				errors.Message = ex.Message;
			}
			return errors;
		}

		/// <summary>
		/// Loads the article quantities of a document, identified by alphanumeric code and number,
		/// for the current user's sector into results, keyed by article id. It also puts one
		/// summary result into result holding the document id and date. Only SqlException is
		/// caught, so a failed cast or a repeated article id throws out of this method.
		/// </summary>
		public Errors GetDocument(Search.ResultCollection result, IDictionary<int, decimal> results, int unitCode, string documentAlphaCode, long documentNumber)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_PosGeStavkeDokumentaZaImport", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unitCode;
				sqlCommand.Parameters.Add("@alfaSifraDok", SqlDbType.NVarChar, 5).Value = documentAlphaCode;
				sqlCommand.Parameters.Add("@brojDokumenta", SqlDbType.BigInt).Value = documentNumber;
				// The sector comes from the host's current user, not from a parameter.
				sqlCommand.Parameters.Add("@sifraOrgjed", SqlDbType.Int).Value = this.host.User.Point.Sector.Id;
				// @datum is always NULL.
				sqlCommand.Parameters.Add("@datum", SqlDbType.Int).Value = DBNull.Value;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				// result is cleared before the return value is checked, so it ends up empty on a
				// nonzero code.
				result.Clear();
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					results.Clear();
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						// Dictionary.Add throws on a second row with the same fk_Artikal. That
						// ArgumentException is not a SqlException and reaches the caller.
						results.Add((int)dataRow["fk_Artikal"], (decimal)dataRow["kolicina"]);
					}

				    DateTime dan = DateTime.Now;
                    long fkDokument = 0;
				    if (dataSet.Tables.Count > 1 && dataSet.Tables[1].Rows.Count > 0)
				    {
				        // Both header values are optional. Without table 1, the column or a value,
				        // the id stays 0 and the date stays the current time; the id column must
				        // be bigint for the cast.
				        if (dataSet.Tables[1].Columns.Contains("Fk_Dokument") &&
				            dataSet.Tables[1].Rows[0]["Fk_Dokument"] != DBNull.Value)
				        {
				            fkDokument = (long)dataSet.Tables[1].Rows[0]["Fk_Dokument"];
				        }
				        if (dataSet.Tables[1].Columns.Contains("DatumDokumenta") &&
				            dataSet.Tables[1].Rows[0]["DatumDokumenta"] != DBNull.Value)
				        {
				            dan = (DateTime)dataSet.Tables[1].Rows[0]["DatumDokumenta"];
				        }
				    }
                    result.Add(new Search.Result(1, 1, documentAlphaCode, documentNumber.ToString(), new object[] { fkDokument, dan }));
					// The summary result is added even when there are no lines, but then 70 is
					// returned.
					return results.Count > 0 ? null : new Errors(70);
				}
			}
			catch (SqlException ex)
			{
				errors = new Errors(ex.Message);
			}
			return errors;
		}

		/// <summary>
		/// Asks the back office to drop document ptr and returns nothing. The procedure's code is
		/// not read, and any exception is swallowed after the connection is closed if it was
		/// opened.
		/// </summary>
		public void Drop(long ptr, int unit)
		{
			SqlConnection sqlConnection = null;
			try
			{
				sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_posDropDokument", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				// The long ptr goes into an Int parameter and is converted when the command runs.
				// A value beyond the int range fails there and is swallowed like any other error.
				sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.Int).Value = ptr;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				sqlConnection.Open();
				sqlCommand.ExecuteNonQuery();
				sqlConnection.Close();
			}
			catch
			{
				if (sqlConnection != null && sqlConnection.State != ConnectionState.Closed)
				{
					sqlConnection.Close();
				}
			}
		}

		/// <summary>
		/// Asks the back office whether a receipt total qualifies as free for the current sector.
		/// Returns true only when the procedure returns 1; any other code and any exception give
		/// false.
		/// </summary>
		public bool Gratis(int unit, decimal receipt)
		{
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_posBesplatniRacun", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@sifra_Preduzeca", SqlDbType.Int).Value = unit;
				sqlCommand.Parameters.Add("@TotalRacuna", SqlDbType.Decimal).Value = receipt;
				// The sector comes from host.User.Point.Sector.Ptr, while GetDocument uses
				// Sector.Id.
				sqlCommand.Parameters.Add("@fk_OrgJed",SqlDbType.Int).Value = this.host.User.Point.Sector.Ptr;
				sqlCommand.Parameters.Add("RETURN_VALUE",SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
				sqlConnection.Open();
				sqlCommand.ExecuteNonQuery();
				// Closing before reading is fine, because the return value is already in the
				// parameter once ExecuteNonQuery completes.
				sqlConnection.Close();
				return int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString()) == 1;
			}
			catch
			{
			}
			return false;
		}

        /// <summary>
        /// Reads the highest receipt number for a register into next, through the ref parameter,
        /// from the first cell of the first row. next changes only on success; on failure it keeps
        /// the caller's value and the exception message is returned. No return value is checked.
        /// </summary>
        public Errors ReceiptNext(int unit, int sector,int point, ref long next)
        {
            try
            {
                var sqlConnection = new SqlConnection(this.point);
                var sqlCommand = new SqlCommand("sp_posVratiMaxBrojRacuna", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = unit;
                sqlCommand.Parameters.Add("@fk_orgjed", SqlDbType.Int).Value = sector;
                sqlCommand.Parameters.Add("@broj_kase", SqlDbType.Int).Value = point;
                var sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                var dataSet = new DataSet();
                sqlDataAdapter.Fill(dataSet);
                next = long.Parse(dataSet.Tables[0].Rows[0][0].ToString());
                return null;
            }
            catch (Exception ex)
            {
                return new Errors(ex.Message);
            }
        }

		/// <summary>
		/// Logs a cashier into a register by password. On code 0 the first row fills ticket: column
		/// 0 Ptr, 1 Sector, 2 User, 3 Date, 4 Shift, 5 Time, 6 Session. On code 15, when
		/// unconditionalServerWorkRegistrationCheck is set and a second table names sessions, the
		/// other cashier is logged off in the local database and any failure text is appended to
		/// Message. The code 15 error is still returned.
		/// </summary>
		public Errors Ticket(Ticket ticket, 
            string password, 
            int point, 
            string localdatabaseConnection,
            bool unconditionalServerWorkRegistrationCheck)
		{
			Errors errors = new Errors(0);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(this.point);
				SqlCommand sqlCommand = new SqlCommand("sp_posLoginKasaGlobal", sqlConnection);
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.CommandTimeout = 60;
				sqlCommand.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                sqlCommand.Parameters.Add("@BrojKase", SqlDbType.Int).Value = point;
				sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				DataSet dataSet = new DataSet();
				sqlDataAdapter.Fill(dataSet);
				errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
				if (errors.Ptr == 0)
				{
					DataRow dataRow = dataSet.Tables[0].Rows[0];
					ticket.Date = (DateTime)dataRow[3];
					ticket.Ptr = (int)dataRow[0];
					ticket.Sector = (int)dataRow[1];
					ticket.Session = (Guid)dataRow[6];
					// Shift must be a smallint column. The other casts likewise need the exact SQL
					// types int, datetime and uniqueidentifier, or the login ends in the catch.
					ticket.Shift = (short)dataRow[4];
					ticket.Time = (DateTime)dataRow[5];
					ticket.User = (int)dataRow[2];
					return null;
                } else {
                    // try login cashier on point with manually logged on back-office
                    if (unconditionalServerWorkRegistrationCheck
                        && errors.Ptr == 15
                        && dataSet.Tables.Count > 1
                        && dataSet.Tables[1].Rows[0][0].ToString().Length>0)
                    {
                        // logged off other cashier
                        var messageForcedLogoff = ForcedLogoffCashier(password, dataSet.Tables[1].Rows[0][0].ToString(), localdatabaseConnection, point);
                        // An empty messageForcedLogoff still appends a line break to Message.
                        errors.Message += "\n" + messageForcedLogoff;
                    }
                }
            }
			catch (Exception ex)
			{
				errors.Message = ex.Message;
				// A SqlException numbered 17 gives Ptr -1, and every other exception gives -2,
				// with the message kept in both cases. A second table without rows during the code
				// 15 check also ends here as -2.
				errors.Ptr = ex is SqlException && ((SqlException)ex).Number == 17 ? -1 : -2;
			}
            return errors;
		}

        /// <summary>
        /// Runs the forced-logoff procedure against the local database the caller names, not
        /// this.point, for the password, register and session text. Returns an empty string on
        /// success and the exception message on failure; the procedure's return value is not read.
        /// finally closes a connection that is still open, and the using block then disposes it.
        /// </summary>
        private string ForcedLogoffCashier(string password, string idSessions, string localdatabaseConnection, int posNumber)
        {
            string messageOut = string.Empty;
            using (var sqlSrvConn = new SqlConnection(localdatabaseConnection))
            {
                try
                {
                    var command = new SqlCommand("sp_posForcedCashierLogoff", sqlSrvConn);
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 60;
                    command.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                    command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = posNumber;
                    // VarChar without a size takes its length from the value.
                    command.Parameters.Add("@idsessions", SqlDbType.VarChar).Value = idSessions;
                    command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                    sqlSrvConn.Open();
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    messageOut = ex.Message;
                }
                finally
                {
                    if ((int)sqlSrvConn.State != (int)ConnectionState.Closed)
                    {
                        sqlSrvConn.Close();
                    }
                }
            }
            return messageOut;
        }

        public Errors DocumentFiscalPrint(long ptr, bool check)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Calling procedure sp_PosDokumentStampaFiskalKraj at the back office for document {0}.", ptr);
            }


            Errors errors = new Errors(149);
            SqlConnection sqlConnection = new SqlConnection(this.point);
            SqlCommand sqlCommand = new SqlCommand("sp_PosDokumentStampaFiskalKraj", sqlConnection);
            SqlTransaction sqlTransaction = null;
            try
            {
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 60;
                sqlCommand.Parameters.Add("@fk_Dokument", SqlDbType.BigInt).Value = ptr;
                sqlCommand.Parameters.Add("@DaLiProvera", SqlDbType.Bit).Value = check;
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                sqlConnection.Open();
                sqlTransaction = sqlConnection.BeginTransaction();
                sqlCommand.Transaction = sqlTransaction;
                sqlCommand.ExecuteNonQuery();
                errors.Ptr = int.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    errors = null;
                }
                sqlTransaction.Commit();
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Exception has been detected while trying to call procedure sp_PosDokumentStampaFiskalKraj at the back office. Cancelling procedure execution. Rolling back transaction.", ex);
                sqlCommand.Cancel();
                try
                {
                    if (sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                }
                catch { }
                Logger.Log.Warn("Error has been detected while trying to call procedure sp_PosDokumentStampaFiskalKraj. Returning error 149.");
                errors = new Errors(149);
            }
            if (errors != null)
            {
                if (errors.Ptr <= 0
                    || errors.Ptr >= Strings.List.Length)
                {
                    errors.Ptr = 149;
                }
            }
			return errors;
        }

		/// <summary>
		/// Runs executeText through the configured back-office server. When
		/// Configuration.BackOfficeExists is false it logs the text and returns null without
		/// calling anything. Otherwise it loads the shared configuration on first use and delegates
		/// to the overload that picks the implementation.
		/// </summary>
		public static object VratiPodatakExecuteText(string ExecuteText)
		{
			if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
			{
				Logger.Log.Warn("Communication with back-office does not exist. Calling execute text failed (" + ExecuteText + ")");
				return null;
			}
			if (Sql.posConfiguration == null)
			{
				// Loaded once and kept in the static field for every later call and every
				// instance.
				Sql.posConfiguration = new PosConfigurationManagerFactory().Create().Get();
			}
			return Sql.VratiPodatakExecuteText(ExecuteText, Sql.posConfiguration.Server);
		}

		public static object VratiPodatakExecuteText(string ExecuteText, IServerConfiguration serverConfiguration)
		{
			IVratiPodatakExecuteTextWebServiceGenerator vratiPodatakExecuteTextWebServiceGenerator = new VratiPodatakExecuteNull();
			// ServerType is compared case-sensitively with webservice and sql. Any other value
			// keeps the null-object implementation, whose result is returned as is. Both checks
			// run, but at most one can match.
			if (serverConfiguration.ServerType == "webservice")
			{
				vratiPodatakExecuteTextWebServiceGenerator = new VratiPodatakExecuteTextWebService(serverConfiguration.InstanceName);
			}
			if (serverConfiguration.ServerType == "sql")
			{
				vratiPodatakExecuteTextWebServiceGenerator = new VratiPodatakExecuteTextSql(serverConfiguration.InstanceName);
			}
			return vratiPodatakExecuteTextWebServiceGenerator.VratiPodatakExecuteText(ExecuteText);
		}

		/// <summary>
		/// Like the configuration overload, but the caller names the server type. webservice uses
		/// the instance name from the shared configuration and ignores connectionstring, while sql
		/// uses connectionstring directly.
		/// </summary>
		public static object VratiPodatakExecuteText(string executeText, string connectionstring, string serverTypes)
		{
			IVratiPodatakExecuteTextWebServiceGenerator vratiPodatakExecuteTextWebServiceGenerator = new VratiPodatakExecuteNull();
			if (serverTypes == "webservice")
			{
				if (Sql.posConfiguration == null)
				{
					Sql.posConfiguration = new PosConfigurationManagerFactory().Create().Get();
				}
				vratiPodatakExecuteTextWebServiceGenerator = new VratiPodatakExecuteTextWebService(Sql.posConfiguration.Server.InstanceName);
			}
			if (serverTypes == "sql")
			{
				vratiPodatakExecuteTextWebServiceGenerator = new VratiPodatakExecuteTextSql(connectionstring);
			}
			return vratiPodatakExecuteTextWebServiceGenerator.VratiPodatakExecuteText(executeText);
		}

		/// <summary>
		/// Builds a DataSetErrorInfo for a stored procedure and its parameter grid through the
		/// configured server type, loading the shared configuration on first use. An unknown server
		/// type falls back to the null-object generator.
		/// </summary>
		public static DataSetErrorInfo KreirajDatasetErrorInfoPodaci(string StoredProcedure, object[,] vrednost, bool xPraznimDataSet, string imeBaze)
		{
			if (Sql.posConfiguration == null)
			{
				Sql.posConfiguration = new PosConfigurationManagerFactory().Create().Get();
			}
			IKreirajDatasetErrorInfoPodaciGenerator kreirajDatasetErrorInfoPodaciGenerator = new KreirajDatasetErrorNull();
			if (Sql.posConfiguration.Server.ServerType == "sql")
			{
				kreirajDatasetErrorInfoPodaciGenerator = new KreirajDatasetErrorInfoViaSqlConnectionString(Sql.posConfiguration);
			}
			if (Sql.posConfiguration.Server.ServerType == "webservice")
			{
				kreirajDatasetErrorInfoPodaciGenerator = new KreirajDatasetErrorInfoViaService(Sql.posConfiguration);
			}
			return kreirajDatasetErrorInfoPodaciGenerator.KreirajDatasetErrorInfoPodaci(StoredProcedure, vrednost, xPraznimDataSet, imeBaze);
		}
	}
}
