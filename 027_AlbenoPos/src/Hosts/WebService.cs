/*
 * Wraps a back-office web service for the point of sale. Each public method packs its arguments
 * into stored-procedure parameters and sends them through WsProxy.CallWebService, using the
 * endpoint settings held in PrenosPodatakaEpSignalConfiguration. It then unpacks the byte[] reply
 * with WsProxyHelper.Decompress_DataSet and maps the returned tables onto the caller's
 * collections, baskets or helper objects. Reads call named procedures in the hubie_pos catalog
 * with name/value pairs; writes call sp_SignalUniverzalnaProcedura in HubiePos_Razmena with an
 * @Task code and DataTables from EpAgentHelperUtil.SqlDataTableGenerator, whose generic t1_*
 * columns carry values by position. Most methods return null on success and an Errors object
 * otherwise, so a caller must treat any non-null result as failure even when its Ptr still holds
 * the success code. Some calls depend on earlier ones: GetPosCloseDayDetailsLog sends the GUID
 * that GetPosCloseDayHeaderLog stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.Hosts {
	// Web service communication class

	internal class WebService : IServer {
		/// <summary>
		/// Supplies the logged-in user and sector, read by GetDocument, Gratis, AdvanceFiscalsItems
		/// and the Basket overload that loads an existing document. A missing user or point throws
		/// wherever it is read. In AdvanceFiscalsItems the read happens before the try, so that
		/// exception reaches the caller instead of becoming an error result.
		/// </summary>
		readonly Host host;
		readonly string ptr;
		readonly string point;
		/// <summary>
		/// Set once by the constructor and only handed out through the Tickets property.
		/// </summary>
		readonly uint tickets;

		/// <summary>
		/// Endpoint settings built from the IP passed to the constructor. Every web call in this
		/// class reads service and serviceName from it, plus serviceSelectMethod, or
		/// serviceNonQueryMethod in the case of Drop.
		/// </summary>
		private PrenosPodatakaEpSignalConfiguration PrenosPodatakaEpSignalConfiguration;
		/// <summary>
		/// Built over the same configuration object as the direct web calls. In this class it is
		/// used only by Adapters.
		/// </summary>
		private IBackOfficeCommunicationAdapter communicationadapter;
		/// <summary>
		/// Maps a returned DataSet into a BackCollection, and in two cases a payment list too. Used
		/// by both Back overloads and GetDocumentRefund. It is created by its field initializer, so
		/// it exists before the constructor body runs.
		/// </summary>
		private IBackOfficeDataAdapter backOfficeDataAdapter = new BackOfficeDataAdapter();

		/// <summary>
		/// The configuration must be created before the communication adapter, because the adapter
		/// is given it. host and tickets are stored as passed, with no null checks.
		/// </summary>
		public WebService(Host host, string epSignalIP, uint tickets) {
			this.host = host;
			PrenosPodatakaEpSignalConfiguration = new PrenosPodatakaEpSignalConfiguration(epSignalIP);
			communicationadapter = new EpSignalCommunicationAdapter(PrenosPodatakaEpSignalConfiguration);
			this.tickets = tickets;
		}

		/// <summary>
		/// Reports each adapter together with this machine's name and its OS platform and version
		/// string, passing the leading 1 unchanged. A null or empty collection sends nothing. The
		/// try encloses the whole loop, so the first report that throws ends the loop without a
		/// trace. Later adapters are then not reported, and the caller gets no sign of the failure.
		/// </summary>
		public void Adapters(AdapterCollection adapters) {
			if (adapters != null && adapters.Count > 0) {
				try {
					foreach (Adapter adapter in adapters) {
						communicationadapter.Adapters(1, Environment.MachineName, Environment.OSVersion.Platform.ToString(),
							Environment.OSVersion.Version.ToString(), adapter);
					}
				} catch {
				}
			}
		}

		/// <summary>
		/// Loads the lines of an existing receipt, picked by register number and receipt number,
		/// into backs through backOfficeDataAdapter. Returns null when the status is success and
		/// the first table has rows. A success with no rows returns Ptr 126, and any other status
		/// is handed back in Ptr unchanged.
		/// </summary>
		public Errors Back(BackCollection backs, int point, long receipt, int model, int unit, int lang) {
			// Starts as success. If an exception occurs before the server status is copied, the
			// returned object still carries the success Ptr, and only its Message and the fact
			// that it is not null show the failure.
			Errors errors = new Errors(Errors.SUCCESS);

			string storedProcedure = "sp_posGetStavkeRacuna";
			string databaseName = "hubie_pos";

			// Each inner array is one name/value pair. model is sent as @DaliKaucije, and
			// @lokalniUpit is always false in this call.
			object[][] parameters = new object[][] {
				new object[] { "@sifra_preduzeca", unit }, new object[] { "@jezik_id", lang },
				new object[] { "@brojKase", point }, new object[] { "@brojRacuna", receipt },
				new object[] { "@DaliKaucije", model },
				new object[] { "@lokalniUpit", false }
			};

			try {
				// The reply is cast to byte[] below. A reply of any other type throws
				// InvalidCastException, which lands in the catch and sets only Message.
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				// Decompress_DataSet writes the procedure status into ptr and any service or
				// database message into error and errorDB. This method looks only at ptr; the two
				// messages are read and then dropped.
				DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					// Both tests are needed: a successful call can return no table at all, and
					// reading Tables[0] would then throw.
					if (results.Tables.Count > 0 && results.Tables[0].Rows.Count > 0) {
						backOfficeDataAdapter.Back(results, backs);
                        return null; //errors
                    } else {
						// 126 is the code this class uses when the call succeeded but returned no
						// rows, here and in the other Back overload and GetDocumentRefund.
						errors.Ptr = 126;
                    }
                }
			} catch (Exception exc) {
				// Only Message is set. Ptr keeps what it held when the exception occurred: the
				// success code, or the server status if that had already been copied.
				errors.Message = exc.Message;
			}

			return errors; //errors
			
		}

		public Errors Back(BackCollection backs, IList<PaymentInfo> payments, int point, long documentId,
			int unit, int lang, int sector, DateTime maxDupd) {
			Errors errors = new Errors(Errors.SUCCESS);

			string storedProcedure = "sp_VratiStavkeDokumentaZaImportPOS";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@Sifra_Preduzeca", unit }, new object[] { "@Jezik_Id", lang }, new object[] { "@Kor_Id", 1 },
				new object[] { "@Fk_Dokument", documentId }, new object[] { "@MAX_DUPD", maxDupd },
				new object[] { "@brojKase", point }, new object[] { "@Fk_OrgJed", sector }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					if (results.Tables.Count > 0 && results.Tables[0].Rows.Count > 0) {
						// Passing payments lets the adapter fill both the line collection and the
						// payment list from the same DataSet.
						backOfficeDataAdapter.Back(results, backs, payments);
                        return null; //errors
                    } else {
						// Uses the same no-rows code as the receipt overload, so callers can treat
						// an empty document the same way on both paths.
						errors.Ptr = 126;
					}
				}
            } catch (Exception exc) {
            // Exception text replaces the message. Ptr is left as it was, which may still be the
            // success code.
            errors.Message = exc.Message;
            }

            return errors; //errors
		}

		/// <summary>
		/// Asks the server to check documentId against maxDupd before an import. Unlike Back, it
		/// reads no rows: a success status alone returns null, and any other status is returned in
		/// Ptr.
		/// </summary>
		public Errors BackCheck(long documentId, int unit, int lang, DateTime maxDupd) {
			Errors errors = new Errors(Errors.SUCCESS);
			string storedProcedure = "sp_ProveraDokumentaZaImportPOS";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@Sifra_Preduzeca", unit }, new object[] { "@Jezik_Id", lang }, new object[] { "@Kor_Id", 1 },
				new object[] { "@Fk_Dokument", documentId }, new object[] { "@MAX_DUPD", maxDupd }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				// The DataSet is not used; the call is made only for the status it returns.
				DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
                    return null; //errors
                }
			} catch (Exception exc) {
            errors.Message = exc.Message;
            }

			return errors; //errors

		}

		/// <summary>
		/// Runs sp_ObradaDokumentaImportPOS for documentId with the given user, register and
		/// backsGuid. As in BackCheck, the status alone decides the result, and an exception sets
		/// only Message.
		/// </summary>
		public Errors BackFinish(long documentId, int unit, int lang, int user, int pointId, Guid backsGuid) {
			Errors errors = new Errors(Errors.SUCCESS);
			string storedProcedure = "sp_ObradaDokumentaImportPOS";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@Sifra_Preduzeca", unit }, new object[] { "@Jezik_Id", lang }, new object[] { "@Kor_Id", user },
				new object[] { "@Broj_Kase", pointId }, new object[] { "@Fk_Dokument", documentId }, new object[] { "@Pk_Guid_Racuna", backsGuid }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS)
                {
                    return null; //errors
                }
			} catch (Exception exc) {
            errors.Message = exc.Message;
            }

			return errors; //errors

		}

        /// <summary>
        /// Sends a receipt header and its items as one universal-procedure task,
        /// sp_InsertZaglavljeDokumentRazduzenjeAmbasadeStavke, in two tables: one header row and
        /// one detail row per item. The reply is checked for status, service message and database
        /// message in turn. Any rejection becomes Ptr = Errors.PARAMETERS, with the server text
        /// only logged, so the caller gets a generic code and no message.
        /// </summary>
        public Errors Basket(DocumentReceiptHeader header, IList<DocumentReceiptItem> items, string comment, 
            int fkPartner, int user, int unit, int lang, GenerateFiscalizationParameter generateFiscalizationParameter) {
            // When debug logging is on, the header is read here, before the try. A null header
            // then throws straight to the caller instead of becoming an error result.
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_InsertZaglavljeDokumentRazduzenjeAmbasade i stavke (sp_SignalUniverzalnaProcedura) @BrojRacuna = {0} @fk_Partner = {1}, @fk_Kasir = {2}", header.BrojRacuna, fkPartner, user);
            }
            Errors errors = new Errors(Errors.SUCCESS);

            try {
			    string databaseName = "HubiePos_Razmena";
			    string storedProcedure = "sp_SignalUniverzalnaProcedura";

			    // SqlDataTableGenerator returns a table with generic typed columns. Each value's
			    // meaning comes only from its position, which must match what the server reads for
			    // this task code.
			    DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
			    DataRow dataRowHeader = dataTableHeader.NewRow();

			    dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
			    dataRowHeader["t1_int_1"] = lang; //@Jezik_Id
			    dataRowHeader["t1_bigint_0"] = header.BrojRacuna; //@BrojRacuna
                dataRowHeader["t1_nvarchar0"] = header.Pk_Guid; //@Pk_Guid
                dataRowHeader["t1_int_2"] = header.Fk_Orgjed; //@fk_OrgJed
			    dataRowHeader["t1_int_3"] = header.BrojKase; //@BrojKase
			    dataRowHeader["t1_nvarchar1"] = comment; //@Komentar
			    dataRowHeader["t1_int_4"] = fkPartner; //@fk_Partner

                // A null generateFiscalizationParameter throws here and ends in the outer catch. A
                // null hub only leaves the two fiscal columns unset.
                var fiscalReceiptHub = generateFiscalizationParameter.GenerateReceiptateReceipt;
                if (fiscalReceiptHub != null) {
                    // Only a positive number from GetFiscalReceipt(false) makes the header carry
                    // the generated text and that number. A result of zero or less leaves both
                    // positions empty.
                    int fiskalniRedniBroj = fiscalReceiptHub.GetFiscalReceipt(false);
                    if (fiskalniRedniBroj > 0) {
                        dataRowHeader["t1_nvarchar2"] = fiscalReceiptHub.Generate(false);
                        dataRowHeader["t1_int_5"] = fiskalniRedniBroj;
                    }
                }

                // After this point dataRowHeader is reused for the detail rows, so no further
                // header value can be set through that variable.
                dataTableHeader.Rows.Add(dataRowHeader);

			    DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
			    // Counts items from 1 so that the comparison below can recognise the last row.
			    int brojItema = 0;

			    foreach (DocumentReceiptItem item in items) {

                    if (Logger.Log.IsDebugEnabled) {
                        Logger.Log.DebugFormat("Priprema parametara za stavke: @fk_Artikal = {0}, @Kolicina = {1}, @CenaBezPopusta = {2}, @Prodajnacena = {3}, @Fk_poreskastopa = {4}, @Fk_artikalEan = {5}, @PrPorez = {6}",
                            item.Fk_artikal, item.Kolicina, item.CenaBezPopusta, item.Prodajnacena, item.Fk_poreskastopa, item.Fk_artikalEan, item.PrPorez);
                    }
                    brojItema++;
				    dataRowHeader = dataTableDetail.NewRow();
				    dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
				    // Detail rows carry 0 as the receipt number; only the header row carries
				    // header.BrojRacuna.
				    dataRowHeader["t1_bigint_0"] = 0; //@BrojRacuna
				    dataRowHeader["t1_int_1"] = item.Fk_artikal; //@fk_Artikal
                    dataRowHeader["t1_numeric0"] = item.Kolicina; //@Kolicina
                    dataRowHeader["t1_numeric1"] = item.Prodajnacena; //@Prodajnacena
                    dataRowHeader["t1_int_2"] = item.Fk_poreskastopa; //@Fk_poreskastopa
				    dataRowHeader["t1_int_3"] = item.SifraPS; //@SifraPS
				    dataRowHeader["t1_numeric2"] = item.PrPorez; //@PrPorez
				    dataRowHeader["t1_numeric3"] = item.PrPorStopa; //@PrPorStopa
				    dataRowHeader["t1_numeric4"] = item.CenaBezPopusta; //@CenaBezPopusta
				    dataRowHeader["t1_int_4"] = item.Fk_artikalEan; //@Fk_artikalEan
				    // Stores the bool result of the comparison: true only for the final item. With
				    // three items the rows carry false, false and true; with one item that row
				    // gets true.
				    dataRowHeader["t1_int_5"] = brojItema == items.Count; //@flag_dodatni_popust
				    dataTableDetail.Rows.Add(dataRowHeader);
			    }

			    DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail };
                // The @Task value, cast from EpSignalAgentTaskType, tells
                // sp_SignalUniverzalnaProcedura what to do with the tables. The name list has one
                // entry per DataTable, in the same order, and both entries here are
                // dbo.tabela_Replika1.
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_InsertZaglavljeDokumentRazduzenjeAmbasadeStavke } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                        new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                    };

				// This CallWebService overload takes the task parameters, the DataTables and their
				// names instead of plain name/value pairs.
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();

                // The inner try turns every kind of rejection into an exception, so a single catch
                // handles a bad status, a service message and a database message alike.
                try {
                    wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                    errors.Ptr = ptr;

                    // The checks run in a fixed order: status, then service message, then database
                    // message. The first one that fails decides the text that is logged.
                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        // The text comes from Strings.List at index Errors.DS. The catch only logs
                        // it and does not store it in errors.
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    return null; //errors
                } catch (Exception e) {
				    // Every inner failure becomes PARAMETERS, including a cast or decompression
				    // exception. Message stays empty, because the exception text goes only to the
				    // log.
				    errors.Ptr = Errors.PARAMETERS;
                    Logger.Log.Warn("DokumentRazduzenjeAmbasade creation failed." + e.Message);
                }

                // Keeps Ptr inside the index range of Strings.List so a caller can look up its
                // text. A value of 0 or below, or one at or past the list length, becomes
                // PARAMETERS.
                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
                Logger.Log.Warn("Rolling back sp_InsertZaglavljeDokumentRazduzenjeAmbasade/Stavke via EpSignalAgent");
            } catch (Exception exc) {
                // Failures while building the tables or calling the service land here. Message
                // gets the exception text, but Ptr keeps its earlier value, which can still be the
                // success code.
                errors.Message = exc.Message;
                Logger.Log.Warn("Exception sp_InsertZaglavljeDokumentRazduzenjeAmbasade/Stavke via EpSignalAgent:Error=" + exc.Message);
            }

            return errors; //errors

        }

        /// <summary>
        /// Sends a basket as a header and lines with task sp_posVirmanKrajZaglavljeStavke. On
        /// success it stores the new server-side document id in basket.DropServer. Unlike the other
        /// creation overloads it keeps the server's explanation: BuildVirmanUserMessage turns a
        /// rejection into readable text, returned with Ptr = Errors.PARAMETERS.
        /// </summary>
        public Errors Basket(Basket basket, string documentTypeCode, int unit, int sector, int lang, int year, int user, Guid guidReceipt, string parameterDocHelper) {
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent @datum = {0} @fk_Partner = {1}, @fk_Kasir = {2}",
                    basket.Date, basket.Partner, user);
            }
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura"; //"sp_posVirmanKrajZaglavlje";

                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();

                dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca;
                dataRowHeader["t1_int_1"] = lang; //@Jezik_Id;
                dataRowHeader["t1_int_2"] = year; //@fk_Godina;
                dataRowHeader["t1_datetime0"] = basket.Date; //@datum;
                dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed;
                dataRowHeader["t1_int_4"] = basket.Partner; //@fk_Partner;
                dataRowHeader["t1_int_5"] = user; //@fk_Kasir;
                                                  // 1.5 dodatni parametri za sp_posVirmanKrajZaglavlje @VSL (šifra dokumenta) i @KupacId (kupacId za pravna lica određen šemom ACC_GRUPY_PARTNERA_ARTIKALA)
                if (documentTypeCode != null) {  //@VSL
                    // Optional header values are written only when supplied. A null code,
                    // Guid.Empty, or a null or empty helper string leaves its position unset.
                    dataRowHeader["t1_nvarchar0"] = documentTypeCode;
                }

                if (guidReceipt != Guid.Empty) {  // @pk_Guid
                    // The GUID travels as its string form in a text position.
                    dataRowHeader["t1_nvarchar1"] = guidReceipt.ToString();
                }

                if (!string.IsNullOrEmpty(parameterDocHelper)) {  // @parameterDocHelper
                    dataRowHeader["t1_nvarchar2"] = parameterDocHelper;
                }

                dataTableHeader.Rows.Add(dataRowHeader);

                DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                int brojItema = 0;

                foreach (Basket.Item item in basket.Items) {
                    brojItema++;
                    dataRowHeader = dataTableDetail.NewRow();
                    dataRowHeader["t1_bigint_0"] = 0; //@drop
                    dataRowHeader["t1_int_0"] = 0; //@kolona
                    dataRowHeader["t1_int_1"] = unit; //@Sifra_Preduzeca
                    dataRowHeader["t1_int_2"] = year; //@fk_Godina
                    dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                    dataRowHeader["t1_int_4"] = item.Ptr; //@fk_Artikal
                    dataRowHeader["t1_numeric0"] = item.Count; //@kolicina
                    dataRowHeader["t1_numeric1"] = item.Price; //@cena
                    dataRowHeader["t1_numeric2"] = item.Off; //@Rabat
                    dataRowHeader["t1_numeric3"] = item.PriceOff; //@Fk_artikalEan
                    dataRowHeader["t1_int_5"] = item.Tariff; //@flag_dodatni_popust
                    dataRowHeader["t1_int_6"] = item.Ean; //@Fk_artikalEan
                    // Same last-row flag as the other header-and-lines tasks: with two items, row
                    // 1 gets false and row 2 gets true.
                    dataRowHeader["t1_int_7"] = brojItema == basket.Items.Count; //@flag_dodatni_popust
                    dataTableDetail.Rows.Add(dataRowHeader);
                }

                DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail };
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posVirmanKrajZaglavljeStavke } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                        new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                    };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                // A null reply is caught before the byte[] cast and decompression, so it gets its
                // own fixed message and a PARAMETERS code instead of passing on a null.
                if (wsProxy == null) {
                    // Communication failure or exception from web service (null response).
                    errors.Ptr = Errors.PARAMETERS;
                    errors.Message = "EpSignal servis nije vratio odgovor.";
                    Logger.Log.Warn("VirmanZaglavlje creation failed. EpSignal servis nije vratio odgovor (wsProxy = null).");
                    return errors;
                }

                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;

                DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                // Both messages are logged when present. They take part in the decision below only
                // together with the status.
                if (!string.IsNullOrEmpty(errorDB)) {
                    Logger.Log.WarnFormat("SP returned errorDB (Ptr={0}): {1}", ptr, errorDB);
                }

                if (!string.IsNullOrEmpty(error)) {
                    Logger.Log.WarnFormat("SP returned error (Ptr={0}): {1}", ptr, error);
                }

                // hasResult guards the Tables[0].Rows[0] read, so a missing DataSet, a missing
                // table or an empty first table cannot throw there.
                bool hasResult = (results != null && results.Tables.Count > 0 && results.Tables[0].Rows.Count > 0);
                // Success needs all four: a success status, no service message, no database
                // message and at least one row. A success status with an empty table is still
                // treated as a rejection.
                if (ptr == Errors.SUCCESS && string.IsNullOrEmpty(error) && string.IsNullOrEmpty(errorDB)) {
                    if (hasResult) {
                        // Create successful. Read new Drop server.
                        basket.DropServer = Converter.Convert2Long(results.Tables[0].Rows[0][0]);
                        return null; //errors
                    }
                }

                // Create failed => Rolling back.
                string serverMessage = !string.IsNullOrEmpty(errorDB) ? errorDB : error;
                // The database message is preferred over the service message, and either may be
                // empty. The server status is not kept: Ptr is always PARAMETERS on this path, and
                // the details go into Message.
                errors.Ptr = Errors.PARAMETERS;
                // BuildVirmanUserMessage runs inside the try. If the line number in the server
                // text is too large for int.Parse, the resulting OverflowException is caught below
                // and its text becomes the message.
                errors.Message = BuildVirmanUserMessage(serverMessage, basket);
                Logger.Log.WarnFormat("VirmanZaglavlje creation failed (Ptr={0}): {1}", ptr, errors.Message);
                Logger.Log.Warn("Rolling back sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent");

            } catch (Exception e) {
                // Ptr stays at the success code here, so only the message and the non-null return
                // mark the failure.
                errors.Message = e.Message;
                Logger.Log.Warn("Exception sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent:Error=" + e.Message);
            }

            return errors; //errors
        }

        // Build a user-friendly message from the technical SP/EpSignal error.
        // Names the rejected item when the message gives its ordinal number.
        private static string BuildVirmanUserMessage(string serverMessage, Basket basket) {
            // Cleaning comes first so the pattern is matched against trimmed lines, with the
            // NULL-status warning already removed.
            string msg = CleanServerMessage(serverMessage);

            // Looks for the line-number phrase in the server text and captures the digits that
            // follow, allowing any whitespace after the colon.
            var m = Regex.Match(msg, @"Greska prilikom upisa stavke rb:\s*(\d+)");
            if (m.Success) {
                // rb is 1-based: with rb = 2 and three items, the loop returns the second item. A
                // value of 0, or one larger than the item count, matches nothing, and the cleaned
                // message is returned as it is.
                int rb = int.Parse(m.Groups[1].Value);
                int idx = 0;

                foreach (var item in basket.Items) {
                    idx++;

                    if (idx == rb) {
                        // The quantity is printed with at most three decimals in the current
                        // culture: 1.5 prints as 1.5, 2 as 2 and 0.12345 as 0.123. The cleaned
                        // server text follows on a new line.
                        return string.Format(
                            "Server nije prihvatio stavku {0} (artikal {1}, kolicina {2:0.###}).{3}{4}",
                            rb, item.Ptr, item.Count, Environment.NewLine, msg);
                    }
                }
            }

            // An empty cleaned message gets a fixed fallback text. This happens when the server
            // sent nothing, or only the NULL-status warning.
            return msg.Length > 0
                ? msg
                : "Virman nije upisan na serveru, a server nije vratio opis greske. Proverite log EpSignal servisa.";
        }

        /// <summary>
        /// Trims each line of the server text, drops blank lines and any line mentioning a NULL
        /// return status, and joins the rest with Environment.NewLine. Null or empty input gives an
        /// empty string. Example: the lines "  A ", "", "X attempted to return a status of NULL"
        /// and "B" become "A", a newline, and "B".
        /// </summary>
        private static string CleanServerMessage(string serverMessage) {
            if (string.IsNullOrEmpty(serverMessage)) {
                return string.Empty;
            }

            var result = new System.Text.StringBuilder();

            // CRLF is turned into LF first, so one split on '\n' handles both line endings. A
            // stray '\r' left at either end of a line is then removed by Trim.
            foreach (string line in serverMessage.Replace("\r\n", "\n").Split('\n')) {
                string trimmed = line.Trim();

                if (trimmed.Length == 0) {
                    continue;
                }

                // The match ignores case and may sit anywhere in the line; the whole line is
                // dropped.
                if (trimmed.IndexOf("attempted to return a status of NULL", StringComparison.OrdinalIgnoreCase) >= 0) {
                    continue;
                }

                // The separator is added before every line except the first, so the result has no
                // leading or trailing newline.
                if (result.Length > 0) {
                    result.Append(Environment.NewLine);
                }

                result.Append(trimmed);
            }

            return result.ToString();
        }

        /// <summary>
        /// Sends a basket with task sp_posProfakturaZaglavljeStavkeLogAkcija in three tables:
        /// header, lines and a per-line discount log. On success it stores the created id in
        /// basket.DropServer. Detail rows carry the 1-based line number instead of a last-row flag,
        /// and every discount row repeats that number so it points to its line. Any server
        /// rejection becomes Ptr = Errors.PARAMETERS with no message.
        /// </summary>
        public Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, CartContext cartContext) {
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura"; //"sp_posProfakturaZaglavlje";

                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();

                dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = lang; //@Jezik_Id
                dataRowHeader["t1_int_2"] = year; //@fk_Godina
                dataRowHeader["t1_datetime0"] = basket.Date; //@datum
                dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                dataRowHeader["t1_int_4"] = basket.Partner; //@fk_Partner
                dataRowHeader["t1_int_5"] = user; //@fk_Kasir
                // A null comment leaves the position unset, while an empty string is still sent.
                if (comment != null) {
                    dataRowHeader["t1_nvarchar0"] = comment; //@Komentar
                }

                // cartContext itself is not null-checked: a null context throws and ends in the
                // outer catch. A source document is linked only when its id is positive.
                if ((cartContext.Source != null) && (cartContext.Source.DocumentId > 0)) {
                    dataRowHeader["t1_bigint_0"] = cartContext.Source.DocumentId; //@fk_Dokument
                }

                dataTableHeader.Rows.Add(dataRowHeader);

                DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                // The log table is part of the request even when no item has a discount, so the
                // server always receives three tables from this method.
                DataTable dataTableDetailLog = EpAgentHelperUtil.SqlDataTableGenerator();
                int brojItema = 0;

                foreach (Basket.Item item in basket.Items) {
                    brojItema++;
                    dataRowHeader = dataTableDetail.NewRow();
                    dataRowHeader["t1_bigint_0"] = 0; //@drop
                    dataRowHeader["t1_int_0"] = 0; //@kolona
                    dataRowHeader["t1_int_1"] = unit; //@Sifra_Preduzeca
                    dataRowHeader["t1_int_2"] = year; //@fk_Godina
                    dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                    dataRowHeader["t1_int_4"] = item.Ptr; //@fk_Artikal
                    dataRowHeader["t1_numeric0"] = item.Count; //@kolicina;
                    dataRowHeader["t1_numeric1"] = item.Price; //@cena;
                    dataRowHeader["t1_numeric2"] = item.Off; //@Rabat;
                    dataRowHeader["t1_numeric3"] = item.PriceOff; //@Fk_artikalEan;
                    dataRowHeader["t1_int_5"] = item.Tariff; //@flag_dodatni_popust;
                    dataRowHeader["t1_int_6"] = item.Ean; //@Fk_artikalEan;
                    // The 1-based position of the line: with three items the rows carry 1, 2 and
                    // 3.
                    dataRowHeader["t1_int_7"] = brojItema; //@flag_dodatni_popust;
                    dataTableDetail.Rows.Add(dataRowHeader);

                    // An item with no discount entries adds nothing to the log table. One item
                    // with two discounts adds two rows with the same line number.
                    if (item.BasketItemDiscountLog != null && item.BasketItemDiscountLog.Count > 0) {
                        foreach (BasketItemDiscountLog itemDiscount in item.BasketItemDiscountLog) {
                            dataRowHeader = dataTableDetailLog.NewRow();
                            dataRowHeader["t1_bigint_0"] = 0;
                            dataRowHeader["t1_bigint_1"] = 0;
                            dataRowHeader["t1_int_0"] = item.Ptr; //@Fk_PosZaglavlje
                            dataRowHeader["t1_int_1"] = 1; //@typ
                            dataRowHeader["t1_bigint_2"] = itemDiscount.Fk_Akcija; //@Fk_Akcija
                            dataRowHeader["t1_int_2"] = itemDiscount.TipAkcije; //@TipAkcije
                            dataRowHeader["t1_numeric0"] = itemDiscount.Kolicina_Izlaz; //@Kolicina_Izlaz
                            dataRowHeader["t1_numeric1"] = itemDiscount.CenaCenovnik; //@CenaCenovnik
                            dataRowHeader["t1_numeric2"] = itemDiscount.IznosPopusta; //@IznosPopusta
                            dataRowHeader["t1_numeric3"] = itemDiscount.ProcenatPopusta; //@ProcenatPopusta
                            dataRowHeader["t1_numeric4"] = itemDiscount.AkcijskaCena; //@AkcijskaCena
                            dataRowHeader["t1_int_3"] = brojItema; //@broj_stavke
                            dataTableDetailLog.Rows.Add(dataRowHeader);
                        }
                    }
                }

                // The inner try covers the call and the reading of the reply. Exceptions from
                // building the tables reach the outer catch instead, which does record their text.
                try {
                    DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail, dataTableDetailLog };
                    List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posProfakturaZaglavljeStavkeLogAkcija } };
                    List<object[]> parametersTableName = new List<object[]>()
                                                        {
                                                            new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                            new object[] { "@Tabela1", "dbo.tabela_Replika1" },
                                                            new object[] { "@Tabela2", "dbo.tabela_Replika1" }
                                                        };

                    object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                        PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);
                    int ptr = -1;
                    string error = string.Empty, errorDB = string.Empty;

                    DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                    errors.Ptr = ptr;

                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    // Reading Tables[0].Rows[0] throws when the server returned no rows. The catch
                    // then reports PARAMETERS, so an empty reply counts as a rejection.
                    basket.DropServer = Converter.Convert2Long(results.Tables[0].Rows[0][0]);
                    return null; //errors
                } catch {
                // The catch declares no exception variable, so the cause, including any server
                // text, is not kept anywhere.
                errors.Ptr = Errors.PARAMETERS;
                }

                // Keeps Ptr usable as an index into Strings.List; a value outside 1 to Length - 1
                // becomes PARAMETERS.
                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
            } catch (Exception exc) {
                // Only failures outside the inner try set Message, and Ptr keeps whatever value it
                // had.
                errors.Message = exc.Message;
            }

            return errors; //errors

        }

        /// <summary>
        /// Same three-table flow as the cart-context overload, sent with task
        /// sp_posProfakturaFizLiceZaglavljeStavkeLogAkcija. The partner is passed directly, and the
        /// header can carry a loyalty card id. Detail rows insert two DBNull positions, so the line
        /// number sits in t1_int_9, two positions later than in that overload.
        /// </summary>
        public Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, 
            int partner, string storedprocedureHeader, string storedprocedureDetails) {
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura"; //"sp_posProfakturaZaglavlje";

                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();

                dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = lang; //@Jezik_Id
                dataRowHeader["t1_int_2"] = year; //@fk_Godina
                dataRowHeader["t1_datetime0"] = basket.Date; //@datum
                dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                dataRowHeader["t1_int_4"] = partner; //@fk_Partner
                dataRowHeader["t1_int_5"] = user; //@fk_Kasir
                if (comment != null) {
                    dataRowHeader["t1_nvarchar0"] = comment; //@Komentar
                }
                // The card id is written only when a card is attached and its id is not empty.
                if ((basket.LoyaltyCardOnBasket != null) && (!string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))) {
                    dataRowHeader["t1_nvarchar1"] = basket.LoyaltyCardOnBasket.CardId; //@Loyalty_CardId
                }

                dataTableHeader.Rows.Add(dataRowHeader);

                DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                DataTable dataTableDetailLog = EpAgentHelperUtil.SqlDataTableGenerator();
                int brojItema = 0;

                foreach (Basket.Item item in basket.Items) {
                    brojItema++;
                    dataRowHeader = dataTableDetail.NewRow();
                    dataRowHeader["t1_bigint_0"] = 0; //@drop
                    dataRowHeader["t1_int_0"] = 0; //@kolona
                    dataRowHeader["t1_int_1"] = unit; //@Sifra_Preduzeca
                    dataRowHeader["t1_int_2"] = year; //@fk_Godina
                    dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                    dataRowHeader["t1_int_4"] = item.Ptr; //@fk_Artikal
                    dataRowHeader["t1_numeric0"] = item.Count; //@kolicina;
                    dataRowHeader["t1_numeric1"] = item.Price; //@cena;
                    dataRowHeader["t1_numeric2"] = item.Off; //@Rabat;
                    dataRowHeader["t1_numeric3"] = item.PriceOff; //@Fk_artikalEan;
                    dataRowHeader["t1_int_5"] = item.Tariff; //@flag_dodatni_popust;
                    dataRowHeader["t1_int_6"] = item.Ean; //@Fk_artikalEan;
                    // Both positions are explicitly set to DBNull.Value, so they are sent as NULL
                    // for every line.
                    dataRowHeader["t1_int_7"] = DBNull.Value; //@serbatremove1;
                    dataRowHeader["t1_int_8"] = DBNull.Value; //@serbatremove2;
                    dataRowHeader["t1_int_9"] = brojItema; //@flag_dodatni_popust;
                    dataTableDetail.Rows.Add(dataRowHeader);

                    if (item.BasketItemDiscountLog != null && item.BasketItemDiscountLog.Count > 0) {
                        foreach (BasketItemDiscountLog itemDiscount in item.BasketItemDiscountLog) {
                            dataRowHeader = dataTableDetailLog.NewRow();
                            dataRowHeader["t1_bigint_0"] = 0;
                            dataRowHeader["t1_bigint_1"] = 0;
                            dataRowHeader["t1_int_0"] = item.Ptr; //@Fk_PosZaglavlje
                            dataRowHeader["t1_int_1"] = 1; //@typ
                            dataRowHeader["t1_bigint_2"] = itemDiscount.Fk_Akcija; //@Fk_Akcija
                            dataRowHeader["t1_int_2"] = itemDiscount.TipAkcije; //@TipAkcije
                            dataRowHeader["t1_numeric0"] = itemDiscount.Kolicina_Izlaz; //@Kolicina_Izlaz
                            dataRowHeader["t1_numeric1"] = itemDiscount.CenaCenovnik; //@CenaCenovnik
                            dataRowHeader["t1_numeric2"] = itemDiscount.IznosPopusta; //@IznosPopusta
                            dataRowHeader["t1_numeric3"] = itemDiscount.ProcenatPopusta; //@ProcenatPopusta
                            dataRowHeader["t1_numeric4"] = itemDiscount.AkcijskaCena; //@AkcijskaCena
                            dataRowHeader["t1_int_3"] = brojItema; //@broj_stavke
                            dataTableDetailLog.Rows.Add(dataRowHeader);
                        }
                    }
                }

                try {
                    DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail, dataTableDetailLog };
                    List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posProfakturaFizLiceZaglavljeStavkeLogAkcija } };
                    List<object[]> parametersTableName = new List<object[]>()
                                                        {
                                                            new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                            new object[] { "@Tabela1", "dbo.tabela_Replika1" },
                                                            new object[] { "@Tabela2", "dbo.tabela_Replika1" }
                                                        };

                    object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                        PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);
                    int ptr = -1;
                    string error = string.Empty, errorDB = string.Empty;

                    DataSet results = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                    errors.Ptr = ptr;

                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    // An empty first table throws here, and the catch reports it as PARAMETERS.
                    basket.DropServer = Converter.Convert2Long(results.Tables[0].Rows[0][0]);
                    return null; //errors
                } catch {
                    errors.Ptr = Errors.PARAMETERS; //DOX3275
                }

                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
            } catch (Exception exc) {
                errors.Message = exc.Message;
            }

            return errors; //errors

        }

		/// <summary>
		/// Fills results with the rows sp_PosGetDostupneOrgJed returns for the given sector,
		/// marking flagged rows with "*". Returns null when at least one row came back and
		/// NO_MATCH_FOUND when the list is empty. A failed status is returned in Ptr, and any
		/// exception gives PARAMETERS.
		/// </summary>
		public Errors GetAvailableSectorRefund(Search.ResultCollection results, int unit, int sector, int lang) {
			// Starts as PARAMETERS, but once the call returns, the server status overwrites Ptr.
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_PosGetDostupneOrgJed";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@Sifra_preduzeca", unit },
				new object[] { "@Jezik_Id", lang },
				new object[] { "@Fk_OrgJed_Kase", sector }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					// results is cleared only after a success status, so on failure the caller's
					// collection keeps its old contents. An exception part-way through the loop
					// leaves the rows added so far.
					results.Clear();

					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						// Columns 0 and 1 must parse as integers, and column 3 must read as "True"
						// or "False". A NULL or any other text makes int.Parse or bool.Parse
						// throw, and the method returns PARAMETERS.
						results.Add(new Search.Result(int.Parse(record[0].ToString()), int.Parse(record[1].ToString()), record[2].ToString(),
							bool.Parse(record[3].ToString()) ? "*" : ""));
					}

					// A successful call with no rows is reported as NO_MATCH_FOUND, not as
					// success.
					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
				}
			} catch {
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		/// <summary>
		/// Lists the documents that sp_PosGetDokumentaInstrukcijePovracaja returns for a sector.
		/// The returned error text starts with the PARAMETERS string and appends any service and
		/// database messages, each followed by a newline, while Ptr carries the server status.
		/// </summary>
		public Errors GetAvailableDocumentsRefund(Search.ResultCollection results, int unit, int sector, int lang) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_PosGetDokumentaInstrukcijePovracaja";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@Sifra_preduzeca", unit },
				new object[] { "@Jezik_Id", lang },
				new object[] { "@Fk_OrgJed", sector }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string errorWs = string.Empty;
				string errorDbWs = string.Empty;
				// Starting from the generic text means the message is never empty, even when the
				// server sent none.
				string error = Strings.List[Errors.PARAMETERS];
				WsProxyHelper wsProxyHelper = new WsProxyHelper();
				DataSet results1 = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref errorWs, ref errorDbWs, ref ptr);

				errors.Ptr = ptr;

				if (!string.IsNullOrEmpty(errorWs)) {
					error = error + errorWs + Environment.NewLine;
				}

				if (!string.IsNullOrEmpty(errorDbWs)) {
					error = error + errorDbWs + Environment.NewLine;
				}

				// A new Errors is built from the combined text, and Ptr is copied onto it again so
				// the server status is not lost.
				errors = new Errors(error);
				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					results.Clear();

					foreach (DataRow record in results1.Tables[0].Rows) {
						// The display text is column 3, five spaces, then columns 5 and 7 in
						// brackets, a newline, a space and the column 8 date as dd.MM.yyyy. With
						// "Doc", "A" and "B" the first line reads "Doc     [A - B]". Column 9
						// becomes the amount with two decimals, and the tag array carries seven
						// raw values.
						results.Add(new Search.Result(int.Parse(record[1].ToString()), int.Parse(record[2].ToString()),
							string.Format("{0}{5}[{1} - {2}]{4} {3}", record[3].ToString(), record[5].ToString(), record[7].ToString(), Converter.Convert2DatumShort(record[8]).ToString("dd.MM.yyyy"), Environment.NewLine, new string(' ', 5)),
							Converter.Convert2Decimal(record[9]).ToString("N2", Digits.LocalFull),
							new object[] { record[0], record[6].ToString(), record[7].ToString(), Converter.Convert2DatumShort(record[8]), record[5].ToString(), record[11].ToString(), record[12].ToString() }
						));
					}

					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
				}
			} catch (Exception e) {
				// Any exception replaces the object with one holding only the exception text.
				errors = new Errors(e.Message);
			}

			return errors;
		}

		public Errors GetDocumentRefund(BackCollection backs, IList<PaymentInfo> payments, int unit, int lang, long documentId) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_PosGetInstrukcijePovracaja";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@Sifra_preduzeca", unit },
				new object[] { "@Jezik_Id", lang },
				new object[] { "@Fk_Dokument", documentId },
				new object[] { "@DaliProveraRaspolozivosti", 1 }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string errorWs = string.Empty;
				string errorDbWs = string.Empty;
				string error = Strings.List[Errors.PARAMETERS];
				WsProxyHelper wsProxyHelper = new WsProxyHelper();
				DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref errorWs, ref errorDbWs, ref ptr);

				errors.Ptr = ptr;

				if (!string.IsNullOrEmpty(errorWs)) {
					error = error + errorWs + Environment.NewLine;
				}

				if (!string.IsNullOrEmpty(errorDbWs)) {
					error = error + errorDbWs + Environment.NewLine;
				}

				errors = new Errors(error);
				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					if (results.Tables.Count > 0 && results.Tables[0].Rows.Count > 0) {
						backOfficeDataAdapter.Back(results, backs, payments);
                        return null; //errors
                    } else {
						errors.Ptr = 126;
					}
				}
			} catch (Exception e) {
				// Only Message changes. The object keeps the status copied earlier, or PARAMETERS
				// if the failure happened before the call returned.
				errors.Message = e.Message;
			}

			return errors; //errors
		}

		public Errors SetDocumentRefundFinish(long documentId, int unit, int lang, Guid backsGuid) {
            Errors errors = new Errors(Errors.SUCCESS);
			string storedProcedure = "sp_PosRealizacijaInstrukcijePovracaja";
			string databaseName = "hubie_pos";

			List<object[]> l_parameters = new List<object[]> {
								new object[] { "@Sifra_Preduzeca", unit },
								new object[] { "@Jezik_Id", lang },
								new object[] { "@Fk_Dokument", documentId }
					};

			if (backsGuid != Guid.Empty) {
				l_parameters.Add(new object[] { "@Pk_GuidRacunaPovracaja", backsGuid });
			}

			// The list is turned into the jagged-array form that CallWebService takes.
			object[][] parameters = l_parameters.ToArray();

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string errorWs = string.Empty;
				string errorDbWs = string.Empty;
				string error = Strings.List[Errors.PARAMETERS];
				WsProxyHelper wsProxyHelper = new WsProxyHelper();
				DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref errorWs, ref errorDbWs, ref ptr);

				errors.Ptr = ptr;

				if (!string.IsNullOrEmpty(errorWs)) {
					error = error + errorWs + Environment.NewLine;
				}

				if (!string.IsNullOrEmpty(errorDbWs)) {
					error = error + errorDbWs + Environment.NewLine;
				}

				errors = new Errors(error);
				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
                    return null; //errors
                }
			} catch (Exception e) {
				errors.Message = e.Message;
			}

			return errors; //errors

		}

		public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, int partner, bool includeAll) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_posProfakturaPartner";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang },
				new object[] { "@fk_OrgJed", sector }, new object[] { "@fk_Partner", partner },
				new object[] { "@SveNerealizovane", includeAll }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					results.Clear();

					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						// IsNull is tested first because a NULL would give an empty string, which
						// decimal.Parse rejects. The parse runs in the same culture as ToString,
						// so the value round-trips before it is formatted.
						results.Add(new Search.Result(
							int.Parse(record[0].ToString()),
							int.Parse(record[1].ToString()), record[2].ToString(),
							record.IsNull(3) ? null : decimal.Parse(record[3].ToString()).ToString("N2", Digits.LocalFull),
							new object[] { record["datumValute"] }));
					}

					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
				}
			} catch {
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		/// <summary>
		/// Looks up a document by number. Rows of the first table become results. An optional
		/// second table describes the partner, and a single PartnerInfo built from its first row is
		/// attached to every result.
		/// </summary>
		public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_posProfakturaBroj";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang }, new object[] { "@fk_OrgJed", sector },
				new object[] { "@BrojDokumenta", documentno }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					results.Clear();
					PartnerInfo partnerInfo = null;

					// The partner block is skipped when the second table is missing or empty,
					// which leaves partnerInfo null on every result.
					if (results_dataset.Tables.Count > 1 && results_dataset.Tables[1].Rows.Count > 0) {
						string addres;
						string place;
						string schstr;
						int programid;
						string pib;
						bool nonVatRegistered;

						// Each of these columns falls back to an empty string, 0 or false when it
						// is missing or unreadable, so a reply without one of them still yields a
						// partner.
						try { addres = results_dataset.Tables[1].Rows[0]["Adresa"].ToString(); } catch { addres = string.Empty; }
						try { schstr = results_dataset.Tables[1].Rows[0]["Ptt_Broj"].ToString(); } catch { schstr = string.Empty; }
						try { place = results_dataset.Tables[1].Rows[0]["Mesto"].ToString(); } catch { place = string.Empty; }
						try { programid = int.Parse(results_dataset.Tables[1].Rows[0]["P1"].ToString()); } catch { programid = 0; }
						// Naziv has no fallback: if the column is missing, the exception ends in
						// the outer catch and the whole lookup returns PARAMETERS. Its value is
						// passed as the first PartnerInfo argument.
						pib = results_dataset.Tables[1].Rows[0]["Naziv"].ToString();
						// The direct bool cast requires a bit value. NULL or any other type falls
						// back to false.
						try { nonVatRegistered = (bool)results_dataset.Tables[1].Rows[0]["OslobodjenPDV"]; } catch { nonVatRegistered = false; }

						partnerInfo = new PartnerInfo(pib, addres, schstr, place, programid, string.Empty, nonVatRegistered);
						DateTime datumValute;
						// If datumValute cannot be converted, the due date becomes the current
						// time.
						try { datumValute = Converter.Convert2Datum(results_dataset.Tables[1].Rows[0]["datumValute"].ToString()); } catch { datumValute = DateTime.Now; }

						partnerInfo.DateDue = datumValute;
					}

					// Column 5 must parse as an integer. It travels in the tag together with
					// column 4.
					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						results.Add(new Search.Result(
							int.Parse(record[0].ToString()),
							int.Parse(record[1].ToString()),
							record[2].ToString(),
							record.IsNull(3) ? null : decimal.Parse(record[3].ToString()).ToString("N2", Digits.LocalFull),
							new object[] { record[4].ToString(), int.Parse(record[5].ToString()) },
							partnerInfo));
					}

					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
				}
			} catch {
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno, string documentType) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_posImportDokumentBroj";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang }, new object[] { "@fk_OrgJed", sector },
				new object[] { "@BrojDokumenta", documentno }, new object[] { "@SifraAlfaDok", documentType }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					results.Clear();
					PartnerInfo partnerInfo = null;

					if (results_dataset.Tables.Count > 1 && results_dataset.Tables[1].Rows.Count > 0) {
						string addres;
						string place;
						string schstr;
						int programid;

						try { addres = results_dataset.Tables[1].Rows[0]["Adresa"].ToString(); } catch { addres = string.Empty; }
						try { schstr = results_dataset.Tables[1].Rows[0]["Ptt_Broj"].ToString(); } catch { schstr = string.Empty; }
						try { place = results_dataset.Tables[1].Rows[0]["Mesto"].ToString(); } catch { place = string.Empty; }
						try { programid = int.Parse(results_dataset.Tables[1].Rows[0]["P1"].ToString()); } catch { programid = 0; }
						string pib = results_dataset.Tables[1].Rows[0]["Naziv"].ToString();

						partnerInfo = new PartnerInfo(pib, addres, schstr, place, programid, string.Empty, false);
						DateTime datumValute;
						try { datumValute = Converter.Convert2Datum(results_dataset.Tables[1].Rows[0]["datumValute"].ToString()); } catch { datumValute = DateTime.Now; }

						partnerInfo.DateDue = datumValute;
					}

					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						results.Add(new Search.Result(
							int.Parse(record[0].ToString()),
							int.Parse(record[1].ToString()),
							record[2].ToString(),
							record.IsNull(3) ? null : decimal.Parse(record[3].ToString()).ToString("N2", Digits.LocalFull),
							new object[] { record[4].ToString(), int.Parse(record[5].ToString()) },
							partnerInfo));
					}

					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
				}
			} catch {
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string comment, long documentno) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_posGlobalProfakturaFizLice";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@sifra_Preduzeca", unit },
				new object[] { "@jezik_id", lang },
				new object[] { "@fk_OrgJed", sector },
				new object[] { "@BrojProfakture", documentno },
				new object[] { "@ImePrezimeJMBG", comment }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					results.Clear();
					DateTime date = DateTime.Now;

					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						// A date that cannot be converted falls back to the current time. This
						// applies to that row only, because date is reassigned on every pass.
						try {
							date = Convert.ToDateTime(record[2].ToString());
						} catch {
							date = DateTime.Now;
						}

						// ToShortDateString uses the current culture, so the displayed format
						// follows the machine's settings.
						results.Add(new Search.Result(
							 int.Parse(record[0].ToString()),
							 int.Parse(record[1].ToString()),
							 record[4].ToString(),
							 date.ToShortDateString()));
					}

					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
				}
			} catch {
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		public Errors GetPosTransactionTidLog(PosTransactionPrintLogParameters logParameters, List<string> tidList) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_GetPosTrTerminalTransakcijaLog";
			string databaseName = "hubie_pos";

			// The date is sent as text in the yyyy-MM-ddTHH:mm:ss pattern rather than as a
			// DateTime value.
			object[][] parameters = new object[][] {
				new object[] { "@TID","" },
				new object[] { "@Datum",$"{logParameters.Date:yyyy-MM-ddTHH:mm:ss}" },
				new object[] { "@CardType","" },
				new object[] { "@Amount", 0 },
				new object[] { "@model", 1 },
                new object[] { "@Fk_Orgjed",logParameters.SectorId }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						if(!string.IsNullOrEmpty(record["TID"].ToString())) {
							tidList.Add(record["TID"].ToString());
						}
					}

					// An empty list after a successful call returns an Errors built from fixed
					// text. If tidList already held entries before the call, this check does not
					// fire.
					if(tidList.Count == 0)
                    {
						return new Errors("Ne postoje zabeleženi TID u logovima za izabrani period.");
					}

					return null;
				} else {
					// A failed status is replaced by POS_EP_SIGNAL, so the server's own status
					// does not reach the caller.
					errors = new Errors(Errors.POS_EP_SIGNAL);
					Logger.Log.Error($"sp_GetPosTrTerminalTransakcijaLog(TID) return value not zero {errors.Ptr}, error: {errors}");
				}
			} catch (Exception ex) {
				Logger.Log.Error($"EpSignal WebService.sp_GetPosTrTerminalTransakcijaLog(TID) Exception.Error: ", ex);
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		/// <summary>
		/// Reads the logged terminal transactions matching the TID, date, card type, amount and
		/// sector in logParameters, and appends one AuthorizationReponse per row to reponses.
		/// Returns null when the list is non-empty afterwards and a fixed-text error when it is
		/// empty. A failed status gives POS_EP_SIGNAL, and any exception gives PARAMETERS.
		/// </summary>
		public Errors GetPosTransactionLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_GetPosTrTerminalTransakcijaLog";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@TID",logParameters.TID },
				new object[] { "@Datum",$"{logParameters.Date:yyyy-MM-ddTHH:mm:ss}" },
				new object[] { "@CardType",logParameters.CardType },
				new object[] { "@Amount", logParameters.Amount },
				new object[] { "@Fk_Orgjed", logParameters.SectorId }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					AuthorizationReponse reponse = null;

					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						// Every column is read by name, so a missing column throws. The entries
						// already appended stay in reponses while the method returns PARAMETERS.
						reponse = new AuthorizationReponse();
						reponse.AuthorizationCode = record["AuthorizationCode"].ToString();
						reponse.TransactionNumber = record["TransactionNumber"].ToString();
						reponse.CardType = record["CardType"].ToString();
						reponse.CardNumber = record["CardNumber"].ToString();
						reponse.TransactionIdentifier = record["TransactionIdentifier"].ToString();
						reponse.TID = record["TID"].ToString();
						reponse.MerchantName = record["MerchantName"].ToString();
						reponse.MerchantAddress = record["MerchantAddress"].ToString();
						// TransactionName comes from the TransactionNameHeader column, not from a
						// column of the same name.
						reponse.TransactionName = record["TransactionNameHeader"].ToString();
						reponse.BatchNumber = record["BatchNumber"].ToString();
						reponse.TransactionDate = record["TransactionDate"].ToString();
						reponse.TransactionTime = record["TransactionTime"].ToString();
						reponse.ExpirationDate = record["ExpirationDate"].ToString();
						reponse.MidNumber = record["MidNumber"].ToString();
						reponse.CompanyName = record["CompanyName"].ToString();
						reponse.SignatureLine = record["SignatureLine"].ToString();
						reponse.CurrencySymbol = record["CurrencySymbol"].ToString();
						reponse.Aid = record["Aid"].ToString();
						reponse.DisplayMessage = record["DisplayMessage"].ToString();
						// Numbers are read as strings and passed through the Converter helpers.
						// The enum values are cast from the integers those helpers return.
						reponse.Amount1 = Converter.Convert2Decimal(record["Amount"].ToString());
						reponse.Amount2 = Converter.Convert2Decimal(record["Amount2"].ToString());
						reponse.Acquirer = record["Acquirer"].ToString();
						reponse.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(record["ECRProtocolType"].ToString());
						reponse.TransactionFlag = record["TransactionFlag"].ToString();
						// These fields have no column in the log and get fixed empty or false
						// values.
						reponse.CardReaderInfo = "";
						reponse.PinEntryStatus = false;
						reponse.RemainingValue = Converter.Convert2Decimal(record["RemainingValue"].ToString());
						reponse.Installments = Converter.Convert2Int(record["Installments"].ToString());
						// The transaction-type enum is taken from the TransactionId column.
						reponse.EftTransactionType = (EftTransactionType)Converter.Convert2Int(record["TransactionId"].ToString());
						reponse.TherminalId = string.Empty;
						reponses.Add(reponse);
					}

					// Because the list is counted rather than the rows, entries the caller added
					// before the call also make this return null.
					if (reponses.Count == 0) {
						return new Errors("Ne postoje realizovane POS transakcije za izabrane uslove.");
					}

					return null;
				} else {
					errors = new Errors(Errors.POS_EP_SIGNAL);
					Logger.Log.Error($"sp_GetPosTrTerminalTransakcijaLog() return value not zero {errors.Ptr}, error: {errors}");
				}
			} catch (Exception ex) {
				Logger.Log.Error($"EpSignal WebService.sp_GetPosTrTerminalTransakcijaLog Exception.Error: ", ex);
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

		/// <summary>
		/// Reads the close-of-day header records for a TID and date. Each row becomes an
		/// AuthorizationReponse whose GuidParameterHelper holds the record's Guid_Id.
		/// GetPosCloseDayDetailsLog sends that GUID to fetch the per-card totals, so this call has
		/// to come first.
		/// </summary>
		public Errors GetPosCloseDayHeaderLog(PosTransactionPrintLogParameters logParameters, List<AuthorizationReponse> reponses) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_GetPosTrTerminalKrajDanaZaglavljeLog";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@TID",logParameters.TID },
				new object[] { "@Datum",$"{logParameters.Date:yyyy-MM-ddTHH:mm:ss}" }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					AuthorizationReponse reponse = null;

					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						reponse = new AuthorizationReponse();
						reponse.TID = record["TID"].ToString();
						reponse.BatchNumber = record["BID"].ToString();
						reponse.TransactionDate = record["DatumVreme"].ToString();
						reponse.ECRProtocolType = (ECRProtocolType)Converter.Convert2Int(record["ECRProtocolType"].ToString());
						// new Guid throws on an empty or malformed value, which ends the whole
						// read with PARAMETERS.
						reponse.GuidParameterHelper = new Guid(record["Guid_Id"].ToString());
						// Acquirer gets a fixed label, while Amount1 and Amount2 carry the
						// KrajDanaTotal and KrajDanaUkupnoTransakcija columns.
						reponse.Acquirer = "SVEUKUPNO:";
						reponse.Amount1 = Converter.Convert2Decimal(record["KrajDanaTotal"].ToString());
						reponse.Amount2 = Converter.Convert2Decimal(record["KrajDanaUkupnoTransakcija"].ToString());
						reponses.Add(reponse);
					}

					if (reponses.Count == 0) {
						return new Errors("Nema podataka o zaključku dana za izabrani datum i TID.");
					}

					return null;
				} else {
					errors = new Errors(Errors.POS_EP_SIGNAL);
					Logger.Log.Error($"GetPosCloseDayHeaderLog() return value not zero {errors.Ptr}, error: {errors}");
				}
			} catch (Exception ex) {
				Logger.Log.Error($"EpSignal WebService.sp_GetPosTrTerminalKrajDanaZaglavljeLog Exception.Error: ", ex);
				errors = new Errors(Errors.PARAMETERS);
			}
			return errors;

        }


		/// <summary>
		/// Fetches the per-card lines for one close-of-day header, using the GuidParameterHelper
		/// that GetPosCloseDayHeaderLog filled in. A TotalV3 is appended to reponses.TotalV3 for
		/// each row. Unlike the header read, zero rows still return null.
		/// </summary>
		public Errors GetPosCloseDayDetailsLog(AuthorizationReponse reponses) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_GetPosTrTerminalKrajDanaStavkeLog";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[]{"@Guid_Id_Zaglavlje",reponses.GuidParameterHelper}
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					TotalV3 totalV3 = null;
					foreach (DataRow record in results_dataset.Tables[0].Rows) {
						totalV3 = new TotalV3();
						totalV3.AcquirerName = record["TipKartice"].ToString();
						totalV3.DebitTransactionAmount = record["Naplaceno"].ToString();
						totalV3.DebitTransactionCount = record["NaplacenoBrojTransakcija"].ToString();
						totalV3.RefundTransactionAmount = record["Isplaceno"].ToString();
						totalV3.RefundTransactionCount = record["IsplacenoBrojTransakcija"].ToString();
						// Every value is kept as a string. The Storno and StornoBrojTransakcija
						// columns are stored in SpdhHostTotals and SpdhTerminalTotals.
						totalV3.SpdhHostTotals = record["Storno"].ToString();
						totalV3.SpdhTerminalTotals = record["StornoBrojTransakcija"].ToString();
						totalV3.AcquirerTransactionAmount = record["Ukupno"].ToString();
						totalV3.AcquirerTransactionCount = record["UkupnoTransakcija"].ToString();
						
						// reponses.TotalV3 must already exist. A null list throws on the first
						// row, and the method returns PARAMETERS.
						reponses.TotalV3.Add(totalV3);
					}

					return null;
				} else {
					errors = new Errors(Errors.POS_EP_SIGNAL);
					Logger.Log.Error($"GetPosCloseDayDetailsLog() return value not zero {errors.Ptr}, error: {errors}");
				}
			} catch (Exception ex) {
				Logger.Log.Error($"EpSignal WebService.sp_GetPosTrTerminalKrajDanaStavkeLog Exception.Error: ", ex);
				errors = new Errors(Errors.PARAMETERS);
			}
			return errors;

        }
		/// <summary>
		/// Mapiranje polja iz procedure sp_GetRacunZaglavljeProfitAppOnBacks
		/// Prvi recordset su podaci za transakciju receipt GUID
		/// Drugi recordset su podaci za transakciju void receipt GUID
		/// </summary>
		public Errors GetRacunZaglavljeProfitAppOnBacks(Guid receipt, BacksLocalHelperProfitAppBase backsHelper, Guid voidReceiptGuid, BacksLocalHelperProfitAppBase backsVoidHelper) {
			// Starts as PARAMETERS. A successful call whose first table is empty returns this
			// object with Ptr changed to NO_MATCH_FOUND.
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_GetRacunZaglavljeProfitAppOnBacks";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@GUID",receipt },
				new object[] { "@GUID_BACKS",voidReceiptGuid }
			};

			try {
				
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					// Only the first row of the first table is read, and it must exist for
					// success. The void helper is filled only when a second table with a row comes
					// back; otherwise it is left as the caller passed it.
					if (results_dataset.Tables[0].Rows.Count > 0) {
						DataRow record = results_dataset.Tables[0].Rows[0];
						// Each value goes through Converter, and TransactionFlag is cast to
						// ProfitAppRequestType from the integer it yields.
						backsHelper.Pk_Id = Converter.Convert2Long(record["Pk_Id"]);
						backsHelper.TransactionId_ProfitApp = Converter.Convert2Long(record["TransactionId"]);
						backsHelper.CashBackBase_ProfitApp = Converter.Convert2Decimal(record["CashBackBase"]);
						backsHelper.CashBack_ProfitApp = Converter.Convert2Decimal(record["CashBack"]);
						backsHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)Converter.Convert2Int(record["TransactionFlag"]);
						backsHelper.TransactionFee = Converter.Convert2Decimal(record["TransactionFee"]);
						backsHelper.ID_Code_ProfitApp = record["ID_Code"].ToString();
						backsHelper.RequestId = record["RequestId"].ToString();
						backsHelper.ProfitAppAmount = Converter.Convert2Decimal(record["ProfitAppAmount"]);
						backsHelper.TransactionIdReference_ProfitApp = Converter.Convert2Long(record["TransactionIdReference"]);

						if (results_dataset.Tables.Count > 1 && results_dataset.Tables[1].Rows.Count > 0) {
							record = results_dataset.Tables[1].Rows[0];
							backsVoidHelper.Pk_Id = Converter.Convert2Long(record["Pk_Id"]);
							backsVoidHelper.TransactionId_ProfitApp = Converter.Convert2Long(record["TransactionId"]);
							backsVoidHelper.CashBackBase_ProfitApp = Converter.Convert2Decimal(record["CashBackBase"]);
							backsVoidHelper.CashBack_ProfitApp = Converter.Convert2Decimal(record["CashBack"]);
							backsVoidHelper.TransactionFlag_ProfitApp = (ProfitAppRequestType)Converter.Convert2Int(record["TransactionFlag"]);
							backsVoidHelper.TransactionFee = Converter.Convert2Decimal(record["TransactionFee"]);
							backsVoidHelper.ID_Code_ProfitApp = record["ID_Code"].ToString();
							backsVoidHelper.RequestId = record["RequestId"].ToString();
							backsVoidHelper.ProfitAppAmount = Converter.Convert2Decimal(record["ProfitAppAmount"]);
							backsVoidHelper.TransactionIdReference_ProfitApp = Converter.Convert2Long(record["TransactionIdReference"]);
						}
						return null;
					} else {
						errors.Ptr = Errors.NO_MATCH_FOUND;
					}
				}
			} catch (Exception ex) {
				Logger.Log.Error($"EpSignal WebService.GetRacunZaglavljeProfitAppOnBacks Exception.Error: ", ex);
				errors = new Errors(Errors.PARAMETERS);
			}
			return errors;
		}

		public Errors Basket(Basket basket, int unit, int ptr) {
			Errors errors = new Errors(Errors.PARAMETERS);
			string storedProcedure = "sp_posProfaktura";
			string databaseName = "hubie_pos";

			object[][] parameters = new object[][] {
				new object[] { "@sifra_Preduzeca", unit }, new object[] { "@fk_Dokument", ptr }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				// Receives the status under its own name, because ptr already holds the document
				// id.
				int bad_ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref bad_ptr);

				errors.Ptr = bad_ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					basket.Items.Clear();
					// The total is read from column 0 of the first row and passed through
					// Fiscals.CountSafe.
					basket.Total = Devices.Fiscals.CountSafe(decimal.Parse(results_dataset.Tables[0].Rows[0][0].ToString()));
					// The card type comes from the cashier's sector settings and the number from
					// the BrojKartice column, so host.User must be set.
					basket.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(host.User.Point.Sector.LoyaltyCard, results_dataset.Tables[0].Rows[0]["BrojKartice"].ToString());

					bool onLineUpload = true;

					try {
						// A FlagWebShop of 0 turns the quantity check below on, and any other
						// number turns it off. A missing or unreadable column leaves the check on.
						onLineUpload = int.Parse(results_dataset.Tables[0].Rows[0]["FlagWebShop"].ToString()) == 0 ? true : false;
					} catch {
						onLineUpload = true;
					}

					foreach (DataRow record in results_dataset.Tables[1].Rows) {
						decimal count = Devices.Fiscals.CountSafe(decimal.Parse(record[1].ToString()));

						// With the check on, a quantity whose Fiscals.Count text is longer than
						// five characters stops the load with INTERNET_COUNT. Lines added before
						// it stay in the basket.
						if (onLineUpload && Devices.Fiscals.Count(count).Length > 5) {
							errors = new Errors(Strings.List[Errors.INTERNET_COUNT]);
							return errors; //errors
						}

						// Columns 2 to 4 are rounded to two decimals with decimal.Round's default
						// to-even rounding: 2.345 becomes 2.34 and 2.355 becomes 2.36.
						Basket.Item item = new Basket.Item(int.Parse(record[0].ToString()), count,
							decimal.Round(decimal.Parse(record[2].ToString()), 2),
							decimal.Round(decimal.Parse(record[3].ToString()), 2),
							decimal.Round(decimal.Parse(record[4].ToString()), 2),
							int.Parse(record[5].ToString()),
							int.Parse(record[6].ToString()));
						int fk_artikal = Converter.Convert2Int(record["Fk_artikal"]);
						bool ponuda = false;
						try {
							// A flag_WS_6820 value of 1 marks the line as an online price. A
							// missing or unreadable column leaves it unmarked.
							ponuda = (Converter.Convert2Short(record["flag_WS_6820"]) == 1) ? true : false;
						} catch {
							ponuda = false;
						}

						if (ponuda)
							item.IsOnLinePrice = true;

						// DataTable.Select builds a filter from the article id, so every discount
						// row with that article is attached. An article on two lines gets the same
						// entries on both. A missing third table throws, and the method returns
						// PARAMETERS.
						DataRow[] drbasketitemdiscount = results_dataset.Tables[2].Select("Fk_artikal = " + fk_artikal);   //  zamena LINQ, i postavljanje hendla (sada je kopija stavki)

						if (drbasketitemdiscount.Length > 0) {

							foreach (DataRow recorditem in drbasketitemdiscount) {
								IBasketItemDiscountLog basketItemDiscountLog = new BasketItemDiscountLogBase(Converter.Convert2Int(recorditem["Fk_artikal"]), Converter.Convert2Long(recorditem["Fk_akcije"]), Converter.Convert2Int(recorditem["TipAkcije"]),
																			Converter.Convert2Decimal(recorditem["Kolicina"]), Converter.Convert2Decimal(recorditem["CenaCenovnik"]), Converter.Convert2Decimal(recorditem["IznosPopusta"]),
																			Converter.Convert2Decimal(recorditem["ProcenatPopusta"]), Converter.Convert2Decimal(recorditem["AkcijskaCena"]));
								// DiscountLog attaches the entry to the item before the item is
								// added to the basket.
								basketItemDiscountLog.DiscountLog(item);
							}
						}
						basket.Items.Add(item);
					}
					return null;
				}
			} catch (Exception e) {
				Logger.Log.Error("sp_posProfaktura via EpSignalAgent failed", e);
				errors = new Errors(Errors.PARAMETERS);
			}

			return errors;
		}

        /// <summary>
        /// Finishes a document with the default procedure sp_posProfakturaKraj by delegating to the
        /// four-argument overload.
        /// </summary>
        public Errors Basket(int ptr, string documentTypeCode, IWposDocument2ReceiptLink documentLink) {
            return Basket(ptr, documentTypeCode, "sp_posProfakturaKraj", documentLink);
        }

        /// <summary>
        /// Finishes a document through sp_SignalUniverzalnaProcedura. The task is chosen from
        /// procedureName, and one header row carries the document id, an optional type code, link
        /// text and, for two tasks, fiscal data. Only the returned status decides the outcome:
        /// success gives null, and anything else gives an Errors whose Ptr is kept within the
        /// Strings.List range.
        /// </summary>
        public Errors Basket(int ptr, string documentTypeCode, string procedureName, IWposDocument2ReceiptLink documentLink) {
            if (Logger.Log.IsInfoEnabled) {
                Logger.Log.InfoFormat("Calling procedure " + procedureName + " via EpSignalAgent for invoice {0}.", ptr);
            }
            Errors errors = new Errors(Errors.PARAMETERS);
            EpSignalAgentTaskType loTaskType = EpSignalAgentTaskType.sp_posProfakturaKraj;
            // Names are compared case-insensitively through ToLower. A name matching none of the
            // four keeps the default task sp_posProfakturaKraj. This runs before the try, so a
            // null procedureName throws to the caller.
            if (procedureName.ToLower() == "sp_posProfakturaKraj".ToLower()) {
                    loTaskType = EpSignalAgentTaskType.sp_posProfakturaKraj;
            }
            if (procedureName.ToLower() == "sp_PosAdministrativnaZabranaKraj".ToLower()) {
                    loTaskType = EpSignalAgentTaskType.sp_PosAdministrativnaZabranaKraj;
            }
            if (procedureName.ToLower() == "sp_PosProfakturaFizLiceKraj".ToLower()) {
                    loTaskType = EpSignalAgentTaskType.sp_PosProfakturaFizLiceKraj;
            }
            if (procedureName.ToLower() == "sp_PosDokumentStampaFiskalKraj".ToLower()) {
                loTaskType = EpSignalAgentTaskType.sp_PosDokumentStampaFiskalKraj;
            }
            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura";
                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();
                dataRowHeader["t1_bigint_0"] = ptr; //@ptr
                // 1.5 dodatni parametri za sp_posProfakturaKraj @VSL (šifra dokumenta) i @parameterDocHelper (brojKase|fiskalniBrojRacuna|Guid_RacunId|parameterHelper)
                if (documentTypeCode != null) {  //@VSL
                    dataRowHeader["t1_nvarchar0"] = documentTypeCode;
                }
                // A non-null documentLink whose GetLink is null throws here, and the method
                // reports it as PARAMETERS.
                if (documentLink != null && documentLink.GetLink.Length > 0) {  // @parameterDocHelper
                    dataRowHeader["t1_nvarchar1"] = documentLink.GetLink;
                }
                // 2.0 dodatni parametri za sp_posProfakturaKraj @primarniKljucFiskalniRacun, @convertToFS, parameterHelper - u taskType=1 ovi patametri izvrsavaju UPDATE naslova
                // 2.0 dodatni parametri za sp_posProfakturaKraj @primarniKljucFiskalniRacun, @convertToFS, parameterHelper - u taskType=2 ovi patametri se ignorisani 
                int fiskalniRedniBroj;
                string fiskalnihDodatnihPodataka;
                // The fiscal number, receipt GUID and helper buffer are sent only for the
                // sp_posProfakturaKraj and sp_PosProfakturaFizLiceKraj tasks; the other two send
                // just id, code and link.
                if (loTaskType == EpSignalAgentTaskType.sp_posProfakturaKraj || loTaskType == EpSignalAgentTaskType.sp_PosProfakturaFizLiceKraj) {
                    if (documentLink != null) {
                            fiskalniRedniBroj = documentLink.FiskalniRedniBroj;
                        // The fiscal receipt number and its position number are sent together, and
                        // only when the position is positive.
                        if (fiskalniRedniBroj > 0) {
                                dataRowHeader["t1_nvarchar2"] = documentLink.FiskalniBrojRacuna;  //@convertToFS
                                dataRowHeader["t1_int_0"] = fiskalniRedniBroj;  //@primarniKljucFiskalniRacun
                        }
                        // TaxFreePOS 2.0 add-on 
                        if (!string.IsNullOrEmpty(documentLink.ReceiptGuidString)) {
                            dataRowHeader["t1_nvarchar3"] = documentLink.ReceiptGuidString;
                        }
                        if (documentLink.ParameterHelpManager != null) {
                                // Buffer is given the procedure name exactly as the caller passed
                                // it. An empty result leaves the position unset.
                                fiskalnihDodatnihPodataka = documentLink.ParameterHelpManager.Buffer(procedureName);
                            if (!string.IsNullOrEmpty(fiskalnihDodatnihPodataka)) {
                                dataRowHeader["t1_nvarchar4"] = fiskalnihDodatnihPodataka;  //displayParameterHelper
                            }
                        }
                    }
                }

                dataTableHeader.Rows.Add(dataRowHeader);
                DataTable[] dataTableParameters = new DataTable[] { dataTableHeader };
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)loTaskType } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" }
                                                    };
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                int ptrWs = -1;
                string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();
                // error and errorDB are filled here but play no part in the decision below.
                DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptrWs);

                        errors.Ptr = ptrWs;
                if (errors.Ptr == Errors.SUCCESS) {
                    errors = null;
                }
            } catch (Exception e) {
                Logger.Log.Error("Exception has been detected while trying to call procedure " + procedureName + " via EpSignalAgent. Cancelling procedure execution", e);
                errors = new Errors(Errors.PARAMETERS);
            }
            // Null means success and needs no clamp. Any other object whose Ptr falls outside 1 to
            // Strings.List.Length - 1 is set to PARAMETERS.
            if (errors != null) {
                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
            }
            return errors; //errors
        }

        /// <summary>
        /// Marks an imported document as finished with task sp_PosDokumentImportKraj, sending only
        /// the document id and the link text. The outcome uses the same status-only decision and
        /// clamp as the four-argument overload.
        /// </summary>
        public Errors Basket(int ptr, IWposDocument2ReceiptLink documentLink) {
            if (Logger.Log.IsInfoEnabled) {
                Logger.Log.InfoFormat("Calling procedure sp_PosDokumentImportKraj via EpSignalAgent for document finish tag, and link to receipt {0}.", ptr);
            }
            Errors errors = new Errors(Errors.PARAMETERS);
            EpSignalAgentTaskType loTaskType = EpSignalAgentTaskType.sp_PosDokumentImportKraj;

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura";
                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();
                dataRowHeader["t1_bigint_0"] = ptr; //@ptr
                if (documentLink != null && documentLink.GetLink.Length > 0) {  // @parameterDocHelper
                    dataRowHeader["t1_nvarchar0"] = documentLink.GetLink;
                }

                dataTableHeader.Rows.Add(dataRowHeader);
                DataTable[] dataTableParameters = new DataTable[] { dataTableHeader };
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)loTaskType } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" }
                                                    };
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                int ptrWs = -1;
                string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();
                DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptrWs);

                errors.Ptr = ptrWs;
                if (errors.Ptr == Errors.SUCCESS) {
                    errors = null;
                }
            } catch (Exception e) {
                Logger.Log.Error("Exception has been detected while trying to call procedure sp_PosDokumentImportKraj via EpSignalAgent. Cancelling procedure execution. Rolling back transaction.", e);
                errors = new Errors(Errors.PARAMETERS);
            }

            if (errors != null) {
                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
            }
            return errors; //errors
        }


        public Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string documentType) {
            Errors errors = new Errors(Errors.SUCCESS);
            string storedProcedure = "sp_VratiDokumentaZaImportPOS";
            string databaseName = "hubie_pos";

            object[][] parameters = new object[][] {
                new object[] { "@Sifra_Preduzeca", unit }, new object[] { "@Jezik_Id", lang }, new object[] { "@Kor_Id", 1 }, new object[] { "@Fk_OrgJed", sector },
                new object[] { "@VSL", documentType }
            };

            try {
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                DataSet dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

                if (errors.Ptr == Errors.SUCCESS) {
                    results.Clear();

                    foreach (DataRow record in dataset.Tables[0].Rows) {
						results.Add(new Search.Result(
							int.Parse(record[0].ToString()),
							int.Parse(record[7].ToString()),
							Converter.Convert2Datum(record[8]).ToString("dd.MM.yyyy") + (record.IsNull(12) ? string.Empty : " [" + record[12].ToString() + "]"),
							record.IsNull(17) ? null : decimal.Parse(record[17].ToString()).ToString("N2", Digits.LocalFull),
							new object[] { record[5].ToString(), record["MAX_DUPD"] },
							(PartnerInfo)null));
					}

					return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
                }
            } catch (Exception exc) {
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiDokumentaZaImportPOS system error >> {0}]", exc.Message));
                // The exception is logged, and the object is replaced by one holding the exception
                // text.
                errors = new Errors(exc.Message);
            }

            return errors; //errors
        }

        /// <summary>
        /// Loads the lines of an advance document into advanceItemCollection, clearing it only
        /// after a success status. Column 0 is not used. Columns 1 to 8 feed the AdvanceItem
        /// constructor in order, with 1 converted to an int and 5 and 6 to decimals.
        /// </summary>
        public Errors AdvanceItems(AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno) {
            Errors errors = new Errors(Errors.PARAMETERS);
            string storedProcedure = "sp_posAvansStavka";
            string databaseName = "hubie_pos";

            object[][] parameters = new object[][] {
                new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang },
                new object[] { "@Fk_Dokument", documentno }
            };

            try {
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

                if (errors.Ptr == Errors.SUCCESS) {
                    advanceItemCollection.Clear();

                    foreach (DataRow record in results_dataset.Tables[0].Rows) {
                        advanceItemCollection.Add(
                            new AdvanceItem(
                                Converter.Convert2Int(record[1]),
                                record[2].ToString(),
                                record[3].ToString(),
                                record[4].ToString(),
                                Converter.Convert2Decimal(record[5]),
                                Converter.Convert2Decimal(record[6]),
                                record[7].ToString(),
                                record[8].ToString()));
                    }

                    return advanceItemCollection.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
                }
            } catch (Exception exc) {
                Logger.Log.Warn(string.Format("Error on procedure: sp_posAvansStavka system error >> {0}]", exc.Message));
                errors = new Errors(Errors.PARAMETERS);
            }

            return errors;
        }

        /// <summary>
        /// Lists the advance documents of a partner. Column 0 serves as both ids of each result,
        /// and column 3 is shown with two decimals. The tag holds nine values: formatted column 4,
        /// false, the column 3 and 4 decimals, columns 6 and 7, column 1, an empty string and the
        /// column 8 text.
        /// </summary>
        public Errors Advances(Search.ResultCollection results, int unit, int lang, int sector, int partner) {
            Errors errors = new Errors(Errors.PARAMETERS);
            string storedProcedure = "sp_posAvansLista";
            string databaseName = "hubie_pos";

            object[][] parameters = new object[][] {
                new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang }, new object[] { "@fk_OrgJed", sector }, new object[] { "@fk_Partner", partner }
            };

            try {
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

                if (errors.Ptr == Errors.SUCCESS) {
                    results.Clear();

                    foreach (DataRow record in results_dataset.Tables[0].Rows) {
                        results.Add(
                            new Search.Result(
                                Converter.Convert2Int(record[0]),
                                Converter.Convert2Int(record[0]),
                                record[2].ToString(),
                                Converter.Convert2Decimal(record[3]).ToString("0.00", Digits.Local),
                                new object[]
                                    {
                                        Converter.Convert2Decimal(record[4]).ToString("0.00", Digits.Local),
                                        false,
                                        Converter.Convert2Decimal(record[3]),
                                        Converter.Convert2Decimal(record[4]),
                                        record[6],
                                        record[7],
                                        record[1],
                                        string.Empty,
                                        record[8].ToString()
                                    }
                                )
                            );
                    }

                    return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
                }
            } catch (Exception exc) {
                Logger.Log.Warn(string.Format("Error on procedure: sp_posAvansLista system error >> {0}]", exc.Message));
                errors = new Errors(Errors.PARAMETERS);
            }

            // Statuses 150, 151 and 152 get fixed messages. These checks run after the try, and
            // success has already returned, so they only rewrite the message of a failed result.
            if (errors.Ptr == 150) {
                errors.Message = "Ne postoji vrsta dokumenta";
            }
            if (errors.Ptr == 151) {
                errors.Message = "Konfiguracija dokumenta nije dobra";
            }
            if (errors.Ptr == 152) {
                errors.Message = "Partner ne sadrzi podatak PIB (identifikacioni broj)";
            }

            return errors;
        }

        public Errors AdvanceFiscalsItems(AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno, DateTime maxDupd) {
            Errors errors = new Errors(Errors.PARAMETERS);
            string storedProcedure = "sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke";
            string databaseName = "hubie_pos";

            // host.User is read while these parameters are built, before the try, so a missing
            // user throws to the caller.
            object[][] parameters = new object[][] {
                new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang }, new object[] { "@Kor_Id", host.User.Ptr },
                new object[] { "@Fk_Dokument", documentno }, new object[] { "@MAX_DUPD", maxDupd }
            };

            try {
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

                if (errors.Ptr == Errors.SUCCESS) {
                    advanceItemCollection.Clear();

                    foreach (DataRow record in results_dataset.Tables[0].Rows) {
                        advanceItemCollection.Add(
                            new AdvanceItem(
                                Converter.Convert2Int(record[1]),
                                record[2].ToString(),
                                record[3].ToString(),
                                record[4].ToString(),
                                Converter.Convert2Decimal(record[5]),
                                Converter.Convert2Decimal(record[6]),
                                record[7].ToString(),
                                record[8].ToString()));
                    }

                    return advanceItemCollection.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
                }
            } catch (Exception exc) {
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiRaspoloziveAvanseZaFiskalizaciju_Stavke system error >> {0}]", exc.Message));
                errors = new Errors(exc.Message);
                // Exceptions set Ptr to 1 rather than PARAMETERS, keeping the exception text as
                // the message.
                errors.Ptr = 1;
            }

            return errors;
        }

        public Errors AdvancesFiscals(Search.ResultCollection results, int unit, int lang, int sector, int partner, ProcessAdvancesType model) {
            Errors errors = new Errors(Errors.PARAMETERS);
            string storedProcedure = "sp_VratiRaspoloziveAvanseZaFiskalizaciju";
            string databaseName = "hubie_pos";

            object[][] parameters = new object[][] {
                new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang }, new object[] { "@fk_OrgJed", sector }, new object[] { "@fk_Partner", partner },
                new object[] { "@DaliStorno", model == ProcessAdvancesType.Void ? 1 : 0 }
            };

            try {
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

                if (errors.Ptr == Errors.SUCCESS) {
                    results.Clear();

                    foreach (DataRow record in results_dataset.Tables[0].Rows) {
                        results.Add(
                            new Search.Result(
                                Converter.Convert2Int(record[0]),
                                Converter.Convert2Int(record[0]),
                                record[2].ToString(),
                                Converter.Convert2Decimal(record[3]).ToString("0.00", Digits.Local),
                                new object[]
                                    {
                                        Converter.Convert2Decimal(record[4]).ToString("0.00", Digits.Local),
                                        false,
                                        Converter.Convert2Decimal(record[3]),
                                        Converter.Convert2Decimal(record[4]),
                                        record[6],
                                        record[7],
                                        record[1],
                                        string.Empty,
                                        record[8].ToString(),
                                        record[9],
                                        record[11].ToString()
                                    }
                                )
                            );
                    }

                    return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
                }
            } catch (Exception exc) {
                Logger.Log.Warn(string.Format("Error on procedure: sp_VratiRaspoloziveAvanseZaFiskalizaciju system error >> {0}]", exc.Message));
                errors = new Errors(exc.Message);
                errors.Ptr = 1;
            }
            return errors;
        }

        /// <summary>
        /// Sends the fiscalization of an advance document as task FiskalizujAvans. One header row
        /// carries the document and a new receipt GUID, and one detail row carries the fiscal data.
        /// Failures inside the inner try keep the exception or server text in Message and set Ptr
        /// to 1.
        /// </summary>
        public Errors AdvancesFiscalsFinish(IAdvancesFiscalsFinish fiscalsFinish) {
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS FkDokument = {0} ReferenceInvoiceNumber = {1}", fiscalsFinish.FkDokument, fiscalsFinish.ReferenceInvoiceNumber);
            }
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura";

                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();

                dataRowHeader["t1_int_0"] = fiscalsFinish.SifraPreduzeca; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = fiscalsFinish.JezikId; //@Jezik_Id
                dataRowHeader["t1_int_2"] = fiscalsFinish.KorId; //@Kor_Id
                dataRowHeader["t1_int_3"] = fiscalsFinish.BrojKase; //@Broj_Kase
                dataRowHeader["t1_bigint_0"] = fiscalsFinish.FkDokument; //@Fk_Dokument
                // A fresh GUID is generated on every call, so a repeated call for the same
                // document sends a different receipt GUID.
                dataRowHeader["t1_nvarchar0"] = Guid.NewGuid().ToString(); //@Pk_Guid_Racuna
                dataRowHeader["t1_nvarchar1"] = fiscalsFinish.DodatniPodatak; //@DodatniPodatak

                dataTableHeader.Rows.Add(dataRowHeader);
                DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                dataRowHeader = dataTableDetail.NewRow();

                dataRowHeader["t1_int_0"] = fiscalsFinish.SifraPreduzeca; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = fiscalsFinish.JezikId; //@Jezik_Id
                dataRowHeader["t1_int_2"] = fiscalsFinish.KorId; //@Kor_Id
                dataRowHeader["t1_nvarchar0"] = fiscalsFinish.VerzijaEsir; //@VerzijaEsir
                dataRowHeader["t1_nvarchar1"] = fiscalsFinish.ReferenceInvoiceNumber; //@ReferentniDokument
                dataRowHeader["t1_nvarchar2"] = fiscalsFinish.VerificationUrl; //@UrlProverePotpisa
                dataRowHeader["t1_bigint_0"] = fiscalsFinish.FkDokument; //@Fk_Dokument
                // The detail row is stamped with the local clock at the moment of the call.
                dataRowHeader["t1_datetime0"] = DateTime.Now; //@Datum
                dataRowHeader["t1_int_3"] = fiscalsFinish.FkSt726; //@FK_ST726
                // The producer and address positions are sent as empty strings, not NULL.
                dataRowHeader["t1_nvarchar3"] = "";//@NazivProizvodjaca
                dataRowHeader["t1_nvarchar4"] = "";//@City
                dataRowHeader["t1_nvarchar5"] = "";//@Street
                dataRowHeader["t1_nvarchar6"] = "";//@HouseNumber
                dataRowHeader["t1_nvarchar7"] = "";//@AdditionalHouseNumber
                dataRowHeader["t1_numeric0"] = fiscalsFinish.TotalDokumenta;//@TotalDokumenta
                // A missing payment date is sent as DBNull. The cast to object gives both branches
                // of the conditional the same type.
                dataRowHeader["t1_datetime1"] = fiscalsFinish.DatumVremeUplateAvansa.HasValue ? (object)fiscalsFinish.DatumVremeUplateAvansa : DBNull.Value; //@DatumUplateAvansa
                dataRowHeader["t1_nvarchar8"] = "";//@PdvRacunNepostojeceRobe
                dataRowHeader["t1_nvarchar9"] = "";//@PlatiocPreduzecePodaci
                // An empty reference number or date is sent as DBNull. RefDate is passed as the
                // string it is, into a datetime position.
                dataRowHeader["t1_nvarchar10"] = string.IsNullOrEmpty(fiscalsFinish.RefNo) ? (object)DBNull.Value : fiscalsFinish.RefNo; //@RefNo
                dataRowHeader["t1_datetime2"] = string.IsNullOrEmpty(fiscalsFinish.RefDate) ? (object)DBNull.Value : fiscalsFinish.RefDate; //@RefDate

                // 3 is the model for every type other than Fiscalize (1) and Void (2).
                int model = 3;

                if (fiscalsFinish.Model == ProcessAdvancesType.Fiscalize) {
                    model = 1; //Fiscalize or convert regular document
                }
                if (fiscalsFinish.Model == ProcessAdvancesType.Void) {
                    model = 2; //Void
                }

                dataRowHeader["t1_int_4"] = model; //@model
                dataTableDetail.Rows.Add(dataRowHeader);

                DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail };
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.FiskalizujAvans } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                        new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                    };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();

                try {
                    wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);
                    errors.Ptr = ptr;

                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    return null; //errors
                } catch (Exception exc) {
                    errors.Message = exc.Message;
                    // 1 passes the clamp below whenever Strings.List has at least two entries.
                    errors.Ptr = 1;
                    Logger.Log.Warn("AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS creation failed." + exc.Message);
                }

                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
                Logger.Log.Warn("Rolling back AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS/Stavke via EpSignalAgent");
            } catch (Exception e) {
                // Failures before the inner try, while building the tables or calling the service,
                // keep Ptr at the success code and set only Message.
                errors.Message = e.Message;
                Logger.Log.Warn("Exception AdvancesFiscalsFinish/sp_ObradaDokumentaImportPOS/Stavke via EpSignalAgent:Error=" + e.Message);
            }

            return errors; //errors

        }

        //DOX2927
        public Errors AdvancesFiscalsFinals(IAdvancesFiscalsFinish fiscalsFinish, IDocumentFlagParameters flagParameters) {
            // Runs task IskoristiAvans. The first table carries the document, register and the
            // Fk_St_475 value from flagParameters. The second carries the same fiscal fields as
            // AdvancesFiscalsFinish, except the payment date. Model mapping and failure handling
            // match AdvancesFiscalsFinish.
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing AdvancesFiscalsFinals/sp_PosDokumentFlagovanje FkDokument = {0} ReferenceInvoiceNumber = {1}", fiscalsFinish.FkDokument, fiscalsFinish.ReferenceInvoiceNumber);
            }
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura";

                DataTable dataTableHeader1 = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader1.NewRow();

                dataRowHeader["t1_int_0"] = fiscalsFinish.SifraPreduzeca; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = fiscalsFinish.JezikId; //@Jezik_Id
                dataRowHeader["t1_int_2"] = fiscalsFinish.KorId; //@Kor_Id
                dataRowHeader["t1_bigint_0"] = fiscalsFinish.FkDokument; //@Fk_Dokument
                dataRowHeader["t1_int_3"] = fiscalsFinish.BrojKase; //@Broj_Kase
                dataRowHeader["t1_int_4"] = flagParameters.Fk_St_475; //@Fk_St_475

                dataTableHeader1.Rows.Add(dataRowHeader);
                DataTable dataTableHeader2 = EpAgentHelperUtil.SqlDataTableGenerator();
                dataRowHeader = dataTableHeader2.NewRow();

                dataRowHeader["t1_int_0"] = fiscalsFinish.SifraPreduzeca; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = fiscalsFinish.JezikId; //@Jezik_Id
                dataRowHeader["t1_int_2"] = fiscalsFinish.KorId; //@Kor_Id
                dataRowHeader["t1_nvarchar0"] = fiscalsFinish.VerzijaEsir; //@VerzijaEsir
                dataRowHeader["t1_nvarchar1"] = fiscalsFinish.ReferenceInvoiceNumber; //@ReferentniDokument
                dataRowHeader["t1_nvarchar2"] = fiscalsFinish.VerificationUrl; //@UrlProverePotpisa
                dataRowHeader["t1_bigint_0"] = fiscalsFinish.FkDokument; //@Fk_Dokument
                dataRowHeader["t1_datetime0"] = DateTime.Now; //@Datum
                dataRowHeader["t1_int_3"] = fiscalsFinish.FkSt726; //@FK_ST726
                dataRowHeader["t1_nvarchar3"] = "";//@NazivProizvodjaca
                dataRowHeader["t1_nvarchar4"] = "";//@City
                dataRowHeader["t1_nvarchar5"] = "";//@Street
                dataRowHeader["t1_nvarchar6"] = "";//@HouseNumber
                dataRowHeader["t1_nvarchar7"] = "";//@AdditionalHouseNumber
                dataRowHeader["t1_numeric0"] = fiscalsFinish.TotalDokumenta;//@TotalDokumenta
                // The payment date is always DBNull for this task.
                dataRowHeader["t1_datetime1"] = DBNull.Value; //@DatumUplateAvansa
                dataRowHeader["t1_nvarchar8"] = "";//@PdvRacunNepostojeceRobe
                dataRowHeader["t1_nvarchar9"] = "";//@PlatiocPreduzecePodaci
                dataRowHeader["t1_nvarchar10"] = string.IsNullOrEmpty(fiscalsFinish.RefNo) ? (object)DBNull.Value : fiscalsFinish.RefNo; //@RefNo
                dataRowHeader["t1_datetime2"] = string.IsNullOrEmpty(fiscalsFinish.RefDate) ? (object)DBNull.Value : fiscalsFinish.RefDate; //@RefDate

                int model = 3;

                if (fiscalsFinish.Model == ProcessAdvancesType.Fiscalize) {
                    model = 1; //Dodela poreskih stopa 
                }
                if (fiscalsFinish.Model == ProcessAdvancesType.Void) {
                    model = 2; //Void
                }

                dataRowHeader["t1_int_4"] = model; //@model
                dataTableHeader2.Rows.Add(dataRowHeader);

                DataTable[] dataTableParameters = new DataTable[] { dataTableHeader1, dataTableHeader2 };
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.IskoristiAvans } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                        new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                    };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();

                try {
                    wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);
                    errors.Ptr = ptr;

                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    return null; //errors
                } catch (Exception exc) {
                    errors.Message = exc.Message;
                    errors.Ptr = 1;
                    Logger.Log.Warn("AdvancesFiscalsFinals/sp_PosDokumentFlagovanje creation failed." + exc.Message);
                }

                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
                Logger.Log.Warn("Rolling back AdvancesFiscalsFinals/sp_PosDokumentFlagovanje/Stavke via EpSignalAgent");
            } catch (Exception e) {
                errors.Message = e.Message;
                Logger.Log.Warn("Exception AdvancesFiscalsFinals/sp_PosDokumentFlagovanje/Stavke via EpSignalAgent:Error=" + e.Message);
            }

            return errors; //errors
        }

        /// <summary>
        /// Searches through sp_posGlobalRadnik with free text and searchType. Each row gives two
        /// ids and two text columns, each read with its own fallback. Column 3 is passed to the
        /// Search.Result constructor before column 2.
        /// </summary>
        public Errors Employee(Search.ResultCollection results, int unit, int lang, string parameterSearch, short searchType) {
            Errors errors = new Errors(Errors.PARAMETERS);
            string storedProcedure = "sp_posGlobalRadnik";
            string databaseName = "hubie_pos";

            object[][] parameters = new object[][] {
                new object[] { "@sifra_Preduzeca", unit }, new object[] { "@jezik_id", lang }, new object[] { "@GlobalSearch", parameterSearch }, new object[] { "@SearchType", searchType }
            };

            try {
                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                errors.Ptr = ptr;

                if (errors.Ptr == Errors.SUCCESS) {
                    results.Clear();

                    foreach (DataRow record in results_dataset.Tables[0].Rows) {
                        int idemployee;
                        int fkpartner;
                        string addres;
                        string place;

                        // A conversion failure falls back to 0, so a row with unreadable ids still
                        // appears, with id 0.
                        try { idemployee = Converter.Convert2Int(record[0]); } catch { idemployee = 0; }
                        try { fkpartner = Converter.Convert2Int(record[1]); } catch { fkpartner = 0; }
                        try { addres = record[2].ToString(); } catch { addres = string.Empty; }
                        try { place = record[3].ToString(); } catch { place = string.Empty; }

                        results.Add(new Search.Result(idemployee, fkpartner, place, addres));
                    }

                    return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
                }
            } catch (Exception exc) {
                Logger.Log.Warn(string.Format("Error on search: sp_posGlobalRadnik [parameter >> {0}; system error >> {1}]", parameterSearch, exc.Message));
                errors = new Errors(Errors.PARAMETERS);
            }

            return errors;
        }

        /// <summary>
        /// Creates a header-and-lines document with task
        /// sp_posAdministrativnaZabranaZaglavljeProfakturaFizLiceStavka and stores the created id
        /// in basket.DropServer. The lines carry no line number or last-row flag. Any server
        /// rejection becomes PARAMETERS, with the text only logged.
        /// </summary>
        public Errors Employee(Basket basket, int unit, int sector, int lang, int year, int user, int idemployee, string storedprocedureHeader,
            string storedprocedureDetails, string comment, IWposDocument2ReceiptLink documentLink) {
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_posAdministrativnaZabranaZaglavlje/sp_posProfakturaFizLiceStavka via EpSignalAgent @datum = {0} @fk_Radnik = {1}, @fk_Kasir = {2}",
                    basket.Date,idemployee, user);
            }
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                string databaseName = "HubiePos_Razmena";
                string storedProcedure = "sp_SignalUniverzalnaProcedura"; //"sp_posProfakturaZaglavlje";

                DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                DataRow dataRowHeader = dataTableHeader.NewRow();

                dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
                dataRowHeader["t1_int_1"] = lang; //@Jezik_Id
                dataRowHeader["t1_int_2"] = year; //@fk_Godina
                dataRowHeader["t1_datetime0"] = basket.Date; //@datum
                dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                // idemployee fills the position the other overloads use for the partner.
                dataRowHeader["t1_int_4"] = idemployee; //@fk_Partner
                dataRowHeader["t1_int_5"] = user; //@fk_Kasir
                if (comment != null) {
                    dataRowHeader["t1_nvarchar0"] = comment; //@Komentar
                }
                if ((basket.LoyaltyCardOnBasket != null) && (!string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))) {
                    dataRowHeader["t1_nvarchar1"] = basket.LoyaltyCardOnBasket.CardId; //@Loyalty_CardId
                }
                // 1.5 dodatni parametri za sp_posAdministrativnaZabranaZaglavlje,sp_posProfakturaFizLiceKraji @parameterDocHelper (brojKase|fiskalniBrojRacuna|Guid_RacunId|parameterHelper)
                if (documentLink != null && documentLink.GetLink.Length > 0) {  // @parameterDocHelper
                    // Link text is sent only when documentLink exists and its GetLink is not
                    // empty.
                    dataRowHeader["t1_nvarchar2"] = documentLink.GetLink;
                }
                dataTableHeader.Rows.Add(dataRowHeader);

                DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                int brojItema = 0;

                foreach (Basket.Item item in basket.Items) {
                    brojItema++;
                    dataRowHeader = dataTableDetail.NewRow();
                    dataRowHeader["t1_bigint_0"] = 0; //@drop
                    dataRowHeader["t1_int_0"] = 0; //@kolona
                    dataRowHeader["t1_int_1"] = unit; //@Sifra_Preduzeca
                    dataRowHeader["t1_int_2"] = year; //@fk_Godina
                    dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                    dataRowHeader["t1_int_4"] = item.Ptr; //@fk_Artikal
                    dataRowHeader["t1_numeric0"] = item.Count; //@kolicina;
                    dataRowHeader["t1_numeric1"] = item.Price; //@cena;
                    dataRowHeader["t1_numeric2"] = item.Off; //@Rabat;
                    dataRowHeader["t1_numeric3"] = item.PriceOff; //@Fk_artikalEan;
                    dataRowHeader["t1_int_5"] = item.Tariff; //@flag_dodatni_popust;
                    dataRowHeader["t1_int_6"] = item.Ean; //@Fk_artikalEan;
                    dataRowHeader["t1_int_7"] = DBNull.Value; //@serbatremove1;
                    dataRowHeader["t1_int_8"] = DBNull.Value; //@serbatremove2;
                    dataTableDetail.Rows.Add(dataRowHeader);
                }

                DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail };
                List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_posAdministrativnaZabranaZaglavljeProfakturaFizLiceStavka } };
                List<object[]> parametersTableName = new List<object[]>()
                                                    {
                                                        new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                        new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                    };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();

                try {
                    DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                    errors.Ptr = ptr;

                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    // An empty first table throws here, and the catch reports it as PARAMETERS.
                    basket.DropServer = Converter.Convert2Long(results.Tables[0].Rows[0][0]);
                    return null; //errors
                } catch (Exception e) {
                    errors.Ptr = Errors.PARAMETERS; //DOX3275
                    Logger.Log.Warn("sp_posAdministrativnaZabranaZaglavlje/sp_posProfakturaFizLiceStavka creation failed." + e.Message);
                }

                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
                Logger.Log.Warn("Rolling back sp_posAdministrativnaZabranaZaglavlje/sp_posProfakturaFizLiceStavka via EpSignalAgent");
            } catch (Exception exc) {
                errors.Message = exc.Message;
                Logger.Log.Warn("Exception sp_posVirmanKrajZaglavlje/Stavke via EpSignalAgent:Error=" + exc.Message);
            }

            return errors; //errors

        }

        //WPOS
        public Errors BasketWpos(long ptr, int unit) {
            // Runs sp_wposResetDokumentMpUVp for the document. Success is judged only by the two
            // message strings: the returned status is ignored, so any reply with empty messages
            // gives null. A message or an exception becomes the text of the returned Errors.
            try {
				string storedProcedure = "sp_wposResetDokumentMpUVp";
				string databaseName = "hubie_pos";

				object[][] parameters = new object[][] {
                    new object[] { "@sifra_Preduzeca", unit }, new object[] { "@fk_dokument", ptr }
                };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int l_ptr = -1;
				string error = string.Empty, errorDB = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();

                wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref l_ptr);

                if (error != string.Empty) {
                    Logger.Log.Warn("Last SP execution failed. Aborting creation (error) " + error);
                    return new Errors(error);
                }

                if (errorDB != string.Empty) {
                    Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB) " + errorDB);
                    return new Errors(errorDB);
                }

                return null; //errors
            }
            catch (Exception e) {
                return new Errors(e.Message);
            }
        }

        /// <summary>
        /// Sends a document with a second sector, as header and lines with task
        /// sp_wposInsertDokumentMpUVp_StavkaMpUVp, and stores the first cell of the reply in
        /// basket.Ptr2. As in the reset overload, only the two message strings decide failure; the
        /// status is not checked. Any exception returns its text.
        /// </summary>
        public Errors BasketWpos(BasketWpos basket, int unit, int sector, int sector2, int year, int user) {            
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_wposInsertDokumentMpUVp/sp_wposInsertStavkaMpUVp via EpSignalAgent @datum = {0} @fk_OrgJed = {1}, @sifraOrgJedIzKOjeIde = {2}, @fk_kasir = {3}",
                                        basket.Date, sector, sector2, user);
            }
            try {
                try {
                    string databaseName = "HubiePos_Razmena";
                    string storedProcedure = "sp_SignalUniverzalnaProcedura"; //"sp_wposInsertDokumentMpUVp";
                    DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                    DataRow dataRowHeader = dataTableHeader.NewRow();

                    dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
                    dataRowHeader["t1_int_1"] = year; //@fk_Godina
                    dataRowHeader["t1_datetime0"] = basket.Date; //@datum
                    dataRowHeader["t1_int_2"] = user; //@fk_Kasir
                    dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                    dataRowHeader["t1_int_4"] = basket.CardPtr; //@fk_Kartica
                    dataRowHeader["t1_int_5"] = sector2; //@fk_OrgJed2
                    dataRowHeader["t1_bigint_0"] = basket.Number; //@dokument

                    dataTableHeader.Rows.Add(dataRowHeader);

                    DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                    int brojItema = 0;

                    foreach (BasketWpos.Item item in basket.Items) {
                        brojItema++;
                        dataRowHeader = dataTableDetail.NewRow();
                        dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
                        dataRowHeader["t1_int_1"] = year; //@fk_Godina
                        dataRowHeader["t1_int_2"] = sector; //@fk_OrgJed
                        dataRowHeader["t1_datetime0"] = basket.Date; //@datum
                        dataRowHeader["t1_bigint_0"] = 0; //@drop
                        dataRowHeader["t1_int_3"] = 0; //@kolona
                        dataRowHeader["t1_int_4"] = item.Ptr; //@fk_Artikal
                        dataRowHeader["t1_int_5"] = item.Ean; //artikalEan
                        dataRowHeader["t1_numeric0"] = item.Count; //@Kolicina
                        // Last-row flag: true only for the final item.
                        dataRowHeader["t1_int_6"] = brojItema == basket.Items.Count; //@flag_dodatni_popust;
                        dataRowHeader["t1_numeric1"] = item.TagInsert1; //@VddDok
                        dataRowHeader["t1_numeric2"] = item.TagInsert2; //@PrDokNaDan
                        // item.Fiscal must be set on every line. A null throws, and the method
                        // returns the exception text.
                        dataRowHeader["t1_numeric3"] = item.Fiscal.Price; //@PrNabavna
                        dataTableDetail.Rows.Add(dataRowHeader);
                    }
                                    
                    DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail };
                    List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_wposInsertDokumentMpUVp_StavkaMpUVp } };
                    List<object[]> parametersTableName = new List<object[]>()
                                                        {
                                                            new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                            new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                        };

                    object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);
                    int ptr2 = -1;
                    string error = string.Empty, errorDB = string.Empty;

                    WsProxyHelper wsProxyHelper = new WsProxyHelper();
                    DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr2);

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error) " + error);
                        return new Errors(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB) " + errorDB);
                        return new Errors(errorDB);
                    }

                    // An empty reply throws here, and the inner catch returns it as an error.
                    basket.Ptr2 = Converter.Convert2Long(results.Tables[0].Rows[0][0]);

                } catch(Exception e) {
                    Logger.Log.Error("Petar.TEST[1]=", e);
                    return new Errors(e.Message);
                }
            } catch (Exception exc) {
                Logger.Log.Error("Petar.TEST[2]=", exc);
                return new Errors(exc.Message);
            }

            // Reached only after Ptr2 has been stored.
            return null; //errors

        }

        //DOX3116
        public Errors BasketExport(Basket basket, int unit, int sector, int lang, int year, int user, string comment, string documentTypeCode) {
            // Creates an export document from the basket with task
            // sp_PosInsertDokumentZaExportProfakturaStavka: a header with the type code as
            // @SifraAlfaDok and one line per item, without line numbers. On success the created id
            // goes into basket.DropServer. Server rejections become PARAMETERS, with the text
            // logged only at info level.
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_PosInsertDokumentZaExport/sp_posProfakturaStavka via EpSignalAgent @datum = {0} @fk_Kasir = {1}, @SifraAlfaDok = {2}",
                    basket.Date, user,documentTypeCode);
            }
            Errors errors = new Errors(Errors.SUCCESS);

            try {
                try {
                    string databaseName = "HubiePos_Razmena";
                    string storedProcedure = "sp_SignalUniverzalnaProcedura"; //"sp_PosInsertDokumentZaExport";

                    DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
                    DataRow dataRowHeader = dataTableHeader.NewRow();
                    //sp_PosInsertDokumentZaExport
                    dataRowHeader["t1_int_0"] = unit; //@Sifra_Preduzeca
                    dataRowHeader["t1_int_1"] = lang; //@Jezik_Id
                    dataRowHeader["t1_int_2"] = year; //@fk_Godina
                    dataRowHeader["t1_datetime0"] = basket.Date; //@datum
                    dataRowHeader["t1_int_3"] = user; //@fk_Kasir
                    dataRowHeader["t1_int_4"] = sector; //@fk_OrgJed
                    dataRowHeader["t1_nvarchar0"] = documentTypeCode; //@SifraAlfaDok
                    if (comment != null) {
                        dataRowHeader["t1_nvarchar1"] = comment;   //@Komentar
                    }
                    dataTableHeader.Rows.Add(dataRowHeader);

                    DataTable dataTableDetail = EpAgentHelperUtil.SqlDataTableGenerator();
                    int brojItema = 0;

                    foreach (Basket.Item item in basket.Items) {
                        brojItema++;
                        dataRowHeader = dataTableDetail.NewRow();
                        dataRowHeader["t1_bigint_0"] = 0; //@drop
                        dataRowHeader["t1_int_0"] = 0; //@kolona
                        dataRowHeader["t1_int_1"] = unit; //@Sifra_Preduzeca
                        dataRowHeader["t1_int_2"] = year; //@fk_Godina
                        dataRowHeader["t1_int_3"] = sector; //@fk_OrgJed
                        dataRowHeader["t1_int_4"] = item.Ptr; //@fk_Artikal
                        dataRowHeader["t1_numeric0"] = item.Count; //@kolicina;
                        dataRowHeader["t1_numeric1"] = item.Price; //@cena;
                        dataRowHeader["t1_numeric2"] = item.Off; //@Rabat;
                        dataRowHeader["t1_numeric3"] = item.PriceOff; //@Fk_artikalEan;
                        dataRowHeader["t1_int_5"] = item.Tariff; //@flag_dodatni_popust;
                        dataRowHeader["t1_int_6"] = item.Ean; //@Fk_artikalEan;
                        dataTableDetail.Rows.Add(dataRowHeader);
                    }

                    DataTable[] dataTableParameters = new DataTable[] { dataTableHeader, dataTableDetail };
                    List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)EpSignalAgentTaskType.sp_PosInsertDokumentZaExportProfakturaStavka } };
                    List<object[]> parametersTableName = new List<object[]>()
                                                        {
                                                            new object[] { "@Tabela0", "dbo.tabela_Replika1" },
                                                            new object[] { "@Tabela1", "dbo.tabela_Replika1" }
                                                        };

                    object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                        PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

                    int ptr = -1;
                    string error = string.Empty, errorDB = string.Empty;

                    WsProxyHelper wsProxyHelper = new WsProxyHelper();
                    DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

                    errors.Ptr = ptr;

                    if (errors.Ptr != Errors.SUCCESS) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (Ptr)");
                        throw new Exception(Strings.List[Errors.DS]);
                    }

                    if (error != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (error)");
                        throw new Exception(error);
                    }

                    if (errorDB != string.Empty) {
                        Logger.Log.Warn("Last SP execution failed. Aborting creation (errorDB)");
                        throw new Exception(errorDB);
                    }

                    basket.DropServer = Converter.Convert2Long(results.Tables[0].Rows[0][0]);
                    return null; //errors

                } catch (Exception e) {
				    if (Logger.Log.IsInfoEnabled) {
					    Logger.Log.InfoFormat("Calling procedure sp_PosInsertDokumentZaExport / ERROR: {0}.", e.Message);
				    }
				    errors.Ptr = Errors.PARAMETERS;
                }

                if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
                    errors.Ptr = Errors.PARAMETERS;
                }
            } catch (Exception exc) {
                errors.Message = exc.Message;
            }

            return errors; //errors 
        }

        /// <summary>
        /// Delegates with the default procedure sp_PosGeStavkeDokumentaZaImport.
        /// </summary>
        public Errors GetDocument(Search.ResultCollection result, IDictionary<int, decimal> results, int unitCode, string documentAlphaCode, long documentNumber) {
            return GetDocument(result, results, unitCode, documentAlphaCode, documentNumber, "sp_PosGeStavkeDokumentaZaImport");
        }

		/// <summary>
		/// Reads the lines of a document, picked by type code and number in the cashier's sector,
		/// and sums the quantities per article into results. result receives one summary entry with
		/// the document id and date from the second table. Failures keep the server's own text,
		/// with the database message preferred over the service message.
		/// </summary>
		private Errors GetDocument(Search.ResultCollection result, IDictionary<int, decimal> results, int unitCode, string documentAlphaCode, long documentNumber, string storedProcedure) {
			Errors errors = new Errors(Errors.PARAMETERS);
			if (Logger.Log.IsDebugEnabled) {
				Logger.Log.DebugFormat("Executing {0} via EpSignalAgent @alfaSifraDok = {1} @brojDokumenta = {2}", storedProcedure, documentAlphaCode, documentNumber);
			}
			string databaseName = "hubie_pos";

			try {
				object[][] parameters = new object[][] {
					new object[] { "@sifra_Preduzeca", unitCode },
					new object[] { "@alfaSifraDok", documentAlphaCode },
					new object[] { "@brojDokumenta", documentNumber },
					new object[] { "@sifraOrgjed", host.User.Point.Sector.Id }
				};

				Logger.Log.DebugFormat("EpSignal call: service = {0}, catalog = {1}, procedure = {2}, @sifraOrgjed = {3}",
					PrenosPodatakaEpSignalConfiguration.service, databaseName, storedProcedure, host.User.Point.Sector.Id);

				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);

				// A null reply returns PARAMETERS with a fixed text before any cast or
				// decompression.
				if (wsProxy == null) {
					// Communication failure or exception from web service (null response).
					Logger.Log.Warn("GetDocument: EpSignal servis nije vratio odgovor (wsProxy = null).");
					errors.Message = "EpSignal servis nije vratio odgovor.";
					return errors;
				}

				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				DataSet results_dataset = new WsProxyHelper().Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);

				if (!string.IsNullOrEmpty(errorDB)) {
					Logger.Log.WarnFormat("GetDocument: errorDB (Ptr={0}): {1}", ptr, errorDB);
				}
				if (!string.IsNullOrEmpty(error)) {
					Logger.Log.WarnFormat("GetDocument: error (Ptr={0}): {1}", ptr, error);
				}
				Logger.Log.DebugFormat("GetDocument: Ptr = {0}, tables = {1}", ptr, (results_dataset == null ? -1 : results_dataset.Tables.Count));

				// result is cleared before the status checks, so a failure from here on leaves it
				// empty. results is cleared only once those checks pass, so until then it keeps
				// its old entries.
				result.Clear();
				string serverMessage = !string.IsNullOrEmpty(errorDB) ? errorDB : error;

				// The message may be empty here when the server sent none.
				if (ptr != Errors.SUCCESS) {
					// Procedura nije uspela – vrati stvarnu poruku servera a ne generičko "parametri neispravni".
					errors.Ptr = ptr;
					errors.Message = serverMessage;
					return errors;
				}

				// A success status with no tables returns PARAMETERS. The message is the server
				// text or, when there is none, a fixed text naming the procedure.
				if (results_dataset == null || results_dataset.Tables.Count == 0) {
					errors.Ptr = Errors.PARAMETERS;
					errors.Message = string.IsNullOrEmpty(serverMessage)
						? "Procedura " + storedProcedure + " nije vratila podatke (proverite log EpSignal servisa)."
						: serverMessage;
					return errors;
				}

				results.Clear();

				foreach (DataRow record in results_dataset.Tables[0].Rows) {
					int fk_artikal = Convert.ToInt32(record["fk_Artikal"]);
					decimal kolicina = Convert.ToDecimal(record["kolicina"]);
					// Repeated articles are summed: rows (10, 2), (12, 1) and (10, 3) give 10 → 5
					// and 12 → 1. A NULL id or quantity makes Convert throw, and the method
					// returns the exception text.
					results[fk_artikal] = results.TryGetValue(fk_artikal, out decimal existing) ? existing + kolicina : kolicina;
				}

				DateTime documentDate = DateTime.Now;
				long documentId = 0;

				// Each header value is read only when its column exists and is not NULL. Otherwise
				// the id stays 0 and the date stays at the current time.
				if (results_dataset.Tables.Count > 1 && results_dataset.Tables[1].Rows.Count > 0) {
					DataRow documentRow = results_dataset.Tables[1].Rows[0];
					if (results_dataset.Tables[1].Columns.Contains("Fk_Dokument") && documentRow["Fk_Dokument"] != DBNull.Value) {
						documentId = Convert.ToInt64(documentRow["Fk_Dokument"]);
					}
					if (results_dataset.Tables[1].Columns.Contains("DatumDokumenta") && documentRow["DatumDokumenta"] != DBNull.Value) {
						documentDate = Convert.ToDateTime(documentRow["DatumDokumenta"]);
					}
				}

				// The summary entry uses 1 for both ids and the number as text. Its tag holds the
				// document id and then the date.
				result.Add(new Search.Result(1, 1, documentAlphaCode, documentNumber.ToString(), new object[] { documentId, documentDate }));

				// An empty article list gives NO_MATCH_FOUND, even though result already holds the
				// summary entry.
				return results.Count > 0 ? null : new Errors(Errors.NO_MATCH_FOUND);
			} catch (SqlException e) {
				Logger.Log.Error("GetDocument: SqlException", e);
				errors = new Errors(e.Message);
				return errors;
			} catch (Exception e) {
				Logger.Log.Error("GetDocument: Exception", e);
				errors = new Errors(e.Message);
				return errors;
			}
		}

		/// <summary>
		/// Asks the server to drop a document through sp_posDropDokument, using the non-query
		/// method. The outcome is only logged, at warning level even on success. The caller gets no
		/// result and no exception.
		/// </summary>
		public void Drop(long ptr, int unit) {
			if (Logger.Log.IsDebugEnabled) {
				Logger.Log.DebugFormat("Executing sp_posDropDokument via EpSignalAgent @fk_Dokument = {0}",ptr);
			}
			string storedProcedure = "sp_posDropDokument";
			string databaseName = "hubie_pos";

			try {
				object[][] parameters = new object[][] {
					new object[] { "@fk_Dokument", ptr },
					new object[] { "@sifra_Preduzeca", unit }
				};
				// Unlike the read calls, which pass serviceSelectMethod and true, this call passes
				// serviceNonQueryMethod and false.
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceNonQueryMethod, databaseName, parameters, storedProcedure, string.Empty, false);
				int l_ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				WsProxyHelper wsProxyHelper = new WsProxyHelper();
				wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref l_ptr);
				string vitalInfo = error + errorDB;
				if (string.IsNullOrEmpty(vitalInfo)) {
					Logger.Log.Warn("sp_posDropDokument via EpSignalAgent ok.");
				} else {
					Logger.Log.Warn("sp_posDropDokument via EpSignalAgent error." + vitalInfo);
				}
			} catch (Exception e) {
				Logger.Log.Warn("sp_posDropDokument via EpSignalAgent failed." + e.Message);
			}
		}

		/// <summary>
		/// Calls sp_posBesplatniRacun with the receipt total and the cashier's sector. Returns true
		/// only when the first cell of the reply is the text "1". Any other value, a server
		/// message, a failed call or an exception gives false.
		/// </summary>
		public bool Gratis(int unit, decimal receipt) {
			string storedProcedure = "sp_posBesplatniRacun";
			string databaseName = "hubie_pos";
			if (Logger.Log.IsDebugEnabled) {
				Logger.Log.DebugFormat("Executing sp_posBesplatniRacun via EpSignalAgent @TotalRacuna = {0}",receipt);
			}
			try {
				object[][] parameters = new object[][] {
					new object[] { "@sifra_Preduzeca", unit },
					new object[] { "@TotalRacuna", receipt },
					new object[] { "@fk_OrgJed", host.User.Point.Sector.Ptr },
					new object[] { "@EpSignal", 1 }
				};
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, false);
				int ptr = -1;
				string error = string.Empty, errorDB = string.Empty;
				WsProxyHelper wsProxyHelper = new WsProxyHelper();
				DataSet results = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);
				string vitalInfo = error + errorDB;
				if (string.IsNullOrEmpty(vitalInfo)) {
					Logger.Log.Warn("sp_posBesplatniRacun via EpSignalAgent ok.");
				} else {
					Logger.Log.Warn("sp_posBesplatniRacun via EpSignalAgent error." + vitalInfo);
				}
				// Server messages are logged but do not stop this read. An empty reply throws and
				// ends as false.
				return results.Tables[0].Rows[0][0].ToString() == "1";
			} catch (Exception e) {
				Logger.Log.Warn("sp_posBesplatniRacun via EpSignalAgent failed." + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Reads DaniValutacijePartner for a partner and stores it in basket.Ptr2. basket.Items is
		/// cleared before the call, so the items are gone even when the read fails.
		/// </summary>
		public Errors PartnerDays(BasketWpos basket, int unit, int partner) {
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_VratiPartnerValutacija via EpSignalAgent (PartnerDays)");
            }
            string storedProcedure = "sp_PosVratiPartnerValutacija";
            string databaseName = "hubie_pos";
            try {
                basket.Items.Clear();

                object[][] parameters = new object[][] {
                    new object[] { "@sifra_preduzeca", unit }, new object[] { "@Fk_Partner", partner }
                };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                WsProxyHelper wsProxyHelper = new WsProxyHelper();
                DataSet results_dataset = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);
                string vitalInfo = error + errorDB;
                if (string.IsNullOrEmpty(vitalInfo)) {
                    Logger.Log.Warn("sp_VratiPartnerValutacija via EpSignalAgent ok.");
                } else {
                    Logger.Log.Warn("sp_VratiPartnerValutacija via EpSignalAgent error." + vitalInfo);
                }

                // Messages do not stop the read. A missing table, row or column, or a non-numeric
                // value, throws, and the method returns a fixed prefix followed by the exception
                // text.
                basket.Ptr2 = long.Parse(results_dataset.Tables[0].Rows[0]["DaniValutacijePartner"].ToString());

                return null;
            } catch (Exception e) {
                Errors errors = new Errors("PODACI O VALUTACIJI PARTNERA NISU DOSTUPNI SA BACK OFFICE-a. " + e.Message);
                Logger.Log.Warn("sp_VratiPartnerValutacija via EpSignalAgent Exception." + e.Message);
                return errors;
            }

        }

        /// <summary>
        /// Reads the value sp_posVratiMaxBrojRacuna returns for the register into next. next is
        /// assigned only after the value parses, so on any failure the caller's value is left
        /// unchanged.
        /// </summary>
        public Errors ReceiptNext(int unit, int sector, int point, ref long next) {
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_posVratiMaxBrojRacuna via EpSignalAgent");
            }
            string storedProcedure = "sp_posVratiMaxBrojRacuna";
            string databaseName = "hubie_pos";
            try {
                object[][] parameters = new object[][] {
                    new object[] { "@sifra_preduzeca", unit }, new object[] { "@fk_orgjed", sector }, new object[] { "@broj_kase", point }
                };

                object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
                    PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
                int ptr = -1;
                string error = string.Empty, errorDB = string.Empty;
                WsProxyHelper wsProxyHelper = new WsProxyHelper();
                DataSet results_dataset = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptr);
                string vitalInfo = error + errorDB;
                if (string.IsNullOrEmpty(vitalInfo)) {
                    Logger.Log.Warn("sp_posVratiMaxBrojRacuna via EpSignalAgent ok.");
                } else {
                    Logger.Log.Warn("sp_posVratiMaxBrojRacuna via EpSignalAgent error." + vitalInfo);
                }
                next = long.Parse(results_dataset.Tables[0].Rows[0][0].ToString());
                return null;
            } catch (Exception e) {
                Errors errors = new Errors(e.Message);
                Logger.Log.Warn("sp_posVratiMaxBrojRacuna via EpSignalAgent Exception." + e.Message);
                return errors;
            }

        }

        /// <summary>
        /// Logs a cashier in through sp_posLoginKasaGlobal with the password and register number,
        /// and copies the session data into ticket. On one specific failed status it can run a
        /// forced logoff in the local database, but it still returns the failure.
        /// </summary>
        public Errors Ticket(Albeno.Pos.Ticket ticket, string password, int point, string localdatabaseConnection, bool unconditionalServerWorkRegistrationCheck) {
			Errors errors = new Errors(Errors.SUCCESS);
            if (Logger.Log.IsDebugEnabled) {
                Logger.Log.DebugFormat("Executing sp_posLoginKasaGlobal via EpSignalAgent");
            }
            string storedProcedure = "sp_posLoginKasaGlobal";
            string databaseName = "hubie_pos";
			string error;

			object[][] parameters = new object[][] {
				new object[] { "@password", password },
				new object[] { "@BrojKase", point }
			};

			try {
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName, PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parameters, storedProcedure, string.Empty, true);
				int ptr = -1;
				string errorWs = string.Empty, errorDbWs = string.Empty;

                WsProxyHelper wsProxyHelper = new WsProxyHelper();

                DataSet results_dataset = wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref errorWs, ref errorDbWs, ref ptr);

                // These messages are only logged; the status alone decides the outcome.
                if (errorWs != string.Empty) {
                    Logger.Log.Warn("via EpSignalAgent Last SP execution failed. Aborting creation (error)" + errorWs);
                }

                if (errorDbWs != string.Empty) {
                    Logger.Log.Warn("via EpSignalAgent Last SP execution failed. Aborting creation (errorDB)" + errorDbWs);
                }

                errors.Ptr = ptr;

				if (errors.Ptr == Errors.SUCCESS) {
					DataRow record = results_dataset.Tables[0].Rows[0];
					// Unboxing casts need the exact column types: column 4 must arrive as a short
					// and column 6 as a Guid. Any other type throws InvalidCastException, and the
					// login returns LOGIN.
					ticket.Date = (DateTime)record[3];
					ticket.Ptr = (int)record[0];
					ticket.Sector = (int)record[1];
					ticket.Session = (Guid)record[6];
					ticket.Shift = (short)record[4];
					ticket.Time = (DateTime)record[5];
					ticket.User = (int)record[2];

					return null;
                } else if (unconditionalServerWorkRegistrationCheck && errors.Ptr == Errors.KASA_STATUS_ZERO && results_dataset.Tables.Count > 1 && results_dataset.Tables[1].Rows[0][0].ToString().Length > 0) {
					error = ForcedLogoffCashier(password, results_dataset.Tables[1].Rows[0][0].ToString(), localdatabaseConnection, point);
					// On success error is empty, so only a newline is appended; otherwise the
					// local error text follows it.
					errors.Message += "\n" + error;
				}
			} catch (Exception e) {
				errors.Message = e.Message;
				Logger.Log.Warn("via EpSignalAgent Last SP execution failed. Aborting creation (Exception)" + e.Message);
				// A SqlException with number 17 maps to CONNECTION, and every other exception maps
				// to LOGIN.
				errors.Ptr = e is SqlException && ((SqlException)e).Number == 17 ? Errors.CONNECTION : Errors.LOGIN;
			}

			return errors;

		}

		/// <summary>
		/// Runs sp_posForcedCashierLogoff on the local database with a 60-second timeout. Returns
		/// the exception text on failure, or an empty string when the call succeeded. The using
		/// block disposes the connection, and the finally closes it first when it was left open.
		/// </summary>
		private string ForcedLogoffCashier(string password, string idSessions, string localdatabaseConnection, int posNumber) {
			string error = string.Empty;
			using (SqlConnection connection = new SqlConnection(localdatabaseConnection)) {
				try {
					SqlCommand command = new SqlCommand("sp_posForcedCashierLogoff", connection);
					command.CommandType = CommandType.StoredProcedure;
					command.CommandTimeout = 60;
					// Size 50 means a longer password is cut to its first 50 characters before it
					// is sent.
					command.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
					command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = posNumber;
					// With no size given, the length is taken from the value.
					command.Parameters.Add("@idsessions", SqlDbType.VarChar).Value = idSessions;
					command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
					connection.Open();
					command.ExecuteNonQuery();
				} catch (Exception ex) {
					error = ex.Message;
				} finally {
					if (connection.State != ConnectionState.Closed) {
						connection.Close();
					}
				}
			}
			return error;
		}

		/// <summary>
		/// Runs the fiscal-print finish task for a document, sending its id and the check flag.
		/// Success is decided from the status only, with the same clamp as the document-finish
		/// overloads.
		/// </summary>
		public Errors DocumentFiscalPrint(long ptr, bool check) {
			if (Logger.Log.IsInfoEnabled) {
				Logger.Log.InfoFormat("Calling procedure sp_PosDokumentStampaFiskalKraj via EpSignalAgent for document {0}.", ptr);
			}
			Errors errors = new Errors(Errors.PARAMETERS);
			EpSignalAgentTaskType loTaskType = EpSignalAgentTaskType.sp_PosDokumentStampaFiskalKraj;
			try {
				string databaseName = "HubiePos_Razmena";
				string storedProcedure = "sp_SignalUniverzalnaProcedura";
				DataTable dataTableHeader = EpAgentHelperUtil.SqlDataTableGenerator();
				DataRow dataRowHeader = dataTableHeader.NewRow();
				dataRowHeader["t1_bigint_0"] = ptr; //@ptr
				// The bool is stored as it is in an integer position.
				dataRowHeader["t1_int_0"] = check;

				dataTableHeader.Rows.Add(dataRowHeader);
				DataTable[] dataTableParameters = new DataTable[] { dataTableHeader };
				List<object[]> parametersTask = new List<object[]>() { new object[] { "@Task", (int)loTaskType } };
				List<object[]> parametersTableName = new List<object[]>()
					{
						new object[] { "@Tabela0", "dbo.tabela_Replika1" }
					};
				object wsProxy = WsProxy.CallWebService(PrenosPodatakaEpSignalConfiguration.service, PrenosPodatakaEpSignalConfiguration.serviceName,
					PrenosPodatakaEpSignalConfiguration.serviceSelectMethod, databaseName, parametersTask.ToArray(), dataTableParameters, parametersTableName.ToArray(), storedProcedure, string.Empty, true);

				int ptrWs = -1;
				string error = string.Empty, errorDB = string.Empty;

				WsProxyHelper wsProxyHelper = new WsProxyHelper();
				wsProxyHelper.Decompress_DataSet((byte[])wsProxy, ref error, ref errorDB, ref ptrWs);

				errors.Ptr = ptrWs;
				if (errors.Ptr == Errors.SUCCESS) {
					errors = null;
				}
			} catch (Exception e) {
				Logger.Log.Error("Exception has been detected while trying to call procedure sp_PosDokumentStampaFiskalKraj via EpSignalAgent. Cancelling procedure execution", e);
				errors = new Errors(Errors.PARAMETERS);
			}

			if (errors != null) {
				if (errors.Ptr <= 0 || errors.Ptr >= Strings.List.Length) {
					errors.Ptr = Errors.PARAMETERS;
				}
			}
			return errors; //errors 
		}

		public string Ptr { get { return ptr; } }

		/// <summary>
		/// Returns the count given to the constructor.
		/// </summary>
		public uint Tickets { get { return tickets; } }
	}
}
