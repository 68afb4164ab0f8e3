/*
 * Implements the server side of the POS by sending each operation to a back office through
 * WsProxy.CallWebService, using the endpoint and method names from one shared configuration
 * object. Reads name a stored procedure in the hubie_pos database and pass name/value parameter
 * pairs. Writes fill generic tables from EpAgentHelperUtil.SqlDataTableGenerator and send them to
 * sp_SignalUniverzalnaProcedura in HubiePos_Razmena, where an @Task number chooses the operation.
 * Every reply is a byte array that WsProxyHelper.Decompress_DataSet turns into a DataSet, a status
 * code and two error texts. Most methods return null on success and an Errors value otherwise,
 * writing results into objects the caller supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Albeno.Displays.Ocd.Client;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using System.Data.SqlClient;
using Albeno.Pos.SCO;
using Albeno.Pos.Formats;
using System.Linq;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// No method here assigns a field after construction; each call builds its own parameters,
    /// proxy call and WsProxyHelper, so calls share only the fields below.
    /// </summary>
    class WebService : IServer
    {
        private readonly Host host;
        /// <summary>
        /// Returned as is by the Ptr property.
        /// </summary>
        private readonly string ptr;
        private readonly string point;
        /// <summary>
        /// Ticket count given to the constructor and returned unchanged by the Tickets property.
        /// </summary>
        private readonly uint tickets;

        /// <summary>
        /// Built once from the EpSignal IP. Its service, serviceName and serviceSelectMethod are
        /// passed to every WsProxy call, and Drop uses its serviceNonQueryMethod, so every request
        /// follows the endpoint held here.
        /// </summary>
        private PrenosPodatakaEpSignalConfiguration PrenosPodatakaEpSignalConfiguration;
        /// <summary>
        /// Used only by Adapters to report device adapters; it is created over the same
        /// configuration object as the proxy calls.
        /// </summary>
        private IBackOfficeCommunicationAdapter communicationadapter;
        /// <summary>
        /// Turns a DataSet of document items into BackCollection entries, and into payment entries
        /// for the overloads that take a payment list. The Back methods and GetDocumentRefund call
        /// it only after a zero status and at least one row in the first table.
        /// </summary>
        private IBackOfficeDataAdapter backOfficeDataAdapter = new BackOfficeDataAdapter();

        /// <summary>
        /// The configuration is built before the communication adapter because the adapter is
        /// created from that configuration object.
        /// </summary>
        public WebService(Host host, string epSignalIP, uint tickets)
        {
            this.host = host;
            this.PrenosPodatakaEpSignalConfiguration = new PrenosPodatakaEpSignalConfiguration(epSignalIP);

            this.communicationadapter = new EpSignalCommunicationAdapter(this.PrenosPodatakaEpSignalConfiguration);
            this.tickets = tickets;
        }

        /// <summary>
        /// Sends each adapter description to the back office together with the fixed value 1, the
        /// machine name, and the OS platform and version. A null or empty collection returns at
        /// once without touching the communication adapter.
        /// </summary>
        public void Adapters(AdapterCollection adapters)
        {
            if (adapters != null && adapters.Count > 0)
            {
                // The try wraps the whole loop. The first adapter that fails stops the remaining
                // ones, and the exception is discarded, so the caller gets no signal of success or
                // failure.
                try
                {
                    foreach (var info in adapters)
                    {
                        this.communicationadapter.Adapters(1, System.Environment.MachineName, System.Environment.OSVersion.Platform.ToString(),System.Environment.OSVersion.Version.ToString(), info);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Loads the items of receipt number receipt at cash point point into backs through
        /// sp_posGetStavkeRacuna. It returns null when the items were added and an Errors carrying
        /// the service status when that status is non-zero. It returns 126 when the status is zero
        /// but the first table is empty, and the exception text when anything throws.
        /// </summary>
        public Errors Back(BackCollection backs, int point, long receipt, int model, int unit, int lang)
        {
            Errors error = new Errors(0);
            try
            {
                string storedprocedure = "sp_posGetStavkeRacuna";
                string database = "hubie_pos";
                // Each inner array is a name/value pair for one stored-procedure parameter. model
                // goes into @DaliKaucije, and @lokalniUpit is always false for this remote call.
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_preduzeca", unit},
                    new object[] {"@jezik_id", lang},
                    new object[] {"@brojKase", point},
                    new object[] {"@brojRacuna", receipt},
                    new object[] {"@DaliKaucije", model},
                    new object[] {"@lokalniUpit", false}
                };
                // The select method is used because rows are expected back; the raw reply object
                // is decoded below.
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                // Starts at -1 so that, if Decompress_DataSet leaves it untouched, the status
                // check below sees a non-zero value and does not report success.
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                // The reply is cast to byte[], so any other reply type throws
                // InvalidCastException, which the catch turns into an error message. error2 and
                // errorDB are filled, but only the status code decides the outcome in this method.
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2,ref errorDB ,ref ptr);

                // The service status becomes the returned code, so a non-zero status reaches the
                // caller unchanged. For example, status 3 returns an Errors whose Ptr is 3.
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    if (r.Tables.Count > 0 && r.Tables[0].Rows.Count > 0)
                    {
                        backOfficeDataAdapter.Back(r, backs);
                        // As in the other Errors-returning methods here, null means success, so
                        // callers test for null rather than for Ptr 0.
                        return null;
                    }
                    else
                    {
                        error.Ptr = 126;
                    }
                }
            }
            catch (Exception exception)
            {
                // Only the message is set. Ptr keeps the value it already had, which is the status
                // copied above, or the construction value if the throw came before decoding.
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Document variant of Back. It loads the items and payments of back-office document
        /// documentId through sp_VratiStavkeDokumentaZaImportPOS, for cash point point and sector.
        /// Results follow the receipt overload: null, the service status, 126 for no rows, or the
        /// exception message.
        /// </summary>
        public Errors Back(BackCollection backs, IList<PaymentInfo> payments, int point, long documentId, int unit, int lang, int sector, DateTime maxDupd)
        {
            Errors error = new Errors(0);
            try
            {
                string storedprocedure = "sp_VratiStavkeDokumentaZaImportPOS";
                string database = "hubie_pos";
                // @Kor_Id is sent as the constant 1, not the signed-in user, and maxDupd is
                // forwarded unchanged as @MAX_DUPD.
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_Preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Kor_Id", 1},
                    new object[] {"@Fk_Dokument", documentId},
                    new object[] {"@MAX_DUPD", maxDupd},
                    new object[] {"@brojKase", point},
                    new object[] {"@Fk_OrgJed", sector}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2,ref errorDB,  ref ptr);

                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    if (r.Tables.Count > 0 && r.Tables[0].Rows.Count > 0)
                    {
                        // This adapter overload also receives payments, so the payment list is
                        // filled from the same DataSet as the items.
                        backOfficeDataAdapter.Back(r, backs, payments);
                        return null;
                    }
                    else
                    {
                        error.Ptr = 126;
                    }
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Checks a document before import by running sp_ProveraDokumentaZaImportPOS. Only the
        /// status matters and the returned tables are never read. It returns null for status 0,
        /// otherwise an Errors with the status or the exception message.
        /// </summary>
        public Errors BackCheck(long documentId,int unit,int lang, DateTime maxDupd)
        {
            Errors error = new Errors(0);
            try
            {
                string storedprocedure = "sp_ProveraDokumentaZaImportPOS";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_Preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Kor_Id", 1},
                    new object[] {"@Fk_Dokument", documentId},
                    new object[] {"@MAX_DUPD", maxDupd }
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2,ref errorDB,  ref ptr);

                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Completes a document import with sp_ObradaDokumentaImportPOS. It links the document to
        /// the receipt identified by backsGuid and sends the real user and cash point. Like
        /// BackCheck, it inspects only the status.
        /// </summary>
        public Errors BackFinish(long documentId, int unit, int lang, int user, int pointId, System.Guid backsGuid)
        {
            Errors error = new Errors(0);
            try
            {
                string storedprocedure = "sp_ObradaDokumentaImportPOS";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_Preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Kor_Id", user},
                    new object[] {"@Broj_Kase", pointId},
                    new object[] {"@Fk_Dokument", documentId},
                    new object[] {"@Pk_Guid_Racuna", backsGuid}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2,ref errorDB,  ref ptr);

                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Sends one document header and its items as two generic tables to
        /// sp_SignalUniverzalnaProcedura, with task InsertZaglavljeDokumentRazduzenjeAmbasade. It
        /// returns null when the reply has status 0 and no error texts. If anything fails after the
        /// call it returns an Errors with Ptr 149. If building or sending the request fails, it
        /// returns an Errors holding the exception message.
        /// </summary>
        public Errors Basket(DocumentReceiptHeader header, IList<DocumentReceiptItem> items, string comment, int fkPartner, int user, int unit, int lang, Albeno.Pos.Devices.ThermalPrinter.GenerateFiscalizationParameter generateFiscalizationParameter)
        {
            // This logging step runs before the try. With debug logging on, a null header throws
            // straight to the caller.
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_InsertZaglavljeDokumentRazduzenjeAmbasade i stavke (sp_SignalUniverzalnaProcedura) @BrojRacuna = {0} @fk_Partner = {1}, @fk_Kasir = {2}",
                    header.BrojRacuna, fkPartner, user);
            }
            var error = new Errors(0);
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";

                // SqlDataTableGenerator yields a table with generic typed columns such as
                // t1_int_0, t1_bigint_0, t1_nvarchar0 and t1_numeric0. The column each value lands
                // in is what the task on the other side receives, so moving a value to another
                // column changes the request.
                var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                var rowZaglavlje = maintableZaglavlje.NewRow();

                rowZaglavlje["t1_int_0"] = unit;
                rowZaglavlje["t1_int_1"] = lang;
                rowZaglavlje["t1_bigint_0"] = header.BrojRacuna;
                rowZaglavlje["t1_nvarchar0"] = header.Pk_Guid;
                rowZaglavlje["t1_int_2"] = header.Fk_Orgjed;
                rowZaglavlje["t1_int_3"] = header.BrojKase;
                rowZaglavlje["t1_nvarchar1"] = comment;
                rowZaglavlje["t1_int_4"] = fkPartner;

                // Fiscal receipt fields are written only when a fiscal model exists. Without one,
                // t1_nvarchar2 and t1_int_5 stay unset in the header row.
                var fiscalModel = generateFiscalizationParameter.GenerateReceiptateReceipt;
                if (fiscalModel != null)
                {
                    // GetFiscalReceipt(false) supplies the receipt number first. Generate(false)
                    // is called, and both columns written, only when that number is above zero.
                    var receiptId = fiscalModel.GetFiscalReceipt(false);
                    if (receiptId > 0)
                    {
                        rowZaglavlje["t1_nvarchar2"] = fiscalModel.Generate(false);
                        rowZaglavlje["t1_int_5"] = receiptId;
                    }
                }

                maintableZaglavlje.Rows.Add(rowZaglavlje);
                var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                int count = 0;
                // Each item becomes one row with the unit, article, quantity, prices and tax
                // values. t1_bigint_0 is always sent as 0.
                foreach (var item in items)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Priprema parametara za stavke: @fk_Artikal = {0}, @Kolicina = {1}, @CenaBezPopusta = {2}, @Prodajnacena = {3}, @Fk_poreskastopa = {4}, @Fk_artikalEan = {5}, @PrPorez = {6}",
                                                             item.Fk_artikal, item.Kolicina, item.CenaBezPopusta, item.Prodajnacena, item.Fk_poreskastopa, item.Fk_artikalEan, item.PrPorez);
                    }
                    // count is the item's 1-based position, used below to flag the last item.
                    count++;
                    var rowStavke = tableStavke.NewRow();
                    rowStavke["t1_int_0"] = unit;
                    rowStavke["t1_bigint_0"] = 0;
                    rowStavke["t1_int_1"] = item.Fk_artikal;
                    rowStavke["t1_numeric0"] = item.Kolicina;
                    rowStavke["t1_numeric1"] = item.Prodajnacena;
                    rowStavke["t1_int_2"] = item.Fk_poreskastopa;
                    rowStavke["t1_int_3"] = item.SifraPS;
                    rowStavke["t1_numeric2"] = item.PrPorez;
                    rowStavke["t1_numeric3"] = item.PrPorStopa;
                    rowStavke["t1_numeric4"] = item.CenaBezPopusta;
                    rowStavke["t1_int_4"] = item.Fk_artikalEan;
                    // Stores a boolean that is true only for the last item: with three items the
                    // rows get false, false, true. An empty item list still sends the header, with
                    // an empty item table.
                    rowStavke["t1_int_5"] = count == items.Count;
                    tableStavke.Rows.Add(rowStavke);
                }
                // Order matters: the header table is sent as @Tabela0 and the items as @Tabela1,
                // both declared as dbo.tabela_Replika1.
                var tables = new DataTable[] { maintableZaglavlje, tableStavke };
                // The integer of the enum member goes in as @Task and tells the universal
                // procedure which operation to run.
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.InsertZaglavljeDokumentRazduzenjeAmbasade } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };

                // The task pair takes the slot that reads use for procedure parameters, and the
                // tables with their declared types follow it.
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                // This inner try turns every kind of non-success into an exception so all three
                // share one handler. They are checked in this order: a non-zero status (thrown
                // with the text at Strings.List[152]), then a non-empty error2, then a non-empty
                // errorDB.
                try
                {
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");

                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");

                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");

                        throw new Exception(errorDB);
                    }
                    return null;
                }
                catch (Exception e)
                {
                    // The caught message goes only to the log. The returned Errors carries code
                    // 149 and no text from this failure.
                    error.Ptr = 149;
                    Logger.Log.Warn("DokumentRazduzenjeAmbasade creation failed." + e.Message);
                }

                // Keeps Ptr between 1 and Strings.List.Length - 1 so it can index the UI string
                // list; anything outside that range falls back to 149.
                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }

                Logger.Log.Warn("Rolling back sp_InsertZaglavljeDokumentRazduzenjeAmbasade/Stavke via EpSignalAgent");
            }
            catch (Exception exception)
            {
                // Covers failures before the reply is decoded, such as table building, a null
                // fiscalization parameter or the web call itself. In that case Ptr keeps its
                // construction value, so callers must also look at Message.
                error.Message = exception.Message;
                Logger.Log.Warn("Exception sp_InsertZaglavljeDokumentRazduzenjeAmbasade/Stavke via EpSignalAgent:Error=" + exception.Message);
            }

            return error;
        }

        /// <summary>
        /// Creates a document with task Virman from a basket: one header row and one row per item,
        /// sent through the universal procedure. On success, the first cell of the reply goes into
        /// basket.DropServer and the method returns null. Any failure after the call yields Ptr
        /// 149.
        /// </summary>
        public Errors Basket(Basket basket, string documentTypeCode, int unit, int sector, int lang, int year, int user,System.Guid guidReceipt, string parameterDocHelper)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent @datum = {0} @fk_Partner = {1}, @fk_Kasir = {2}",
                    basket.Date, basket.Partner, user);
            }
            var error = new Errors(0);
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";


                var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                var rowZaglavlje = maintableZaglavlje.NewRow();

                rowZaglavlje["t1_int_0"] = unit;
                rowZaglavlje["t1_int_1"] = lang;
                rowZaglavlje["t1_int_2"] = year;
                rowZaglavlje["t1_datetime0"] = basket.Date;
                rowZaglavlje["t1_int_3"] = sector;
                rowZaglavlje["t1_int_4"] = basket.Partner;
                rowZaglavlje["t1_int_5"] = user;

                // The three optional header values are left unset when absent. A null document
                // type code, an empty Guid, or a null or empty helper string does not write its
                // column.
                if (documentTypeCode != null)
                {
                    rowZaglavlje["t1_nvarchar0"] = documentTypeCode;
                }
                if (guidReceipt != Guid.Empty)
                {
                    rowZaglavlje["t1_nvarchar1"] = guidReceipt.ToString();
                }

                if (!string.IsNullOrEmpty(parameterDocHelper))
                {
                    rowZaglavlje["t1_nvarchar2"] = parameterDocHelper;
                }

                maintableZaglavlje.Rows.Add(rowZaglavlje);

                var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                int count = 0;
                // Item rows repeat unit, year and sector. t1_bigint_0 and t1_int_0 are sent as 0,
                // and the article value w.Ptr goes into t1_int_4.
                foreach (var w in basket.Items)
                {
                    count++;
                    var row = tableStavke.NewRow();
                    row["t1_bigint_0"] = 0;
                    row["t1_int_0"] = 0;
                    row["t1_int_1"] = unit;
                    row["t1_int_2"] = year;
                    row["t1_int_3"] = sector;
                    row["t1_int_4"] = w.Ptr;
                    row["t1_numeric0"] = w.Count;
                    row["t1_numeric1"] = w.Price;
                    row["t1_numeric2"] = w.Off;
                    row["t1_numeric3"] =w.PriceOff;
                    row["t1_int_5"] = w.Tariff;
                    row["t1_int_6"] = w.Ean;
                    // Boolean last-item flag, true only when the running count equals
                    // basket.Items.Count.
                    row["t1_int_7"] = (count == basket.Items.Count);
                    tableStavke.Rows.Add(row);

                }
                var tables = new DataTable[] { maintableZaglavlje, tableStavke };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.Virman } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };
                
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                try
                {
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");

                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");

                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");

                        throw new Exception(errorDB);
                    }
                    // The new document number is the first row and column of the first table. An
                    // empty reply throws here and the catch below reports it as 149.
                    basket.DropServer = Converter.Convert2Long(r.Tables[0].Rows[0][0]);
                    return null;
                }
                catch(Exception e)
                {
                    error.Ptr = 149;
                    Logger.Log.Warn("VirmanZaglavlje creation failed."+e.Message);
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
 
                Logger.Log.Warn("Rolling back sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent");

            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
                Logger.Log.Warn("Exception sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent:Error=" + exception.Message);
            }

            return error;
        }

        /// <summary>
        /// Creates a document with task sp_posStampaProfakture from a basket, sending three tables:
        /// header, items and per-item discount log entries. On success, basket.DropServer receives
        /// the first cell of the reply. Any failure inside the inner block yields 149 with no
        /// message and no log entry.
        /// </summary>
        public Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, CartContext cartContext)
        {
            Errors error = new Errors(0);
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                var rowZaglavlje = maintableZaglavlje.NewRow();

                rowZaglavlje["t1_int_0"] = unit;
                rowZaglavlje["t1_int_1"] = lang;
                rowZaglavlje["t1_int_2"] = year;
                rowZaglavlje["t1_datetime0"] = basket.Date;
                rowZaglavlje["t1_int_3"] = sector;
                rowZaglavlje["t1_int_4"] = basket.Partner;
                rowZaglavlje["t1_int_5"] = user;

                if (comment != null)
                {
                    rowZaglavlje["t1_nvarchar0"] = comment;
                }
                // A source document id is sent only when a source exists and its id is positive.
                // cartContext itself must not be null, or the outer catch returns the exception
                // message.
                if (cartContext.Source != null && cartContext.Source.DocumentId > 0)
                {
                    rowZaglavlje["t1_bigint_0"] = cartContext.Source.DocumentId;
                }
                
                maintableZaglavlje.Rows.Add(rowZaglavlje);

                var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                // Discount rows go into a third table and are linked to their item both by the
                // article value w.Ptr and by the item's 1-based position.
                var tableStavkeDiscount = EpAgentHelperUtil.SqlDataTableGenerator();
                int count = 0;
                foreach (var w in basket.Items)
                {
                    count++;
                    var row = tableStavke.NewRow();
                    row["t1_bigint_0"] = 0;
                    row["t1_int_0"] = 0;
                    row["t1_int_1"] = unit;
                    row["t1_int_2"] = year;
                    row["t1_int_3"] = sector;
                    row["t1_int_4"] = w.Ptr;
                    row["t1_numeric0"] = w.Count;
                    row["t1_numeric1"] = w.Price;
                    row["t1_numeric2"] = w.Off;
                    row["t1_numeric3"] = w.PriceOff;
                    row["t1_int_5"] = w.Tariff;
                    row["t1_int_6"] = w.Ean;
                    // Unlike the Virman creator, this column carries the item position, not a
                    // last-item flag: items 1, 2 and 3 send 1, 2 and 3.
                    row["t1_int_7"] = count;
                    tableStavke.Rows.Add(row);

                    // An item with a null or empty discount log adds no discount rows; each entry
                    // of a non-empty log adds one row.
                    if (w.BasketItemDiscountLog != null && w.BasketItemDiscountLog.Count > 0)
                    {
                        foreach (var item in w.BasketItemDiscountLog)
                        {
                            var row2 = tableStavkeDiscount.NewRow();
                            row2["t1_bigint_0"] = 0;
                            row2["t1_bigint_1"] =  0;
                            row2["t1_int_0"] = w.Ptr;
                            row2["t1_int_1"] = 1;
                            row2["t1_bigint_2"] = item.Fk_Akcija;
                            row2["t1_int_2"] = item.TipAkcije;
                            row2["t1_numeric0"] = item.Kolicina_Izlaz;
                            row2["t1_numeric1"] = item.CenaCenovnik;
                            row2["t1_numeric2"] = item.IznosPopusta;
                            row2["t1_numeric3"] = item.ProcenatPopusta;
                            row2["t1_numeric4"] = item.AkcijskaCena;
                            // Same position as the owning item row. The two discount entries of
                            // the second item both send 2 here, matching t1_int_7 = 2 in the item
                            // table.
                            row2["t1_int_3"] = count;
                            tableStavkeDiscount.Rows.Add(row2);
                        }
                    }
                }
                try
                {
                    // The tables go out as @Tabela0, @Tabela1 and @Tabela2 in this order, so the
                    // discount table stays third even when it has no rows.
                    var tables = new DataTable[] { maintableZaglavlje, tableStavke, tableStavkeDiscount };
                    var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posStampaProfakture } };
                    var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" },new object[] { "@Tabela2", "dbo.tabela_Replika1" } };
 
                    object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                        tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                    int ptr = -1;
                    string error2 = string.Empty;
                    string errorDB = string.Empty;

                    WsProxyHelper s = new WsProxyHelper();
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");

                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");

                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");

                        throw new Exception(errorDB);
                    }
                    basket.DropServer = Converter.Convert2Long(r.Tables[0].Rows[0][0]);
                    return null;
                }
                catch
                {
                    // The bare catch discards the exception, so neither the caller nor the log
                    // learns what failed.
                    error.Ptr = 149;
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Proforma header variant with task sp_posProfakturaZaglavlje. The partner comes from the
        /// partner argument instead of basket.Partner, and a loyalty card id is added when the
        /// basket has one. Items carry two null columns and their position in t1_int_9, and
        /// discount rows link to them by that same position.
        /// </summary>
        public Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, int partner, string storedprocedureHeader, string storedprocedureDetails)
        {
            Errors error = new Errors(0);
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                var rowZaglavlje = maintableZaglavlje.NewRow();

                rowZaglavlje["t1_int_0"] = unit;
                rowZaglavlje["t1_int_1"] = lang;
                rowZaglavlje["t1_int_2"] = year;
                rowZaglavlje["t1_datetime0"] = basket.Date;
                rowZaglavlje["t1_int_3"] = sector;
                rowZaglavlje["t1_int_4"] = partner;
                rowZaglavlje["t1_int_5"] = user;

                if (comment != null)
                {
                    rowZaglavlje["t1_nvarchar0"] = comment;
                }
                // The card id is written only when the basket holds a loyalty card with a
                // non-empty id.
                if (basket.LoyaltyCardOnBasket != null && !string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))
                {
                    rowZaglavlje["t1_nvarchar1"] = basket.LoyaltyCardOnBasket.CardId;
                }

                maintableZaglavlje.Rows.Add(rowZaglavlje);

                var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                var tableStavkeDiscount = EpAgentHelperUtil.SqlDataTableGenerator();
                int count = 0;
                foreach (var w in basket.Items)
                {
                    count++;
                    var row = tableStavke.NewRow();
                    row["t1_bigint_0"] = 0;
                    row["t1_int_0"] = 0;
                    row["t1_int_1"] = unit;
                    row["t1_int_2"] = year;
                    row["t1_int_3"] = sector;
                    row["t1_int_4"] = w.Ptr;
                    row["t1_numeric0"] = w.Count;
                    row["t1_numeric1"] = w.Price;
                    row["t1_numeric2"] = w.Off;
                    row["t1_numeric3"] = w.PriceOff;
                    row["t1_int_5"] = w.Tariff;
                    row["t1_int_6"] = w.Ean;
                    // These two columns are explicitly database null. The position moves to
                    // t1_int_9, and the discount rows' t1_int_3 = count still matches it.
                    row["t1_int_7"] = DBNull.Value;
                    row["t1_int_8"] = DBNull.Value;
                    row["t1_int_9"] = count;
                    tableStavke.Rows.Add(row);

                    if (w.BasketItemDiscountLog != null && w.BasketItemDiscountLog.Count > 0)
                    {
                        foreach (var item in w.BasketItemDiscountLog)
                        {
                            var row2 = tableStavkeDiscount.NewRow();
                            row2["t1_bigint_0"] = 0;
                            row2["t1_bigint_1"] = 0;
                            row2["t1_int_0"] = w.Ptr;
                            row2["t1_int_1"] = 1;
                            row2["t1_bigint_2"] = item.Fk_Akcija;
                            row2["t1_int_2"] = item.TipAkcije;
                            row2["t1_numeric0"] = item.Kolicina_Izlaz;
                            row2["t1_numeric1"] = item.CenaCenovnik;
                            row2["t1_numeric2"] = item.IznosPopusta;
                            row2["t1_numeric3"] = item.ProcenatPopusta;
                            row2["t1_numeric4"] = item.AkcijskaCena;
                            row2["t1_int_3"] = count;
                            tableStavkeDiscount.Rows.Add(row2);
                        }
                    }

                }
                try
                {
                    var tables = new DataTable[] { maintableZaglavlje, tableStavke, tableStavkeDiscount };
                    var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posProfakturaZaglavlje } };
                    var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" }, new object[] { "@Tabela2", "dbo.tabela_Replika1" } };

                    object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                    int ptr = -1;
                    string error2 = string.Empty;
                    string errorDB = string.Empty;

                    WsProxyHelper s = new WsProxyHelper();
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }
                    basket.DropServer = Converter.Convert2Long(r.Tables[0].Rows[0][0]);
                    return null;
                }
                catch
                {
                    error.Ptr = 149;
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        #region Refund

        /// <summary>
        /// Lists the sectors available for refunds from sector, via sp_PosGetDostupneOrgJed.
        /// results is cleared and refilled only on status 0. A non-zero status returns the Errors
        /// with Ptr set to that status, and any exception returns a new 149.
        /// </summary>
        public Errors GetAvailableSectorRefund(Search.ResultCollection results, int unit, int sector, int lang)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_PosGetDostupneOrgJed";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Fk_OrgJed_Kase", sector}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();

                    // Columns 0 and 1 are parsed as integers and column 3 as a boolean whose true
                    // value shows as "*" in the fourth field. An unparsable value throws and ends
                    // in 149, leaving results partly filled.
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        results.Add(new Search.Result(int.Parse(row[0].ToString()), int.Parse(row[1].ToString()), row[2].ToString(), bool.Parse(row[3].ToString()) ? "*" : ""));
                    }

                    // An empty reply under status 0 gives 70 rather than null, so callers see an
                    // empty list as an error.
                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch
            {
                error = new Errors(149);
            }
            return error;
        }

        /// <summary>
        /// Lists refund instruction documents for sector via
        /// sp_PosGetDokumentaInstrukcijePovracaja. It builds one search result per row with a
        /// two-line description, an amount and extra values for the caller.
        /// </summary>
        public Errors GetAvailableDocumentsRefund(Search.ResultCollection results, int unit, int sector, int lang)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_PosGetDokumentaInstrukcijePovracaja";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Fk_OrgJed", sector}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                // The returned message starts with the text at Strings.List[149], and each
                // non-empty error text is appended to it followed by a new line.
                string message = UI.Strings.List[149];
                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (!String.IsNullOrEmpty(error2)) message += error2 + Environment.NewLine;
                if (!String.IsNullOrEmpty(errorDB)) message += errorDB + Environment.NewLine;
                error = new Errors(message);

                if (error.Ptr == 0)
                {
                    results.Clear();

                    // Column 9 becomes the amount text in N2 with Digits.LocalFull. The extra
                    // array passes column 0, columns 6 and 7 as text, the parsed date, column 5,
                    // then columns 11 and 12, in that order.
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        // The description layout is {0}{5}[{1} - {2}]{4} {3}: column 3, five
                        // spaces, [column 5 - column 7], a new line, one space, then column 8 as
                        // dd.MM.yyyy. For example, "R1", "A" and "B" give "R1     [A - B]" on the
                        // first line and the date on the second.
                        results.Add(new Search.Result(int.Parse(row[1].ToString()), int.Parse(row[2].ToString()),
                            string.Format("{0}{5}[{1} - {2}]{4} {3}", row[3].ToString(), row[5].ToString(), row[7].ToString(), Converter.Convert2DatumShort(row[8]).ToString("dd.MM.yyyy"), Environment.NewLine, new string(' ', 5)),
                            Converter.Convert2Decimal(row[9]).ToString("N2", Digits.LocalFull),
                            new object[]
                                {
                                    row[0],
                                    row[6].ToString(),
                                    row[7].ToString(),
                                    Converter.Convert2DatumShort(row[8]),
                                    row[5].ToString(),
                                    row[11].ToString(),row[12].ToString(),
                                }));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch(Exception e)
            {
                // An exception replaces everything with its own message, dropping the Strings.List
                // text built above.
                error = new Errors(e.Message);
            }
            return error;
        }

        public Errors GetDocumentRefund(BackCollection backs, IList<PaymentInfo> payments, int unit, int lang, long documentId)
        {
            var error = new Errors(149);

            try
            {
                string storedprocedure = "sp_PosGetInstrukcijePovracaja";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Fk_Dokument", documentId},
                    new object[] {"@DaliProveraRaspolozivosti", 1}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                string message = UI.Strings.List[149];
                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (!String.IsNullOrEmpty(error2)) message += error2 + Environment.NewLine;
                if (!String.IsNullOrEmpty(errorDB)) message += errorDB + Environment.NewLine;
                error = new Errors(message);

                if (error.Ptr == 0)
                {
                    if (r.Tables.Count > 0 && r.Tables[0].Rows.Count > 0)
                    {
                        backOfficeDataAdapter.Back(r, backs, payments);
                        return null;
                    }
                    else
                    {
                        error.Ptr = 126;
                    }
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Marks refund instruction documentId as carried out via
        /// sp_PosRealizacijaInstrukcijePovracaja, linking the refund receipt guid when one is
        /// given.
        /// </summary>
        public Errors SetDocumentRefundFinish(long documentId, int unit, int lang, Guid backsGuid)
        {
            var error = new Errors(0);
            try
            {
                string storedprocedure = "sp_PosRealizacijaInstrukcijePovracaja";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_Preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Fk_Dokument", documentId},
                    new object[] {"@Pk_GuidRacunaPovracaja", backsGuid == Guid.Empty ? DBNull.Value : (object) backsGuid }
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                string message = UI.Strings.List[149];
                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (!String.IsNullOrEmpty(error2)) message += error2 + Environment.NewLine;
                if (!String.IsNullOrEmpty(errorDB)) message += errorDB + Environment.NewLine;
                error = new Errors(message);

                if (error.Ptr == 0)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        #endregion

        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, int partner, bool includeAll)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_posProfakturaPartner";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},                
                    new object[] {"@fk_OrgJed", sector},
                    new object[] {"@fk_Partner", partner},
                    new object[] { "@SveNerealizovane", includeAll }
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();

                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        // A null column 3 gives a null amount text. Otherwise it is parsed as
                        // decimal under the current culture and shown with N2, so 1234.5 appears
                        // with two decimals and group separators from Digits.LocalFull. The
                        // datumValute column travels in the extra array.
                        results.Add(new Search.Result(int.Parse(row[0].ToString()), int.Parse(row[1].ToString()), row[2].ToString(), row.IsNull(3) ? null : decimal.Parse(row[3].ToString()).ToString("N2", Digits.LocalFull), new object[] { row["datumValute"] }));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch
            {
                error = new Errors(149);
            }
            return error;
        }

        /// <summary>
        /// Finds a proforma by number via sp_posProfakturaBroj. The first table gives the result
        /// rows, and an optional second table gives the partner. That PartnerInfo is attached to
        /// every row, or null is attached when the second table is absent or empty.
        /// </summary>
        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_posProfakturaBroj";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},
                    new object[] {"@fk_OrgJed", sector},
                    new object[] {"@BrojDokumenta", documentno}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();

                    PartnerInfo pi = null;
                    bool oslobodjenPDV = false;
                    if (r.Tables.Count > 1 && r.Tables[1].Rows.Count > 0)
                    {
                        string adresa;
                        string ptt;
                        string mesto;
                        int pib;
                        string naziv;
                        // Each partner column is read in its own try, so an absent column or bad
                        // value falls back to a default instead of failing the lookup. The
                        // defaults are empty text for address, post code and place, and 0 for P1.
                        try
                        {
                            adresa = r.Tables[1].Rows[0]["Adresa"].ToString();
                        }
                        catch
                        {
                            adresa = string.Empty;
                        }
                        try
                        {
                            ptt = r.Tables[1].Rows[0]["Ptt_Broj"].ToString();
                        }
                        catch
                        {
                            ptt = string.Empty;
                        }
                        try
                        {
                            mesto = r.Tables[1].Rows[0]["Mesto"].ToString();
                        }
                        catch
                        {
                            mesto = string.Empty;
                        }
                        try
                        {
                            pib = int.Parse(r.Tables[1].Rows[0]["P1"].ToString());
                        }
                        catch
                        {
                            pib = 0;
                        }
                        // Naziv has no fallback: if the column is absent, this line throws and the
                        // outer catch returns 149.
                        naziv = r.Tables[1].Rows[0]["Naziv"].ToString();

                        try
                        {
                            // The direct cast needs a boolean column value. DBNull or any other
                            // type throws, and the flag stays false.
                            oslobodjenPDV = (bool)(r.Tables[1].Rows[0]["OslobodjenPDV"]);
                        }
                        catch
                        {
                            oslobodjenPDV = false;
                        }
                        pi = new PartnerInfo(naziv, adresa, ptt, mesto, pib, string.Empty, oslobodjenPDV);

                        DateTime datumValute;
                        // A due date that cannot be read or converted becomes the current time.
                        try
                        {
                            datumValute = Converter.Convert2Datum(r.Tables[1].Rows[0]["datumValute"].ToString());
                        }
                        catch
                        {
                            datumValute = DateTime.Now;
                        }
                        pi.DateDue = datumValute;
                    }
                    // Column 3 is nullable as in the partner list. The extra array holds column 4
                    // as text and column 5 parsed as int, and every row receives the same pi
                    // object.
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        results.Add(new Search.Result(int.Parse(row[0].ToString()), int.Parse(row[1].ToString()), row[2].ToString(),
                            (row.IsNull(3) ? null : decimal.Parse(row[3].ToString()).ToString("N2", Digits.LocalFull)),
                            new object[] { row[4].ToString(), int.Parse(row[5].ToString())},
                        pi));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch
            {
                error = new Errors(149);
            }
            return error;
        }


        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno, string documentType)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_posImportDokumentBroj";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[]{"@sifra_Preduzeca", unit},
                    new object[]{"@jezik_id", lang},
                    new object[]{"@fk_OrgJed", sector},
                    new object[]{"@BrojDokumenta", documentno},
                    new object[]{"@SifraAlfaDok", documentType}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();
                    PartnerInfo pi = null;
                    if (r.Tables.Count > 1 && r.Tables[1].Rows.Count > 0)
                    {
                        string adresa;
                        string ptt;
                        string mesto;
                        int pib;
                        string naziv;
                        try
                        {
                            adresa = r.Tables[1].Rows[0]["Adresa"].ToString();
                        }
                        catch
                        {
                            adresa = string.Empty;
                        }
                        try
                        {
                            ptt = r.Tables[1].Rows[0]["Ptt_Broj"].ToString();
                        }
                        catch
                        {
                            ptt = string.Empty;
                        }
                        try
                        {
                            mesto = r.Tables[1].Rows[0]["Mesto"].ToString();
                        }
                        catch
                        {
                            mesto = string.Empty;
                        }
                        try
                        {
                            pib = int.Parse(r.Tables[1].Rows[0]["P1"].ToString());
                        }
                        catch
                        {
                            pib = 0;
                        }
                        naziv = r.Tables[1].Rows[0]["Naziv"].ToString();
                        pi = new PartnerInfo(naziv, adresa, ptt, mesto, pib, string.Empty, false);

                        DateTime datumValute;
                        try
                        {
                            datumValute = Converter.Convert2Datum(r.Tables[1].Rows[0]["datumValute"].ToString());
                        }
                        catch
                        {
                            datumValute = DateTime.Now;
                        }
                        pi.DateDue = datumValute;
                    }
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        results.Add(new Search.Result(int.Parse(row[0].ToString()), int.Parse(row[1].ToString()), row[2].ToString(), (row.IsNull(3) ? null : decimal.Parse(row[3].ToString()).ToString("N2", Digits.LocalFull)), new object[] { row[4].ToString(), int.Parse(row[5].ToString()) }, pi));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch
            {
                error = new Errors(149);
            }
            return error;
        }

        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string comment, long documentno)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_posGlobalProfakturaFizLice";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},
                    new object[] {"@fk_OrgJed", sector},
                    new object[] {"@BrojProfakture", documentno},
                    new object[] {"@ImePrezimeJMBG", comment}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();
                    DateTime datumValute = DateTime.Now;
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        // A date that Convert.ToDateTime cannot parse becomes the current time.
                        // The value is set again on each row, so one bad row does not carry over
                        // to the next.
                        try
                        {
                            datumValute = Convert.ToDateTime(row[2].ToString());
                        }
                        catch
                        {
                            datumValute = DateTime.Now;
                        }
                        // Uses the current culture's short-date pattern, unlike the fixed
                        // dd.MM.yyyy used elsewhere in this class.
                        results.Add(new Search.Result(int.Parse(row[0].ToString()), int.Parse(row[1].ToString()), row[4].ToString(), datumValute.ToShortDateString()));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch
            {
                error = new Errors(149);
            }
            return error;
        }

        public Errors GetPosTransactionTidLog(PosTransactionPrintLogParameters logParameters, List<string> tidList)
        {
            var errorResult = new Errors(149);

            try
            {
                string storedprocedure = "sp_GetPosTrTerminalTransakcijaLog";
                string database = "hubie_pos";
                // The date is sent as text in the yyyy-MM-ddTHH:mm:ss pattern rather than as a
                // DateTime value.
                object[][] parameters = new object[][]
                {
                    new object[] {"@TID", string.Empty},
                    new object[] {"@Datum", logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss")},
                    new object[] {"@CardType", string.Empty},
                    new object[] {"@Amount", 0 },
                    new object[] {"@model", 1 },
                    new object[] {"@Fk_Orgjed", logParameters.SectorId}
                };

                object o = WsProxy.CallWebService(
                    this.PrenosPodatakaEpSignalConfiguration.service,
                    this.PrenosPodatakaEpSignalConfiguration.serviceName,
                    this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod,
                    database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                errorResult.Ptr = ptr;

                if (errorResult.Ptr == 0)
                {
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        // Rows with an empty TID are skipped. Repeated ids are added again, so
                        // tidList can hold duplicates.
                        if (!string.IsNullOrEmpty(row["TID"].ToString()))
                        { 
                            tidList.Add(row["TID"].ToString());
                        }
                    }
                    // tidList is not cleared first, so this emptiness check also counts entries
                    // the caller already had.
                    if (tidList.Count == 0)
                    {
                        return new Errors("Ne postoje zabeleženi TID u logovima za izabrani period.");
                    }

                    return null;
                }
                else
                {
                    // A non-zero status is not passed through; the caller always gets 75 for it,
                    // and the log records the failure.
                    errorResult = new Errors(75);
                    Logger.Log.Error(string.Format(
                         "sp_GetPosTrTerminalTransakcijaLog(TID) return value not zero {0}, error: {1}", errorResult.Ptr, errorResult));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("EpSignal WebService.sp_GetPosTrTerminalTransakcijaLog(TID) Exception.Error: ", e);

                errorResult = new Errors(149);
            }

            return errorResult;
        }

        /// <summary>
        /// Reads full card transactions from the same log procedure for one terminal, date, card
        /// type, amount and sector. Each row becomes an AuthorizationReponse appended to reponses.
        /// </summary>
        public Errors GetPosTransactionLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {
            var errorResult = new Errors(149);
            try
            {
                string storedprocedure = "sp_GetPosTrTerminalTransakcijaLog";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@TID", logParameters.TID },
                    new object[] {"@Datum", logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss")},
                    new object[] {"@CardType", logParameters.CardType},
                    new object[] {"@Amount", logParameters.Amount},
                    new object[] {"@Fk_Orgjed", logParameters.SectorId}
                };
                object o = WsProxy.CallWebService(
                    this.PrenosPodatakaEpSignalConfiguration.service,
                    this.PrenosPodatakaEpSignalConfiguration.serviceName,
                    this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod,
                    database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                errorResult.Ptr = ptr;

                if (errorResult.Ptr == 0)
                {
                    AuthorizationReponse reponse = null;

                    // Columns map mostly by name. TransactionNameHeader feeds TransactionName and
                    // TransactionId feeds EftTransactionType, while CardReaderInfo, PinEntryStatus
                    // and TherminalId get fixed values.
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        reponse = new AuthorizationReponse();
                        reponse.AuthorizationCode = row["AuthorizationCode"].ToString();
                        reponse.TransactionNumber = row["TransactionNumber"].ToString();
                        reponse.CardType = row["CardType"].ToString();
                        reponse.CardNumber = row["CardNumber"].ToString();
                        reponse.TransactionIdentifier = row["TransactionIdentifier"].ToString();
                        reponse.TID = row["TID"].ToString();
                        reponse.MerchantName = row["MerchantName"].ToString();
                        reponse.MerchantAddress = row["MerchantAddress"].ToString();
                        reponse.TransactionName = row["TransactionNameHeader"].ToString();
                        reponse.BatchNumber = row["BatchNumber"].ToString();
                        reponse.TransactionDate = row["TransactionDate"].ToString();
                        reponse.TransactionTime = row["TransactionTime"].ToString();
                        reponse.ExpirationDate = row["ExpirationDate"].ToString();
                        reponse.MidNumber = row["MidNumber"].ToString();
                        reponse.CompanyName = row["CompanyName"].ToString();
                        reponse.SignatureLine = row["SignatureLine"].ToString();
                        reponse.CurrencySymbol = row["CurrencySymbol"].ToString();
                        reponse.Aid = row["Aid"].ToString();
                        reponse.DisplayMessage = row["DisplayMessage"].ToString();
                        // Amounts pass through Converter.Convert2Decimal on the column text.
                        reponse.Amount1 = Converter.Convert2Decimal(row["Amount"].ToString());
                        reponse.Amount2 = Converter.Convert2Decimal(row["Amount2"].ToString());
                        reponse.Acquirer = row["Acquirer"].ToString();
                        // Casting an int to an enum does no range check, so a number the enum does
                        // not name is kept as an unnamed value.
                        reponse.ECRProtocolType = (ECRProtocolType) Converter.Convert2Int(row["ECRProtocolType"].ToString());
                        reponse.TransactionFlag = row["TransactionFlag"].ToString();
                        reponse.CardReaderInfo = "";
                        reponse.PinEntryStatus = false;
                        reponse.RemainingValue = Converter.Convert2Decimal(row["RemainingValue"].ToString());
                        reponse.Installments = Converter.Convert2Int(row["Installments"].ToString());
                        reponse.EftTransactionType = (EftTransactionType)Converter.Convert2Int(row["TransactionId"].ToString());
                        reponse.TherminalId = string.Empty;

                        reponses.Add(reponse);
                    }

                    // As in the TID log, the count includes any entries that were in reponses
                    // before the call.
                    if (reponses.Count == 0)
                    {
                        return new Errors("Ne postoje realizovane POS transakcije za izabrane uslove.");
                    }

                    return null;
                }
                else
                {
                    errorResult = new Errors(75);
                    Logger.Log.Error(string.Format(
                         "sp_GetPosTrTerminalTransakcijaLog() return value not zero {0}, error: {1}", errorResult.Ptr, errorResult));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("EpSignal WebService.sp_GetPosTrTerminalTransakcijaLog Exception.Error: ", e);

                errorResult = new Errors(149);
            }
            return errorResult;
        }

        /// <summary>
        /// Reads end-of-day header records for a terminal and date via
        /// sp_GetPosTrTerminalKrajDanaZaglavljeLog. Each row becomes an AuthorizationReponse with
        /// terminal id, batch, time, protocol, totals and the row's Guid_Id, which
        /// GetPosCloseDayDetailsLog needs afterwards.
        /// </summary>
        public Errors GetPosCloseDayHeaderLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses)
        {
            var errorResult = new Errors(149);

            try
            {
                string storedprocedure = "sp_GetPosTrTerminalKrajDanaZaglavljeLog";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@TID", logParameters.TID },
                    new object[] {"@Datum", logParameters.Date.ToString("yyyy-MM-ddTHH:mm:ss")}
                };
                object o = WsProxy.CallWebService(
                    this.PrenosPodatakaEpSignalConfiguration.service,
                    this.PrenosPodatakaEpSignalConfiguration.serviceName,
                    this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod,
                    database, parameters, null, null, storedprocedure, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                errorResult.Ptr = ptr;

                if (errorResult.Ptr == 0)
                {
                    AuthorizationReponse reponse = null;

                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        reponse = new AuthorizationReponse();
                        reponse.TID = row["TID"].ToString();
                        reponse.BatchNumber = row["BID"].ToString();
                        reponse.TransactionDate = row["DatumVreme"].ToString();
                        reponse.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(row["ECRProtocolType"].ToString());
                        // new Guid(string) throws FormatException on text that is not a GUID,
                        // including the empty text from DBNull. The catch then returns 149, with
                        // earlier rows already added to reponses.
                        reponse.GuidParameterHelper = new Guid(row["Guid_Id"].ToString());
                        // Acquirer gets a fixed label text instead of a column value.
                        reponse.Acquirer = ("SVEUKUPNO:");

                        // Amount1 carries the day's total and Amount2 the number of transactions,
                        // both converted from column text.
                        reponse.Amount1 = Converter.Convert2Decimal(row["KrajDanaTotal"].ToString());
                        reponse.Amount2 = Converter.Convert2Decimal(row["KrajDanaUkupnoTransakcija"].ToString());

                        reponses.Add(reponse);
                    }

                    if (reponses.Count == 0)
                    {
                        return new Errors("Nema podataka o zaključku dana za izabrani datum i TID.");
                    }

                    return null;
                }
                else
                {
                    errorResult = new Errors(75);
                    Logger.Log.Error(string.Format(
                         "GetPosCloseDayHeaderLog() return value not zero {0}, error: {1}", errorResult.Ptr, errorResult));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("EpSignal WebService.sp_GetPosTrTerminalKrajDanaZaglavljeLog Exception.Error: ", e);

                errorResult = new Errors(149);
            }
            return errorResult;

        }

        public Errors GetPosCloseDayDetailsLog(AuthorizationReponse reponses)
        {
            var errorResult = new Errors(149);

            try
            {
                string storedprocedure = "sp_GetPosTrTerminalKrajDanaStavkeLog";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Guid_Id_Zaglavlje", reponses.GuidParameterHelper},
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                errorResult.Ptr = ptr;

                if (errorResult.Ptr == 0)
                {
                    // Every column is copied as text, and the Storno columns are stored in
                    // SpdhHostTotals and SpdhTerminalTotals. Zero rows still return null, and the
                    // list is appended to without being cleared.
                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        var total = new TotalV3();
                        total.AcquirerName = (row["TipKartice"].ToString());
                        total.DebitTransactionAmount = (row["Naplaceno"].ToString());
                        total.DebitTransactionCount = (row["NaplacenoBrojTransakcija"].ToString());
                        total.RefundTransactionAmount = (row["Isplaceno"].ToString());
                        total.RefundTransactionCount = (row["IsplacenoBrojTransakcija"].ToString());
                        total.SpdhHostTotals = (row["Storno"].ToString());
                        total.SpdhTerminalTotals = (row["StornoBrojTransakcija"].ToString());
                        total.AcquirerTransactionAmount = (row["Ukupno"].ToString());
                        total.AcquirerTransactionCount = (row["UkupnoTransakcija"].ToString());
                        reponses.TotalV3.Add(total);
                    }
                    return null;
                }
                else
                {
                    errorResult = new Errors(75);
                    Logger.Log.Error(string.Format(
                         "GetPosCloseDayDetailsLog() return value not zero {0}, error: {1}", errorResult.Ptr, errorResult));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("EpSignal WebService.sp_GetPosTrTerminalKrajDanaStavkeLog Exception.Error: ", e);

                errorResult = new Errors(149);
            }

            return errorResult;
        }


        /// <summary>
        /// Reads the ProfitApp data of a receipt via sp_GetRacunZaglavljeProfitAppOnBacks, and of
        /// its void receipt when present. The first row of the first table fills backsHelper, and
        /// the first row of an optional second table fills backsVoidHelper.
        /// </summary>
        public Errors GetRacunZaglavljeProfitAppOnBacks(Guid receipt, BacksLocalHelperProfitAppBase backsHelper, Guid voidReceiptGuid, BacksLocalHelperProfitAppBase backsVoidHelper)
        {
            var errorResult = new Errors(149);

            try
            {
                string storedprocedure = "sp_GetRacunZaglavljeProfitAppOnBacks";
                string database = "hubie_pos";
                object[][] parameters = new object[][]                
                {
                    new object[] {"@GUID", receipt},
                    new object[] {"@GUID_BACKS", voidReceiptGuid}                        
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                errorResult.Ptr = ptr;

                if (errorResult.Ptr == 0)
                {
                    // Zero rows under a zero status is reported as Ptr 70; an absent first table
                    // throws and becomes 149.
                    if (r.Tables[0].Rows.Count > 0)
                    {
                        var row = r.Tables[0].Rows[0];
                        backsHelper.Pk_Id = Converter.Convert2Long(row["Pk_Id"]);
                        backsHelper.TransactionId_ProfitApp = Converter.Convert2Long(row["TransactionId"]);
                        backsHelper.CashBackBase_ProfitApp = Converter.Convert2Decimal(row["CashBackBase"]);
                        backsHelper.CashBack_ProfitApp = Converter.Convert2Decimal(row["CashBack"]);
                        backsHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)Converter.Convert2Int(row["TransactionFlag"]);
                        backsHelper.TransactionFee = Converter.Convert2Decimal(row["TransactionFee"]);
                        backsHelper.ID_Code_ProfitApp = row["ID_Code"].ToString();
                        backsHelper.RequestId = row["RequestId"].ToString();
                        backsHelper.ProfitAppAmount = Converter.Convert2Decimal(row["ProfitAppAmount"]);
                        backsHelper.TransactionIdReference_ProfitApp = Converter.Convert2Long(row["TransactionIdReference"]);
                        // The void helper is touched only when a second table with rows came back;
                        // otherwise it keeps the values the caller gave it.
                        if (r.Tables.Count > 1 && r.Tables[1].Rows.Count > 0)
                        {
                            row = r.Tables[1].Rows[0];
                            backsVoidHelper.Pk_Id = Converter.Convert2Long(row["Pk_Id"]);
                            backsVoidHelper.TransactionId_ProfitApp = Converter.Convert2Long(row["TransactionId"]);
                            backsVoidHelper.CashBackBase_ProfitApp = Converter.Convert2Decimal(row["CashBackBase"]);
                            backsVoidHelper.CashBack_ProfitApp = Converter.Convert2Decimal(row["CashBack"]);
                            backsVoidHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)Converter.Convert2Int(row["TransactionFlag"]);
                            backsVoidHelper.TransactionFee = Converter.Convert2Decimal(row["TransactionFee"]);
                            backsVoidHelper.ID_Code_ProfitApp = row["ID_Code"].ToString();
                            backsVoidHelper.RequestId = row["RequestId"].ToString();
                            backsVoidHelper.ProfitAppAmount = Converter.Convert2Decimal(row["ProfitAppAmount"]);
                            backsVoidHelper.TransactionIdReference_ProfitApp = Converter.Convert2Long(row["TransactionIdReference"]);
                        }
                        return null;
                    }
                    else
                    {
                        errorResult.Ptr = 70;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Error("EpSignal WebService.GetRacunZaglavljeProfitAppOnBacks Exception.Error: ", exception);

                errorResult = new Errors(149);
            }
            return errorResult;
        }


        /// <summary>
        /// Loads proforma document ptr into basket via sp_posProfaktura. The total and loyalty card
        /// come from the first table, items from the second, and their discount log entries from
        /// the third. Returns null on success, the text at Strings.List[205] for an over-long
        /// price, and Errors(149) for everything else.
        /// </summary>
        public Errors Basket(Basket basket, int unit, int ptr)
        {
            var error = new Errors(0);
            try
            {
                string storedprocedure = "sp_posProfaktura";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@fk_Dokument", ptr }
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure,string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);

                error.Ptr = ptr2;
                if (error.Ptr == 0)
                {
                    // Items are cleared before parsing. A failure, or the early price return,
                    // leaves the basket holding only the items read up to that point.
                    basket.Items.Clear();
                    // The total is parsed from the first cell with decimal.Parse under the current
                    // culture and passed through Fiscals.CountSafe.
                    basket.Total = Fiscals.CountSafe(decimal.Parse(r.Tables[0].Rows[0][0].ToString()));
                    // The card is created by LoyaltyCardInfoFactory from the current sector's
                    // LoyaltyCard setting and the BrojKartice column. An absent column throws and
                    // ends in 149.
                    basket.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(this.host.User.Point.Sector.LoyaltyCard, r.Tables[0].Rows[0]["BrojKartice"].ToString());
                    // Starts true and becomes false only when FlagWebShop parses to a non-zero
                    // number; an absent or unparsable column keeps it true.
                    bool blagajnaPPP = true;
                    try
                    {
                        blagajnaPPP = int.Parse(r.Tables[0].Rows[0]["FlagWebShop"].ToString()) == 0;
                    }
                    catch
                    {
                        blagajnaPPP = true;
                    }
                    
                    decimal price;
                    Basket.Item item;
                    // Both the second and third tables must exist. Without them the indexer throws
                    // and the load ends in 149.
                    foreach (DataRow row in r.Tables[1].Rows)
                    {
                        price = Fiscals.CountSafe(decimal.Parse(row[1].ToString()));
                        // While the flag is true, each price is passed to Fiscals.Count. A result
                        // longer than five characters stops the load with the string at
                        // Strings.List[205].
                        if (blagajnaPPP && Fiscals.Count(price).Length > 5)
                        {
                            return new Errors(Albeno.Pos.UI.Strings.List[205]);
                        }
                        // Columns 0 to 6 build the item: column 0 and columns 5 and 6 as integers,
                        // the price from column 1, and columns 2 to 4 rounded to two decimals.
                        // decimal.Round defaults to banker's rounding, so 1.005 becomes 1.00 and
                        // 1.015 becomes 1.02.
                        item = new Basket.Item(int.Parse(row[0].ToString()), price,
                            decimal.Round(decimal.Parse(row[2].ToString()), 2),
                            decimal.Round(decimal.Parse(row[3].ToString()), 2),
                            decimal.Round(decimal.Parse(row[4].ToString()), 2),
                            int.Parse(row[5].ToString()),
                            int.Parse(row[6].ToString()));

                        int fk_Artikal= Converter.Convert2Int(row["Fk_artikal"]);
                        bool isWebShopPriceChnage = false;
                        try
                        {
                            // A flag_WS_6820 value of 1 marks the price as online. An absent
                            // column or bad value leaves it false.
                            isWebShopPriceChnage = Converter.Convert2Short(row["flag_WS_6820"]) == 1;
                        }
                        catch { isWebShopPriceChnage = false; }
                        if (isWebShopPriceChnage)
                        {
                            item.IsOnLinePrice = true;
                        }

                        // DataTable.Select filters the third table by the item's Fk_artikal. Each
                        // matching entry applies its discount to the item through DiscountLog
                        // before the item is added.
                        var drs = r.Tables[2].Select("Fk_artikal = " + fk_Artikal);
                        if (drs.Length > 0)
                        {
                            foreach (var dr in drs)
                            {
                                var itemDiscountLog = new BasketItemDiscountLogBase(
                                        Albeno.Pos.SCO.Converter.Convert2Int(dr["Fk_artikal"]),
                                        Albeno.Pos.SCO.Converter.Convert2Long(dr["Fk_akcije"]),
                                        Albeno.Pos.SCO.Converter.Convert2Int(dr["TipAkcije"]),
                                        Albeno.Pos.SCO.Converter.Convert2Decimal(dr["Kolicina"]),
                                        Albeno.Pos.SCO.Converter.Convert2Decimal(dr["CenaCenovnik"]),
                                        Albeno.Pos.SCO.Converter.Convert2Decimal(dr["IznosPopusta"]),
                                        Albeno.Pos.SCO.Converter.Convert2Decimal(dr["ProcenatPopusta"]),
                                        Albeno.Pos.SCO.Converter.Convert2Decimal(dr["AkcijskaCena"]));
                                
                                itemDiscountLog.DiscountLog(item);
                            }
                        }
                        basket.Items.Add(item);
                    }
                    return null;
                }
            }
            catch
            {
            }
            // Reached after any exception and after a non-zero status, so the caller gets 149 in
            // both cases and never the service status.
            error = new Errors(149);
            return error;
        }

        /// <summary>
        /// Closes a proforma with the default procedure sp_posProfakturaKraj.
        /// </summary>
        public Errors Basket(int ptr, string documentTypeCode, IWposDocument2ReceiptLink documentLink)
        {
            return this.Basket(ptr, documentTypeCode, "sp_posProfakturaKraj", documentLink);
        }

        /// <summary>
        /// Finishes document ptr by sending one row to the universal procedure, with the task
        /// picked from procedureName. Returns null when the status is 0. Otherwise Ptr is the
        /// status if it lies inside Strings.List, else 149.
        /// </summary>
        public Errors Basket(int ptr, string documentTypeCode, string procedureName, IWposDocument2ReceiptLink documentLink)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Calling procedure "+ procedureName + " via EpSignalAgent for invoice {0}.", ptr);
            }

            var error = new Errors(149);
            // Both sides are lowercased for the comparison. A name that matches none of the four
            // keeps the default task sp_posProfakturaKraj. A null procedureName throws on ToLower,
            // before the try.
            EpSignalAgentTaskType task = EpSignalAgentTaskType.sp_posProfakturaKraj;
            if (procedureName.ToLower() == "sp_posProfakturaKraj".ToLower()){task = EpSignalAgentTaskType.sp_posProfakturaKraj;}
            if (procedureName.ToLower() == "sp_PosAdministrativnaZabranaKraj".ToLower()){task = EpSignalAgentTaskType.sp_PosAdministrativnaZabranaKraj;}
            if (procedureName.ToLower() == "sp_PosProfakturaFizLiceKraj".ToLower()) { task = EpSignalAgentTaskType.sp_PosProfakturaFizLiceKraj; }
            if (procedureName.ToLower() == "sp_PosDokumentStampaFiskalKraj".ToLower()) { task = EpSignalAgentTaskType.sp_PosDokumentStampaFiskalKraj; }

            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var table = EpAgentHelperUtil.SqlDataTableGenerator();

                var row = table.NewRow();
                row["t1_bigint_0"] = ptr;
                if (documentTypeCode != null)
                {
                    row["t1_nvarchar0"] = documentTypeCode;
                }
                // When documentLink is set, its GetLink must not be null because its Length is
                // read; an empty link writes nothing.
                if (documentLink != null && documentLink.GetLink.Length > 0)
                {
                    row["t1_nvarchar1"] = documentLink.GetLink;
                }
                // Fiscal number, receipt guid and helper buffer are sent only for the proforma and
                // private-person proforma finishes. The other two tasks send just the document,
                // the type and the link.
                if (task == EpSignalAgentTaskType.sp_posProfakturaKraj || task == EpSignalAgentTaskType.sp_PosProfakturaFizLiceKraj)
                {
                    
                    if (documentLink != null)
                    {
                        // A fiscal number of zero or less leaves both fiscal columns unset.
                        int fiscalReceiptNumber = documentLink.FiskalniRedniBroj;
                        if (fiscalReceiptNumber > 0)
                        {
                            row["t1_nvarchar2"] = documentLink.FiskalniBrojRacuna;
                            row["t1_int_0"] = fiscalReceiptNumber;
                        }
                        if (!string.IsNullOrEmpty(documentLink.ReceiptGuidString))
                        {
                            row["t1_nvarchar3"] = documentLink.ReceiptGuidString;
                        }
                        
                        if (documentLink.ParameterHelpManager != null)
                        {
                            // Buffer is asked for the text belonging to procedureName, and the
                            // result is written only when it is non-empty.
                            var kmpDebug = documentLink.ParameterHelpManager.Buffer(procedureName);
                            if (!string.IsNullOrEmpty(kmpDebug))
                            {
                                row["t1_nvarchar4"] = kmpDebug;
                            }
                        }

                    }
                }
                
                table.Rows.Add(row);

                var tables = new DataTable[] { table };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)task } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" } };
                object o = WsProxy.CallWebService(
                    this.PrenosPodatakaEpSignalConfiguration.service,
                    this.PrenosPodatakaEpSignalConfiguration.serviceName,
                    this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;
                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);

                error.Ptr = ptr2;
                if (error.Ptr == 0)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Error("Exception has been detected while trying to call procedure " + procedureName + " via EpSignalAgent. Cancelling procedure execution", exception);
                error = new Errors(149);
            }
            if (error != null)
            {
                // For example, status 3 is returned as 3 when Strings.List has more than three
                // entries, while -1 or a code past the end of the list becomes 149.
                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
            }
            return error;
        }

        /// <summary>
        /// Finishes an imported document with task sp_PosDokumentImportKraj, sending the document
        /// number and, when present, its link to the receipt. Status handling matches the
        /// procedure-name overload.
        /// </summary>
        public Errors Basket(int ptr, IWposDocument2ReceiptLink documentLink)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Calling procedure sp_PosDokumentImportKraj via EpSignalAgent for document finish tag, and link to receipt {0}.", ptr);
            }

            var error = new Errors(149);
            EpSignalAgentTaskType task = EpSignalAgentTaskType.sp_PosDokumentImportKraj;

            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var table = EpAgentHelperUtil.SqlDataTableGenerator();

                var row = table.NewRow();
                row["t1_bigint_0"] = ptr;
                if (documentLink != null && documentLink.GetLink.Length > 0)
                {
                    row["t1_nvarchar0"] = documentLink.GetLink;
                }
                table.Rows.Add(row);

                var tables = new DataTable[] { table };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)task } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" } };
                object o = WsProxy.CallWebService(
                    this.PrenosPodatakaEpSignalConfiguration.service,
                    this.PrenosPodatakaEpSignalConfiguration.serviceName,
                    this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;
                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);

                error.Ptr = ptr2;
                if (error.Ptr == 0)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Error("Exception has been detected while trying to call procedure sp_PosDokumentImportKraj via EpSignalAgent. Cancelling procedure execution. Rolling back transaction.", exception);
                error = new Errors(149);
            }
            if (error != null)
            {
                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
            }
            return error;
        }

        /// <summary>
        /// Lists documents of type documentType available for import in sector via
        /// sp_VratiDokumentaZaImportPOS. A non-zero status returns the Errors that started at 0,
        /// with Ptr set to that status.
        /// </summary>
        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string documentType)
        {
            var error = new Errors(0);
            try
            {
                string storedprocedure = "sp_VratiDokumentaZaImportPOS";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@Sifra_Preduzeca", unit},
                    new object[] {"@Jezik_Id", lang},
                    new object[] {"@Kor_Id", 1},
                    new object[] {"@Fk_OrgJed", sector},
                    new object[] {"@VSL", documentType }
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure,string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();

                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        // The shown text is column 8 as dd.MM.yyyy, followed by " [column 12]"
                        // when that column is not null, and the amount is column 17 in N2. The
                        // extra array carries column 5 as text and the raw MAX_DUPD value.
                        // PartnerInfo is passed as a typed null so the overload with a partner
                        // argument is chosen.
                        results.Add(new Search.Result(int.Parse(row[0].ToString()), int.Parse(row[7].ToString())
                            , Converter.Convert2Datum(row[8]).ToString("dd.MM.yyyy") + (row.IsNull(12) ? string.Empty : " [" + row[12].ToString() + "]"), (row.IsNull(17) ? null : decimal.Parse(row[17].ToString()).ToString("N2", Digits.LocalFull)),
                        new object[] { row[5].ToString(), row["MAX_DUPD"] }, (PartnerInfo)null));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiDokumentaZaImportPOS system error >> {0}]", 
                    e.Message));

                // Exceptions return their own message after a warning in the log.
                error = new Errors(e.Message);
            }
            return error;
        }

        /// <summary>
        /// Loads the advance items of document documentno via sp_posAvansStavka into
        /// advanceItemCollection, which is cleared first on status 0.
        /// </summary>
        public Errors AdvanceItems(AdvanceItemCollection advanceItemCollection,int unit, int lang, long documentno)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_posAvansStavka";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},                
                    new object[] {"@Fk_Dokument", documentno}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    advanceItemCollection.Clear();
                    // Column 0 is skipped. Each item takes column 1 as int, columns 2 to 4 as
                    // text, columns 5 and 6 as decimals, and columns 7 and 8 as text.
                    foreach (DataRow row in r.Tables[0].Rows)
                        advanceItemCollection.Add(new AdvanceItem(
                            Converter.Convert2Int(row[1]),
                            row[2].ToString(),
                            row[3].ToString(),
                            row[4].ToString(),
                            Converter.Convert2Decimal(row[5]),
                            Converter.Convert2Decimal(row[6]),
                            row[7].ToString(),
                            row[8].ToString()));
                    // An empty collection gives 70, and exceptions give 149 after a warning.
                    return (advanceItemCollection.Count > 0 ? null : new Errors(70));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn(string.Format("Error on procedure: sp_posAvansStavka system error >> {0}]", 
                    e.Message));

                error = new Errors(149);
            }
            return error;
        }

        /// <summary>
        /// Lists advance payments of partner in sector via sp_posAvansLista, building search
        /// results with formatted amounts and keeping the raw values in the extra array.
        /// </summary>
        public Errors Advances(Search.ResultCollection results, int unit, int lang, int sector, int partner)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_posAvansLista";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},                
                    new object[] {"@fk_OrgJed", sector},
                    new object[] {"@fk_Partner", partner}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();
                    // Column 0 fills both integer fields of the result, and column 3 is the shown
                    // amount with two fixed decimals in Digits.Local. The extra array holds:
                    // column 4 formatted, false, columns 3 and 4 as decimals, columns 6, 7 and 1,
                    // an empty text, and column 8.
                    foreach (DataRow row in r.Tables[0].Rows)
                        results.Add(new Search.Result(
                            Converter.Convert2Int(row[0]),
                            Converter.Convert2Int(row[0]),
                            row[2].ToString(),
                            Converter.Convert2Decimal(row[3]).ToString("0.00",Digits.Local),
                            new object[] 
                            {
                                Converter.Convert2Decimal(row[4]).ToString("0.00",Digits.Local),
                                false,
                                Converter.Convert2Decimal(row[3]),
                                Converter.Convert2Decimal(row[4]),
                                row[6],row[7],
                                row[1],
                                string.Empty,
                                row[8].ToString()
                            }));
                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn(string.Format("Error on procedure: sp_posAvansLista system error >> {0}]", 
                    e.Message));

                error = new Errors(149);
            }
            // These three status codes get fixed message texts, applied to whatever Errors is
            // returned, including a non-zero status from the service.
            if (error.Ptr == 150) error.Message = "Ne postoji vrsta dokumenta";
            if (error.Ptr == 151) error.Message = "Konfiguracija dokumenta nije dobra";
            if (error.Ptr == 152) error.Message = "Partner ne sadrzi podatak PIB (identifikacioni broj)";
            
            return error;
        }

        /// <summary>
        /// Loads the advance items to fiscalize for document documentno via
        /// sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke, sending maxDupd unchanged. Rows map to
        /// items the same way as in AdvanceItems.
        /// </summary>
        public Errors AdvanceFiscalsItems(AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno, DateTime maxDupd)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke";
                string database = "hubie_pos";
                // @Kor_Id here is the signed-in user's Ptr from host, unlike the import calls,
                // which send 1.
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},
                    new object[] {"@Kor_Id", host.User.Ptr},
                    new object[] {"@Fk_Dokument", documentno},
                    new object[] {"@MAX_DUPD", maxDupd},
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    advanceItemCollection.Clear();
                    foreach (DataRow row in r.Tables[0].Rows)
                        advanceItemCollection.Add(new AdvanceItem(
                            Converter.Convert2Int(row[1]),
                            row[2].ToString(),
                            row[3].ToString(),
                            row[4].ToString(),
                            Converter.Convert2Decimal(row[5]),
                            Converter.Convert2Decimal(row[6]),
                            row[7].ToString(),
                            row[8].ToString()));
                    return (advanceItemCollection.Count > 0 ? null : new Errors(70));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke system error >> {0}]", 
                    e.Message));

                // Unlike AdvanceItems, exceptions keep their message and set Ptr to 1.
                error = new Errors(e.Message);
                error.Ptr = 1;
            }
            return error;
        }

        public Errors AdvancesFiscals(Search.ResultCollection results, int unit, int lang, int sector, int partner, ProcessAdvancesType model)
        {
            var error = new Errors(149);
            try
            {
                string storedprocedure = "sp_VratiRaspoloziveAvanseZaFiskalizaciju";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},                
                    new object[] {"@fk_OrgJed", sector},
                    new object[] {"@fk_Partner", partner},
                    new object[] {"@DaliStorno", model == ProcessAdvancesType.Void?1:0}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();
                    // Same layout as Advances, with column 9 raw and column 11 as text appended to
                    // the extra array.
                    foreach (DataRow row in r.Tables[0].Rows)
                        results.Add(new Search.Result(
                            Converter.Convert2Int(row[0]),
                            Converter.Convert2Int(row[0]),
                            row[2].ToString(),
                            Converter.Convert2Decimal(row[3]).ToString("0.00", Digits.Local),
                            new object[] 
                            {
                                Converter.Convert2Decimal(row[4]).ToString("0.00",Digits.Local),
                                false,
                                Converter.Convert2Decimal(row[3]),
                                Converter.Convert2Decimal(row[4]),
                                row[6],row[7],
                                row[1],
                                string.Empty,
                                row[8].ToString(),
                                row[9],row[11].ToString()
                            }));
                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiRaspoloziveAvanseZaFiskalizaciju system error >> {0}]", 
                    e.Message));

                error = new Errors(e.Message);
                error.Ptr = 1;
            }
            return error;
        }

        /// <summary>
        /// Finalizes advance fiscalization by sending two tables with task AdvancesFiscalsFinish.
        /// One is a document row with a new Guid and the cash point; the other is a fiscal row with
        /// the reference invoice number, verification URL, total and references. Returns null on a
        /// clean reply, otherwise an Errors carrying the failure message.
        /// </summary>
        public Errors AdvancesFiscalsFinish(IAdvancesFiscalsFinish fiscalsFinish)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS FkDokument = {0} ReferenceInvoiceNumber = {1}",
                    fiscalsFinish.FkDokument, fiscalsFinish.ReferenceInvoiceNumber);
            }
            var error = new Errors(0);
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var data = EpAgentHelperUtil.SqlDataTableGenerator();
                var row1 = data.NewRow();
                row1["t1_int_0"] = fiscalsFinish.SifraPreduzeca;
                row1["t1_int_1"] = fiscalsFinish.JezikId;
                row1["t1_int_2"] = fiscalsFinish.KorId;
                row1["t1_int_3"] = fiscalsFinish.BrojKase;
                row1["t1_bigint_0"] = fiscalsFinish.FkDokument;
                // A fresh Guid is generated on every call, so repeating the call sends a different
                // value each time.
                row1["t1_nvarchar0"] = Guid.NewGuid().ToString();
                row1["t1_nvarchar1"] = fiscalsFinish.DodatniPodatak;
                data.Rows.Add(row1);

                var table = EpAgentHelperUtil.SqlDataTableGenerator();
                var row = table.NewRow();
                row["t1_int_0"] = fiscalsFinish.SifraPreduzeca;
                row["t1_int_1"] = fiscalsFinish.JezikId;
                row["t1_int_2"] = fiscalsFinish.KorId;
                row["t1_nvarchar0"] = fiscalsFinish.VerzijaEsir;
                row["t1_nvarchar1"] = fiscalsFinish.ReferenceInvoiceNumber;
                row["t1_nvarchar2"] = fiscalsFinish.VerificationUrl;
                row["t1_bigint_0"] = fiscalsFinish.FkDokument;
                row["t1_datetime0"] = DateTime.Now;
                row["t1_int_3"] = fiscalsFinish.FkSt726;
                row["t1_nvarchar3"] = String.Empty;
                row["t1_nvarchar4"] = String.Empty;
                row["t1_nvarchar5"] = String.Empty;
                row["t1_nvarchar6"] = String.Empty;
                row["t1_nvarchar7"] = String.Empty;
                row["t1_numeric0"] = fiscalsFinish.TotalDokumenta;
                // The nullable payment time goes through object because DateTime? and DBNull share
                // no type; no value sends database null.
                row["t1_datetime1"] = fiscalsFinish.DatumVremeUplateAvansa.HasValue ? (object)fiscalsFinish.DatumVremeUplateAvansa : DBNull.Value;
                row["t1_nvarchar8"] = string.Empty;
                row["t1_nvarchar9"] = string.Empty;
                // An empty or null RefNo or RefDate is sent as database NULL, and non-empty values
                // are sent as given.
                row["t1_nvarchar10"] = string.IsNullOrEmpty(fiscalsFinish.RefNo) ? DBNull.Value : (object)fiscalsFinish.RefNo;
                row["t1_datetime2"] = string.IsNullOrEmpty(fiscalsFinish.RefDate) ? DBNull.Value : (object)fiscalsFinish.RefDate;
                // Maps the model to a number: Fiscalize sends 1, Void sends 2, and any other model
                // sends 3.
                var ix = 3;
                if (fiscalsFinish.Model == ProcessAdvancesType.Fiscalize)
                {
                    ix = 1;
                }
                if (fiscalsFinish.Model == ProcessAdvancesType.Void)
                {
                    ix = 2;
                }

                row["t1_int_4"] = ix;
                table.Rows.Add(row);

                var tables = new DataTable[] { data, table };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.AdvancesFiscalsFinish } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };

                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                try
                {
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");

                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");

                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");

                        throw new Exception(errorDB);
                    }

                    return null;
                }
                catch (Exception e)
                {
                    // Unlike the basket creators, the failure text is kept in Message and Ptr
                    // becomes 1. That value passes the range check below whenever Strings.List has
                    // more than one entry.
                    error.Message = e.Message;
                    error.Ptr = 1;
                    Logger.Log.Warn("AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS creation failed."+e.Message);
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }

                Logger.Log.Warn("Rolling back AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS/Stavke via EpSignalAgent");

            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
                Logger.Log.Warn("Exception AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS/Stavke via EpSignalAgent:Error=" + exception.Message);
            }
            return error;
        }


        /// <summary>
        /// Flags the document after advance processing, using task sp_PosDokumentFlagovanje. Error
        /// handling matches AdvancesFiscalsFinish.
        /// </summary>
        public Errors AdvancesFiscalsFinals(IAdvancesFiscalsFinish fiscalsFinish, IDocumentFlagParameters flagParameters)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing AdvancesFiscalsFinals/sp_PosDokumentFlagovanje FkDokument = {0} ReferenceInvoiceNumber = {1}",
                    fiscalsFinish.FkDokument, fiscalsFinish.ReferenceInvoiceNumber);
            }
            var error = new Errors(0);
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var data = EpAgentHelperUtil.SqlDataTableGenerator();
                var row1 = data.NewRow();
                row1["t1_int_0"] = fiscalsFinish.SifraPreduzeca;
                row1["t1_int_1"] = fiscalsFinish.JezikId;
                row1["t1_int_2"] = fiscalsFinish.KorId;
                row1["t1_bigint_0"] = fiscalsFinish.FkDokument;
                row1["t1_int_3"] =  fiscalsFinish.BrojKase;
                // flagParameters.Fk_St_475 adds one more value to the document row, after the cash
                // point.
                row1["t1_int_4"] = flagParameters.Fk_St_475;
                data.Rows.Add(row1);
                var table = EpAgentHelperUtil.SqlDataTableGenerator();
                var row = table.NewRow();
                row["t1_int_0"] = fiscalsFinish.SifraPreduzeca;
                row["t1_int_1"] = fiscalsFinish.JezikId;
                row["t1_int_2"] = fiscalsFinish.KorId;
                row["t1_nvarchar0"] = fiscalsFinish.VerzijaEsir;
                row["t1_nvarchar1"] = fiscalsFinish.ReferenceInvoiceNumber;
                row["t1_nvarchar2"] = fiscalsFinish.VerificationUrl;
                row["t1_bigint_0"] = fiscalsFinish.FkDokument;
                row["t1_datetime0"] = DateTime.Now;
                row["t1_int_3"] = fiscalsFinish.FkSt726;
                row["t1_nvarchar3"] = String.Empty;
                row["t1_nvarchar4"] = String.Empty;
                row["t1_nvarchar5"] = String.Empty;
                row["t1_nvarchar6"] = String.Empty;
                row["t1_nvarchar7"] = String.Empty;
                row["t1_numeric0"] = fiscalsFinish.TotalDokumenta;
                // The payment time column is always database null in this variant.
                row["t1_datetime1"] = DBNull.Value;
                row["t1_nvarchar8"] = string.Empty;
                row["t1_nvarchar9"] = string.Empty;
                row["t1_nvarchar10"] = string.IsNullOrEmpty(fiscalsFinish.RefNo) ? DBNull.Value : (object)fiscalsFinish.RefNo;
                row["t1_datetime2"] = string.IsNullOrEmpty(fiscalsFinish.RefDate) ? DBNull.Value : (object)fiscalsFinish.RefDate;
                var ix = 3;
                if (fiscalsFinish.Model == ProcessAdvancesType.Fiscalize)
                {
                    ix = 1;
                }
                if (fiscalsFinish.Model == ProcessAdvancesType.Void)
                {
                    ix = 2;
                }

                row["t1_int_4"] = ix;
                table.Rows.Add(row);

                var tables = new DataTable[] { data, table };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_PosDokumentFlagovanje } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };

                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                try
                {
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");

                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");

                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");

                        throw new Exception(errorDB);
                    }

                    return null;
                }
                catch (Exception e)
                {
                    error.Message = e.Message;
                    error.Ptr = 1;
                    Logger.Log.Warn("AdvancesFiscalsFinals/sp_PosDokumentFlagovanje creation failed." + e.Message);
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }

                Logger.Log.Warn("Rolling back AdvancesFiscalsFinals/sp_PosDokumentFlagovanje/Stavke via EpSignalAgent");

            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
                Logger.Log.Warn("Exception AdvancesFiscalsFinals/sp_PosDokumentFlagovanje/Stavke via EpSignalAgent:Error=" + exception.Message);
            }
            return error;
        }

        /// <summary>
        /// Searches employees with parameterSearch and searchType through sp_posGlobalRadnik,
        /// adding one result per row. An empty result gives 70 and an exception gives 149.
        /// </summary>
        public Errors Employee(Search.ResultCollection results, int unit, int lang,string parameterSearch, short searchType)
        {
            var error = new Errors(149);

            try
            {
                string storedprocedure = "sp_posGlobalRadnik";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@jezik_id", lang},
                    new object[] {"@GlobalSearch", parameterSearch},
                    new object[] {"@SearchType", searchType}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    results.Clear();

                    foreach (DataRow row in r.Tables[0].Rows)
                    {
                        // Each column read is wrapped, so a bad value defaults to 0 or empty text
                        // instead of failing the search.
                        int p_Pk_Id;
                        try
                        {
                            p_Pk_Id = Converter.Convert2Int(row[0]);
                        }
                        catch
                        {
                            p_Pk_Id = 0;
                        }
                        int p_Sifra_Preduzeca;
                        try
                        {
                            p_Sifra_Preduzeca = Converter.Convert2Int(row[1]);
                        }
                        catch
                        {
                            p_Sifra_Preduzeca = 0;
                        }
                        string p_Sifra;
                        try
                        {
                            p_Sifra = row[2].ToString();
                        }
                        catch
                        {
                            p_Sifra = string.Empty;
                        }
                        string p_Pozicija;
                        try
                        {
                            p_Pozicija = row[3].ToString();
                        }
                        catch
                        {
                            p_Pozicija = string.Empty;
                        }
                        // The result receives column 0, column 1, column 3 as the shown text, then
                        // column 2.
                        results.Add(new Search.Result(p_Pk_Id,p_Sifra_Preduzeca, p_Pozicija, p_Sifra));
                    }

                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch(Exception exception)
            {
                // The search text is logged along with the error.
                Logger.Log.Warn(string.Format("Error on search: sp_posGlobalRadnik [parameter >> {0}; system error >> {1}]",
                    parameterSearch,exception.Message));

                error = new Errors(149);
            }
            return error;
        }

        /// <summary>
        /// Creates a document for employee idemployee from a basket, with task
        /// sp_posAdministrativnaZabranaZaglavlje. Comment, loyalty card id and receipt link go into
        /// the header when present. On success basket.DropServer gets the first cell of the reply,
        /// and a failure after the call gives 149.
        /// </summary>
        public Errors Employee(Basket basket, int unit, int sector, int lang, int year, int user, int idemployee, string storedprocedureHeader, string storedprocedureDetails, string comment, IWposDocument2ReceiptLink documentLink)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_posAdministrativnaZabranaZaglavlje/sp_posProfakturaFizLiceStavka via EpSignalAgent @datum = {0} @fk_Radnik = {1}, @fk_Kasir = {2}",
                    basket.Date, idemployee, user);
            }
            var error = new Errors(0);
            try
            {

                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";


                var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                var rowZaglavlje = maintableZaglavlje.NewRow();

                rowZaglavlje["t1_int_0"] = unit;
                rowZaglavlje["t1_int_1"] = lang;
                rowZaglavlje["t1_int_2"] = year;
                rowZaglavlje["t1_datetime0"] = basket.Date;
                rowZaglavlje["t1_int_3"] = sector;
                rowZaglavlje["t1_int_4"] = idemployee;
                rowZaglavlje["t1_int_5"] = user;
                if (comment != null)
                {
                    rowZaglavlje["t1_nvarchar0"] = comment;
                }
                if (basket.LoyaltyCardOnBasket != null && !string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))
                {
                    rowZaglavlje["t1_nvarchar1"] = basket.LoyaltyCardOnBasket.CardId;
                }
                // As in the finish calls, a non-null documentLink must have a non-null GetLink.
                if (documentLink != null && documentLink.GetLink.Length > 0)
                {
                    rowZaglavlje["t1_nvarchar2"] = documentLink.GetLink;
                }
                
                maintableZaglavlje.Rows.Add(rowZaglavlje);

                var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                int count = 0;
                foreach (var w in basket.Items)
                {
                    count++;
                    var row = tableStavke.NewRow();
                    row["t1_bigint_0"] = 0;
                    row["t1_int_0"] = 0;
                    row["t1_int_1"] = unit;
                    row["t1_int_2"] = year;
                    row["t1_int_3"] =  sector;
                    row["t1_int_4"] =  w.Ptr;
                    row["t1_numeric0"] =  w.Count;
                    row["t1_numeric1"] =  w.Price;
                    row["t1_numeric2"] = w.Off;
                    row["t1_numeric3"] = w.PriceOff;
                    row["t1_int_5"] = w.Tariff;
                    row["t1_int_6"] = w.Ean;
                    // Two null columns end each item row; no position or last-item value is sent
                    // in this variant.
                    row["t1_int_7"] = DBNull.Value;
                    row["t1_int_8"] = DBNull.Value;
                    tableStavke.Rows.Add(row);

                }
                var tables = new DataTable[] { maintableZaglavlje, tableStavke };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posAdministrativnaZabranaZaglavlje } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };

                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                try
                {
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");

                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");

                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");

                        throw new Exception(errorDB);
                    }
                    basket.DropServer = Converter.Convert2Long(r.Tables[0].Rows[0][0]);
                    return null;
                }
                catch (Exception e)
                {
                    error.Ptr = 149;
                    Logger.Log.Warn("sp_posAdministrativnaZabranaZaglavlje/sp_posProfakturaFizLiceStavka creation failed."+e.Message);
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }

                Logger.Log.Warn("Rolling back sp_posAdministrativnaZabranaZaglavlje/sp_posProfakturaFizLiceStavka via EpSignalAgent");

            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
                Logger.Log.Warn("Exception sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent:Error=" + exception.Message);
            }
            return error;
        }

        /// <summary>
        /// Resets document ptr through sp_wposResetDokumentMpUVp. Only the two error texts decide
        /// the result: the status code is decoded but not checked. A non-empty text becomes the
        /// returned message, with error2 taking precedence.
        /// </summary>
        public Errors BasketWpos(long ptr, int unit)
        {
            try
            {
                string storedprocedure = "sp_wposResetDokumentMpUVp";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@fk_dokument", ptr }
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure,string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);

                if (error2 != string.Empty)
                {
                    Logger.Log.Warn("Last SP execution failed. Aborting creation (error) " + error2);
                    return new Errors(error2);
                }
                if (errorDB != string.Empty)
                {
                    Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB) " + errorDB);
                    return new Errors(errorDB);
                }
                return null;
            }
            catch(Exception e)
            {
                return new Errors(e.Message);
            }
        }

        /// <summary>
        /// Sends a header and item rows with task sp_wposInsertDokumentMpUVp for a document between
        /// sector and sector2, then stores the first reply cell in basket.Ptr2. The status is not
        /// checked; only the error texts or an exception produce an Errors, holding that text.
        /// </summary>
        public Errors BasketWpos(BasketWpos basket, int unit, int sector,int sector2, int year, int user)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_wposInsertDokumentMpUVp/sp_wposInsertStavkaMpUVp via EpSignalAgent @datum = {0} @fk_OrgJed = {1}, @sifraOrgJedIzKOjeIde = {2}, @fk_kasir = {3}",
                    basket.Date, sector, sector2, user);
            }
            try
            {
                try
                {
                    string databaseName = "HubiePos_Razmena";
                    string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";

                    var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                    var rowZaglavlje = maintableZaglavlje.NewRow();

                    rowZaglavlje["t1_int_0"] = unit;
                    rowZaglavlje["t1_int_1"] = year;
                    rowZaglavlje["t1_datetime0"] = basket.Date;
                    rowZaglavlje["t1_int_2"] = user;
                    rowZaglavlje["t1_int_3"] = sector;
                    // basket.CardPtr, sector2 and basket.Number fill the last three header
                    // columns; this header has no language column.
                    rowZaglavlje["t1_int_4"] = basket.CardPtr;
                    rowZaglavlje["t1_int_5"] = sector2;
                    rowZaglavlje["t1_bigint_0"] = basket.Number;

                    maintableZaglavlje.Rows.Add(rowZaglavlje);

                    var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                    int count = 0;
                    foreach (var itm in basket.Items)
                    {
                        count++;
                        var row = tableStavke.NewRow();
                        row["t1_int_0"] = unit;
                        row["t1_int_1"] = year;
                        row["t1_int_2"] = sector;
                        row["t1_datetime0"] = basket.Date;
                        row["t1_bigint_0"] = 0;
                        row["t1_int_3"] = 0;
                        row["t1_int_4"] = itm.Ptr;
                        row["t1_int_5"] = itm.Ean;
                        row["t1_numeric0"] = itm.Count;
                        // Boolean last-item flag, as in the Virman creator. t1_numeric1 and
                        // t1_numeric2 carry the two tag values and t1_numeric3 the fiscal price.
                        row["t1_int_6"] = count == basket.Items.Count;
                        row["t1_numeric1"] =  itm.TagInsert1;
                        row["t1_numeric2"] =  itm.TagInsert2;
                        row["t1_numeric3"] =   itm.Fiscal.Price;
                        tableStavke.Rows.Add(row);

                    }

                    var tables = new DataTable[] { maintableZaglavlje, tableStavke };
                    var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_wposInsertDokumentMpUVp } };
                    var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };
                    object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                        tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);

                    int ptr = -1;
                    string error2 = string.Empty;
                    string errorDB = string.Empty;

                    WsProxyHelper s = new WsProxyHelper();
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error) "+error2);
                        return new Errors(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB) "+errorDB);
                        return new Errors(errorDB);
                    }

                    // An empty reply throws here, and the inner catch returns the exception
                    // message.
                    basket.Ptr2 = Converter.Convert2Long(r.Tables[0].Rows[0][0]);
                    return null;

                }
                catch(Exception e)
                {
                    Logger.Log.Error("Tester.TEST[1]=",e);
                    return new Errors(e.Message);

                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("Tester.TEST[2]=", e);
                return new Errors(e.Message);
                
            }
        }

        /// <summary>
        /// Creates an export document with task InsertDokumentZaExport. It sends a header with the
        /// type code and optional comment, and one row per item with no position or last-item
        /// value. On success basket.DropServer gets the first cell of the reply.
        /// </summary>
        public Errors BasketExport(Basket basket, int unit, int sector, int lang, int year, int user, string comment, string documentTypeCode)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_PosInsertDokumentZaExport/sp_posProfakturaStavka via EpSignalAgent @datum = {0} @fk_Kasir = {1}, @SifraAlfaDok = {2}",
                    basket.Date, user, documentTypeCode);
            }
            var error = new Errors(0);
            try
            {
                try
                {
                    string databaseName = "HubiePos_Razmena";
                    string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";

                    var maintableZaglavlje = EpAgentHelperUtil.SqlDataTableGenerator();
                    var rowZaglavlje = maintableZaglavlje.NewRow();

                    rowZaglavlje["t1_int_0"] = unit;
                    rowZaglavlje["t1_int_1"] = lang;
                    rowZaglavlje["t1_int_2"] = year;
                    rowZaglavlje["t1_datetime0"] = basket.Date;
                    rowZaglavlje["t1_int_3"]=user;
                    rowZaglavlje["t1_int_4"]=sector;
                    rowZaglavlje["t1_nvarchar0"]=documentTypeCode;

                    if (comment != null)
                    {
                        rowZaglavlje["t1_nvarchar1"] = comment;
                    }

                    maintableZaglavlje.Rows.Add(rowZaglavlje);

                    var tableStavke = EpAgentHelperUtil.SqlDataTableGenerator();
                    int count = 0;
                    foreach (var w in basket.Items)
                    {
                        count++;
                        var row = tableStavke.NewRow();
                        row["t1_bigint_0"] = 0;
                        row["t1_int_0"] = 0;
                        row["t1_int_1"] = unit;
                        row["t1_int_2"] = year;
                        row["t1_int_3"] = sector;
                        row["t1_int_4"] = w.Ptr;
                        row["t1_numeric0"] = w.Count;
                        row["t1_numeric1"] = w.Price ;
                        row["t1_numeric2"] = w.Off;
                        row["t1_numeric3"] = w.PriceOff;
                        row["t1_int_5"] = w.Tariff;
                        row["t1_int_6"] = w.Ean;

                        tableStavke.Rows.Add(row);
                    }
                    var tables = new DataTable[] { maintableZaglavlje, tableStavke };
                    var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.InsertDokumentZaExport } };
                    var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" }, new object[] { "@Tabela1", "dbo.tabela_Replika1" } };
                    object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                        tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);
                    int ptr = -1;
                    string error2 = string.Empty;
                    string errorDB = string.Empty;

                    WsProxyHelper s = new WsProxyHelper();
                    DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                    error.Ptr = ptr;
                    if (error.Ptr != 0)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Albeno.Pos.UI.Strings.List[152]);
                    }
                    if (error2 != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error2);
                    }
                    if (errorDB != string.Empty)
                    {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }
                    basket.DropServer = Albeno.Pos.SCO.Converter.Convert2Long(r.Tables[0].Rows[0][0]);
                    return null;
                }
                catch (Exception e)
                {
                    if(Logger.Log.IsInfoEnabled)
                    {
                        Logger.Log.InfoFormat("Calling procedure sp_PosInsertDokumentZaExport / ERROR: {0}.", e.Message);
                    }
                    // The failure text reaches the log only when info logging is on. The caller
                    // gets 149 with no message.
                    error.Ptr = 149;
                }

                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
            }
            catch (Exception exception)
            {
                error.Message = exception.Message;
            }
            return error;
        }

        /// <summary>
        /// Loads the article quantities of a document, identified by type code and number, via
        /// sp_PosGeStavkeDokumentaZaImport for the current sector. Quantities go into results keyed
        /// by article, and one summary entry with the document id and date goes into result.
        /// </summary>
        public Errors GetDocument(Search.ResultCollection result, IDictionary<int, decimal> results, int unitCode, string documentAlphaCode, long documentNumber)
        {
            var error = new Errors(149);
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_PosGeStavkeDokumentaZaImport via EpSignalAgent @alfaSifraDok = {0} @brojDokumenta = {1}",
                    documentAlphaCode, documentNumber);
            }
            try
            {
                string storedprocedure = "sp_PosGeStavkeDokumentaZaImport";
                string database = "hubie_pos";
                // @sifraOrgjed uses the current sector's Id, and @datum is sent as database NULL.
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unitCode},
                    new object[] {"@alfaSifraDok", documentAlphaCode},
                    new object[] {"@brojDokumenta", documentNumber},
                    new object[] {"@sifraOrgjed", this.host.User.Point.Sector.Id},
                    new object[] {"@datum", DBNull.Value}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);
                error.Ptr = ptr;
                // result is cleared right after decoding, before the status check, so it is also
                // empty after a non-zero status.
                result.Clear();

                if (error.Ptr == 0)
                {
                    results.Clear();
                    // The direct casts need fk_Artikal to arrive as int and kolicina as decimal. A
                    // repeated article makes Dictionary.Add throw. Either failure returns the
                    // exception message.
                    foreach (DataRow row in r.Tables[0].Rows)
                        results.Add((int)row["fk_Artikal"],(decimal)row["kolicina"]);
                    DateTime datumDokumenta = DateTime.Now;
                    long fkDokument = 0;
                    // The second table is optional. Each header value is read only when its column
                    // exists and is not null; otherwise fkDokument stays 0 and the date stays the
                    // current time.
                    if (r.Tables.Count > 1 && r.Tables[1].Rows.Count > 0)
                    {
                        // Fk_Dokument is unboxed as long and DatumDokumenta as DateTime, so other
                        // stored types throw.
                        if (r.Tables[1].Columns.Contains("Fk_Dokument") && r.Tables[1].Rows[0]["Fk_Dokument"] != DBNull.Value) fkDokument = (long)r.Tables[1].Rows[0]["Fk_Dokument"];
                        if (r.Tables[1].Columns.Contains("DatumDokumenta") && r.Tables[1].Rows[0]["DatumDokumenta"] != DBNull.Value) datumDokumenta = (DateTime)r.Tables[1].Rows[0]["DatumDokumenta"];
                    }
                    result.Add(new Search.Result(1, 1, documentAlphaCode, documentNumber.ToString(), new object[] { fkDokument, datumDokumenta }));
                    // The emptiness test uses the quantities, so Errors(70) can come back while
                    // result already holds the summary entry.
                    return (results.Count > 0 ? null : new Errors(70));
                }
            }
            catch (Exception sqlEx)
            {
                error = new Errors(sqlEx.Message);
            }
            return error;
        }

        /// <summary>
        /// Deletes document ptr via sp_posDropDokument. Nothing is returned: success, error texts
        /// and exceptions end up only in the log.
        /// </summary>
        public void Drop(long ptr, int unit)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_posDropDokument via EpSignalAgent @fk_Dokument = {0}",
                    ptr);
            }
            string storedprocedure = "sp_posDropDokument";
            string database = "hubie_pos";
            try
            {
                object[][] parameters = new object[][]
                {
                    new object[] {"@fk_Dokument", ptr},
                    new object[] {"@sifra_Preduzeca", unit}
                };
                // Uses serviceNonQueryMethod and passes false as the final argument, unlike the
                // reads.
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceNonQueryMethod, database, parameters, null, null, storedprocedure, string.Empty, null, false);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);
                // The two texts are joined; an empty result is logged as ok and anything else as
                // an error, and the method ends the same way in both cases.
                string error = error2 + errorDB;
                if (string.IsNullOrEmpty(error)) {
                    Logger.Log.Warn("sp_posDropDokument via EpSignalAgent ok.");
                }
                else
                {
                    Logger.Log.Warn("sp_posDropDokument via EpSignalAgent error."+error);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warn("sp_posDropDokument via EpSignalAgent failed." + e.Message);
                
            }
        }

        /// <summary>
        /// Asks sp_posBesplatniRacun about a receipt total for the current sector. Returns true
        /// only when the first cell of the first table reads "1". Any exception returns false.
        /// </summary>
        public bool Gratis(int unit, decimal receipt)
        {
            string storedprocedure = "sp_posBesplatniRacun";
            string database = "hubie_pos";
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_posBesplatniRacun via EpSignalAgent @TotalRacuna = {0}",receipt);
            }
            try
            {
                // @fk_OrgJed uses the sector's Ptr, while GetDocument sends the sector's Id;
                // @EpSignal is always 1.
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_Preduzeca", unit},
                    new object[] {"@TotalRacuna", receipt},
                    new object[] {"@fk_OrgJed",this.host.User.Point.Sector.Ptr},
                    new object[] {"@EpSignal", 1}
                };
                // Uses the select method but with false as the final argument.
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, false);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);
                string error = error2 + errorDB;
                if (string.IsNullOrEmpty(error))
                {
                    Logger.Log.Warn("sp_posBesplatniRacun via EpSignalAgent ok.");
                }
                else
                {
                    Logger.Log.Warn("sp_posBesplatniRacun via EpSignalAgent error."+error);
                }

                // The cell is read even after a logged error. An empty first table throws here and
                // the catch returns false.
                return (r.Tables[0].Rows[0][0].ToString() == "1");
            }
            catch (Exception e)
            {
                Logger.Log.Warn("sp_posBesplatniRacun via EpSignalAgent failed." + e.Message);
                
            }
            return false;
        }

        /// <summary>
        /// Reads the partner's due days via sp_PosVratiPartnerValutacija into basket.Ptr2. Any
        /// failure returns an Errors with a fixed prefix and the exception message.
        /// </summary>
        public Errors PartnerDays(BasketWpos basket, int unit, int partner)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_VratiPartnerValutacija via EpSignalAgent (PartnerDays)");
            }
            try
            {
                string storedprocedure = "sp_PosVratiPartnerValutacija";
                string database = "hubie_pos";
                // Items are cleared before the call, so they are gone even when the lookup then
                // fails.
                basket.Items.Clear();
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_preduzeca", unit},
                    new object[] {"@Fk_Partner", partner}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);
                string error = error2 + errorDB;
                if (string.IsNullOrEmpty(error))
                {
                    Logger.Log.Warn("sp_VratiPartnerValutacija via EpSignalAgent ok.");
                }
                else
                {
                    Logger.Log.Warn("sp_VratiPartnerValutacija via EpSignalAgent error."+error);
                }
                // DaniValutacijePartner is read from the first row as text and parsed with
                // long.Parse. An absent column, empty text or non-integer text throws.
                basket.Ptr2 = long.Parse(r.Tables[0].Rows[0]["DaniValutacijePartner"].ToString());
                return null;
            }
            catch (Exception e)
            {
                var error = new Errors("PODACI O VALUTACIJI PARTNERA NISU DOSTUPNI SA BACK OFFICE-a. " + e.Message);
                Logger.Log.Warn("sp_VratiPartnerValutacija via EpSignalAgent Exception." + e.Message);
                return error;
            }
        }

        /// <summary>
        /// Reads the highest receipt number for unit, sector and cash point via
        /// sp_posVratiMaxBrojRacuna and stores the first cell in next. next changes only on
        /// success; error texts are logged but do not stop the read.
        /// </summary>
        public Errors ReceiptNext(int unit, int sector, int point, ref long next)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_posVratiMaxBrojRacuna via EpSignalAgent");
            }
            try
            {
                string storedprocedure = "sp_posVratiMaxBrojRacuna";
                string database = "hubie_pos";
                
                object[][] parameters = new object[][]
                {
                    new object[] {"@sifra_preduzeca", unit},
                    new object[] {"@fk_orgjed", sector},
                    new object[] {"@broj_kase", point}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);
                string error = error2 + errorDB;
                if (string.IsNullOrEmpty(error))
                {
                    Logger.Log.Warn("sp_posVratiMaxBrojRacuna via EpSignalAgent ok.");
                }
                else
                {
                    Logger.Log.Warn("sp_posVratiMaxBrojRacuna via EpSignalAgent error."+error);
                }
                // long.Parse rejects empty text, so a DBNull cell throws and the catch returns the
                // message with next unchanged.
                next = long.Parse(r.Tables[0].Rows[0][0].ToString());
                return null;
            }
            catch (Exception e)
            {
                var error=new Errors(e.Message);
                Logger.Log.Warn("sp_posVratiMaxBrojRacuna via EpSignalAgent Exception." + e.Message);
                return error;
            }
        }

        /// <summary>
        /// Logs a cashier in with sp_posLoginKasaGlobal and fills ticket from the first row on
        /// status 0. If the status is non-zero and unconditionalServerWorkRegistrationCheck is set,
        /// a status of 15 with session ids in a second table triggers a forced logoff on the local
        /// database.
        /// </summary>
        public Errors Ticket(Ticket ticket, string password, int point, string localdatabaseConnection, bool unconditionalServerWorkRegistrationCheck)
        {
            var error = new Errors(0);
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing sp_posLoginKasaGlobal via EpSignalAgent");
            }
            try
            {
                string storedprocedure = "sp_posLoginKasaGlobal";
                string database = "hubie_pos";
                object[][] parameters = new object[][]
                {
                    new object[] {"@password", password},
                    new object[] {"@BrojKase", point}
                };
                object o = WsProxy.CallWebService(this.PrenosPodatakaEpSignalConfiguration.service,this.PrenosPodatakaEpSignalConfiguration.serviceName, this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, database, parameters, null, null, storedprocedure, string.Empty, null, true);
                int ptr = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr);

                // Error texts are only logged here; the status code alone decides whether the
                // login succeeds.
                if (error2 != string.Empty)
                {
                    Logger.Log.Warn("via EpSignalAgent Last SP execution failed. Aborting creation (error)" + error2);
                }
                if (errorDB != string.Empty)
                {
                    Logger.Log.Warn("via EpSignalAgent Last SP execution failed. Aborting creation (errorDB)" + errorDB);
                }

                error.Ptr = ptr;
                if (error.Ptr == 0)
                {
                    // Direct unboxing casts need exact types: columns 0 to 2 int, columns 3 and 5
                    // DateTime, column 4 short, and column 6 Guid. Any other type throws
                    // InvalidCastException and goes to the catch below.
                    DataRow row = r.Tables[0].Rows[0];
                    ticket.Date = (DateTime)row[3];
                    ticket.Ptr=(int)row[0];
                    ticket.Sector=(int)row[1];
                    ticket.Session=(Guid)row[6];
                    ticket.Shift=(short)row[4];
                    ticket.Time=(DateTime)row[5];
                    ticket.User=(int)row[2];
                    return null;
                }
                else if (unconditionalServerWorkRegistrationCheck)
                {
                    // Reads the first cell of the second table. If that table has no rows, the
                    // indexer throws and the catch turns it into a message with a negative code.
                    if (ptr == 15 && r.Tables.Count > 1 && r.Tables[1].Rows[0][0].ToString().Length > 0)
                    {
                        error2 = ForcedLogoffCashier(password, r.Tables[1].Rows[0][0].ToString(),
                                                     localdatabaseConnection, point);
                        // Appends a new line followed by the logoff's error text, which is empty
                        // when the logoff succeeded.
                        error.Message += "\n" + error2;
                    }
                }
            }
            catch(Exception e)
            {
                error.Message= e.Message;
                Logger.Log.Warn("via EpSignalAgent Last SP execution failed. Aborting creation (Exception)" +e.Message);
                // A SqlException with Number 17 maps to -1, and every other exception maps to -2.
                // For example, an InvalidCastException from the ticket casts gives -2.
                error.Ptr = (e is System.Data.SqlClient.SqlException ?((System.Data.SqlClient.SqlException)e).Number == 17 ? -1 : -2: -2);
                
            }
            return error;

        }

        /// <summary>
        /// Runs sp_posForcedCashierLogoff directly on the SQL Server database named by
        /// localdatabaseConnection, passing password, cash point and session ids. Returns empty
        /// text on success, or the exception message on any failure, including failure to open the
        /// connection.
        /// </summary>
        string ForcedLogoffCashier(string password, string idSessions, string localdatabaseConnection, int posNumber)
        {
            string error = string.Empty;
            using (SqlConnection connection = new SqlConnection(localdatabaseConnection))
            {
                try
                {
                    SqlCommand command = new SqlCommand("sp_posForcedCashierLogoff", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    // Allows the command 60 seconds before it times out.
                    command.CommandTimeout = 60;
                    // The password is declared as NVarChar of size 50 and the session ids as
                    // VarChar.
                    command.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                    command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = posNumber;
                    command.Parameters.Add("@idsessions", SqlDbType.VarChar).Value = idSessions;
                    command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                    connection.Open();

                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                finally
                {
                    // The explicit close runs even after an exception, and the using block then
                    // disposes the connection as well.
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// Finishes fiscal printing of document ptr with task sp_PosDokumentStampaFiskalKraj.
        /// Status handling matches the procedure-name Basket overload: null on 0, the status when
        /// it indexes Strings.List, else 149.
        /// </summary>
        public Errors DocumentFiscalPrint(long ptr, bool check)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Calling procedure sp_PosDokumentStampaFiskalKraj via EpSignalAgent for document {0}.", ptr);
            }
            var error = new Errors(149);
            EpSignalAgentTaskType task = EpSignalAgentTaskType.sp_PosDokumentStampaFiskalKraj;
            try
            {
                string databaseName = "HubiePos_Razmena";
                string storedprocedurePresentation = "sp_SignalUniverzalnaProcedura";
                var table = EpAgentHelperUtil.SqlDataTableGenerator();
                var row = table.NewRow();
                row["t1_bigint_0"] = ptr;
                // The boolean check is stored as given in the int column t1_int_0.
                row["t1_int_0"] = check;
                table.Rows.Add(row);
                
                var tables = new DataTable[] { table };
                var tabletasklist = new List<object[]>() { new object[] { "@Task", (int)task } };
                var tablelist = new List<object[]>() { new object[] { "@Tabela0", "dbo.tabela_Replika1" } };
                object o = WsProxy.CallWebService(
                    this.PrenosPodatakaEpSignalConfiguration.service,
                    this.PrenosPodatakaEpSignalConfiguration.serviceName,
                    this.PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName,
                    tabletasklist.ToArray(), tables, tablelist.ToArray(), storedprocedurePresentation, string.Empty, null, true);
                int ptr2 = -1;
                string error2 = string.Empty;
                string errorDB = string.Empty;

                WsProxyHelper s = new WsProxyHelper();
                DataSet r = s.Decompress_DataSet((byte[])o, ref error2, ref errorDB, ref ptr2);

                error.Ptr = ptr2;
                if (error.Ptr == 0)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Error("Exception has been detected while trying to call procedure sp_PosDokumentStampaFiskalKraj via EpSignalAgent. Cancelling procedure execution", exception);
                error = new Errors(149);
            }
            if (error != null)
            {
                if (error.Ptr <= 0 || error.Ptr >= Albeno.Pos.UI.Strings.List.Length)
                {
                    error.Ptr = 149;
                }
            }
            return error;
        }

        /// <summary>
        /// Returns the ptr field.
        /// </summary>
        public string Ptr
        {
            get { return ptr; }
        }

        /// <summary>
        /// Returns the ticket count given to the constructor.
        /// </summary>
        public uint Tickets
        {
            get { return tickets; }
        }
    }
}
