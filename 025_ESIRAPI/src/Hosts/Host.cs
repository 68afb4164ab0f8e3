using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Albeno.Fiscal.Srb;
using Newtonsoft.Json;

namespace ESIR_API.Hosts
{
    /// <summary>
    /// IServer nad bazom hubie_pos na SQL serveru host (npr. "(local)"): podešavanja ESIR-a,
    /// žurnal i zahtevi za fiskalizaciju, kroz uskladištene procedure. Svaki poziv otvara i zatvara
    /// svoju konekciju; greška baze se vraća kao Errors tipa Sql.
    /// </summary>
    public class Host : IServer
    {
        private const string connection = "data source={0};initial catalog=hubie_pos;user id=posnet;password=PASSWORD_PLACEHOLDER";
        private readonly string connectionString;

        public Host(string host)
        {
            this.connectionString = string.Format(connection, host);
        }

        public Errors GetConfiguration(int posNumber, IGetConfiguration config)
        {
            return Execute("sp_ESIR_GetConfiguration", command =>
            {
                command.Parameters.Add("@BrojKase", SqlDbType.Int).Value = posNumber;
                DataTable table = Fill(command);
                if (table.Rows.Count == 0)
                    return new Errors(string.Format("Nema podešavanja ESIR-a za kasu {0}.", posNumber), ErrorType.Sql);
                DataRow row = table.Rows[0];
                config.SifraPreduzeca = Convert.ToInt32(row["SifraPreduzeca"]);
                config.JezikId = Convert.ToInt32(row["JezikId"]);
                config.FkOrgJedinica = Convert.ToInt32(row["FkOrgJedinica"]);
                config.TaxFreeLabel = row["TaxFreeLabel"].ToString();
                config.UserDeviceName = row["UserDeviceName"].ToString();
                return null;
            });
        }

        /// <summary>
        /// Like HostDummy, a failure still gives a configuration with the tax-free label and no
        /// payment map.
        /// </summary>
        public IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration(IGetConfiguration config)
        {
            IFiscalizationOnLineConfiguration ret = new FiscalizationOnLineConfiguration(config.TaxFreeLabel);
            Execute("sp_ESIR_GetNaciniPlacanja", command =>
            {
                command.Parameters.Add("@FkOrgJedinica", SqlDbType.Int).Value = config.FkOrgJedinica;
                Dictionary<int, string> paysPos2PU = new Dictionary<int, string>();
                foreach (DataRow row in Fill(command).Rows)
                {
                    paysPos2PU[Convert.ToInt32(row["Sifra"])] = row["PaymentType"].ToString();
                }
                ret.PaymentsPos2PU = paysPos2PU;
                return null;
            });
            return ret;
        }

        /// <summary>
        /// JIKR is the number the service signed the invoice under (ReferenceInvoiceNumber),
        /// InvoiceNumber the till's own receipt number; the total is read from the request (payload): its items, since a cash
        /// payment holds what was handed over.
        /// </summary>
        public Errors InsertJournal(IInvoiceResponse invoiceResponse, short tip, IList<string> nonFiscalText)
        {
            InvoiceFiscalizationRequest request = string.IsNullOrEmpty(invoiceResponse.PayLoadJSon) ? null
                : JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>(invoiceResponse.PayLoadJSon);
            return Execute("sp_ESIR_InsertJournal", command =>
            {
                command.Parameters.Add("@Tip", SqlDbType.SmallInt).Value = tip;
                command.Parameters.Add("@IKOF", SqlDbType.UniqueIdentifier).Value = invoiceResponse.RequestId;
                command.Parameters.Add("@JIKR", SqlDbType.NVarChar, 100).Value = Value(invoiceResponse.ReferenceInvoiceNumber);
                command.Parameters.Add("@BrojRacuna", SqlDbType.NVarChar, 100).Value = Value(invoiceResponse.InvoiceNumber);
                command.Parameters.Add("@Ukupno", SqlDbType.Decimal).Value = request == null || request.items == null ? 0m : request.items.Sum(i => i.totalAmount ?? 0m);
                command.Parameters.Add("@Journal", SqlDbType.NVarChar, -1).Value = Value(invoiceResponse.Journal);
                command.Parameters.Add("@Payload", SqlDbType.NVarChar, -1).Value = Value(invoiceResponse.PayLoadJSon);
                command.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar, -1).Value = Value(invoiceResponse.VerificationUrl);
                command.Parameters.Add("@VerificationQrCode", SqlDbType.NVarChar, -1).Value = Value(invoiceResponse.VerificationQRCode);
                command.Parameters.Add("@DateTimeReference", SqlDbType.DateTime).Value = invoiceResponse.ReferenceDateTime;
                command.Parameters.Add("@InvoiceExtension", SqlDbType.NVarChar, 100).Value = Value(invoiceResponse.InvoiceExtension);
                command.Parameters.Add("@NonFiscalText", SqlDbType.NVarChar, -1).Value = nonFiscalText == null ? (object)DBNull.Value : string.Join(Environment.NewLine, nonFiscalText);
                command.ExecuteNonQuery();
                return null;
            });
        }

        public Errors SelectJournalList(DateTime datumOd, DateTime datumDo, ref JournalListItem journalListItem, ref IList<JournalListHeader> journalList)
        {
            return JournalList(null, null, datumOd, datumDo, ref journalListItem, ref journalList);
        }

        /// <summary>
        /// internalInvoiceNo: jikr is the till's own invoice number (BrojRacuna), not the JIKR.
        /// </summary>
        public Errors SelectJournalList(string jikr, ref JournalListItem journalListItem, ref IList<JournalListHeader> journalList, bool internalInvoiceNo)
        {
            return internalInvoiceNo ? JournalList(null, jikr, null, null, ref journalListItem, ref journalList)
                : JournalList(jikr, null, null, null, ref journalListItem, ref journalList);
        }

        /// <summary>
        /// Fills the list with every row found and journalListItem with the first.
        /// </summary>
        private Errors JournalList(string jikr, string brojRacuna, DateTime? datumOd, DateTime? datumDo, ref JournalListItem journalListItem, ref IList<JournalListHeader> journalList)
        {
            IList<JournalListHeader> list = new List<JournalListHeader>();
            JournalListItem item = journalListItem;
            Errors error = Execute("sp_ESIR_SelectJournalList", command =>
            {
                command.Parameters.Add("@JIKR", SqlDbType.NVarChar, 100).Value = Value(jikr);
                command.Parameters.Add("@BrojRacuna", SqlDbType.NVarChar, 100).Value = Value(brojRacuna);
                command.Parameters.Add("@DatumOd", SqlDbType.DateTime).Value = datumOd.HasValue ? (object)datumOd.Value : DBNull.Value;
                command.Parameters.Add("@DatumDo", SqlDbType.DateTime).Value = datumDo.HasValue ? (object)datumDo.Value : DBNull.Value;
                DataTable table = Fill(command);
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new JournalListHeader
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        JournalNumber = row["JIKR"].ToString(),
                        JournalDateTime = Convert.ToDateTime(row["DateTimeReference"]),
                        ReceiptNumber = row["BrojRacuna"].ToString(),
                        ReceiptTotal = Convert.ToDecimal(row["Ukupno"]),
                        InvoiceExtension = row["InvoiceExtension"].ToString()
                    });
                }
                if (table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];
                    item = new JournalListItem
                    {
                        JIKR_DokumentReference = row["JIKR"].ToString(),
                        DateTimeReference = Convert.ToDateTime(row["DateTimeReference"]),
                        InvoiceNo = row["BrojRacuna"].ToString(),
                        Journal = row["Journal"].ToString(),
                        Payload = row["Payload"].ToString(),
                        VerifyUrl = row["VerifyUrl"].ToString(),
                        VerificationQrCode = row["VerificationQrCode"].ToString(),
                        NonFiscalText = row["NonFiscalText"] == DBNull.Value ? new List<string>()
                            : row["NonFiscalText"].ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList()
                    };
                }
                return null;
            });
            journalListItem = item;
            journalList = list;
            return error;
        }

        public Errors InsertPayloadForSuccess(InvoiceFiscalizationResponsePos sto, string requestId, Guid idRacunaIliSesije, int fkOrgJedinica, short brojKase, short tip)
        {
            return Execute("sp_ESIR_InsertPayloadForSuccess", command =>
            {
                command.Parameters.Add("@Pk_Guid", SqlDbType.UniqueIdentifier).Value = idRacunaIliSesije;
                command.Parameters.Add("@IKOF", SqlDbType.NVarChar, 100).Value = Value(requestId);
                command.Parameters.Add("@JIKR", SqlDbType.NVarChar, 100).Value = Value(sto.invoiceNumber);
                command.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar, -1).Value = Value(sto.verificationUrl);
                command.Parameters.Add("@RadniDan", SqlDbType.NVarChar, 50).Value = Value(Convert.ToString(sto.sdcDateTime));
                command.Parameters.Add("@fkOrgJedinica", SqlDbType.Int).Value = fkOrgJedinica;
                command.Parameters.Add("@brojKase", SqlDbType.SmallInt).Value = brojKase;
                command.Parameters.Add("@Tip", SqlDbType.SmallInt).Value = tip;
                command.ExecuteNonQuery();
                return null;
            });
        }

        public Errors InsertFiscalLog(long Fk_FiscalRequest, string input)
        {
            return Execute("sp_ESIR_InsertFiscalLog", command =>
            {
                command.Parameters.Add("@Fk_FiscalRequest", SqlDbType.BigInt).Value = Fk_FiscalRequest;
                command.Parameters.Add("@Input", SqlDbType.NVarChar, -1).Value = Value(input);
                command.ExecuteNonQuery();
                return null;
            });
        }

        public Errors InsertFiscalRequest(FileWatcherStatus statusFlag, string input, ref long Fk_FiscalRequest)
        {
            long id = Fk_FiscalRequest;
            Errors error = Execute("sp_ESIR_InsertFiscalRequest", command =>
            {
                command.Parameters.Add("@StatusFlag", SqlDbType.Int).Value = (int)statusFlag;
                command.Parameters.Add("@Input", SqlDbType.NVarChar, -1).Value = Value(input);
                command.Parameters.Add("@Fk_FiscalRequest", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                id = Convert.ToInt64(command.Parameters["@Fk_FiscalRequest"].Value);
                return null;
            });
            Fk_FiscalRequest = id;
            return error;
        }

        public Errors InsertFiscalResponse(long Fk_FiscalRequest, string input)
        {
            return Execute("sp_ESIR_InsertFiscalResponse", command =>
            {
                command.Parameters.Add("@Fk_FiscalRequest", SqlDbType.BigInt).Value = Fk_FiscalRequest;
                command.Parameters.Add("@Input", SqlDbType.NVarChar, -1).Value = Value(input);
                command.ExecuteNonQuery();
                return null;
            });
        }

        public Errors ClearJournal(int daysOld)
        {
            return Execute("sp_ESIR_ClearJournal", command =>
            {
                command.Parameters.Add("@DaysOld", SqlDbType.Int).Value = daysOld;
                command.ExecuteNonQuery();
                return null;
            });
        }

        private Errors Execute(string procedure, Func<SqlCommand, Errors> call)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                using (SqlCommand command = sqlConnection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = procedure;
                    sqlConnection.Open();
                    return call(command);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Host." + procedure, ex);
                return new Errors(ex.Message, ErrorType.Sql);
            }
        }

        private static DataTable Fill(SqlCommand command)
        {
            DataTable table = new DataTable();
            new SqlDataAdapter(command).Fill(table);
            return table;
        }

        private static object Value(string value)
        {
            return value == null ? (object)DBNull.Value : value;
        }
    }
}
