/*
 * Sends fiscal operations (device registration, cash deposits and invoices) to a SOAP fiscal
 * service and records their outcome in SQL Server. One of the Initialize methods must run first.
 * It reads configuration through sp_VratiParametreFiskalizacije, builds the shared WCF binding and
 * endpoint, sets TLS 1.2 and certificate validation, and fills the payment-method map; later calls
 * read only these statics. Each register method builds a request through FiscalHelper and sends it
 * on a new IISServiceClient with the synchronization context cleared. On failure it stores the
 * request through sp_InsertOperationForRetry, and on invoice success it stores IKOF, JIKR and URL
 * through sp_InsertFiscalOperationSuccess. The Hubie variants take the unit, operator and device
 * codes per call rather than from Initialize.
 */
using Albeno.Fiscal;
using Albeno.Fiscal.Common;
using Albeno.Fiscal.Common.FiscalServiceCG;
using Albeno.Fiscal.Hubie.RalriVan;
using Albeno.QR;
using Albeno.QR.Codec;
using RestSharp;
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
    /// All settings are static and shared by every caller. The Hubie methods overwrite
    /// BusinessUnitCode, OperatorCode, TCRCode, FK_OJ, RadniDan and CertificateSNNonCash on each
    /// call; they run one at a time, so a call never picks up values set by another Hubie call
    /// that runs at the same time.
    /// </summary>
    public class AlbenoFiscalHelper
    {
        /// <summary>
        /// Passed as-is to every service call. Initialize sets it from column Konfiguracija7239,
        /// InitializeHubie from its argument, and InitializeTestForm from its testMode argument.
        /// </summary>
        private static bool TestMode = false;

        /// <summary>
        /// These codes go into the request headers. Invoice Validate checks each against the code
        /// pattern, so an invoice call fails while any of them is null or does not match.
        /// </summary>
        private static string BusinessUnitCode;
        private static string OperatorCode;
        private static string TCRCode;

        /// <summary>
        /// Loaded from the single configuration row in Initialize, then overwritten by
        /// InitializeHubie or InitializeTestForm. IssuerTIN becomes the seller ID on invoices and
        /// the issuer on ENU and deposit requests.
        /// </summary>
        private static string IssuerTIN;
        private static string SoftwareCode;
        private static string MaintainerCode;
        private static string SellerName;

        /// <summary>
        /// Certificate serial numbers handed to the service for signing. ENU and cash-deposit calls
        /// always use CertificateSNCash. Invoice calls use CertificateSNCash when the invoice type
        /// is Item0 and CertificateSNNonCash for any other type.
        /// </summary>
        private static string CertificateSNCash;
        private static string CertificateSNNonCash;
        /// <summary>
        /// These values are not sent to the service; they are written only into the retry and
        /// success records in the database. They keep whatever the latest Initialize or Hubie call
        /// set.
        /// </summary>
        private static int FK_OJ;
        private static DateTime RadniDan;
        private static Int16? BrojKase;

        /// <summary>
        /// Maps a local payment code to the service's payment-method enum. It is rebuilt by each
        /// Initialize and stays null until the first one runs.
        /// </summary>
        private static Dictionary<int, PaymentMethodTypeSType> FiscalPaymentMethodConverter;

        /// <summary>
        /// Only Till changes behaviour, by pointing the stored connection string at the local
        /// machine; Hubie and Other leave it unchanged.
        /// </summary>
        public enum OperationOrigin { Till, Hubie, Other };

        /// <summary>
        /// In seconds. It is passed to each service call and also sets the binding's SendTimeout
        /// when Initialize builds the binding.
        /// </summary>
        private static int Timeout = 60;

        /// <summary>
        /// Initializes for a test screen: runs the normal Initialize and then replaces the database
        /// configuration with the given values. A single certificate serial serves both cash and
        /// non-cash invoices.
        /// </summary>
        public static void InitializeTestForm(string sqlconnection, int timeout, int sifraPreduzeca, int jezikId, string putanjaServisa, bool testMode, string businessUnitCode, string operatorCode, string tcrCode, string issuerTIN, string softwareCode, string maintainerCode, string sellerName, string certificateSN, int FK_OJ, DateTime RadniDan, Int16? BrojKase, OperationOrigin operationOrigin)
        {
            // Passing null payment methods leaves the converter empty, so GetPUPaymentMethod
            // throws NotSupportedException for every code after this initializer.
            Initialize(sqlconnection, sifraPreduzeca, jezikId, putanjaServisa, businessUnitCode, operatorCode, tcrCode, FK_OJ, RadniDan, BrojKase, operationOrigin, null);
            IssuerTIN = issuerTIN;
            SoftwareCode = softwareCode;
            MaintainerCode = maintainerCode;
            SellerName = sellerName;
            CertificateSNCash = certificateSN;
            CertificateSNNonCash = certificateSN;
            Timeout = timeout;
            TestMode = testMode;
            // Initialize built the binding with the Timeout in force before the assignment above,
            // so SendTimeout is set again here to match the new value.
            myBinding.SendTimeout = new TimeSpan(0, 0, Timeout);
        }

        /// <summary>
        /// Returns null when the configuration query succeeds and the exception message when it
        /// fails. The endpoint, binding, TLS settings and payment map are built in both cases, so a
        /// failed query still leaves the helper usable with earlier or null settings.
        /// </summary>
        public static string Initialize(string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, string businessUnitCode, string operatorCode, string tcrCode, int fk_OJ, DateTime radniDan, Int16? brojKase, OperationOrigin operationOrigin, Dictionary<int, string> paymentMethods)
        {
            SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(sqlconnection);
            // For a till the server is replaced by the local machine and the instance name is
            // kept. For example, SRV01\SQLEXPRESS becomes .\SQLEXPRESS, while SRV01 with no
            // instance becomes a single dot.
            if (operationOrigin == OperationOrigin.Till)
            {
                if (sqlConnectionStringBuilder.DataSource.Contains("\\"))
                {
                    sqlConnectionStringBuilder.DataSource = ".\\" + sqlConnectionStringBuilder.DataSource.Substring(sqlConnectionStringBuilder.DataSource.IndexOf("\\") + 1);
                }
                else
                {
                    sqlConnectionStringBuilder.DataSource = ".";
                }
            }
            // Only the retry and success inserts use this rewritten string. The configuration
            // query below still opens the connection string exactly as passed in.
            SqlConnectionString = sqlConnectionStringBuilder.ToString();

            // These are assigned before the query runs, so they take effect even when the
            // configuration load fails.
            SifraPreduzeca = sifraPreduzeca;
            JezikId = jezikId;
            PutanjaServisa = putanjaServisa;
            BusinessUnitCode = businessUnitCode;
            OperatorCode = operatorCode;
            TCRCode = tcrCode;
            FK_OJ = fk_OJ;
            RadniDan = radniDan;
            BrojKase = brojKase;
            string errMessage = null;
            try
            {
                string sqlGetKonfiguracija = "sp_VratiParametreFiskalizacije";
                using (SqlConnection conn = new SqlConnection(sqlconnection))
                {
                    using (SqlCommand cmd = new SqlCommand(sqlGetKonfiguracija, conn))
                    {
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int).Value = sifraPreduzeca;
                            cmd.Parameters.Add("@Jezik_Id", SqlDbType.Int).Value = jezikId;
                            cmd.Parameters.Add("@Fk_OrgJed", SqlDbType.Int).Value = fk_OJ;
                            cmd.CommandTimeout = 30;
                            DataSet ds = new DataSet();
                            da.Fill(ds);
                            // Configuration is copied only when the procedure returns exactly one
                            // table with exactly one row. With zero or several rows, the issuer,
                            // certificate, test-mode and timeout statics keep their earlier
                            // values, which are null or the defaults on the first call.
                            if (ds.Tables.Count == 1 && ds.Tables[0].Rows.Count == 1)
                            {
                                IssuerTIN = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7196");
                                SoftwareCode = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7197");
                                MaintainerCode = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7198");
                                SellerName = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7199");

                                CertificateSNCash = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7209");
                                CertificateSNNonCash = ds.Tables[0].Rows[0].Field<string>("Konfiguracija7210");
                                try
                                {
                                    // Any integer of 1 or more turns test mode on, so "1" or "2"
                                    // gives true and "0" gives false. A null or non-numeric value
                                    // makes int.Parse throw, and the catch then sets false.
                                    TestMode = (int.Parse(ds.Tables[0].Rows[0].Field<string>("Konfiguracija7239")) >= 1) ? true : false;
                                }
                                catch
                                {
                                    TestMode = false;
                                }
                                try
                                {
                                    // A null or non-numeric value falls back to 60 seconds. The
                                    // value is read before the binding is built below, so
                                    // SendTimeout picks it up.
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
            }
            catch (Exception ex)
            {
                // Only the message is kept and returned to the caller; the stack trace is
                // discarded and setup continues.
                errMessage = ex.Message;
            }

            // The loopback address is used only so that myEndpoint is never null. Every service
            // method checks PutanjaServisa first and returns an error without calling the service
            // when it is empty.
            if (string.IsNullOrEmpty(putanjaServisa))
            {
                myEndpoint = new EndpointAddress("http://127.0.0.1");
            }
            else
            {
                myEndpoint = new EndpointAddress(PutanjaServisa);
            }

            // Transport security is turned on only for an https address, and the prefix test
            // ignores case. Any other address gets a plain HTTP binding.
            if (!string.IsNullOrEmpty(putanjaServisa) && putanjaServisa.ToLower().StartsWith("https:"))
            {
                myBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            }
            else
            {
                myBinding = new BasicHttpBinding();
            }
            // TimeSpan carries excess seconds into minutes, so a Timeout of 90 gives a SendTimeout
            // of 00:01:30.
            myBinding.SendTimeout = new TimeSpan(0, 0, Timeout);
            // Buffer and reader quotas are raised to their maximums so that large signed invoice
            // messages and replies are not rejected by WCF's much smaller default limits.
            myBinding.MaxBufferPoolSize = int.MaxValue;
            myBinding.MaxBufferSize = int.MaxValue;
            myBinding.MaxReceivedMessageSize = int.MaxValue;
            myBinding.ReaderQuotas.MaxDepth = 2000000;
            myBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            myBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            myBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            myBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;

            // These ServicePointManager settings apply to the whole process, not only to this
            // client. Every HTTP request made afterwards uses TLS 1.2 and this certificate
            // callback.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when no SSL policy error was
            // reported.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };

            // The map is rebuilt from scratch on each Initialize, so codes that are missing from a
            // later call's dictionary stop resolving.
            FiscalPaymentMethodConverter = new Dictionary<int, PaymentMethodTypeSType>();

            if (paymentMethods != null)
            {
                foreach (int key in paymentMethods.Keys)
                {
                    if (!string.IsNullOrEmpty(paymentMethods[key]))
                    {
                        // Enum.IsDefined with a string matches member names exactly and is
                        // case-sensitive. An entry whose text is not a member name, such as a
                        // numeric string, is skipped silently and is not reported.
                        if (Enum.IsDefined(typeof(PaymentMethodTypeSType), paymentMethods[key]))
                        {
                            FiscalPaymentMethodConverter.Add(key, (PaymentMethodTypeSType)Enum.Parse(typeof(PaymentMethodTypeSType), paymentMethods[key]));
                        }
                    }
                }
            }

            return errMessage;
        }

        /// <summary>
        /// Initializer for external callers. The connection and service settings are set up as for
        /// a till, but the configuration comes from arguments, and unit, operator, device and
        /// organisational values are left for each Hubie call to supply.
        /// </summary>
        public static string InitializeHubie(string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, string IssuerTINSS7196,
            string SoftwareCodeSS7197,
            string MaintainerCodeSS7198,
            string SellerNameSS7199,
            string CertificateSNCashSS7209,
            bool TestModeSS7239,
            int TimeoutSS7240, Dictionary<int, string> paymentMethods)
        {
            // Null codes and FK_OJ 0 are placeholders that each Hubie call replaces. RadniDan
            // starts as today's date with the time stripped, and BrojKase stays null.
            string errMessage = Initialize(sqlconnection, sifraPreduzeca, jezikId, putanjaServisa, null, null, null, 0, DateTime.Now.Date, null, OperationOrigin.Hubie, paymentMethods);

            // These assignments overwrite what the configuration query loaded.
            // CertificateSNNonCash is not set here; it keeps the queried value until a Hubie
            // invoice call supplies its own serial.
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
                // The binding was already built inside Initialize, so its SendTimeout keeps the
                // earlier value. Only the timeout passed to each service call follows this
                // argument.
                Timeout = TimeoutSS7240;
            }
            catch
            {
                Timeout = 60;
            }
            return errMessage;
        }

        /// <summary>
        /// Changes only the timeout handed to later service calls. The binding's SendTimeout stays
        /// at the value it got when it was built.
        /// </summary>
        public static void SetTimeout(int timeout)
        {
            Timeout = timeout;
        }

        private static int SifraPreduzeca { get; set; }
        private static int JezikId { get; set; }
        /// <summary>
        /// Used by the retry and success inserts. For a till it points at the local server.
        /// </summary>
        private static string SqlConnectionString { get; set; }
        /// <summary>
        /// Each service method refuses to run when this is empty, even though myEndpoint has a
        /// fallback address.
        /// </summary>
        private static string PutanjaServisa { get; set; }
        /// <summary>
        /// The binding and endpoint are shared by every call; each call creates and closes its own
        /// client over them.
        /// </summary>
        private static BasicHttpBinding myBinding { get; set; }
        private static EndpointAddress myEndpoint { get; set; }

        /// <summary>
        /// Makes a service call with no synchronization context on the calling thread. Under Mono
        /// the HTTP request can post part of a blocking call's reply to that context; a window's
        /// thread waits in the call and never runs it, so the call would wait out its timeout.
        /// </summary>
        private static T WithoutSynchronizationContext<T>(Func<T> call)
        {
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return call();
            }
            finally
            {
                // The caller's context is restored in finally, so a UI thread gets it back even
                // when the call throws.
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// Registers a device with the service using the configured business unit. Any failure is
        /// reported inside the returned result and is never thrown to the caller.
        /// </summary>
        public static OperationResultRegisterENU RegisterENU(Guid ID_RacunaIliSesije, string TCRIntID, DateTime SendDateTime, DateTime? ValidFrom, DateTime? ValidTo, TCRSType TypeOfDevice)
        {
            OperationResultRegisterENU result = new OperationResultRegisterENU();
            // The client is created before the try block, so a constructor exception reaches the
            // caller. Once created, the finally block always closes it.
            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterTCRRequest register = null;
            try
            {
                // Reports the missing service path as error -1 with status 500 and makes no call;
                // the retry table is not touched.
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                register = FiscalHelper.GetRegisterTCRRequest(IssuerTIN, BusinessUnitCode, TCRIntID, SoftwareCode, MaintainerCode, SendDateTime, ValidFrom, ValidTo, TypeOfDevice);
                result = WithoutSynchronizationContext(() => client.RegisterENU(Timeout, TestMode, CertificateSNCash, register));
                if (!result.IsOK)
                {

                    // A failure reported with status 500 leaves no retry record. A failure with
                    // any other status is stored as operation type 0, subtype 0, using the unit,
                    // day and till values currently in the statics.
                    if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                    {

                    }
                    else
                    {
                        InsertPayloadForRetry(register, 0, 0, result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                // Exceptions from building or sending the request become error -1 with status 500,
                // and no retry record is written.
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// for external application use
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterENU RegisterENUHubie(Guid ID_RacunaIliSesije, string TCRIntID, DateTime SendDateTime, DateTime? ValidFrom, DateTime? ValidTo, TCRSType TypeOfDevice, string businessUnitCode)
        {
            // Only the business unit is taken from the caller. FK_OJ, RadniDan and BrojKase in a
            // retry record are whatever the last initializer or Hubie invoice call left behind.
            BusinessUnitCode = businessUnitCode;
            OperationResultRegisterENU result = new OperationResultRegisterENU();
            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterTCRRequest register = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                register = FiscalHelper.GetRegisterTCRRequest(IssuerTIN, BusinessUnitCode, TCRIntID, SoftwareCode, MaintainerCode, SendDateTime, ValidFrom, ValidTo, TypeOfDevice);
                // The request was built with the unit code assigned at the top of this method; the
                // synchronized attribute keeps other Hubie calls from changing it before the send.
                result = WithoutSynchronizationContext(() => client.RegisterENU(Timeout, TestMode, CertificateSNCash, register));
                if (!result.IsOK)
                {

                    if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                    {

                    }
                    else
                    {
                        InsertPayloadForRetry(register, 0, 0, result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Records a cash deposit or withdrawal for the configured device. Validation runs first,
        /// and a rejected amount or code never reaches the service.
        /// </summary>
        public static OperationResultRegisterDeposit RegisterCashDeposit(Guid ID_RacunaIliSesije, DateTime SendDateTime, decimal CashAmount, DateTime ChangeDateTime, CashDepositOperationSType Operation, SubseqDelivTypeSType? SubseqDelivType)
        {
            OperationResultRegisterDeposit result = new OperationResultRegisterDeposit();
            // Validate runs outside the try block. A null TCRCode makes Regex.IsMatch throw
            // ArgumentNullException, and that exception reaches the caller instead of coming back
            // as an error result.
            result = Validate(IssuerTIN, TCRCode, CashAmount, Operation);
            if (!result.IsOK)
            {
                return result;
            }

            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterCashDepositRequest registration = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }
                registration = FiscalHelper.GetCashDepositRequest(IssuerTIN, SendDateTime, CashAmount, ChangeDateTime, TCRCode, Operation, SubseqDelivType);
                // Deposits are always signed with the cash certificate, whatever the operation.
                result = WithoutSynchronizationContext(() => client.RegisterCashDeposit(Timeout, TestMode, CertificateSNCash, registration));
                if (!result.IsOK)
                {
                    // When the service returned export data, the stored retry payload is the
                    // service's own FailedData deserialized back into a request, rather than the
                    // local object.
                    if (!string.IsNullOrEmpty(result.ExportData))
                    {
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            // The subtype is 0 for DEP and 1 for any other operation; operation
                            // type 1 marks a cash deposit in the retry table.
                            InsertPayloadForRetry(result.FailedData.XmlDeserializeFromString<RegisterCashDepositRequest>(), 1, (byte)(registration.CashDeposit.Operation == CashDepositOperationSType.DEP ? 0 : 1), result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                        }

                    }
                    else
                    {
                        // A connectivity failure marks the stored copy for buffered delivery
                        // (BUFF); any other error marks it NORM.
                        if (result.ErrorMessage.IsConnectivityProblem())
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                        }
                        else
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.NORM;
                        }

                        // With XmlSerializer the Specified flag controls whether SubseqDelivType
                        // is written, so without it the delivery type would be missing from the
                        // stored XML.
                        registration.Header.SubseqDelivTypeSpecified = true;
                        // The signature is cleared so the stored copy carries none.
                        registration.Signature = null;
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            InsertPayloadForRetry(registration, 1, (byte)(registration.CashDeposit.Operation == CashDepositOperationSType.DEP ? 0 : 1), result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                        }
                    }

                }
                return result;
            }
            catch (Exception exc)
            {
                if (registration != null)
                {
                    registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                    registration.Header.SubseqDelivTypeSpecified = true;
                    registration.Signature = null;
                }
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// for external application use
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterDeposit RegisterCashDepositHubie(Guid ID_RacunaIliSesije, DateTime SendDateTime, decimal CashAmount, DateTime ChangeDateTime, CashDepositOperationSType Operation, SubseqDelivTypeSType? SubseqDelivType, string tcrCode)
        {
            // Writes the caller's device code into the shared static, so later non-Hubie calls use
            // it too.
            TCRCode = tcrCode;
            OperationResultRegisterDeposit result = new OperationResultRegisterDeposit();
            // Validation sees the device code just assigned, and a null tcrCode throws from
            // Regex.IsMatch before any client is created.
            result = Validate(IssuerTIN, TCRCode, CashAmount, Operation);
            if (!result.IsOK)
            {
                return result;
            }

            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterCashDepositRequest registration = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }
                registration = FiscalHelper.GetCashDepositRequest(IssuerTIN, SendDateTime, CashAmount, ChangeDateTime, TCRCode, Operation, SubseqDelivType);
                result = WithoutSynchronizationContext(() => client.RegisterCashDeposit(Timeout, TestMode, CertificateSNCash, registration));
                if (!result.IsOK)
                {
                    // As in RegisterCashDeposit: the service's FailedData is stored when export
                    // data came back; otherwise the local request is stored with its delivery type
                    // set and its signature cleared.
                    if (!string.IsNullOrEmpty(result.ExportData))
                    {
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            InsertPayloadForRetry(result.FailedData.XmlDeserializeFromString<RegisterCashDepositRequest>(), 1, (byte)(registration.CashDeposit.Operation == CashDepositOperationSType.DEP ? 0 : 1), result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                        }
                    }
                    else
                    {
                        if (result.ErrorMessage.IsConnectivityProblem())
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                        }
                        else
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.NORM;
                        }

                        registration.Header.SubseqDelivTypeSpecified = true;
                        registration.Signature = null;
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            InsertPayloadForRetry(registration, 1, (byte)(registration.CashDeposit.Operation == CashDepositOperationSType.DEP ? 0 : 1), result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                        }
                    }

                }
                return result;
            }
            catch (Exception exc)
            {
                if (registration != null)
                {
                    registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                    registration.Header.SubseqDelivTypeSpecified = true;
                    registration.Signature = null;
                }
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }


        /// <summary>
        /// Registers an invoice using the device, unit and operator codes set by Initialize. After
        /// a service reply, a success writes a success record, and a failure with a status other
        /// than 500 writes a retry record.
        /// </summary>
        public static OperationResultRegisterInvoice RegisterInvoice(Guid ID_RacunaIliSesije, DateTime SendDateTime, InvoiceSType TypeOfInvoice, DateTime IssueDateTime,
            int InvoiceOrderNumber,
            decimal? TaxFreeAmount,
            decimal? MarkupAmount,
            decimal TotalPriceWithoutVAT,
            decimal? GoodsExportAmount,
            decimal? TotalVATAmount,
            decimal TotalPrice,
            InvoiceItemType[] Items,
            PayMethodType[] PayMethods,
            SameTaxType[] SameTaxes,
            bool IsIssuerInVAT,
            BuyerType Buyer,
            bool IsReverseCharge,
            DateTime? PayDeadline,
            FeeType[] Fees,
            string ParagonBlockNum,
            CorrectiveInvType CorrectiveInv,
            IICRefType[] IICRefs,
            SupplyDateOrPeriodType SupplyDateOrPeriod,
            CurrencyType Currency,
            BadDebtInvType BadDebtInv,
            SubseqDelivTypeSType? SubseqDelivType,
            SelfIssSType? TypeOfSelfIssue,
            bool IsSimplifiedInvoice,
            InvoiceTSType InvoiceType)
        {
            OperationResultRegisterInvoice result = new OperationResultRegisterInvoice();
            // A null code or an invalid item stops the call here with the validation message,
            // before any client is created.
            result = Validate(MaintainerCode, SoftwareCode, TCRCode, BusinessUnitCode, OperatorCode, Items);
            if (!result.IsOK)
            {
                return result;
            }


            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterInvoiceRequest registration = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                // The seller is built from IssuerTIN and SellerName with ID type Item13. The nulls
                // fill the tax period, approvals, amount-to-pay, bank account and note positions
                // that RegisterInvoiceHubie supplies.
                registration = FiscalHelper.GetInvoiceRequest(SendDateTime,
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
                                                            new SellerType { IDType = IDTypeSType.Item13, IDNum = IssuerTIN, Name = SellerName },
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

                // The check measures the serialized XML in characters. A request of 150001
                // characters is rejected with a message asking to split the document, and nothing
                // is sent or stored.
                if (registration.XmlSerializeToString().Length > 150000)
                {
                    result.ErrorMessage = "Poruka za slanje je prevelika. Pocepajte racun/dokument!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                // Invoice type Item0 is signed with the cash certificate; every other type uses
                // the non-cash serial.
                result = WithoutSynchronizationContext(() => client.RegisterInvoice(Timeout, TestMode, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? CertificateSNCash : CertificateSNNonCash, registration));

                try
                {
                    // A QR image is made locally only when the service returned a URL but no QR.
                    // An encoder error is ignored and leaves QR null, and the outcome of the call
                    // does not change.
                    if (result.QR == null && !string.IsNullOrEmpty(result.Url))
                    {
                        QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                        result.QR = qrCodeEncoder.Encode(result.Url);
                    }
                }
                catch
                {
                }


                if (!result.IsOK)
                {
                    if (!string.IsNullOrEmpty(result.ExportData))
                    {
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            // Operation type 2 is an invoice, with subtype 0 for Item0 and 1
                            // otherwise. The service's export data, IKOF and URL are stored with
                            // the payload, and empty values are saved as NULL.
                            InsertPayloadForRetry(result.FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>(), 2, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? (byte)0 : (byte)1, result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, result.ExportData, result.IKOF, result.Url);
                        }
                    }
                    else
                    {
                        if (result.ErrorMessage.IsConnectivityProblem())
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                        }
                        else
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.NORM;
                        }
                        registration.Header.SubseqDelivTypeSpecified = true;
                        registration.Signature = null;
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            // Here ExportData is empty and is stored as NULL; IKOF and URL are
                            // passed along as the service returned them.
                            InsertPayloadForRetry(registration, 2, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? (byte)0 : (byte)1, result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, result.ExportData, result.IKOF, result.Url);
                        }
                    }

                }
                else
                {
                    // A success record is written only for invoices. Its insert result is ignored,
                    // so a database error never changes the returned result.
                    InsertPayloadForSuccess(result, 2, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? (byte)0 : (byte)1, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                }
                return result;
            }
            catch (Exception exc)
            {
                if (registration != null)
                {
                    registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                    registration.Header.SubseqDelivTypeSpecified = true;
                    registration.Signature = null;
                }
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                // Close throws on a faulted WCF channel. Abort then releases it without the
                // exception replacing the result already returned.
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
        /// Checks stop at the first failure, and the message reports only that one. A null items
        /// array passes every check.
        /// </summary>
        private static OperationResultRegisterInvoice Validate(string maintainerCode,
                                      string softwareCode,
                                      string tCRCode,
                                      string businessUnitCode,
                                      string operatorCode,
                                      InvoiceItemType[] items)
        {
            // The code fields must each contain two lowercase letters, three digits, two lowercase
            // letters and three digits. Item codes, names and units must be 1 to 50 characters
            // long.
            OperationResultRegisterInvoice result = new OperationResultRegisterInvoice();
            string polje = "{0} je prazan ili neispravan";
            if (items != null && items.Where(p => string.IsNullOrEmpty(p.U)).FirstOrDefault() != null)
            {
                // This first check gives a missing unit its own wording, ahead of the item-count
                // and code checks.
                result.ErrorMessage = "Postoji stavka bez jedinice mere";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (items != null && items.Length > 1000)
            {
                // For example, 1001 items that all have units fail here, while exactly 1000 pass
                // on to the code checks.
                result.ErrorMessage = "Zabranjeno je slanje vise od 1000 stavki po racunu/dokumentu";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (!Regex.IsMatch(maintainerCode, "[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                // The pattern has no anchors, so it matches anywhere in the value. For example,
                // "xab123cd456y" passes, while an uppercase "AB123CD456" fails.
                result.ErrorMessage = string.Format(polje, "KOD održavaoca");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (!Regex.IsMatch(softwareCode, "[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                result.ErrorMessage = string.Format(polje, "KOD softvera");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (!Regex.IsMatch(tCRCode, "[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                result.ErrorMessage = string.Format(polje, "KOD ENU");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (!Regex.IsMatch(businessUnitCode, "[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                result.ErrorMessage = string.Format(polje, "KOD poslovnog prostora");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (!Regex.IsMatch(operatorCode, "[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                result.ErrorMessage = string.Format(polje, "KOD operatera");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (items != null && items.Where(p => string.IsNullOrEmpty(p.C) || p.C.Length > 50).FirstOrDefault() != null)
            {
                // For example, a 51-character barcode fails here, and so does an empty one.
                result.ErrorMessage = string.Format(polje, "Sifra/barkod artikla");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (items != null && items.Where(p => string.IsNullOrEmpty(p.N) || p.N.Length > 50).FirstOrDefault() != null)
            {
                result.ErrorMessage = string.Format(polje, "Naziv artikla");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (items != null && items.Where(p => string.IsNullOrEmpty(p.U) || p.U.Length > 50).FirstOrDefault() != null)
            {
                // Empty units were already caught by the first check, so this branch is reached
                // only for a unit longer than 50 characters.
                result.ErrorMessage = string.Format(polje, "Jedinica mere artikla");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }

            return result;
        }

        private static OperationResultRegisterDeposit Validate(string IssuerTIN,
                                                        string TCRCode,
                                                        decimal CashAmount,
                                                        CashDepositOperationSType Operation)
        {
            // Checks the issuer ID, the device code and the amount in that order, and stops at the
            // first one that fails.
            OperationResultRegisterDeposit result = new OperationResultRegisterDeposit();
            string polje = "{0} je prazan ili neispravan";
            if (string.IsNullOrEmpty(IssuerTIN) || IssuerTIN.Length > 20)
            {
                // The issuer ID must be 1 to 20 characters long.
                result.ErrorMessage = string.Format(polje, "Identifikacioni broj preduzeca");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (!Regex.IsMatch(TCRCode, "[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}"))
            {
                result.ErrorMessage = string.Format(polje, "KOD ENU");
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }
            else if (CashAmount < 0 || (CashAmount == 0.0m && Operation == CashDepositOperationSType.WIT))
            {
                // Withdrawals must be positive, while a deposit may be zero. For example, a 0 DEP
                // passes, a 0 WIT fails, and -5 fails for either operation.
                result.ErrorMessage = "Iznos je manji od nule ili je iznos podizanja nula";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
            }

            return result;
        }

        /// <summary>
        /// Hubie invoice registration: the caller's unit, operator, device, organisational unit,
        /// day and non-cash certificate are written into the statics, and then the same steps as
        /// RegisterInvoice run. Unlike RegisterInvoice, this method also forwards tax period,
        /// approvals, amount to pay, bank account and note.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterInvoice RegisterInvoiceHubie(string businessUnitCode, string operatorCode, string tcrCode, int fk_OJ, DateTime radniDan, Guid ID_RacunaIliSesije, DateTime SendDateTime, InvoiceSType TypeOfInvoice, DateTime IssueDateTime,
            int InvoiceOrderNumber,
            decimal? TaxFreeAmount,
            decimal? MarkupAmount,
            decimal TotalPriceWithoutVAT,
            decimal? GoodsExportAmount,
            decimal? TotalVATAmount,
            decimal TotalPrice,
            InvoiceItemType[] Items,
            PayMethodType[] PayMethods,
            SameTaxType[] SameTaxes,
            bool IsIssuerInVAT,
            BuyerType Buyer,
            bool IsReverseCharge,
            DateTime? PayDeadline,
            FeeType[] Fees,
            string ParagonBlockNum,
            CorrectiveInvType CorrectiveInv,
            IICRefType[] IICRefs,
            SupplyDateOrPeriodType SupplyDateOrPeriod,
            CurrencyType Currency,
            BadDebtInvType BadDebtInv,
            SubseqDelivTypeSType? SubseqDelivType,
            SelfIssSType? TypeOfSelfIssue,
            bool IsSimplifiedInvoice,
            string CertificateSNNonCashRadnik,
            DateTime? TaxPeriod,
            ApprovalType[] Approvals,
            InvoiceTSType InvoiceType,
            decimal? TotalPriceToPay,
            string BankAccNum,
            string Note)
        {
            BusinessUnitCode = businessUnitCode;
            OperatorCode = operatorCode;
            TCRCode = tcrCode;
            FK_OJ = fk_OJ;
            RadniDan = radniDan;
            // The caller's certificate replaces the non-cash serial for this and any later
            // non-cash invoice, including those sent by RegisterInvoice.
            CertificateSNNonCash = CertificateSNNonCashRadnik;

            OperationResultRegisterInvoice result = new OperationResultRegisterInvoice();
            // Validation reads the statics just assigned, so it checks the caller's codes.
            result = Validate(MaintainerCode, SoftwareCode, TCRCode, BusinessUnitCode, OperatorCode, Items);
            if (!result.IsOK)
            {
                return result;
            }

            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterInvoiceRequest registration = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                registration = FiscalHelper.GetInvoiceRequest(SendDateTime,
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
                                                            new SellerType { IDType = IDTypeSType.Item13, IDNum = IssuerTIN, Name = SellerName },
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
                                                            InvoiceType, TotalPriceToPay, BankAccNum, Note);


                // The same 150000-character limit as RegisterInvoice applies, and an oversized
                // request returns before anything is sent or stored.
                if (registration.XmlSerializeToString().Length > 150000)
                {
                    result.ErrorMessage = "Poruka za slanje je prevelika. Pocepajte racun/dokument!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                result = WithoutSynchronizationContext(() => client.RegisterInvoice(Timeout, TestMode, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? CertificateSNCash : CertificateSNNonCash, registration));

                try
                {
                    if (result.QR == null && !string.IsNullOrEmpty(result.Url))
                    {
                        QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                        result.QR = qrCodeEncoder.Encode(result.Url);
                    }
                }
                catch
                {
                }


                if (!result.IsOK)
                {
                    if (!string.IsNullOrEmpty(result.ExportData))
                    {
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            // BrojKase in this record is whatever the last initializer set,
                            // because Hubie calls do not supply one.
                            InsertPayloadForRetry(result.FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>(), 2, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? (byte)0 : (byte)1, result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, result.ExportData, result.IKOF, result.Url);
                        }
                    }
                    else
                    {
                        if (result.ErrorMessage.IsConnectivityProblem())
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                        }
                        else
                        {
                            registration.Header.SubseqDelivType = SubseqDelivTypeSType.NORM;
                        }

                        registration.Header.SubseqDelivTypeSpecified = true;
                        registration.Signature = null;
                        if (result.httpStatusCode == HttpStatusCode.InternalServerError)
                        {

                        }
                        else
                        {
                            InsertPayloadForRetry(registration, 2, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? (byte)0 : (byte)1, result.ErrorMessage, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase, result.ExportData, result.IKOF, result.Url);
                        }
                    }

                }
                else
                {
                    // The record uses the fk_OJ and radniDan passed to this call, since they were
                    // copied into the statics above.
                    InsertPayloadForSuccess(result, 2, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? (byte)0 : (byte)1, ID_RacunaIliSesije, FK_OJ, RadniDan, BrojKase);
                }
                return result;
            }
            catch (Exception exc)
            {
                if (registration != null)
                {
                    registration.Header.SubseqDelivType = SubseqDelivTypeSType.BUFF;
                    registration.Header.SubseqDelivTypeSpecified = true;
                    registration.Signature = null;
                }
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Asks the service to check a certificate serial. No request is built, and nothing is
        /// written to the database.
        /// </summary>
        public static OperationResultBase TestCertificate(string CertificateSN)
        {
            OperationResultBase result = new OperationResultBase();
            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                result = WithoutSynchronizationContext(() => client.TestCertificate(CertificateSN));

                if (!result.IsOK)
                {
                }
                return result;
            }
            catch (Exception exc)
            {
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                // Exceptions here are reported as 503, where the register methods report 500.
                result.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// The parameters hide the static fields of the same names, so the service receives only
        /// the caller's values and none of the configuration.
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
            OperationResultBase result = new OperationResultBase();
            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                result = WithoutSynchronizationContext(() => client.CalculateIKOF(CertificateSN, IssuerTIN, DateTimeCreated, InvoiceNumber, BusinessUnitCode, TCRCode, SoftwareCode, TotalPrice));

                if (!result.IsOK)
                {
                }
                return result;
            }
            catch (Exception exc)
            {
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Turns a fiscal portal reply obtained elsewhere into a register result; this method makes
        /// no service call and writes nothing to the database.
        /// </summary>
        public static OperationResultRegisterInvoice ProcessExternalResponse(string PortalResponse, string IKOF, string VerifyUrl)
        {
            OperationResultRegisterInvoice result = new OperationResultRegisterInvoice();
            try
            {
                result.IKOF = IKOF;
                result.Url = VerifyUrl;
                try
                {
                    if (!string.IsNullOrEmpty(result.Url))
                    {
                        QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                        // The QR is built whenever a URL is given; an encoder error is ignored and
                        // leaves QR null.
                        result.QR = qrCodeEncoder.Encode(result.Url);
                    }
                }
                catch
                {
                }

                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities in the reply are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(PortalResponse);
                XmlElement element = doc.DocumentElement;

                // Name includes any prefix, so a prefixed root such as ns:RegisterInvoiceResponse
                // fails this test. Success also needs exactly three child nodes with FIC second,
                // and then its text becomes JIKR.
                if (element.Name == "RegisterInvoiceResponse" && element.ChildNodes.Count == 3 && element.ChildNodes[1].Name == "FIC")
                {
                    result.httpStatusCode = HttpStatusCode.OK;
                    result.JIKR = element.ChildNodes[1].InnerText;
                }
                else
                {
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    // Any other shape stores the whole reply as the error message. Malformed or
                    // null XML throws instead and is reported through the catch.
                    result.ErrorMessage = PortalResponse;
                }
            }
            catch (Exception exc)
            {
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Sends a ready-made invoice payload unchanged, always signed with the caller's
        /// certificate. It skips validation and the size limit, and writes no retry or success
        /// record.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterInvoice RegisterInvoiceFromPayloadHubie(string payload, string CertificateSNNonCashRadnik)
        {
            // The caller's serial becomes the shared non-cash certificate, so later invoice calls
            // that pick the non-cash certificate use it.
            CertificateSNNonCash = CertificateSNNonCashRadnik;
            OperationResultRegisterInvoice result = new OperationResultRegisterInvoice();


            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                result = WithoutSynchronizationContext(() => client.RegisterInvoiceFromPayload(Timeout, TestMode, CertificateSNNonCash, payload));

                try
                {
                    if (result.QR == null && !string.IsNullOrEmpty(result.Url))
                    {
                        QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                        result.QR = qrCodeEncoder.Encode(result.Url);
                    }
                }
                catch
                {
                }

                return result;
            }
            catch (Exception exc)
            {
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Saves a failed operation for later resend. It returns false instead of throwing when
        /// serialization or the insert fails; every caller ignores that value.
        /// </summary>
        private static bool InsertPayloadForRetry<T>(T sto, byte tipOperacije, byte podtip, string greska, Guid ID_RacunaIliSesije, int FK_OJ, DateTime RadniDan, Int16? BrojKase, string ExportData = null, string IKOF = null, string VerifyUrl = null)
        {
            using (SqlConnection thisConnection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand thisCommand = new SqlCommand("sp_InsertOperationForRetry", thisConnection))
                {
                    try
                    {
                        // The payload is serialized before the connection opens, so a
                        // serialization error skips the database entirely and goes to the error
                        // file.
                        string payload = sto.XmlSerializeToString();
                        thisConnection.Open();
                        thisCommand.CommandType = CommandType.StoredProcedure;
                        thisCommand.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = tipOperacije;
                        thisCommand.Parameters.Add("@Podtip", SqlDbType.TinyInt).Value = podtip;
                        thisCommand.Parameters.Add("@Payload", SqlDbType.NVarChar).Value = payload;
                        thisCommand.Parameters.Add("@Greska", SqlDbType.NVarChar).Value = greska;
                        thisCommand.Parameters.Add("@ID_RacunaIliSesije", SqlDbType.UniqueIdentifier).Value = ID_RacunaIliSesije;
                        thisCommand.Parameters.Add("@FK_OrgJedinica", SqlDbType.Int).Value = FK_OJ;
                        thisCommand.Parameters.Add("@RadniDan", SqlDbType.DateTime).Value = RadniDan;
                        // A missing till number is sent as SQL NULL.
                        if (!BrojKase.HasValue)
                        {
                            thisCommand.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = DBNull.Value; ;
                        }
                        else
                        {
                            thisCommand.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = BrojKase.Value; ;
                        }
                        // Empty strings and null alike become SQL NULL for the three optional text
                        // columns.
                        if (string.IsNullOrEmpty(ExportData))
                        {
                            thisCommand.Parameters.Add("@ExportData", SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            thisCommand.Parameters.Add("@ExportData", SqlDbType.NVarChar).Value = ExportData;
                        }
                        if (string.IsNullOrEmpty(IKOF))
                        {
                            thisCommand.Parameters.Add("@IKOF", SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            thisCommand.Parameters.Add("@IKOF", SqlDbType.NVarChar).Value = IKOF;
                        }
                        if (string.IsNullOrEmpty(VerifyUrl))
                        {
                            thisCommand.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            thisCommand.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar).Value = VerifyUrl;
                        }
                        thisCommand.ExecuteNonQuery();
                        thisConnection.Close();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // The error text goes to a file in the current working directory named
                            // yyyy.MM.dd_HH.mm.ss_error.txt. Two failures in the same second share
                            // a name, and the later write replaces the earlier one; a failure to
                            // write the file is ignored.
                            File.WriteAllText(DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + "_error.txt", ex.Message);
                        }
                        catch
                        {
                        }
                        return false;
                    }
                    finally
                    {
                        // Closes the connection if the insert threw after it was opened; the using
                        // block then disposes it.
                        if (thisConnection.State != ConnectionState.Closed)
                        {
                            thisConnection.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the IKOF, JIKR and verification URL of a registered invoice, and returns false,
        /// with the error written to a file, when the insert fails.
        /// </summary>
        private static bool InsertPayloadForSuccess(OperationResultRegisterInvoice sto, byte tipOperacije, byte podtip, Guid ID_RacunaIliSesije, int FK_OJ, DateTime RadniDan, Int16? BrojKase)
        {
            using (SqlConnection thisConnection = new SqlConnection(SqlConnectionString))
            {
                using (SqlCommand thisCommand = new SqlCommand("sp_InsertFiscalOperationSuccess", thisConnection))
                {
                    try
                    {
                        thisConnection.Open();
                        thisCommand.CommandType = CommandType.StoredProcedure;
                        thisCommand.Parameters.Add("@TipOperacije", SqlDbType.TinyInt).Value = tipOperacije;
                        // A new key is generated on every call, so a repeated call for the same
                        // ID_RacunaIliSesije passes a different Pk_Guid.
                        thisCommand.Parameters.Add("@Pk_Guid", SqlDbType.UniqueIdentifier).Value = Guid.NewGuid();
                        thisCommand.Parameters.Add("@IKOF", SqlDbType.NVarChar).Value = sto.IKOF;
                        thisCommand.Parameters.Add("@JIKR", SqlDbType.NVarChar).Value = sto.JIKR;
                        thisCommand.Parameters.Add("@VerifyUrl", SqlDbType.NVarChar).Value = sto.Url;
                        thisCommand.Parameters.Add("@ID_RacunaIliSesije", SqlDbType.UniqueIdentifier).Value = ID_RacunaIliSesije;
                        thisCommand.Parameters.Add("@FK_OrgJedinica", SqlDbType.Int).Value = FK_OJ;
                        thisCommand.Parameters.Add("@RadniDan", SqlDbType.DateTime).Value = RadniDan;
                        if (!BrojKase.HasValue)
                        {
                            thisCommand.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = DBNull.Value; ;
                        }
                        else
                        {
                            thisCommand.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = BrojKase.Value; ;
                        }
                        thisCommand.ExecuteNonQuery();
                        thisConnection.Close();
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
                        if (thisConnection.State != ConnectionState.Closed)
                        {
                            thisConnection.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a local payment code to the service enum. An unmapped code throws
        /// NotSupportedException with the code in the message; before any Initialize the map is
        /// null and the lookup throws NullReferenceException.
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
        /// Builds an invoice from the caller's codes just as RegisterInvoiceHubie does and sends it
        /// to the service's export-preparation call. There is no size limit, no QR generation and
        /// no database record; the service's result is returned as-is.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OperationResultRegisterInvoice PrepareExportInvoice(string businessUnitCode, string operatorCode, string tcrCode, int fk_OJ, DateTime radniDan, Guid ID_RacunaIliSesije, DateTime SendDateTime, InvoiceSType TypeOfInvoice, DateTime IssueDateTime,
            int InvoiceOrderNumber,
            decimal? TaxFreeAmount,
            decimal? MarkupAmount,
            decimal TotalPriceWithoutVAT,
            decimal? GoodsExportAmount,
            decimal? TotalVATAmount,
            decimal TotalPrice,
            InvoiceItemType[] Items,
            PayMethodType[] PayMethods,
            SameTaxType[] SameTaxes,
            bool IsIssuerInVAT,
            BuyerType Buyer,
            bool IsReverseCharge,
            DateTime? PayDeadline,
            FeeType[] Fees,
            string ParagonBlockNum,
            CorrectiveInvType CorrectiveInv,
            IICRefType[] IICRefs,
            SupplyDateOrPeriodType SupplyDateOrPeriod,
            CurrencyType Currency,
            BadDebtInvType BadDebtInv,
            SubseqDelivTypeSType? SubseqDelivType,
            SelfIssSType? TypeOfSelfIssue,
            bool IsSimplifiedInvoice,
            string CertificateSNNonCashRadnik,
            DateTime? TaxPeriod,
            ApprovalType[] Approvals,
            InvoiceTSType InvoiceType,
            decimal? TotalPriceToPay,
            string BankAccNum,
            string Note)
        {
            BusinessUnitCode = businessUnitCode;
            OperatorCode = operatorCode;
            TCRCode = tcrCode;
            FK_OJ = fk_OJ;
            RadniDan = radniDan;
            // This serial replaces the shared non-cash certificate for later calls as well.
            CertificateSNNonCash = CertificateSNNonCashRadnik;

            OperationResultRegisterInvoice result = new OperationResultRegisterInvoice();
            result = Validate(MaintainerCode, SoftwareCode, TCRCode, BusinessUnitCode, OperatorCode, Items);
            if (!result.IsOK)
            {
                return result;
            }

            IISServiceClient client = new IISServiceClient(myBinding, myEndpoint);
            RegisterInvoiceRequest registration = null;
            try
            {
                if (string.IsNullOrEmpty(PutanjaServisa))
                {
                    result.ErrorMessage = "NIJE POPUNJENA PUTANJA SERVISA!!!!!";
                    result.ErrorCode = "-1";
                    result.httpStatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                registration = FiscalHelper.GetInvoiceRequest(SendDateTime,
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
                                                            new SellerType { IDType = IDTypeSType.Item13, IDNum = IssuerTIN, Name = SellerName },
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
                                                            InvoiceType, TotalPriceToPay, BankAccNum, Note);


                // The certificate is chosen by invoice type, with Item0 using the cash serial, the
                // same as for registration.
                result = WithoutSynchronizationContext(() => client.PrepareExportInvoice(Timeout, TestMode, registration.Invoice.TypeOfInv == InvoiceSType.Item0 ? CertificateSNCash : CertificateSNNonCash, registration));
              
                return result;
            }
            catch (Exception exc)
            {
                result.ErrorMessage = exc.Message;
                result.ErrorCode = "-1";
                result.httpStatusCode = HttpStatusCode.InternalServerError;
                return result;
            }
            finally
            {
                client.Close();
            }
        }

    }


}
