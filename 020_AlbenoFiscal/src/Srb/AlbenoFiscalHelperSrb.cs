/*
 * Configures process-wide static state for fiscalizing through a local service (SYVEREL) and a
 * virtual one (VSDC), and reads reference data from the tax server. Initialize first stores the
 * caller's settings. It then reads two timeouts from database configuration and builds the
 * payment-type map. Next it checks SYVEREL through Attention and, when a serial number is given,
 * finds the VSDC certificate and takes the VSDC and TaxCore addresses from it. The four *_TaxCore
 * methods each send a RestSharp GET to TaxCorePath, map transport failures to status codes and
 * deserialize the JSON. Initialize must run before GetPUPaymentMethod or any TaxCore call, and a
 * second call overwrites the shared state for the whole process.
 */
using Albeno.Fiscal.Srb;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Net;
using System.ServiceModel;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;

namespace Albeno.Fiscal.Srb
{
    [System.Runtime.InteropServices.Guid("4C221A6B-3956-444E-99F7-41CAD4C047C0")]
    [Serializable]
    public partial class AlbenoFiscalHelperSrb
    {
        #region Fields

        /// <summary>
        /// Public and static, so the whole process shares one copy; Initialize never resets it, so
        /// it keeps its previous value when the SYVEREL check fails or is skipped.
        /// </summary>
        public static LPFRInfoForESIR EsirData;

        /// <summary>
        /// Maps the caller's payment codes to fiscal payment types. Initialize rebuilds it and
        /// keeps only entries whose text names an enum member.
        /// </summary>
        private static Dictionary<int, InvoiceFiscalizationRequest.PaymentTypeEnum> FiscalPaymentMethodConverter;
        /// <summary>
        /// Takes the Initialize argument, which defaults to "Serial".
        /// </summary>
        private static string DefaultPrinter;
        private static int SifraPreduzeca { get; set; }
        private static int JezikId { get; set; }
        private static string SqlConnectionString { get; set; }
        private static int FK_OJ { get; set; }
        /// <summary>
        /// Stored exactly as passed, including null.
        /// </summary>
        private static short? BrojKase { get; set; }
        /// <summary>
        /// Set only from the VSDC certificate; it stays null when no serial number is given or no
        /// certificate is found.
        /// </summary>
        private static string VSDCPath { get; set; }
        /// <summary>
        /// Comes from the caller's service path, unlike VSDCPath and TaxCorePath, which are read
        /// from the certificate.
        /// </summary>
        private static string SYVERELPath { get; set; }
        /// <summary>
        /// Base address for every *_TaxCore request; it is taken from the same certificate as
        /// VSDCPath.
        /// </summary>
        private static string TaxCorePath { get; set; }
        /// <summary>
        /// Only InitializeTestForm assigns this.
        /// </summary>
        private static string CertificateSNCash { get; set; }
        /// <summary>
        /// When Initialize sets it, the value is at least 4 characters long.
        /// </summary>
        private static string PAC { get; set; }
        /// <summary>
        /// Certificate found by serial number in the machine store, or null when none matched.
        /// </summary>
        private static X509Certificate2 certVSDC { get; set; }
        private static PaperSizeEnum PaperSize { get; set; }
        private static string VSDCProxyAddress { get; set; }
        private static string VSDCProxyUsername { get; set; }
        private static string VSDCProxyPassword { get; set; }
        private static string ApiToken { get; set; }


        private static bool IsBHESIR
        {
            get
            {
                return TipServisa == AlbenoFiscalHelperSrb.SDCType.SYVEREL &&
                    SYVERELPath != null &&
                    (SYVERELPath.TrimEnd('/').EndsWith(":3566") || IsBHESIRDeveloper);
            }
        }

        /// <summary>
        /// Same test with port 3565 but no developer shortcut; a developer-host path ending in
        /// :3565 makes both this and IsBHESIR true.
        /// </summary>
        private static bool IsBHLPFR
        {
            get
            {
                return TipServisa == AlbenoFiscalHelperSrb.SDCType.SYVEREL &&
                    SYVERELPath != null &&
                    SYVERELPath.TrimEnd('/').EndsWith(":3565");
            }
        }

        /// <summary>
        /// Case-insensitive substring test on the path text; unlike the two properties above it
        /// does not look at TipServisa.
        /// </summary>
        private static bool IsBHESIRDeveloper
        {
            get
            {
                return !string.IsNullOrEmpty(SYVERELPath) && SYVERELPath.ToLower().Contains("pos.ofs.ba");
            }
        }

        /// <summary>
        /// Holds the serial number Initialize moves aside for a developer path, so it never reaches
        /// the VSDC setup.
        /// </summary>
        private static string BHESIRDeveloperSN { get; set; }

        /// <summary>
        /// Holds the PAC moved aside for the same reason.
        /// </summary>
        private static string BHESIRDeveloperPAC { get; set; }

        /// <summary>
        /// Read-only public view of VSDCPath; it stays null until Initialize finds a certificate
        /// that carries a VSDC address.
        /// </summary>
        public static string VsdcServicePath
        {
            get
            {
                return VSDCPath;
            }
        }

        #endregion Fields

        #region Methods

        /// <summary>
        /// Sets the shared static state for the whole process and checks the services. The result
        /// maps each checked service to null on success or to an error text. SYVEREL is present only
        /// when service calls are not skipped. VSDC is present only when a serial number was given
        /// and a check ran or failed.
        /// </summary>
        public static Dictionary<SDCType, string> Initialize(string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, int fk_OJ, short? brojKase, Dictionary<int, string> paymentMethods, PaperSizeEnum paperSize, string vsdcPAC = null, string vsdcSN = null, int timeout = 60, string vsdcProxyAddress = null, string vsdcProxyUsername = null, string vsdcProxyPassword = null, string apiToken = null, int forcedTimeout = 0, bool skipServiceCallsDuringInitialize = false, string defaultPrinter = "Serial")
        {
            // Keys are added only for services that were checked, so a missing key means the check
            // did not run, not that it passed.
            Dictionary<SDCType, string> retVal = new Dictionary<SDCType, string>();

            // Passing the text through the builder normalizes it; a malformed string throws here,
            // before any shared state is set.
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(sqlconnection);
            SqlConnectionString = csb.ToString();
            SifraPreduzeca = sifraPreduzeca;
            JezikId = jezikId;
            SYVERELPath = putanjaServisa;
            FK_OJ = fk_OJ;
            BrojKase = brojKase;
            PaperSize = paperSize;
            ApiToken = apiToken;
            ForcedTimeout = forcedTimeout;
            DefaultPrinter = defaultPrinter;

            // With a developer path, clearing vsdcSN makes the empty-string test further down skip
            // the whole VSDC block.
            if (IsBHESIRDeveloper)
            {
                BHESIRDeveloperSN = vsdcSN;
                BHESIRDeveloperPAC = vsdcPAC;
                vsdcSN = null;
                vsdcPAC = null;
            }

            // Timeout comes from database configuration; the timeout argument is used only when
            // there is no connection string. If the query throws, the outer catch leaves Timeout
            // at its previous value.
            if (!string.IsNullOrEmpty(sqlconnection))
            {
                try
                {
                    // {0} appears both in the filter and in the column alias, so item 7240
                    // produces the column Konfiguracija7240 read below. TOP 1 ordered by Pk_Id
                    // picks the earliest active row, and ISNULL turns "no row" into ''.
                    string TimeoutStavka = "ISNULL((SELECT TOP 1 sssk.Parametar1 FROM   s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON  sss.Pk_Id = sssk.FK_StaticneStavke WHERE  sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = {0} ORDER BY sssk.Pk_Id),'')  AS Konfiguracija{0}";
                    string Upit = "SELECT " + string.Format(TimeoutStavka, 7240);
                    using (SqlConnection sqlcon = new SqlConnection(SqlConnectionString))
                    {
                        using (SqlCommand sqlcmd = new SqlCommand(Upit, sqlcon))
                        {
                            using (SqlDataAdapter sqlad = new SqlDataAdapter(sqlcmd))
                            {
                                sqlcmd.CommandType = System.Data.CommandType.Text;
                                // Fixed at 30 seconds, independent of the service timeouts being
                                // loaded.
                                sqlcmd.CommandTimeout = 30;
                                DataSet ds = new DataSet();
                                // Fill opens and closes the connection itself, so no explicit Open
                                // is needed.
                                sqlad.Fill(ds);
                                // A SELECT with no FROM clause returns one row, so this check
                                // fails only on unexpected shapes; in that case Timeout keeps its
                                // previous value.
                                if (ds.Tables.Count == 1 && ds.Tables[0].Rows.Count == 1)
                                {
                                    try
                                    {
                                        // "90" gives 90, while the '' that ISNULL returns when no
                                        // row exists makes int.Parse throw, which falls back to
                                        // 60.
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
                catch { }
            }
            else
            {
                Timeout = timeout;
            }

            // Loads TimeoutVSDC in the same way from configuration item 8189, over its own
            // connection.
            if (!string.IsNullOrEmpty(sqlconnection))
            {
                try
                {
                    string TimeoutStavka = "ISNULL((SELECT TOP 1 sssk.Parametar1 FROM   s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON  sss.Pk_Id = sssk.FK_StaticneStavke WHERE  sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = {0} ORDER BY sssk.Pk_Id),'')  AS Konfiguracija{0}";
                    string Upit = "SELECT " + string.Format(TimeoutStavka, 8189);
                    using (SqlConnection sqlcon = new SqlConnection(SqlConnectionString))
                    {
                        using (SqlCommand sqlcmd = new SqlCommand(Upit, sqlcon))
                        {
                            using (SqlDataAdapter sqlad = new SqlDataAdapter(sqlcmd))
                            {
                                sqlcmd.CommandType = System.Data.CommandType.Text;
                                sqlcmd.CommandTimeout = 30;
                                DataSet ds = new DataSet();
                                sqlad.Fill(ds);
                                if (ds.Tables.Count == 1 && ds.Tables[0].Rows.Count == 1)
                                {
                                    try
                                    {
                                        TimeoutVSDC = int.Parse(ds.Tables[0].Rows[0].Field<string>("Konfiguracija8189"));
                                    }
                                    catch
                                    {
                                        TimeoutVSDC = 60;
                                    }
                                }
                                ds.Dispose();
                            }
                        }
                    }
                }
                catch { }
            }
            else
            {
                // Without a connection string, both timeouts take the same argument.
                TimeoutVSDC = timeout;
            }

			try
			{
				// Process-wide setting for the ServicePointManager HTTP stack; if the platform
				// rejects it, the catch lets Initialize continue.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			}
			catch (Exception) { }

            // Created anew on each call, so mappings from an earlier Initialize do not survive.
            FiscalPaymentMethodConverter = new Dictionary<int, InvoiceFiscalizationRequest.PaymentTypeEnum>();

            if (paymentMethods != null)
            {
                foreach (int putanja in paymentMethods.Keys)
                {
                    if (!string.IsNullOrEmpty(paymentMethods[putanja]))
                    {
                        // Enum.IsDefined with a string matches member names exactly and
                        // case-sensitively, so a differently cased name or a numeric text is
                        // skipped. A skipped code later makes GetPUPaymentMethod throw.
                        if (Enum.IsDefined(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), paymentMethods[putanja]))
                        {
                            // Keys come from a dictionary and are already unique, so Add cannot
                            // hit a duplicate.
                            FiscalPaymentMethodConverter.Add(putanja, (InvoiceFiscalizationRequest.PaymentTypeEnum)Enum.Parse(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), paymentMethods[putanja]));
                        }
                    }
                }
            }

            if (!skipServiceCallsDuringInitialize)
            {
                // Attention reads TipServisa to choose its target, so the type is switched to SYVEREL
                // only for this call and the caller's type is put back afterwards.
                SDCType tipServisaOld = TipServisa;
                TipServisa = AlbenoFiscalHelperSrb.SDCType.SYVEREL;

                AttentionResponse response = Attention(true);

                TipServisa = tipServisaOld;

                // On failure the error text is recorded and EsirData is not refreshed.
                if (!response.IsOK)
                {
                    retVal.Add(SDCType.SYVEREL, response.errorMessage);
                }
                else
                {
                    retVal.Add(SDCType.SYVEREL, null);
                    // The local processor's information for the ESIR (EsirData) is read once it answers.
                    GetLPFRInfoForESIR();
                }
            }

            // VSDC state is cleared first, so a call without a serial number leaves no address or
            // certificate from an earlier call. On an early return below, fields assigned before
            // it, such as VSDCPath, keep their values.
            certVSDC = null;
            VSDCPath = null;
            TaxCorePath = null;
            PAC = null;
            VSDCProxyAddress = null;
            VSDCProxyUsername = null;
            VSDCProxyPassword = null;
            // Each missing piece returns at once with a VSDC error. Any SYVEREL result already added
            // stays in the dictionary.
            if (!string.IsNullOrEmpty(vsdcSN))
            {
                // Searches the local machine store; GetCertificateFromStore explains how the
                // serial number is matched.
                certVSDC = GetCertificateFromStore(vsdcSN);
                if (certVSDC != null)
                {
                    // The VSDC address is read from the certificate itself.
                    VSDCPath = certVSDC.GetPutanjaVSDC();
                    if (string.IsNullOrEmpty(VSDCPath))
                    {
                        retVal.Add(SDCType.VSDC, "Nema putanje ka virtuelnom PFR!!!");
                        return retVal;
                    }

                    TaxCorePath = certVSDC.GetPutanjaTaxCore();
                    if (string.IsNullOrEmpty(TaxCorePath))
                    {
                        retVal.Add(SDCType.VSDC, "Nema putanje ka serveru PU!!!");
                        return retVal;
                    }

                    // Only length is checked; for example, "123" is rejected and "1234" passes.
                    if (string.IsNullOrEmpty(vsdcPAC) || vsdcPAC.Length < 4)
                    {
                        retVal.Add(SDCType.VSDC, "PAC kod je prazan ili kraci od 4 karaktera!!!");
                        return retVal;
                    }

                    PAC = vsdcPAC;
                    VSDCProxyAddress = vsdcProxyAddress;
                    if (!string.IsNullOrEmpty(VSDCProxyAddress) && !VSDCProxyAddress.StartsWith("http://"))
                    {
                        VSDCProxyAddress = "http://" + VSDCProxyAddress;
                    }
                    VSDCProxyUsername = vsdcProxyUsername;
                    VSDCProxyPassword = vsdcProxyPassword;

                    // Unlike a SYVEREL failure, a failed VSDC check returns at once and skips the
                    // connection tuning below.
                    if (!skipServiceCallsDuringInitialize)
                    {
                        SDCType tipServisaOld = TipServisa;
                        TipServisa = AlbenoFiscalHelperSrb.SDCType.VSDC;

                        AttentionResponse response = Attention(true);

                        TipServisa = tipServisaOld;

                        if (!response.IsOK)
                        {
                            retVal.Add(SDCType.VSDC, response.errorMessage);
                            return retVal;
                        }
                        else
                        {
                            retVal.Add(SDCType.VSDC, null);
                        }
                    }

                    // Tunes the connection pool for the VSDC host: idle connections close after 15
                    // s, and every pooled connection is replaced after 60 s. Expect100Continue is
                    // a process-wide switch, so it also affects other hosts.
                    if (!string.IsNullOrEmpty(VSDCPath))
                    {
                        // new Uri throws for a path that is not an absolute address, and no try
                        // surrounds it, so that exception reaches the caller.
                        var servicePoint = ServicePointManager.FindServicePoint(new Uri(VSDCPath));

                        servicePoint.MaxIdleTime = 15 * 1000;
                        servicePoint.ConnectionLeaseTimeout = 60 * 1000;

                        ServicePointManager.Expect100Continue = false;
                    }
                }
                else
                {
                    // Reached when no certificate with this serial number is currently time-valid
                    // in the machine store.
                    retVal.Add(SDCType.VSDC, "Nema sertifikata!!!");
                    return retVal;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Runs Initialize with no payment map and no serial number, so GetPUPaymentMethod throws
        /// for every code and the VSDC checks are skipped. The SYVEREL check still runs. Afterwards
        /// the explicit timeout and the certificate named by certificateSNCash replace the loaded
        /// values.
        /// </summary>
        public static void InitializeTestForm(string sqlconnection, int sifraPreduzeca, int jezikId, string putanjaServisa, string certificateSNCash, int timeout, int fk_OJ, short? brojKase, AlbenoFiscalHelperSrb.PaperSizeEnum paperSize, string vsdcPAC = null, string vsdcProxyAddress = null, string vsdcProxyUsername = null, string vsdcProxyPassword = null)
        {
            AlbenoFiscalHelperSrb.Initialize(sqlconnection, sifraPreduzeca, jezikId, putanjaServisa, fk_OJ, brojKase, null, paperSize, vsdcPAC, null, 60, null, null, null, null);
            CertificateSNCash = certificateSNCash;
            // Replaces the Timeout read from the database; TimeoutVSDC keeps the loaded value.
            Timeout = timeout;

            // Unlike Initialize, this path does not check for a missing path or a short PAC, and
            // it does not call Attention for VSDC.
            certVSDC = GetCertificateFromStore(CertificateSNCash);
            if (certVSDC != null)
            {
                VSDCPath = certVSDC.GetPutanjaVSDC();
                TaxCorePath = certVSDC.GetPutanjaTaxCore();
                PAC = vsdcPAC;
                VSDCProxyAddress = vsdcProxyAddress;
                VSDCProxyUsername = vsdcProxyUsername;
                VSDCProxyPassword = vsdcProxyPassword;
            }
        }

        /// <summary>
        /// Throws NotSupportedException naming the code when that code has no mapping.
        /// </summary>
        public static InvoiceFiscalizationRequest.PaymentTypeEnum GetPUPaymentMethod(int SifraFT)
        {
            if (!FiscalPaymentMethodConverter.ContainsKey(SifraFT))
            {
                throw new NotSupportedException(string.Format("Neispravna fiskalna vrsta placanja za FT:{0}", SifraFT));
            }
            return FiscalPaymentMethodConverter[SifraFT];
        }

        private static X509Certificate2 GetCertificateFromStore(string certificateSN, bool local = false)
        {
            // Spaces are removed and the text is upper-cased, so "1a 2b 3c" is searched as
            // "1A2B3C". A null serial number throws here; Initialize checks for empty before
            // calling.
            certificateSN = certificateSN.Replace(" ", "").ToUpper().Trim();

            X509Store s = null;
            // Without a store name, X509Store opens the personal ("My") store at the chosen
            // location.
            if (!local)
                s = new X509Store(StoreLocation.LocalMachine);
            else
                s = new X509Store(StoreLocation.CurrentUser);

            try
            {
                // OpenExistingOnly makes Open throw rather than create a store that does not
                // exist.
                s.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certificatesAll = s.Certificates;
                // Keeps only certificates valid at the current local time; validOnly false means
                // no chain validation is done in either Find call.
                X509Certificate2Collection certificatesTest2 = certificatesAll.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection certificatesTest3 = certificatesTest2.Find(X509FindType.FindBySerialNumber, certificateSN, false);

                if (certificatesTest3.Count == 0)
                    return null;

                // When several certificates match, the first one in store order is returned.
                return certificatesTest3[0];
            }
            finally
            {
                // Runs even when Open or Find throws, so the exception reaches the caller after
                // the store is closed.
                s.Close();
            }
        }

        #endregion Methods

        /// <summary>
        /// GETs the environment list from TaxCorePath plus TaxCore_EnvironmentsPath. The timeout is
        /// in milliseconds, so a Timeout of 60 gives 60000.
        /// </summary>
        public static EnvironmentsTaxCore Environments_TaxCore()
        {
            string apiurl = TaxCorePath;
            RestClient RestClient = new RestClient(apiurl);

            RestClient.Timeout = Timeout * 1000;

            RestRequest request = new RestRequest(TaxCore_EnvironmentsPath, Method.GET);
            request.AddHeader("content-type", "application/json");

            try
            {
                IRestResponse response = RestClient.Execute(request);
                string ResponseContent = response.Content;

                // A timeout reported as a status gets a fixed message and code 408.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new EnvironmentsTaxCore
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                    };
                }
                else if (response.ResponseStatus == ResponseStatus.Error)
                {
                    // Exact text match; an Error whose message matches none of the three tests
                    // falls through to the status-code handling below.
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new EnvironmentsTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                        };
                    }
                    else if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        // A DNS failure maps to 503 so callers can tell it apart from a timeout.
                        return new EnvironmentsTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                    else if (response.StatusCode == 0)
                    {
                        // StatusCode 0 means no HTTP response arrived, which is also reported as
                        // 503.
                        return new EnvironmentsTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                }

                // Both branches deserialize the body as a list and copy the status code, so
                // callers must check httpStatusCode rather than rely on environments being set.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //Success
                    List<EnvironmentTaxCore> ret = JsonConvert.DeserializeObject<List<EnvironmentTaxCore>>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    return new EnvironmentsTaxCore
                    {
                        httpStatusCode = response.StatusCode,
                        environments = ret
                    };
                }
                else
                {
                    //Fail
                    List<EnvironmentTaxCore> ret = JsonConvert.DeserializeObject<List<EnvironmentTaxCore>>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    return new EnvironmentsTaxCore
                    {
                        httpStatusCode = response.StatusCode,
                        environments = ret
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try, including a deserialization failure, is
                // reported as HttpStatusCode.Unused with the exception text.
                EnvironmentsTaxCore err = new EnvironmentsTaxCore()
                {
                    httpStatusCode = System.Net.HttpStatusCode.Unused,
                    errorMessage = ex.Message
                };
                return err;
            }
        }

        /// <summary>
        /// Same request pattern as Environments_TaxCore, but the body is one configuration object
        /// and the status is stamped onto it.
        /// </summary>
        public static ConfigurationTaxCore Configuration_TaxCore()
        {
            string apiurl = TaxCorePath;
            RestClient RestClient = new RestClient(apiurl);

            RestClient.Timeout = Timeout * 1000;

            RestRequest request = new RestRequest(TaxCore_ConfigurationPath, Method.GET);
            request.AddHeader("content-type", "application/json");

            try
            {
                IRestResponse response = RestClient.Execute(request);
                string ResponseContent = response.Content;

                // Transport failures produce a new object that carries only errorMessage and a
                // status code, with none of the configuration fields.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new ConfigurationTaxCore
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                    };
                }
                else if (response.ResponseStatus == ResponseStatus.Error)
                {
                    // The message is compared as text, so a differently worded timeout error falls
                    // through to the status-code branches.
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new ConfigurationTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                        };
                    }
                    else if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new ConfigurationTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                    else if (response.StatusCode == 0)
                    {
                        return new ConfigurationTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                }

                // The status is written after deserialization, so it replaces any httpStatusCode
                // value in the JSON.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //Success
                    ConfigurationTaxCore ret = JsonConvert.DeserializeObject<ConfigurationTaxCore>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    ret.httpStatusCode = response.StatusCode;
                    return ret;
                }
                else
                {
                    //Fail
                    ConfigurationTaxCore ret = JsonConvert.DeserializeObject<ConfigurationTaxCore>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    ret.httpStatusCode = response.StatusCode;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                // Deserialization failures land here as well, reported as Unused rather than with
                // the HTTP status.
                ConfigurationTaxCore err = new ConfigurationTaxCore()
                {
                    httpStatusCode = System.Net.HttpStatusCode.Unused,
                    errorMessage = ex.Message
                };
                return err;
            }
        }

        /// <summary>
        /// Reads the tax rates through TaxCore_TaxRatesPath; the flow matches
        /// Configuration_TaxCore, returning one deserialized object with the status code attached.
        /// </summary>
        public static TaxRatesTaxCore TaxRates_TaxCore()
        {
            string apiurl = TaxCorePath;
            RestClient RestClient = new RestClient(apiurl);

            RestClient.Timeout = Timeout * 1000;

            RestRequest request = new RestRequest(TaxCore_TaxRatesPath, Method.GET);
            request.AddHeader("content-type", "application/json");

            try
            {
                IRestResponse response = RestClient.Execute(request);
                string ResponseContent = response.Content;

                // As in the other TaxCore reads, a transport failure returns early without
                // deserializing anything.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new TaxRatesTaxCore
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                    };
                }
                else if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new TaxRatesTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                        };
                    }
                    else if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new TaxRatesTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                    else if (response.StatusCode == 0)
                    {
                        // A connection failure with no DNS message and no HTTP status ends up
                        // here, as 503.
                        return new TaxRatesTaxCore()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                }

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //Success
                    TaxRatesTaxCore ret = JsonConvert.DeserializeObject<TaxRatesTaxCore>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    // The status code is set after deserialization, so callers read it from the
                    // returned object for both success and failure.
                    ret.httpStatusCode = response.StatusCode;
                    return ret;
                }
                else
                {
                    //Fail
                    TaxRatesTaxCore ret = JsonConvert.DeserializeObject<TaxRatesTaxCore>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    ret.httpStatusCode = response.StatusCode;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                // Exceptions become an object carrying only the message and the Unused code.
                TaxRatesTaxCore err = new TaxRatesTaxCore()
                {
                    httpStatusCode = System.Net.HttpStatusCode.Unused,
                    errorMessage = ex.Message
                };
                return err;
            }
        }

        /// <summary>
        /// Fetches the tax server's public encryption certificate as a base64 text inside a JSON
        /// string and turns it into an X509Certificate2.
        /// </summary>
        public static Certificate TaxCoreCertificatePublicKey_TaxCore()
        {
            string apiurl = TaxCorePath;
            RestClient RestClient = new RestClient(apiurl);

            RestClient.Timeout = Timeout * 1000;

            RestRequest request = new RestRequest(TaxCore_EncryptionCertificateTaxCorePublicKeyPath, Method.GET);
            request.AddHeader("content-type", "application/json");

            try
            {
                IRestResponse response = RestClient.Execute(request);
                string ResponseContent = response.Content;

                // Timeouts and connection errors are mapped as in the other TaxCore reads, before
                // the body is decoded.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new Certificate
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                    };
                }
                else if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new Certificate()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.RequestTimeout
                        };
                    }
                    else if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new Certificate()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                    else if (response.StatusCode == 0)
                    {
                        return new Certificate()
                        {
                            errorMessage = response.ErrorException.Message,
                            httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable
                        };
                    }
                }

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //Success

                    string ret = JsonConvert.DeserializeObject<string>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    Certificate cert = new Certificate();
                    cert.httpStatusCode = response.StatusCode;
                    byte[] byteArray = Convert.FromBase64String(ret);
                    cert.certificate = new X509Certificate2(byteArray);
                    return cert;
                }
                else
                {
                    //Fail
                    string ret = JsonConvert.DeserializeObject<string>(ResponseContent, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    Certificate cert = new Certificate();
                    cert.httpStatusCode = response.StatusCode;
                    // The non-OK branch decodes the body the same way; if the body is not base64
                    // certificate data, the exception is caught below.
                    byte[] byteArray = Convert.FromBase64String(ret);
                    cert.certificate = new X509Certificate2(byteArray);
                    return cert;
                }
            }
            catch (Exception ex)
            {
                // Base64 or certificate-parsing failures arrive here and are returned with the
                // Unused code and the exception text.
                Certificate err = new Certificate()
                {
                    httpStatusCode = System.Net.HttpStatusCode.Unused,
                    errorMessage = ex.Message
                };
                return err;
            }
        }
    }
}
