using Albeno.Fiscal;

using Albeno.Fiscal.Common.FiscalServiceCG;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenmeZa
{


    /// <summary>
    /// Static helper that holds a single shared configuration: connection, binding, endpoint, codes
    /// and certificates. Initialize must be called before any operation. The Hubie entry points
    /// overwrite shared fields per call and run one at a time, so concurrent calls with different
    /// units or operators do not affect each other.
    /// </summary>
    public class AlbenoFiscalHelper
    {

        /// <summary>
        /// Timeout in seconds. It is passed to every client call and copied into the binding's
        /// SendTimeout when the binding is built. Initialize resets it to 60 when the configured
        /// value cannot be parsed as an int.
        /// </summary>
        private static int Timeout = 60;
        /// <summary>
        /// Test flag forwarded with each register call. It becomes true when the configured value
        /// parses to 1 or more, and false when the value is missing or not a number.
        /// </summary>
        private static bool TestMode = false;

        private static int SifraPreduzeca { get; set; }
        private static int JezikId { get; set; }
        /// <summary>
        /// Connection string used by both insert methods. For Till callers it holds the rewritten
        /// local data source, while the configuration query in Initialize still uses the string
        /// exactly as it was passed in.
        /// </summary>
        private static string SqlConnectionString { get; set; } = null;
        /// <summary>
        /// Service address. When it is null or empty, every operation that talks to the service
        /// returns error code -1 before any network call, even though an endpoint has been built.
        /// </summary>
        private static string PutanjaServisa { get; set; } = null;
        /// <summary>
        /// Binding and endpoint shared by every client that this class creates. Both are rebuilt on
        /// each Initialize call, so clients created afterwards pick up the new settings.
        /// </summary>
        private static BasicHttpBinding myBinding { get; set; } = null;
        private static EndpointAddress myEndpoint { get; set; } = null;

        /// <summary>
        /// Unit, operator and device codes. Till callers set them once through Initialize, and
        /// Hubie entry points overwrite them at the start of each call. Non-Hubie methods then see
        /// whatever value was written last.
        /// </summary>
        private static string BusinessUnitCode = null;
        private static string OperatorCode = null;
        private static string TCRCode = null;

        /// <summary>
        /// Issuer and software identity values. Initialize fills them from configuration rows, and
        /// InitializeHubie and InitializeTestForm then overwrite them with their arguments.
        /// </summary>
        private static string IssuerTIN = null;
        private static string SoftwareCode;

        private static string MaintainerCode;

        private static string SellerName;
        /// <summary>
        /// Certificate serials. The Cash serial is sent for ENU registration, for deposits and for
        /// B2C invoices; the NonCash serial is sent for every other invoice type and for payload
        /// registration.
        /// </summary>
        private static string CertificateSNCash = null;
        private static string CertificateSNNonCash = null;

        /// <summary>
        /// Context written with every retry and success row. BrojKase null is stored as DBNull, and
        /// Hubie invoice calls replace FK_OJ and RadniDan but leave BrojKase as the last Initialize
        /// set it.
        /// </summary>
        private static int FK_OJ = 0;
        private static DateTime RadniDan;
        private static short? BrojKase = null;

        /// <summary>
        /// Selects how Initialize treats the connection string: Till points the data source at the
        /// local machine, while Hubie keeps the given server.
        /// </summary>
        public enum OperationOrigin
        {
            Till, Hubie
        }

        /// <summary>
        /// Maps a numeric payment code to the service's payment-method enum. It is rebuilt empty on
        /// every Initialize call and then filled only from the dictionary passed to Initialize.
        /// </summary>
        private static Dictionary<int, PaymentMethodTypeSType> FiscalPaymentMethodConverter;


        /// <summary>
        /// Initializes from explicit values rather than from configuration. Initialize runs first,
        /// and the arguments after it then replace whatever the configuration query loaded. The
        /// single certificateSN argument is used for both the cash and non-cash serials.
        /// </summary>
        public static void InitializeTestForm(string sqlconnection, int timeout, int sifraPreduzeca, int jezikId, string putanjaServisa, bool testMode, string businessUnitCode, string operatorCode, string tcrCode,
           string issuerTIN, string softwareCode, string maintainerCode, string sellerName, string certificateSN,
          int FK_OJ, DateTime RadniDan, short? BrojKase, OperationOrigin operationOrigin)
        {

            // Passing null payment methods leaves the converter empty, so after this path
            // GetPUPaymentMethod throws for every code.
            Initialize(sqlconnection, sifraPreduzeca, jezikId, putanjaServisa, businessUnitCode, operatorCode, tcrCode, FK_OJ, RadniDan, BrojKase, operationOrigin, null);

            IssuerTIN = issuerTIN;
            SoftwareCode = softwareCode;
            MaintainerCode = maintainerCode;
            SellerName = sellerName;
            CertificateSNCash = certificateSN;
            CertificateSNNonCash = certificateSN;

            Timeout = timeout;
            TestMode = testMode;

            // Initialize copied the Timeout it held at that moment into the binding, so the value
            // assigned just above has to be applied to SendTimeout again.
            myBinding.SendTimeout = TimeSpan.FromSeconds(Timeout);
        }

        /// <summary>
        /// Shared setup for all entry points. It rewrites the connection string and stores the
        /// caller's codes, then overrides defaults from eight configuration columns. It then builds
        /// the endpoint and binding, sets process-wide TLS settings and builds the payment-method
        /// map. Any failure in the configuration read is swallowed, so the affected fields keep
        /// their previous values.
        /// </summary>
        public static void Initialize(string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, string businessUnitCode, string operatorCode, string tcrCode,
            int fk_OJ, DateTime radniDan, short? brojKase, OperationOrigin operationOrigin, Dictionary<int, string> paymentMethods)
        {

            SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(sqlconnection);
            // For Till the host part of the data source is replaced with the local machine. For
            // example, "SRV01\SQL2019" becomes ".\SQL2019", and "SRV01" with no instance becomes
            // ".".
            if (operationOrigin == OperationOrigin.Till)
            {
                if (csBuilder.DataSource.Contains("\\"))
                {
                    csBuilder.DataSource = ".\\" + csBuilder.DataSource.Substring(csBuilder.DataSource.IndexOf("\\") + 1);
                }
                else
                {
                    csBuilder.DataSource = ".";
                }
            }
            // Only the stored copy is rewritten; the sqlconnection parameter itself is left
            // unchanged.
            SqlConnectionString = csBuilder.ToString();
            SifraPreduzeca = sifraPreduzeca;
            JezikId = jezikId;
            PutanjaServisa = putanjaServisa;

            BusinessUnitCode = businessUnitCode;
            OperatorCode = operatorCode;
            TCRCode = tcrCode;

            FK_OJ = fk_OJ;
            RadniDan = radniDan;
            BrojKase = brojKase;

            // Any exception in this block, such as a failed connection, a timeout or a missing
            // column, ends in the empty catch below. The issuer, software, certificate, TestMode
            // and Timeout fields then keep whatever values they already had.
            try
            {
                #region PreuzmiDefaultPostavke
                // Template for one scalar subquery. It takes Parametar1 of the lowest Pk_Id active
                // configuration row whose active static item matches {0}. ISNULL turns "no such
                // row" into an empty string, and the column is aliased Konfiguracija{0}.
                string Config = "ISNULL((SELECT TOP 1 sssk.Parametar1 FROM   s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON  sss.Pk_Id = sssk.FK_StaticneStavke WHERE  sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = {0} ORDER BY sssk.Pk_Id),'')  AS Konfiguracija{0}";

                // Builds a single SELECT with eight such columns, so the result is always one row
                // whenever the query succeeds.
                string query = "SELECT " + string.Format(Config, 7196) + "," + string.Format(Config, 7197) + "," + string.Format(Config, 7198)
                    + "," + string.Format(Config, 7199) + "," + string.Format(Config, 7209) + "," + string.Format(Config, 7210) + "," + string.Format(Config, 7239) + "," + string.Format(Config, 7240);

                // This connection uses the raw string, so a Till caller's configuration is read
                // from the server named in the argument and not from the rewritten local data
                // source.
                using (SqlConnection conn = new SqlConnection(sqlconnection))
                {
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 30;
                            DataSet ds = new DataSet();
                            adapter.Fill(ds);

                            // Only the expected shape of one table and one row is read; any other
                            // result leaves the fields unchanged.
                            if (ds.Tables.Count == 1 && ds.Tables[0].Rows.Count == 1)
                            {
                                // Because of the ISNULL in the query, missing settings arrive as
                                // empty strings rather than null.
                                IssuerTIN = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7196");
                                SoftwareCode = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7197");
                                MaintainerCode = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7198");
                                SellerName = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7199");
                                CertificateSNCash = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7209");
                                CertificateSNNonCash = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7210");

                                try
                                {
                                    // For example, "2" gives true and "0" gives false. An empty
                                    // value from a missing row makes int.Parse throw, and the
                                    // catch then sets false.
                                    TestMode = (int.Parse(ds.Tables[0].Rows[0].Field<string>("Konfiguracija7239")) >= 1) ? true : false;
                                }
                                catch
                                {
                                    TestMode = false;
                                }
                                try
                                {
                                    // For example, "90" gives 90 seconds. An empty or non-numeric
                                    // value throws, and the catch restores 60.
                                    Timeout = int.Parse(ds.Tables[0].Rows[0].Field<string>("Konfiguracija7240"));
                                }
                                catch
                                {
                                    Timeout = 60;
                                }
                            }
                            ds.Dispose();
                        }
                    }
                }
                #endregion
            }
            catch
            {
            }

            // Without a service path the endpoint falls back to a loopback address. The operations
            // never reach it, because each one returns an error first when PutanjaServisa is
            // empty.
            if (string.IsNullOrEmpty(putanjaServisa))
            {
                myEndpoint = new EndpointAddress("http://127.0.0.1");
            }
            else
            {
                myEndpoint = new EndpointAddress(PutanjaServisa);
            }

            #region Binding
            if (!string.IsNullOrEmpty(putanjaServisa))
            {
                if (putanjaServisa.ToLower().StartsWith("https:"))
                {
                    myBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
                }
                else
                {
                    myBinding = new BasicHttpBinding();
                }

            }
            else
            {
                myBinding = new BasicHttpBinding();
            }
          
            // SendTimeout uses Timeout as it stands now, after the configuration read. Later
            // changes to Timeout do not reach the binding unless it is rebuilt or set again.
            myBinding.SendTimeout = TimeSpan.FromSeconds(Timeout);
            // Buffer, message and reader quotas are raised to their maximums so that large invoice
            // messages and responses are not rejected by the default limits.
            myBinding.MaxBufferPoolSize = Int32.MaxValue;
            myBinding.MaxBufferSize = Int32.MaxValue;
            myBinding.MaxReceivedMessageSize = Int32.MaxValue;
         
            myBinding.ReaderQuotas.MaxDepth = 2000000;
            myBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            myBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            myBinding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            myBinding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
          
            #endregion

            #region SecurityProtocol
            // ServicePointManager settings apply to the whole process, not only to this class's
            // clients. Every Initialize call sets them again.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            // The callback accepts a server certificate only when SslPolicyErrors reports no
            // errors at all.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
            delegate (object s, X509Certificate certificate,
                         X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            });
            #endregion

            // Rebuilding the map here drops every mapping that a previous Initialize added.
            FiscalPaymentMethodConverter = new Dictionary<int, PaymentMethodTypeSType>();
            if (paymentMethods != null)
            {
                foreach (int key in paymentMethods.Keys)
                {
                    // Enum.IsDefined with a string matches exact member names with case-sensitive
                    // comparison. A value such as "banknote" is skipped if the member's casing
                    // differs, and empty values are skipped outright. Numeric strings also fail
                    // IsDefined, so they never reach Enum.Parse.
                    if (!string.IsNullOrEmpty(paymentMethods[key]) && Enum.IsDefined(typeof(PaymentMethodTypeSType), paymentMethods[key]))
                    {
                        FiscalPaymentMethodConverter.Add(key, (PaymentMethodTypeSType)Enum.Parse(typeof(PaymentMethodTypeSType), paymentMethods[key]));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a Hubie host. The configuration read still runs inside Initialize, and the
        /// explicit arguments then replace the values it loaded. Unit, operator, device and day
        /// context are left empty, to be supplied by each Hubie call.
        /// </summary>
        public static void InitializeHubie(string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, string IssuerTINSS7196, string SoftwareCodeSS7197, string MaintainerCodeSS7198,
            string SellerNameSS7199, string CertificateSNCashSS7209, bool TestModeSS7239, int TimeoutSS7240, Dictionary<int, string> paymentMethods)
        {
            // Null codes, organisational unit 0 and today's date act as placeholders here. Without
            // them, a Hubie call that does not overwrite these fields would write these values to
            // its retry rows.
            Initialize(sqlconnection, sifraPreduzeca, jezikId, putanjaServisa, null, null, null, 0, DateTime.Now.Date, null, OperationOrigin.Hubie, paymentMethods);

            // CertificateSNNonCash is not assigned here; the Hubie invoice methods take it per
            // call as CertificateSNNonCashRadnik.
            IssuerTIN = IssuerTINSS7196;
            SoftwareCode = SoftwareCodeSS7197;
            MaintainerCode = MaintainerCodeSS7198;
            SellerName = SellerNameSS7199;
            CertificateSNCash = CertificateSNCashSS7209;

            try
            {
                TestMode = TestModeSS7239;
            }
            catch
            {
                TestMode = false;
            }
            try
            {
                // This assignment happens after Initialize built the binding, so it reaches the
                // client calls but not the binding's SendTimeout.
                Timeout = TimeoutSS7240;
            }
            catch
            {
                Timeout = 60;
            }
        }

        /// <summary>
        /// Changes only the value that is passed to the client calls. The binding keeps the
        /// SendTimeout it was built with.
        /// </summary>
        public static void SetTimeout(int timeout)
        {
            Timeout = timeout;
        }

        /// <summary>
        /// Registers an ENU device using the configured issuer, unit, software and maintainer codes
        /// and the Cash certificate serial. When the service reports a failure other than
        /// InternalServerError, the request is stored for retry with subtype 0.
        /// </summary>
        public static OperationResultRegisterENU RegisterENU(Guid ID_RacunaIliSesije,
            string TCRIntID,
            DateTime SendDateTime,
            DateTime? ValidFrom,
            DateTime? ValidTo,
            TCRSType TypeOfDevice)

        {
            OperationResultRegisterENU retVal = new OperationResultRegisterENU();

            // The client is built before the try block, so an exception from its constructor
            // reaches the caller instead of being turned into an error result.
            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterTCRRequest request = null;
            try
            {
                // An empty service path returns error -1 with InternalServerError. That status
                // also means no retry row is written.
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                // BusinessUnitCode comes from the static field, which is the last value set by
                // Initialize or by a Hubie call.
                request = Albeno.Fiscal.FiscalHelper.GetRegisterTCRRequest(IssuerTIN, BusinessUnitCode, TCRIntID,
                   SoftwareCode, MaintainerCode, SendDateTime, ValidFrom, ValidTo, TypeOfDevice);

                retVal = client.RegisterENU(Timeout, TestMode, CertificateSNCash, request);

                if (!retVal.IsOK)
                {
                    // A failed result whose status is anything other than InternalServerError
                    // stores the request for retry. The exception path below also reports
                    // InternalServerError but never stores anything.
                    if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                        InsertPayloadForRetry(request, OperationType.RegisterENU, 0, retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                }

                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                // Close runs on every path, including the early returns inside the try block.
                client.Close();
            }
        }

        /// <summary>
        /// On a static method, Synchronized locks on the type object, so calls to these attributed
        /// methods run one at a time. Methods without the attribute are not covered by that lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterENU RegisterENUHubie(Guid ID_RacunaIliSesije,
            string TCRIntID,
            DateTime SendDateTime,
            DateTime? ValidFrom,
            DateTime? ValidTo,
            TCRSType TypeOfDevice,
            string businessUnitCode)
        {

            // Written before the request is built, so this call and any later unsynchronized call
            // both see the new unit code.
            BusinessUnitCode = businessUnitCode;

            OperationResultRegisterENU retVal = new OperationResultRegisterENU();

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterTCRRequest request = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                request = Albeno.Fiscal.FiscalHelper.GetRegisterTCRRequest(IssuerTIN, BusinessUnitCode, TCRIntID,
                   SoftwareCode, MaintainerCode, SendDateTime, ValidFrom, ValidTo, TypeOfDevice);

                retVal = client.RegisterENU(Timeout, TestMode, CertificateSNCash, request);

                if (!retVal.IsOK)
                {
                    if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                        InsertPayloadForRetry(request, OperationType.RegisterENU, 0, retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                }

                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Registers an INITIAL or WITHDRAWAL cash deposit for the current TCRCode. On failure it
        /// stores either the data returned by the service or a re-tagged copy of the request for
        /// retry. Subtype 0 marks INITIAL and 1 marks any other operation.
        /// </summary>
        public static OperationResultRegisterDeposit RegisterCashDeposit(Guid ID_RacunaIliSesije, DateTime SendDateTime, decimal CashAmount,
            System.DateTime ChangeDateTime, Albeno.Fiscal.Common.FiscalServiceCG.CashDepositOperationSType Operation, Albeno.Fiscal.Common.FiscalServiceCG.SubseqDelivTypeSType? SubseqDelivType)
        {
            OperationResultRegisterDeposit retVal = new OperationResultRegisterDeposit();

            // Validation runs outside the try block. A null TCRCode therefore makes Regex.IsMatch
            // throw ArgumentNullException to the caller instead of producing an error result.
            retVal = Validate(IssuerTIN, TCRCode, CashAmount, Operation);
            if (!retVal.IsOK)
            {
                return retVal;
            }

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterCashDepositRequest request = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                request = Albeno.Fiscal.FiscalHelper.GetCashDepositRequest(IssuerTIN, SendDateTime, CashAmount, ChangeDateTime, TCRCode, Operation, SubseqDelivType);

                // The deposit is always signed with the Cash certificate serial.
                retVal = client.RegisterCashDeposit(Timeout, TestMode, CertificateSNCash, request);

                if (!retVal.IsOK)
                {
                    // When the service returned ExportData, the stored payload is FailedData
                    // deserialized back into a request rather than the local request object.
                    if (!string.IsNullOrEmpty(retVal.ExportData))
                    {
                        // Subtype is 0 for INITIAL and 1 otherwise. The check reads the local
                        // request even though FailedData is what gets stored.
                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(retVal.FailedData.XmlDeserializeFromString<RegisterCashDepositRequest>(), OperationType.RegisterDeposit, (byte)(request.CashDeposit.Operation == CashDepositOperationSType.INITIAL ? 0 : 1), retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                    }
                    else
                    {
                        // A connectivity failure tags the stored request as ADVANCE; any other
                        // failure tags it RECONCILIATION. The Specified flag must be set for the
                        // XML serializer to emit the value.
                        if (Extensions.IsConnectivityProblem(retVal.ErrorMessage))
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                        }
                        else
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.RECONCILIATION;
                        }
                        request.Header.SubseqDelivTypeSpecified = true;

                        // The signature is removed before storing, so the stored payload carries
                        // no signature.
                        request.Signature = null;

                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(request, OperationType.RegisterDeposit, (byte)(request.CashDeposit.Operation == CashDepositOperationSType.INITIAL ? 0 : 1), retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                if (request != null)
                {
                    request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                    request.Header.SubseqDelivTypeSpecified = true;
                    request.Signature = null;
                }

                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterDeposit RegisterCashDepositHubie(Guid ID_RacunaIliSesije, DateTime SendDateTime, decimal CashAmount,
           System.DateTime ChangeDateTime, Albeno.Fiscal.Common.FiscalServiceCG.CashDepositOperationSType Operation, Albeno.Fiscal.Common.FiscalServiceCG.SubseqDelivTypeSType? SubseqDelivType,
           string tcrCode)
        {
            // The device code is replaced before validation, so this call validates and sends the
            // argument, and the field keeps that value for later calls.
            TCRCode = tcrCode;
            OperationResultRegisterDeposit retVal = new OperationResultRegisterDeposit();

            retVal = Validate(IssuerTIN, TCRCode, CashAmount, Operation);
            if (!retVal.IsOK)
            {
                return retVal;
            }

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterCashDepositRequest request = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                request = Albeno.Fiscal.FiscalHelper.GetCashDepositRequest(IssuerTIN, SendDateTime, CashAmount, ChangeDateTime, TCRCode, Operation, SubseqDelivType);

                retVal = client.RegisterCashDeposit(Timeout, TestMode, CertificateSNCash, request);

                if (!retVal.IsOK)
                {
                    if (!string.IsNullOrEmpty(retVal.ExportData))
                    {
                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(retVal.FailedData.XmlDeserializeFromString<RegisterCashDepositRequest>(), OperationType.RegisterDeposit, (byte)(request.CashDeposit.Operation == CashDepositOperationSType.INITIAL ? 0 : 1), retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                    }
                    else
                    {
                        if (Extensions.IsConnectivityProblem(retVal.ErrorMessage))
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                        }
                        else
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.RECONCILIATION;
                        }
                        request.Header.SubseqDelivTypeSpecified = true;

                        request.Signature = null;

                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(request, OperationType.RegisterDeposit, (byte)(request.CashDeposit.Operation == CashDepositOperationSType.INITIAL ? 0 : 1), retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                if (request != null)
                {
                    request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                    request.Header.SubseqDelivTypeSpecified = true;
                    request.Signature = null;
                }

                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }
        /// <summary>
        /// Registers an invoice using the static unit, operator, device, software and seller
        /// values. It checks the codes and items first and rejects oversized messages. The message
        /// is signed with the Cash serial for B2C invoices and with the NonCash serial otherwise.
        /// Afterwards it generates a missing QR and stores either a success row or a retry row.
        /// </summary>
        public static OperationResultRegisterInvoice RegisterInvoice(Guid ID_RacunaIliSesije, DateTime SendDateTime, InvoiceSType TypeOfInvoice, DateTime IssueDateTime,
            int InvoiceOrderNumber, decimal? TaxFreeAmount, decimal? MarkupAmount, decimal TotalPriceWithoutVAT, decimal? GoodsExportAmount, decimal? TotalVATAmount, decimal TotalPrice,
            InvoiceItemType[] Items, PayMethodType[] PayMethods, SameTaxType[] SameTaxes, bool IsIssuerInVAT, BuyerType Buyer, bool IsReverseCharge,
            DateTime? PayDeadline, FeeType[] Fees, string ParagonBlockNum, CorrectiveInvType CorrectiveInv, IICRefType[] IICRefs, SupplyDateOrPeriodType SupplyDateOrPeriod,
            CurrencyType Currency, BadDebtInvType BadDebtInv, SubseqDelivTypeSType? SubseqDelivType, SelfIssSType? TypeOfSelfIssue, bool IsSimplifiedInvoice, InvoiceTSType InvoiceType)
        {
            OperationResultRegisterInvoice retVal = new OperationResultRegisterInvoice();

            // Runs outside the try block, so a null code in any of the five static fields throws
            // from Regex.IsMatch to the caller.
            retVal = Validate(MaintainerCode, SoftwareCode, TCRCode, BusinessUnitCode, OperatorCode, Items);
            if (!retVal.IsOK)
            {
                return retVal;
            }

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterInvoiceRequest request = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                // The six trailing arguments (TaxPeriod, Approvals, TotalPriceToPay, BankAccNum,
                // Note, and the one before InvoiceType) are passed as null, apart from
                // InvoiceType; only the Hubie variant supplies them.
                request = Albeno.Fiscal.FiscalHelper.GetInvoiceRequest(
                        SendDateTime,
                        TypeOfInvoice,
                        IssueDateTime,
                        InvoiceOrderNumber,
                        TCRCode,
                        IsIssuerInVAT,
                        TaxFreeAmount,
                        MarkupAmount,
                        TotalPriceWithoutVAT,
                        GoodsExportAmount,
                        TotalVATAmount,
                        TotalPrice,
                        OperatorCode,
                        BusinessUnitCode,
                        SoftwareCode,
                        IsReverseCharge,
                        PayDeadline,
                        PayMethods,
                        new SellerType()
                        {
                            IDType = IDTypeSType.TIN,
                            IDNum = IssuerTIN,
                            Name = SellerName
                        },
                        Buyer,
                        Items,
                        SameTaxes,
                        Fees,
                        ParagonBlockNum,
                        CorrectiveInv,
                        IICRefs,
                        SupplyDateOrPeriod,
                        Currency,
                        BadDebtInv,
                        SubseqDelivType,
                        TypeOfSelfIssue,
                        IsSimplifiedInvoice,
                        null,
                        null,
                        InvoiceType,
                        null,
                        null,
                        null);

                // The limit counts characters of the serialized XML, not bytes. A 150001-character
                // request is refused locally with error -1 and is never sent or stored.
                if (request.XmlSerializeToString().Length > 150000)
                {
                    retVal.ErrorMessage = "Poruka za slanje je prevelika. Pocepajte racun/dokument!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }


                // B2C invoices use the Cash serial; every other TypeOfInv uses the NonCash serial.
                retVal = client.RegisterInvoice(Timeout, TestMode, request.Invoice.TypeOfInv == InvoiceSType.B2C ? CertificateSNCash : CertificateSNNonCash, request);

                #region GenerisiQR
                try
                {
                    // A QR is encoded from the verification URL only when the service returned a
                    // URL but no QR. Encoding errors are ignored and leave QR null.
                    if (retVal.QR == null && !string.IsNullOrEmpty(retVal.Url))
                    {
                        Albeno.QR.Codec.QRCodeEncoder qrEnc = new Albeno.QR.Codec.QRCodeEncoder();
                        retVal.QR = qrEnc.Encode(retVal.Url);
                    }
                }
                catch
                {
                }
                #endregion

                // On failure the retry row also carries ExportData, IKOF and Url from the result,
                // so an IKOF computed before the failure is kept alongside the payload.
                if (!retVal.IsOK)
                {
                    if (!string.IsNullOrEmpty(retVal.ExportData))
                    {
                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(retVal.FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>(), OperationType.RegisterRegular, request.Invoice.TypeOfInv == InvoiceSType.B2C ? (byte)0 : (byte)1, retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, retVal.ExportData, retVal.IKOF, retVal.Url);
                    }
                    else
                    {
                        // Same tagging as for deposits: ADVANCE for connectivity errors and
                        // RECONCILIATION otherwise, with the signature removed before the request
                        // is stored.
                        if (Extensions.IsConnectivityProblem(retVal.ErrorMessage))
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                        }
                        else
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.RECONCILIATION;
                        }
                        request.Header.SubseqDelivTypeSpecified = true;

                        request.Signature = null;

                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(request, OperationType.RegisterRegular, request.Invoice.TypeOfInv == InvoiceSType.B2C ? (byte)0 : (byte)1, retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, retVal.ExportData, retVal.IKOF, retVal.Url);
                    }
                }
                else
                {
                    // Success rows record IKOF, JIKR and Url under a newly generated key. The bool
                    // result of the insert is ignored, so a failed insert does not change what the
                    // caller receives.
                    InsertPayloadForSuccess(retVal, OperationType.RegisterRegular, request.Invoice.TypeOfInv == InvoiceSType.B2C ? (byte)0 : (byte)1, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                }

                return retVal;
            }
            catch (Exception ex)
            {
                if (request != null)
                {
                    request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                    request.Header.SubseqDelivTypeSpecified = true;
                    request.Signature = null;
                }

                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                // This method alone falls back to Abort when Close throws, so a faulted channel
                // cannot raise an exception out of the finally block.
                try
                {
                    client.Close();
                }
                catch
                {
                    client.Abort();
                }
            }
        }

        /// <summary>
        /// Checks invoice codes and items and returns at the first problem. It sets ErrorMessage
        /// and InternalServerError but no ErrorCode. Item checks are skipped entirely when items is
        /// null.
        /// </summary>
        private static OperationResultRegisterInvoice Validate(string maintainerCode, string softwareCode, string tCRCode, string businessUnitCode, string operatorCode, InvoiceItemType[] items)
        {
            OperationResultRegisterInvoice retVal = new OperationResultRegisterInvoice();

            string format = "{0} je prazan ili neispravan";

            if (items != null)
            {
                // Any item with a null or empty unit U is rejected here with its own message,
                // before the code and length checks run.
                if (items.Where(p => string.IsNullOrEmpty(p.U)).FirstOrDefault() != null)
                {
                    retVal.ErrorMessage = "Postoji stavka bez jedinice mere";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }
            }

            // More than 1000 items is refused; exactly 1000 passes.
            if (items != null && items.Length > 1000)
            {
                retVal.ErrorMessage = "Zabranjeno je slanje vise od 1000 stavki po racunu/dokumentu";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            // The pattern has no anchors and matches lowercase only. "ab123cd456" passes, and so
            // does "xxab123cd456yy" because it contains such a run, while "AB123CD456" fails. A
            // null argument throws ArgumentNullException.
            if (!Regex.IsMatch(maintainerCode, @"[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                retVal.ErrorMessage = string.Format(format, "KOD održavaoca");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            if (!Regex.IsMatch(softwareCode, @"[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                retVal.ErrorMessage = string.Format(format, "KOD softvera");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            if (!Regex.IsMatch(tCRCode, @"[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                retVal.ErrorMessage = string.Format(format, "KOD ENU");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            if (!Regex.IsMatch(businessUnitCode, @"[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                retVal.ErrorMessage = string.Format(format, "KOD poslovnog prostora");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            if (!Regex.IsMatch(operatorCode, @"[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                retVal.ErrorMessage = string.Format(format, "KOD operatera");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            // Item code C must be 1 to 50 characters long. A 51-character barcode fails, and so
            // does an empty one, since IsNullOrEmpty already covers length 0.
            if (items != null && items.Where(p => string.IsNullOrEmpty(p.C) || p.C.Length == 0 || p.C.Length > 50).FirstOrDefault() != null)
            {
                retVal.ErrorMessage = string.Format(format, "Sifra/barkod artikla");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            // Item name N must be 1 to 50 characters long.
            if (items != null && items.Where(p => string.IsNullOrEmpty(p.N) || p.N.Length == 0 || p.N.Length > 50).FirstOrDefault() != null)
            {
                retVal.ErrorMessage = string.Format(format, "Naziv artikla");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            // Unit U must be at most 50 characters; null or empty values were already rejected by
            // the first item check.
            if (items != null && items.Where(p => string.IsNullOrEmpty(p.U) || p.U.Length == 0 || p.U.Length > 50).FirstOrDefault() != null)
            {
                retVal.ErrorMessage = string.Format(format, "Jedinica mere artikla");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            return retVal;
        }


        /// <summary>
        /// Deposit checks: the issuer identifier must be 1 to 20 characters, the device code must
        /// contain the code pattern, and the amount must not be negative or a zero withdrawal. The
        /// parameters shadow the static fields of the same names.
        /// </summary>
        private static OperationResultRegisterDeposit Validate(string IssuerTIN, string TCRCode, decimal CashAmount, CashDepositOperationSType Operation)
        {
            OperationResultRegisterDeposit retVal = new OperationResultRegisterDeposit();

            string format = "{0} je prazan ili neispravan";

            // A null or empty issuer identifier fails, and so does one of 21 characters or more.
            if (string.IsNullOrEmpty(IssuerTIN) || IssuerTIN.Length > 20)
            {
                retVal.ErrorMessage = string.Format(format, "Identifikacioni broj preduzeca");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            if (!Regex.IsMatch(TCRCode, @"[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                retVal.ErrorMessage = string.Format(format, "KOD ENU");
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }

            // For example, -1 fails for any operation, and 0 fails for WITHDRAWAL but passes for
            // INITIAL.
            if (CashAmount < 0m || (CashAmount == 0m && Operation == CashDepositOperationSType.WITHDRAWAL))
            {
                retVal.ErrorMessage = "Iznos je manji od nule ili je iznos podizanja nula";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Hubie invoice entry point. It first writes unit, operator, device, organisational unit,
        /// day and the NonCash serial into the static fields, then follows the same path as
        /// RegisterInvoice. Unlike RegisterInvoice, it passes TaxPeriod, Approvals,
        /// TotalPriceToPay, BankAccNum and Note through to the request.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterInvoice RegisterInvoiceHubie(string businessUnitCode, string operatorCode, string tcrCode, int fk_OJ, DateTime radniDan, Guid ID_RacunaIliSesije, DateTime SendDateTime, InvoiceSType TypeOfInvoice, DateTime IssueDateTime,
          int InvoiceOrderNumber, decimal? TaxFreeAmount, decimal? MarkupAmount, decimal TotalPriceWithoutVAT, decimal? GoodsExportAmount, decimal? TotalVATAmount, decimal TotalPrice,
          InvoiceItemType[] Items, PayMethodType[] PayMethods, SameTaxType[] SameTaxes, bool IsIssuerInVAT, BuyerType Buyer, bool IsReverseCharge,
          DateTime? PayDeadline, FeeType[] Fees, string ParagonBlockNum, CorrectiveInvType CorrectiveInv, IICRefType[] IICRefs, SupplyDateOrPeriodType SupplyDateOrPeriod,
          CurrencyType Currency, BadDebtInvType BadDebtInv, SubseqDelivTypeSType? SubseqDelivType, SelfIssSType? TypeOfSelfIssue, bool IsSimplifiedInvoice,
          string CertificateSNNonCashRadnik, DateTime? TaxPeriod, ApprovalType[] Approvals, InvoiceTSType InvoiceType, decimal? TotalPriceToPay, string BankAccNum, string Note)
        {
            // These fields are shared, so once this call returns, RegisterInvoice and the other
            // unsynchronized methods use these values as well.
            BusinessUnitCode = businessUnitCode;
            OperatorCode = operatorCode;
            TCRCode = tcrCode;
            FK_OJ = fk_OJ;
            RadniDan = radniDan;
            // The NonCash serial is replaced per call; the Cash serial still comes from
            // initialization.
            CertificateSNNonCash = CertificateSNNonCashRadnik;
            OperationResultRegisterInvoice retVal = new OperationResultRegisterInvoice();

            retVal = Validate(MaintainerCode, SoftwareCode, TCRCode, BusinessUnitCode, OperatorCode, Items);
            if (!retVal.IsOK)
            {
                return retVal;
            }

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterInvoiceRequest request = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                request = Albeno.Fiscal.FiscalHelper.GetInvoiceRequest(
                        SendDateTime,
                        TypeOfInvoice,
                        IssueDateTime,
                        InvoiceOrderNumber,
                        TCRCode,
                        IsIssuerInVAT,
                        TaxFreeAmount,
                        MarkupAmount,
                        TotalPriceWithoutVAT,
                        GoodsExportAmount,
                        TotalVATAmount,
                        TotalPrice,
                        OperatorCode,
                        BusinessUnitCode,
                        SoftwareCode,
                        IsReverseCharge,
                        PayDeadline,
                        PayMethods,
                        new SellerType()
                        {
                            IDType = IDTypeSType.TIN,
                            IDNum = IssuerTIN,
                            Name = SellerName
                        },
                        Buyer,
                        Items,
                        SameTaxes,
                        Fees,
                        ParagonBlockNum,
                        CorrectiveInv,
                        IICRefs,
                        SupplyDateOrPeriod,
                        Currency,
                        BadDebtInv,
                        SubseqDelivType,
                        TypeOfSelfIssue,
                        IsSimplifiedInvoice,
                        TaxPeriod,
                        Approvals,
                        InvoiceType,
                        TotalPriceToPay,
                        BankAccNum,
                        Note);

                // The same 150000-character limit as RegisterInvoice; oversized requests are
                // neither sent nor stored.
                if (request.XmlSerializeToString().Length > 150000)
                {
                    retVal.ErrorMessage = "Poruka za slanje je prevelika. Pocepajte racun/dokument!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                // Unlike RegisterInvoice, the finally block below calls only Close, with no Abort
                // fallback.
                retVal = client.RegisterInvoice(Timeout, TestMode, request.Invoice.TypeOfInv == InvoiceSType.B2C ? CertificateSNCash : CertificateSNNonCash, request);

                #region GenerisiQR
                try
                {
                    if (retVal.QR == null && !string.IsNullOrEmpty(retVal.Url))
                    {
                        Albeno.QR.Codec.QRCodeEncoder qrEnc = new Albeno.QR.Codec.QRCodeEncoder();
                        retVal.QR = qrEnc.Encode(retVal.Url);
                    }
                }
                catch
                {
                }
                #endregion

                if (!retVal.IsOK)
                {
                    if (!string.IsNullOrEmpty(retVal.ExportData))
                    {
                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(retVal.FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>(), OperationType.RegisterRegular, request.Invoice.TypeOfInv == InvoiceSType.B2C ? (byte)0 : (byte)1, retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, retVal.ExportData, retVal.IKOF, retVal.Url);
                    }
                    else
                    {
                        if (Extensions.IsConnectivityProblem(retVal.ErrorMessage))
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                        }
                        else
                        {
                            request.Header.SubseqDelivType = SubseqDelivTypeSType.RECONCILIATION;
                        }
                        request.Header.SubseqDelivTypeSpecified = true;

                        request.Signature = null;

                        if (retVal.httpStatusCode != HttpStatusCode.InternalServerError)
                            InsertPayloadForRetry(request, OperationType.RegisterRegular, request.Invoice.TypeOfInv == InvoiceSType.B2C ? (byte)0 : (byte)1, retVal.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, retVal.ExportData, retVal.IKOF, retVal.Url);
                    }
                }
                else
                {
                    // BrojKase in the success row is the value from the last Initialize, because
                    // this method does not receive a device number.
                    InsertPayloadForSuccess(retVal, OperationType.RegisterRegular, request.Invoice.TypeOfInv == InvoiceSType.B2C ? (byte)0 : (byte)1, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                }

                return retVal;
            }
            catch (Exception ex)
            {
                if (request != null)
                {
                    request.Header.SubseqDelivType = SubseqDelivTypeSType.ADVANCE;
                    request.Header.SubseqDelivTypeSpecified = true;
                    request.Signature = null;
                }

                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Test sertifikata pri unosu sertifikata
        /// </summary>
        public static OperationResultBase TestCertificate(string CertificateSN)
        {
            // Asks the service to check the given certificate serial and returns its result
            // unchanged. It sends no fiscal data and writes nothing to the database.
            OperationResultBase retVal = new OperationResultBase();

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                retVal = client.TestCertificate(CertificateSN);

                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                // Exceptions here report ServiceUnavailable, whereas the register methods report
                // InternalServerError.
                retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Asks the service to compute an IKOF from the given values. The parameters shadow the
        /// static fields of the same names, so only the caller's arguments are used and the
        /// configured codes are ignored.
        /// </summary>
        public static OperationResultBase CalculateIKOF(string CertificateSN,
     string IssuerTIN,
     DateTime DateTimeCreated,
     int InvoiceNumber,
     string BusinessUnitCode,
     string TCRCode,
     string SoftwareCode,
     decimal TotalPrice)
        {
            OperationResultBase retVal = new OperationResultBase();

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                // The service's result is returned as is; no retry row is written on failure.
                retVal = client.CalculateIKOF(CertificateSN, IssuerTIN, DateTimeCreated, InvoiceNumber, BusinessUnitCode, TCRCode, SoftwareCode, TotalPrice);

                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }


        /// <summary>
        /// Builds an invoice result from a response obtained elsewhere. It stores the given IKOF
        /// and URL, always encodes a QR from a non-empty URL, and takes JIKR from the response's
        /// FIC element when the XML has the expected shape. It makes no service or database call.
        /// </summary>
        public static OperationResultRegisterInvoice ProcessExternalResponse(string PortalResponse,
         string IKOF,
         string VerifyUrl)
        {
            OperationResultRegisterInvoice retVal = new OperationResultRegisterInvoice();
            try
            {
                retVal.IKOF = IKOF;
                retVal.Url = VerifyUrl;
                #region GenerisiQR
                // Unlike the register methods, this encodes a QR whenever the URL is non-empty,
                // because retVal starts with no QR.
                try
                {
                    if (!string.IsNullOrEmpty(retVal.Url))
                    {
                        Albeno.QR.Codec.QRCodeEncoder qrEnc = new Albeno.QR.Codec.QRCodeEncoder();
                        retVal.QR = qrEnc.Encode(retVal.Url);
                    }
                }
                catch
                {
                }
                #endregion

                XmlDocument doc = new XmlDocument();
                // With the resolver set to null, external entities and DTDs referenced by the
                // response are not fetched while loading.
                doc.XmlResolver = null;
                doc.LoadXml(PortalResponse);
                XmlElement root = doc.DocumentElement;
                // The root name is compared including any prefix, so "ns:RegisterInvoiceResponse"
                // fails. The root must have exactly three child nodes with FIC second:
                // "<RegisterInvoiceResponse><A/><FIC>abc</FIC><B/></RegisterInvoiceResponse>"
                // gives JIKR "abc". Insignificant whitespace is not loaded by default, so
                // indentation does not add nodes.
                if (root.Name == "RegisterInvoiceResponse" && root.ChildNodes.Count == 3 && root.ChildNodes[1].Name == "FIC")
                {
                    retVal.httpStatusCode = HttpStatusCode.OK;
                    retVal.JIKR = root.ChildNodes[1].InnerText;
                }
                else
                {
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    // Any other shape is reported with the whole response text as the error
                    // message. Malformed XML throws and is reported by the catch with error code
                    // -1.
                    retVal.ErrorMessage = PortalResponse;
                }

                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
        }

        /// <summary>
        /// Sends an already built payload string, signed with the given NonCash serial. It runs no
        /// validation and no size check, and writes neither retry nor success rows; only a missing
        /// QR is filled in.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterInvoice RegisterInvoiceFromPayloadHubie(string payload, string CertificateSNNonCashRadnik)
        {

            CertificateSNNonCash = CertificateSNNonCashRadnik;
            OperationResultRegisterInvoice retVal = new OperationResultRegisterInvoice();

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                // The payload is always signed with the NonCash serial, whatever invoice type it
                // holds.
                retVal = client.RegisterInvoiceFromPayload(Timeout, TestMode, CertificateSNNonCash, payload);

                #region GenerisiQR
                try
                {
                    if (retVal.QR == null && !string.IsNullOrEmpty(retVal.Url))
                    {
                        Albeno.QR.Codec.QRCodeEncoder qrEnc = new Albeno.QR.Codec.QRCodeEncoder();
                        retVal.QR = qrEnc.Encode(retVal.Url);
                    }
                }
                catch
                {
                }
                #endregion

                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Stores a failed operation for later delivery by calling sp_InsertOperationForRetry with
        /// the serialized payload, type, subtype, error text and context. It returns false on any
        /// error, after trying to write the message to a timestamped file. The callers in this
        /// class ignore the returned value.
        /// </summary>
        private static bool InsertPayloadForRetry<T>(T sto, OperationType tipOperacije, byte podtip, string greska, Guid ID_RacunaIliSesije, int FK_OJ, DateTime RadniDan, short? BrojKase, string ExportData = null, string IKOF = null, string VerifyUrl = null)
        {
            using (SqlConnection conn = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("sp_InsertOperationForRetry", conn))
                {
                    try
                    {
                        // Serialization happens inside the try block, so a serialization failure
                        // is logged and reported as false like a database error.
                        string payload = sto.XmlSerializeToString();

                        conn.Open();

                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = (byte)tipOperacije;
                        cmd.Parameters.Add("@Podtip", SqlDbType.TinyInt).Value = podtip;
                        cmd.Parameters.Add("@Payload", SqlDbType.NVarChar).Value = payload;
                        cmd.Parameters.Add("@Greska", SqlDbType.NVarChar).Value = greska;
                        cmd.Parameters.Add("@ID_RacunaIliSesije", SqlDbType.UniqueIdentifier).Value = ID_RacunaIliSesije;
                        cmd.Parameters.Add("@FK_OrgJedinica", SqlDbType.Int).Value = FK_OJ;
                        cmd.Parameters.Add("@RadniDan", SqlDbType.DateTime).Value = RadniDan;

                        // A null device number is sent as DBNull rather than being left out of the
                        // call.
                        if (!BrojKase.HasValue)
                        {
                            cmd.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = DBNull.Value;
                        }
                        else
                        {
                            cmd.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = BrojKase.Value;
                        }

                        // Empty strings are treated like null here, so ExportData "" is stored as
                        // DBNull; the same applies to IKOF and VerifyUrl below.
                        if (string.IsNullOrEmpty(ExportData))
                        {
                            cmd.Parameters.Add("@ExportData", SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            cmd.Parameters.Add("@ExportData", SqlDbType.NVarChar).Value = ExportData;
                        }

                        if (string.IsNullOrEmpty(IKOF))
                        {
                            cmd.Parameters.Add("@IKOF", SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            cmd.Parameters.Add("@IKOF", SqlDbType.NVarChar).Value = IKOF;
                        }

                        if (string.IsNullOrEmpty(VerifyUrl))
                        {
                            cmd.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            cmd.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar).Value = VerifyUrl;
                        }

                        cmd.ExecuteNonQuery();
                        conn.Close();
                        return true;
                    }
                    catch (Exception ex)
                    {

                        try
                        {
                            // The file name is built from the current time to the second, relative
                            // to the working directory. Two failures within the same second write
                            // to the same file, and the second overwrites the first.
                            File.WriteAllText(DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + "_error.txt", ex.Message);
                        }
                        catch
                        {

                        }

                        return false;
                    }
                    finally
                    {
                        // Closes the connection on the error path; on the success path Close has
                        // already run.
                        if (conn.State != ConnectionState.Closed)
                        {
                            conn.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a successful invoice by calling sp_InsertFiscalOperationSuccess with IKOF, JIKR,
        /// URL and context under a new key. It logs errors to a file and returns false, just as the
        /// retry insert does.
        /// </summary>
        private static bool InsertPayloadForSuccess(OperationResultRegisterInvoice sto, OperationType tipOperacije, byte podtip, Guid ID_RacunaIliSesije, int FK_OJ, DateTime RadniDan, short? BrojKase)
        {
            using (SqlConnection conn = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("sp_InsertFiscalOperationSuccess", conn))
                {
                    try
                    {
                        conn.Open();

                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = (byte)tipOperacije;
                        // A fresh Guid is generated for each call, so registering the same invoice
                        // twice produces two rows with different keys.
                        cmd.Parameters.Add("@Pk_Guid", SqlDbType.UniqueIdentifier).Value = Guid.NewGuid();
                        // IKOF, JIKR and Url are passed as they are, without the DBNull mapping
                        // used for the optional retry columns.
                        cmd.Parameters.Add("@IKOF", SqlDbType.NVarChar).Value = sto.IKOF;
                        cmd.Parameters.Add("@JIKR", SqlDbType.NVarChar).Value = sto.JIKR;
                        cmd.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar).Value = sto.Url;
                        cmd.Parameters.Add("@ID_RacunaIliSesije", SqlDbType.UniqueIdentifier).Value = ID_RacunaIliSesije;
                        cmd.Parameters.Add("@FK_OrgJedinica", SqlDbType.Int).Value = FK_OJ;
                        cmd.Parameters.Add("@RadniDan", SqlDbType.DateTime).Value = RadniDan;

                        if (!BrojKase.HasValue)
                        {
                            cmd.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = DBNull.Value;
                        }
                        else
                        {
                            cmd.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = BrojKase.Value;
                        }

                        cmd.ExecuteNonQuery();
                        conn.Close();
                        return true;
                    }
                    catch (Exception ex)
                    {

                        try
                        {
                            File.WriteAllText(DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + "_error.txt", ex.Message);
                        }
                        catch
                        {

                        }

                        return false;
                    }
                    finally
                    {
                        if (conn.State != ConnectionState.Closed)
                        {
                            conn.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a numeric payment code using the map built by Initialize. An unmapped code
        /// throws NotSupportedException with the code in the message. If no Initialize has run, the
        /// map is null and the lookup throws instead.
        /// </summary>
        public static PaymentMethodTypeSType GetPUPaymentMethod(int SifraFT)
        {
            if (!FiscalPaymentMethodConverter.ContainsKey(SifraFT))
            {
                throw new NotSupportedException(string.Format("Neispravna fiskalna vrsta placanja za FT:{0}", SifraFT));
            }
            return FiscalPaymentMethodConverter[SifraFT];
        }

        /// <summary>
        /// Builds an invoice request exactly as RegisterInvoiceHubie does and calls
        /// PrepareExportInvoice on the service. It writes the same per-call static fields and runs
        /// the same validation. It does not apply the size limit, does not generate a QR and writes
        /// no retry or success rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterInvoice PrepareExportInvoice(string businessUnitCode, string operatorCode, string tcrCode, int fk_OJ, DateTime radniDan, Guid ID_RacunaIliSesije, DateTime SendDateTime, InvoiceSType TypeOfInvoice, DateTime IssueDateTime,
           int InvoiceOrderNumber, decimal? TaxFreeAmount, decimal? MarkupAmount, decimal TotalPriceWithoutVAT, decimal? GoodsExportAmount, decimal? TotalVATAmount, decimal TotalPrice,
           InvoiceItemType[] Items, PayMethodType[] PayMethods, SameTaxType[] SameTaxes, bool IsIssuerInVAT, BuyerType Buyer, bool IsReverseCharge,
           DateTime? PayDeadline, FeeType[] Fees, string ParagonBlockNum, CorrectiveInvType CorrectiveInv, IICRefType[] IICRefs, SupplyDateOrPeriodType SupplyDateOrPeriod,
           CurrencyType Currency, BadDebtInvType BadDebtInv, SubseqDelivTypeSType? SubseqDelivType, SelfIssSType? TypeOfSelfIssue, bool IsSimplifiedInvoice,
           string CertificateSNNonCashRadnik, DateTime? TaxPeriod, ApprovalType[] Approvals, InvoiceTSType InvoiceType, decimal? TotalPriceToPay, string BankAccNum, string Note)
        {
            BusinessUnitCode = businessUnitCode;
            OperatorCode = operatorCode;
            TCRCode = tcrCode;
            FK_OJ = fk_OJ;
            RadniDan = radniDan;
            CertificateSNNonCash = CertificateSNNonCashRadnik;
            OperationResultRegisterInvoice retVal = new OperationResultRegisterInvoice();

            retVal = Validate(MaintainerCode, SoftwareCode, TCRCode, BusinessUnitCode, OperatorCode, Items);
            if (!retVal.IsOK)
            {
                return retVal;
            }

            Albeno.Fiscal.Hubie.RalriVan.IISServiceClient client = new Albeno.Fiscal.Hubie.RalriVan.IISServiceClient(myBinding, myEndpoint);

            RegisterInvoiceRequest request = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    retVal.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    retVal.ErrorCode = "-1";
                    retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                    return retVal;
                }

                request = Albeno.Fiscal.FiscalHelper.GetInvoiceRequest(
                        SendDateTime,
                        TypeOfInvoice,
                        IssueDateTime,
                        InvoiceOrderNumber,
                        TCRCode,
                        IsIssuerInVAT,
                        TaxFreeAmount,
                        MarkupAmount,
                        TotalPriceWithoutVAT,
                        GoodsExportAmount,
                        TotalVATAmount,
                        TotalPrice,
                        OperatorCode,
                        BusinessUnitCode,
                        SoftwareCode,
                        IsReverseCharge,
                        PayDeadline,
                        PayMethods,
                        new SellerType()
                        {
                            IDType = IDTypeSType.TIN,
                            IDNum = IssuerTIN,
                            Name = SellerName
                        },
                        Buyer,
                        Items,
                        SameTaxes,
                        Fees,
                        ParagonBlockNum,
                        CorrectiveInv,
                        IICRefs,
                        SupplyDateOrPeriod,
                        Currency,
                        BadDebtInv,
                SubseqDelivType,
                TypeOfSelfIssue,
                        IsSimplifiedInvoice,
                        TaxPeriod,
                Approvals,
                        InvoiceType,
                        TotalPriceToPay,
                        BankAccNum,
                        Note);

                // The certificate is chosen by invoice type just as in the register methods: the
                // Cash serial for B2C and the NonCash serial for all other types.
                retVal = client.PrepareExportInvoice(Timeout, TestMode, request.Invoice.TypeOfInv == InvoiceSType.B2C ? CertificateSNCash : CertificateSNNonCash, request);


                return retVal;
            }
            catch (Exception ex)
            {
                retVal.ErrorMessage = ex.Message;
                retVal.ErrorCode = "-1";
                retVal.httpStatusCode = HttpStatusCode.InternalServerError;
                return retVal;
            }
            finally
            {
                client.Close();
            }
        }
    }
}
