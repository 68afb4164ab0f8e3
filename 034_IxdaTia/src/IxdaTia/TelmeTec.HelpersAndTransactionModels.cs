/*
 * Static helpers and JSON data contracts for a loyalty and payment service client, all nested in
 * the partial class TelmeTec. Two helpers each read one configuration value from SQL Server: one
 * is a day.month.year date compared with today, the other an interface version number. Two
 * converters turn loosely typed values into dates or integers and return a fallback instead of
 * throwing. ProcessQRData splits a semicolon-separated QR string into QRData. Newtonsoft.Json
 * attributes, with nested IsoDateTimeConverter subclasses fixing the date text, map the request
 * and response classes to JSON. Response classes derive from BaseClass, whose IsOK also needs the
 * HTTP status set after deserialization. Timeout, the endpoint paths and DebuggerHelper are
 * static, so the whole process shares their values.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using InstantPaymentHelperUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ServiceModel;
using System.Data.SqlClient;

namespace IxdaTia
{
    public partial class TelmeTec
    {
        #region pomocne funkcije
        /// <summary>
        /// Starts at 100000. Because the field is static, SetTimeout replaces the value for every
        /// caller in the process.
        /// </summary>
        private static int Timeout = 100 * 1000;


        /// <summary>
        /// Reads Parametar1 of the first active configuration row (lowest Pk_Id) linked to static
        /// item 8340. Returns true only when that text is a dot-separated day, month and year
        /// falling on or before today. An empty connection string, no row, blank text, a part count
        /// other than three, or any exception (connection, query or an impossible date) all end in
        /// false.
        /// </summary>
        private static bool CheckNewVersionSK(string sqlconnection)
        {
            if (string.IsNullOrWhiteSpace(sqlconnection)) return false;
            try
            {
                string konfiguracija = null;
                string sql = "SELECT top 1 isnull(sssk.Parametar1,'') AS KonfiguracijaSS FROM s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON sss.Pk_Id = sssk.FK_StaticneStavke WHERE sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = 8340 ORDER BY sssk.Pk_Id";
                using (SqlConnection con = new SqlConnection(sqlconnection))
                {
                    using (SqlCommand command = new SqlCommand(sql, con))
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        command.CommandTimeout = 30;
                        con.Open();
                        // The "as string" cast turns a missing row (ExecuteScalar returns null)
                        // into null. The isnull in the query maps a NULL column to an empty
                        // string. Both cases then fail the blank check below.
                        konfiguracija = command.ExecuteScalar() as string;
                        con.Close();
                    }
                }
                if (!string.IsNullOrWhiteSpace(konfiguracija))
                {
                    string[] partsDatum = konfiguracija.Split('.');
                    if (partsDatum.Length == 3)
                    {
                        // Convert2Int turns a non-numeric part into 0. A day or month of 0 makes
                        // the DateTime constructor throw, and the empty catch then turns that into
                        // false instead of an exception.
                        int d = Convert2Int(partsDatum[0]);
                        int m = Convert2Int(partsDatum[1]);
                        int g = Convert2Int(partsDatum[2]);
                        DateTime datum = new DateTime(g, m, d);
                        // The comparison is against today at midnight, so a configured date equal
                        // to today already returns true and the time of day plays no part.
                        if (datum <= DateTime.Now.Date)
                        {
                            return true;
                        }
                    }
                }
            }
            catch {}
            return false;
        }
        /// <summary>
        /// Uses the same query shape as CheckNewVersionSK, but for static item 8890, and maps the
        /// integer text to an interface version. Below 140 gives Verzija100, 140 to 199 gives
        /// Verzija140, and 200 or more gives Verzija200; for example "150" gives Verzija140 and
        /// "210" gives Verzija200. A blank value, non-integer text, no row, an empty connection
        /// string or any exception all fall back to Verzija140.
        /// </summary>
        private static VerzijeSucelja GetVersionSK(string sqlconnection)
        {
            if (string.IsNullOrWhiteSpace(sqlconnection)) return VerzijeSucelja.Verzija140;
            try
            {
                string konfiguracija = null;
                // TryParse overwrites this start value, with 0 on failure. A failed parse goes to
                // its own else branch, so every fallback to 140 comes from an explicit return.
                int brojVerzije = 140;
                string sql = "SELECT top 1 isnull(sssk.Parametar1,'') AS KonfiguracijaSS FROM s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON sss.Pk_Id = sssk.FK_StaticneStavke WHERE sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = 8890 ORDER BY sssk.Pk_Id";
                using (SqlConnection con = new SqlConnection(sqlconnection))
                {
                    using (SqlCommand command = new SqlCommand(sql, con))
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        command.CommandTimeout = 30;
                        con.Open();
                        konfiguracija = command.ExecuteScalar() as string;
                        con.Close();
                    }
                }
                if (!string.IsNullOrWhiteSpace(konfiguracija))
                {
                    if (int.TryParse(konfiguracija, out brojVerzije))
                    {
                        // Thresholds are tested from the lowest up, so zero and negative numbers
                        // also map to Verzija100.
                        if (brojVerzije < 140) return VerzijeSucelja.Verzija100;
                        else if (brojVerzije < 200) return VerzijeSucelja.Verzija140;
                        else return VerzijeSucelja.Verzija200;
                    }
                    else return VerzijeSucelja.Verzija140;
                }
                else return VerzijeSucelja.Verzija140;
            }
            catch { return VerzijeSucelja.Verzija140; }
        }
        /// <summary> Konverzija object o -> datum short </summary>
        public static DateTime Convert2DatumShort(object obj)
        {
            // The fallback is parsed from a fixed string by Convert.ToDateTime under the current
            // culture. Any failed conversion, such as unparseable text or a type that does not
            // convert, returns that fallback. A null obj does not throw, because
            // Convert.ToDateTime(null) yields DateTime.MinValue, so null and failure give
            // different results.
            DateTime rtn = Convert.ToDateTime("01.01.1900");
            // .Date drops the time of day, so a value at 14:30 comes back as midnight of the same
            // day.
            try { rtn = Convert.ToDateTime(obj).Date; } catch { rtn = Convert.ToDateTime("01.01.1900"); }
            return rtn;
        }
        /// <summary> Konverzija object o -> int </summary>
        public static int Convert2Int(object obj)
        {
            // Convert.ToInt32 parses text such as "42" but throws on "4.2", "abc" or out-of-range
            // text such as "99999999999"; each of those becomes 0 here. Null also gives 0.
            // Floating values round to the nearest even integer on ties, so 2.5 gives 2 and 3.5
            // gives 4. A result of 0 therefore cannot tell a real zero from a failure.
            int rtn = 0;
            try { rtn = Convert.ToInt32(obj); } catch { rtn = 0; }
            return rtn;
        }

        /// <summary>
        /// Reads the SuperCard QR code of the new model: prefix;Version;UUID;BrojKartice;OTPType;OTP;CRC.
        /// With validate the code must hold all seven fields, a card number and a numeric OTP type;
        /// what does not fit comes back in errorMessage (isOK false), never as an exception.
        /// </summary>
        public static QRData ProcessQRData(string input, bool validate)
        {
            QRData qrData = new QRData();
            // A null input becomes an empty string. Split always returns at least one element, so
            // fields[0] exists; null yields one empty field.
            string[] fields = (input ?? string.Empty).Split(';');
            // The length is tested first, so fields[3] is read only when at least seven fields
            // exist. A blank card number also fails: "A;1;u;;2;9;c" has seven fields but is
            // rejected on the empty fourth one.
            if (validate && (fields.Length < 7 || String.IsNullOrWhiteSpace(fields[3])))
            {
                qrData.errorMessage = String.Format("QR code has {0} fields or no card number.", fields.Length);
                return qrData;
            }
            // Without validate, missing trailing fields stay null. For example, "A;1" sets prefix
            // "A" and Version "1" and leaves the rest null with OTPType 0. Fields past the seventh
            // are ignored.
            qrData.prefix = fields.Length > 0 ? fields[0].Trim() : null;
            qrData.Version = fields.Length > 1 ? fields[1].Trim() : null;
            qrData.UUID = fields.Length > 2 ? fields[2].Trim() : null;
            qrData.BrojKartice = fields.Length > 3 ? fields[3].Trim() : null;
            byte otpType = 0;
            // TryParse leaves otpType at 0 on failure, and only with validate does that become an
            // error. Values outside 0 to 255, such as "300", also fail. On this error, the first
            // four fields are already filled but OTPType, OTP and CRC are not.
            if (fields.Length > 4 && !Byte.TryParse(fields[4].Trim(), out otpType) && validate)
            {
                qrData.errorMessage = String.Format("QR code OTP type '{0}' is not a number.", fields[4]);
                return qrData;
            }
            qrData.OTPType = otpType;
            qrData.OTP = fields.Length > 5 ? fields[5].Trim() : null;
            qrData.CRC = fields.Length > 6 ? fields[6].Trim() : null;
            return qrData;
        }

        /// <summary>
        /// Sets this class's timeout and InstantPaymentHelper's in one call, so both use the same
        /// value afterwards.
        /// </summary>
        public static void SetTimeout(int timeout)
        {
            TelmeTec.Timeout = timeout;
            InstantPaymentHelper.SetTimeout(timeout);
        }

        /// <summary>
        /// A process-wide record of one request and response. The static fields keep only the
        /// latest values. Each Renew replaces all four together, so concurrent calls overwrite one
        /// another's record.
        /// </summary>
        public static class DebuggerHelper
        {
            public static string apiPath;
            public static string requestContent;
            public static string responseContent;
            public static HttpStatusCode statusCode;

            public static void Renew(string api, string request, string response, HttpStatusCode statHttp)
            {
                apiPath = api;
                requestContent = request;
                responseContent = response;
                statusCode = statHttp;
            }
        }
        #endregion pomocne funkcije     
        #region QR promjene
        
        private static string decryptionQRIV { get; set; }
        private static string decryptionQRKey { get; set; }
        
        #endregion QR promjene
        #region APIS
        /// <summary>
        /// The endpoint paths are static properties, so one set of values serves every call in the
        /// process.
        /// </summary>
        private static String BasePath { get; set; }
        private static String AccountInfoPath { get; set; }
        private static String CheckCardPath { get; set; }
        private static String SetTransactionPath { get; set; }
        private static String PaymentPath { get; set; }
        private static String ReverseTransactionPath { get; set; }
        private static String CancelPaymentPath { get; set; }
        private static String ConfirmPaymentPath { get; set; }
        private static String ReversePaymentPath { get; set; }
        private static String PaymentMethodListPath { get; set; }
        private static String LocationListPath { get; set; }
        private static String ArticleListPath { get; set; }
        private static String ProducerListPath { get; set; }
        private static String SupplierListPath { get; set; }
        private static String PromotionListPath { get; set; }
        private static String ProductCategoryHierarchyListPath { get; set; }
        private static String FileUploadPath { get; set; }
        private static String RedeemOfferPath { get; set; }
        private static String CancelRedeemOfferPath { get; set; }
        private static String ConfirmRedeemOfferPath { get; set; }
        private static String ReverseRedeemOfferPath { get; set; }
        private static String CouponRedemptionPath { get; set; }
        private static String CancelCouponRedemptionPath { get; set; }
        private static String ConfirmCouponRedemptionPath { get; set; }
        private static String ReverseCouponRedemptionPath { get; set; }
        private static String SetVirtualReceiptBillPath { get; set; }
        private static String SqlConnectionString { get; set; }

        /// <summary>
        /// Exposes the verzijaServisa field read-only; callers cannot assign it through this
        /// property.
        /// </summary>
        public static VerzijeSucelja VerzijaServisa { get { return verzijaServisa; } }

        #region OBSOLETE
        private static String OfferRedemptionPath { get; set; }
        private static String CancelOfferRedemptionPath { get; set; }
        private static String ConfirmOfferRedemptionPath { get; set; }
        private static String ReverseOfferRedemptionPath { get; set; }
        #endregion OBSOLETE


        #endregion APIS

        #region CLASSES
        #region CLASS ZA CUSTOM FORMAT DATUMA
        /// <summary>
        /// Each converter fixes IsoDateTimeConverter's DateTimeFormat, which Newtonsoft.Json uses
        /// both for writing and, through an exact parse, for reading. A member tagged with one must
        /// arrive in exactly that text pattern. "dd.MM.yyyy" carries no time, so any time part is
        /// lost when written.
        /// </summary>
        private class DayMonthYearDateConverter : IsoDateTimeConverter
        {
            public DayMonthYearDateConverter()
            {
                base.DateTimeFormat = "dd.MM.yyyy";
            }
        }
        /// <summary>
        /// HH is a 24-hour clock, so 3 PM is written as 15 rather than 03, with seconds included.
        /// </summary>
        private class DayMonthYearHourDateConverter : IsoDateTimeConverter
        {
            public DayMonthYearHourDateConverter()
            {
                base.DateTimeFormat = "dd.MM.yyyy HH:mm:ss";
            }
        }
        /// <summary>
        /// A time-only pattern; the date part of the DateTime is not written.
        /// </summary>
        private class HourMinuteSecondDateConverter : IsoDateTimeConverter
        {
            public HourMinuteSecondDateConverter()
            {
                base.DateTimeFormat = "HH:mm:ss";
            }
        }

        /// <summary>
        /// Writes hours and minutes only, so seconds are dropped. Used for the bill time window in
        /// OFFER_PARAMS.
        /// </summary>
        private class HourMinuteDateConverter : IsoDateTimeConverter
        {
            public HourMinuteDateConverter()
            {
                base.DateTimeFormat = "HH:mm";
            }
        }
        #endregion CLASS ZA CUSTOM FORMAT DATUMA
        #region CLASS ZA POMOC PRI PRIKUPLJANJU PODATAKA
        
        /// <summary>
        /// Bundles Fk_RacunZaglavlje and the parsed QR data with amount, currency and archive id,
        /// the same three values TRANSACTION_INPUT carries.
        /// </summary>
        public class AdditionalSerializationDataOfflineSetTransaction
        {
            public Int64 Fk_RacunZaglavlje { get; set; }
            public Decimal? amount { get; set; }
            public string archiveDocumentId { get; set; }
            public string currencyCode { get; set; }
            public QRData qr { get; set; }
        }

        /// <summary>
        /// The result of ProcessQRData. Parsed fields and an error text travel together, so the
        /// caller checks isOK rather than catching an exception.
        /// </summary>
        public class QRData
        {
            /// <summary>
            /// Derived, not stored: true whenever errorMessage is null, empty or whitespace. A new
            /// QRData counts as OK until an error is set.
            /// </summary>
            public bool isOK { get { return String.IsNullOrWhiteSpace(this.errorMessage); } }
            public string errorMessage { get; set; }

            public string prefix { get; set; }
            public string Version { get; set; }
            public string UUID { get; set; }
            public string BrojKartice { get; set; }
            /// <summary>
            /// A byte, so the range is 0 to 255. The value 0 also stands for a missing type, or an
            /// unparseable one when validation is off. OTP_INPUT keeps the type as text
            /// (otpTypeId), so copying it there needs a conversion.
            /// </summary>
            public Byte OTPType { get; set; }
            public string OTP { get; set; }
            public string CRC { get; set; }
            
        }
        #endregion CLASS ZA POMOC PRI PRIKUPLJANJU PODATAKA
        #region CLASS ZA HVATANJE STANDARDNIH PODATAKA IZ RESPONSE-A
        /// <summary>
        /// The common base of the response classes. The JSON keys "code" and "message" land in
        /// errorCode and errorMessage.
        /// </summary>
        [Serializable]
        public class BaseClass
        {
            public bool? repeatRequest { get; set; }

            [JsonProperty("code")]
            public String errorCode { get; set; }
            [JsonProperty("message")]
            public String errorMessage { get; set; }
            public String resultCode { get; set; }
            public STATUS status { get; set; }

            /// <summary>
            /// Not part of the JSON, so after deserialization it stays at its default value of 0
            /// until code sets it from the HTTP response. IsOK is false until then.
            /// </summary>
            [JsonIgnore]
            public HttpStatusCode httpStatusCode { get; set; }

            [JsonIgnore]
            public bool IsOK
            {
                get
                {
                    // Both conditions must hold: status 200 and a resultCode exactly equal to
                    // "OK", compared case-sensitively. A 200 with "ok", or an unset status code,
                    // gives false.
                    if (httpStatusCode != HttpStatusCode.OK || resultCode != "OK") return false;
                    return true;
                }
            }
        }
        #endregion CLASS ZA HVATANJE STANDARDNIH PODATAKA IZ RESPONSE-A

        #region CLASS ZA PRIKUPLJANJE PODATAKA IZ RESPONSE-A - ACCOUNT INFO
        [Serializable]
        public class RequestAccountInfo
        {
            public ACCOUNT_INFO_TRANSACTION_BASIC_DATA_INPUT transactionData { get; set; }
        }

        /// <summary>
        /// Request body for the account-info call. expiryDate, when present, is written in
        /// day.month.year form without a time.
        /// </summary>
        [Serializable]
        public class ACCOUNT_INFO_TRANSACTION_BASIC_DATA_INPUT
        {
            public String transactionCode { get; set; }
            public string cardCode { get; set; }
            public Int64 memberId { get; set; }
            public string terminalCode { get; set; }
            public string locationCode { get; set; }
            public string identificationSourceCode { get; set; }
            public OTP_INPUT otp { get; set; }
            [Obsolete("Koristi se samo pre verzije 2.0.0 sucelja")]
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime? expiryDate { get; set; }
        }
        /// <summary>
        /// Both the OTP and its type are held as strings.
        /// </summary>
        [Serializable]
        public class OTP_INPUT
        {
            public String otp { get; set; }
            public String otpTypeId { get; set; }
        }
        

        /// <summary>
        /// Its members are public fields, which Newtonsoft.Json reads and writes like properties.
        /// The constructor pre-creates accountSummary, which in turn creates its own sub-objects. A
        /// response whose JSON lacks accountSummary therefore still has non-null summary objects
        /// holding zeros.
        /// </summary>
        [Serializable]
        public class ResponseAccountInfo : BaseClass
        {
            public ResponseAccountInfo()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public Int64 transactionId;
            public bool digitalReceipt;
            public bool physicalReceipt;
            public Int64 memberId;
            public Int32 memberTypeId;
            public Int64 accountId;
            public ACCOUNT_PERIOD accountPeriod;
            public ACCOUNT_SUMMARY accountSummary;
            public String[] clubs;
            public String message;
            public OFFER[] offers;

            [Obsolete]
            public PACKAGE_ELEMENT_FLOW[] packageElementFlows;

        }

        /// <summary>
        /// Declares its own clubs as CLUB[], hiding the base String[] clubs. Code typed as
        /// ResponseAccountInfoV2 sees the object array, while code typed as the base still sees the
        /// string array. The base constructor runs first, so the assignment here replaces its
        /// summary with another new instance.
        /// </summary>
        [Serializable]
        public class ResponseAccountInfoV2 : ResponseAccountInfo
        {
            public ResponseAccountInfoV2()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public CLUB[] clubs;
        }


        /// <summary>
        /// Likewise hides offers with PACKAGE_ELEMENT_FLOW_CAT[] and adds activatedOffers. The
        /// constructor chain creates accountSummary three times and keeps the last one.
        /// </summary>
        [Serializable]
        public class ResponseAccountInfoV3 : ResponseAccountInfoV2
        {
            public ResponseAccountInfoV3()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public PACKAGE_ELEMENT_FLOW_CAT[] offers;

            public PACKAGE_ELEMENT_FLOW_EXPORT_ACTIVATED_OFFER[] activatedOffers;
        }        
        /// <summary>
        /// Both booleans default to false, so a key missing from the JSON reads as "cannot collect"
        /// or "cannot redeem".
        /// </summary>
        [Serializable]
        public class ResponseCheckCard : BaseClass
        {
            public Boolean canCollect;
            public Boolean canRedeem;
        }
        #endregion CLASS ZA PRIKUPLJANJE PODATAKA IZ RESPONSE-A - ACCOUNT INFO
        #region CLASS ZA PRIKUPLJANJE PODATAKA IZ RESPONSE-A - SET TRANSACTION
        [Serializable]
        public class RequestSetTransaction
        {
            public TRANSACTION_INPUT transaction { get; set; }
        }
        /// <summary>
        /// Unlike the account-info responses, it uses properties. The constructor keeps
        /// accountSummary non-null when the JSON omits it.
        /// </summary>
        [Serializable]
        public class ResponseSetTransaction : BaseClass
        {
            public ResponseSetTransaction()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public Int64 transactionId { get; set; }
            public Int64 memberId { get; set; }
            public Int32 memberTypeId { get; set; }
            public Int64 accountId { get; set; }
            public Boolean digitalReceipt { get; set; }
            public Boolean physicalReceipt { get; set; }
            public ACCOUNT_PERIOD accountPeriod { get; set; }
            public ACCOUNT_SUMMARY accountSummary { get; set; }
            [Obsolete]
            public TRANSACTION_ITEM_INPUT[] transactionItems { get; set; }

            public PACKAGE_ELEMENT_FLOW_CAT[] offers { get; set; }
        }
        #endregion CLASS ZA PRIKUPLJANJE PODATAKA IZ RESPONSE-A - SET TRANSACTION
        #region CLASS ZA PRIKUPLJANJE PODATAKA IZ RESPONSE-A - REVERSE TRANSACTION
        /// <summary>
        /// transactionId is a field while the obsolete members are properties; Newtonsoft.Json
        /// still fills the obsolete ones when their keys are present.
        /// </summary>
        [Serializable]
        public class ResponseReverseTransaction : BaseClass
        {
            public Int64 transactionId;

            [Obsolete]
            public Int64   memberId   { get; set; }
            [Obsolete]
            public Int32   memberTypeId { get; set; }
            [Obsolete]
            public Int64   accountId  { get; set; }
            [Obsolete]
            public Boolean digitalReceipt { get; set; }
            [Obsolete]
            public Boolean physicalReceipt { get; set; }
            [Obsolete]
            public ACCOUNT_PERIOD accountPeriod { get; set; }
        }
        #endregion CLASS ZA PRIKUPLJANJE PODATAKA IZ RESPONSE-A - REVERSE TRANSACTION
        #region CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - PAYMENT
        [Serializable]
        public class RequestPayment
        {
            public PAYMENT_TRANSACTION_INPUT paymentRequest { get; set; }
        }
        /// <summary>
        /// Same constructor pattern as the other responses, so accountSummary is non-null even when
        /// the JSON omits it. The obsolete fields still deserialize, because the attribute has no
        /// effect on Newtonsoft.Json.
        /// </summary>
        [Serializable]
        public class ResponsePayment : BaseClass
        {
            public ResponsePayment()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public Int64 transactionId;
            [Obsolete]
            public Boolean digitalReceipt;
            [Obsolete]
            public Boolean physicalReceipt;
            [Obsolete]
            public Int64   memberId;
            [Obsolete]
            public Int32   memberTypeId;
            [Obsolete]
            public Int64   accountId;
            [Obsolete]
            public ACCOUNT_PERIOD accountPeriod;
            public ACCOUNT_SUMMARY accountSummary;      
        }
        #endregion CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - PAYMENT
        #region CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - CANCEL PAYMENT
        /// <summary>
        /// Same shape as ResponsePayment: a transaction id, obsolete member fields and a
        /// pre-created summary.
        /// </summary>
        [Serializable]
        public class ResponseCancelPayment : BaseClass
        {
            public ResponseCancelPayment()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public Int64 transactionId;

            [Obsolete]
            public Boolean digitalReceipt;
            [Obsolete]
            public Boolean physicalReceipt;
            [Obsolete]
            public Int64 memberId;
            [Obsolete]
            public Int32 memberTypeId;
            [Obsolete]
            public Int64 accountId;
            [Obsolete]
            public ACCOUNT_PERIOD accountPeriod;
            public ACCOUNT_SUMMARY accountSummary;
        }
        #endregion CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - CANCEL PAYMENT
        #region CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - CONFIRM PAYMENT
        /// <summary>
        /// Only the transaction id and the summary, both filled the same way as in the other
        /// payment responses.
        /// </summary>
        [Serializable]
        public class ResponseConfirmPayment : BaseClass
        {
            public ResponseConfirmPayment()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public Int64 transactionId;
            public ACCOUNT_SUMMARY accountSummary;
        }
        #endregion CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - CONFIRM PAYMENT
        #region CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - REVERSE PAYMENT
        [Serializable]
        public class ResponseReversePayment : BaseClass
        {
            public ResponseReversePayment()
            {
                this.accountSummary = new ACCOUNT_SUMMARY();
            }
            public Int64 transactionId;
            public ACCOUNT_SUMMARY accountSummary;
        }
        #endregion CLASS ZA PRIKUPLJANjE PODATAKA IZ RESPONSE-A - REVERSE PAYMENT


        #region SPECIAL CLASSES
        // razni podaci isti za sve tipove tansakcija (Nakon 2.0 nema account info-a)
        [Serializable]
        public class TRANSACTION_INPUT
        {
            /// <summary>
            /// The product lines, the items and the amount travel together in one body. amount is
            /// nullable, so an unset amount stays null rather than 0.
            /// </summary>
            public TRANSACTION_BASIC_DATA_INPUT transactionData { get; set; }
            public TRANSACTION_ITEM_INPUT[] transactionItems { get; set; }
            public TRANSACTION_ITEM_PRODUCT_INPUT[] transactionItemProducts { get; set; }
            public Decimal? amount { get; set; }
            public string currencyCode { get; set; }
            public string billCode { get; set; }
            public string archiveDocumentId { get; set; }
        }
        /// <summary>
        /// Object za sve tipove transakcija sucielja ver. 2.0.0 (do toga setTransaction povezan s accInfo)
        /// </summary>
        [Serializable]
        public class TRANSACTION_BASIC_DATA_INPUT
        {
            public string transactionCode { get; set; }
            public string cardCode { get; set; }
            public Int32 transactionTypeId { get; set; }

            /// <summary>
            /// Written as day.month.year with a 24-hour time to the second. The property is not
            /// nullable, so an unset date is sent as DateTime.MinValue in that pattern.
            /// </summary>
            [JsonConverter(typeof(DayMonthYearHourDateConverter))]
            public DateTime transactionDate { get; set; }
            public Int64 memberId { get; set; }
            [Obsolete]
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime? expiryDate { get; set; }
            public string terminalCode { get; set; }
            public string locationCode { get; set; }
            public string identificationSourceCode { get; set; }
            public OTP_INPUT otp { get; set; }
        }
        /// <summary>
        /// One item row. The nullable ids stay null unless set, which keeps them distinct from an
        /// id of 0. paymentAccountId and paymentAmount are not nullable and default to 0.
        /// </summary>
        [Serializable]
        public class TRANSACTION_ITEM_INPUT
        {
            [Obsolete]
            public String transactionItemCode { get; set; }

            public Decimal amount { get; set; }
            public string currencyCode { get; set; }
            public Decimal unitAmount { get; set; }
            public string unitCode { get; set; }
            [Obsolete]
            public Decimal points { get; set; }
            public String paymentMethodCode { get; set; }
            public String bankCode { get; set; }
            public String productCode { get; set; }
            public String requestCalculationCode { get; set; }
            public String barcode { get; set; }
            /// <summary> 0 - PRODUCT | 1- PAYMENT | 2 - OFFER  </summary> 
            public Int32 transactionItemTypeId { get; set; }
            [Obsolete]
            public Int64? paymentTransactionId { get; set; }
            public Int64? authorizationTransactionId { get; set; }
            [Obsolete]
            public Int64? offerId { get; set; }
            public Int64? packageElementFlowId { get; set; }
            public Int64? couponRedemptionItemId { get; set; }
            public Int32 paymentAccountId { get; set; }
            public Decimal paymentAmount { get; set; }
            public string paymentCurrencyCode { get; set; }
        }
        /// <summary>
        /// A product line with regular and actual price, quantity and tax rate.
        /// </summary>
        [Serializable]
        public class TRANSACTION_ITEM_PRODUCT_INPUT
        {
            public string productCode { get; set; }
            public Decimal regularPrice { get; set; }
            public Decimal quantity { get; set; }
            /// <summary>
            /// The list is not pre-created, so it is null unless filled.
            /// </summary>
            public List<TRANSACTION_ITEM_PRODUCT_PROMOTION_INPUT> promotionCodes { get; set; }

            public Decimal price { get; set; }
            public Decimal taxPercentage { get; set; }
        }

        [Serializable]
        public class TRANSACTION_ITEM_PRODUCT_PROMOTION_INPUT
        {
            public string promotionCode { get; set; } 
            public string promotionTypeCode { get; set; } 
            public Int32 promotionTypeId { get; set; }
            public Decimal discountAmount { get; set; }
        }

        /// <summary>
        /// Status returned in every response through BaseClass.status.
        /// </summary>
        [Serializable]
        public class STATUS
        {
            public int statusId { get; set; }
            public string name { get; set; }
            public string description { get; set; }
        }

        /// <summary>
        /// Both validFrom and validTo have day precision; any time is dropped by the converter.
        /// </summary>
        [Serializable]
        public class ACCOUNT_PERIOD
        {
            public Int32 ordinal { get; set; }
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime validFrom { get; set; }
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime validTo { get; set; }
            public string currencyCode { get; set; }

        }

        /// <summary>
        /// The constructor creates all three sub-objects, so chained reads such as
        /// points.currentPoints do not hit null. The exception is JSON that sends an explicit null
        /// for one of them.
        /// </summary>
        [Serializable]
        public class ACCOUNT_SUMMARY
        {
            public ACCOUNT_SUMMARY()
            {
                this.analytics = new ANALYTICS();
                this.points = new POINTS();
                this.balance = new BALANCE();
            }
            public ANALYTICS analytics { get; set; }
            public POINTS points { get; set; }
            public BALANCE balance { get; set; }
        }

        [Serializable]
        public class CLUB
        {
            public String code { get; set; }
            public String externalId { get; set; }
        }

        /// <summary>
        /// lastTransactionDate has day precision; the other members are decimal totals.
        /// </summary>
        [Serializable]
        public class ANALYTICS
        {
            public Decimal amountSpent { get; set; }
            public Decimal amountRedeemed { get; set; }
            public Decimal loyaltyPriceSavings { get; set; }
            public Decimal offerSavings { get; set; }
            public Decimal otherSavings { get; set; }
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime lastTransactionDate { get; set; }
            public Decimal moneyOfferSavings { get; set; }
            public Decimal percentageOfferSavings { get; set; }
        }
        [Serializable]
        public class POINTS
        {
            public Decimal collectedPoints { get; set; }
            public Decimal redeemedPoints { get; set; }
            public Decimal currentPoints { get; set; }
            public Decimal threshold { get; set; }
        }
        [Serializable]
        public class BALANCE
        {
            public Decimal amount { get; set; }
            public Decimal discountAmount { get; set; }
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime validTo { get; set; }
            public Decimal attainableAmount { get; set; }
            /// <summary>
            /// Not pre-created, unlike the sibling objects in ACCOUNT_SUMMARY, so it is null when
            /// the JSON lacks it.
            /// </summary>
            public ACCOUNT_BALANCE_ITEM[] accountBalanceItems { get; set; }
        }
        [Serializable]
        public class ACCOUNT_BALANCE_ITEM
        {
            public PAYMENT_ACCOUNT paymentAccount { get; set; }
            public Decimal amount { get; set; }
            public String currencyCode { get; set; }
        }
        /// <summary>
        /// redeemValidTo carries date and time to the second.
        /// </summary>
        [Serializable]
        public class PAYMENT_ACCOUNT
        {
            public int paymentAccountId { get; set; }
            public PAYMENT_ACCOUNT_TYPE paymentAccountType { get; set; }
            [JsonConverter(typeof(DayMonthYearHourDateConverter))]
            public DateTime redeemValidTo { get; set; }
            public string code { get; set; }
            public string name { get; set; }
            public string description { get; set; }
            public decimal initialAmount { get; set; }
            /// <summary>
            /// An integer, so fractional percentages cannot be carried.
            /// </summary>
            public int discountPercentage { get; set; }
        }
        [Serializable]
        public class PAYMENT_ACCOUNT_TYPE
        {
            public int paymentAccountTypeId { get; set; }
        }
        [Serializable]
        public class OFFER
        {
            public Int64 offerId { get; set; }
            public Boolean print { get; set; }
            public OFFER_ROW[] rows { get; set; }
        }
        /// <summary>
        /// Mixes public fields (Iznos, minAmount, validFrom, valine) with properties.
        /// Newtonsoft.Json handles both, using the member names as JSON keys unless a contract
        /// resolver renames them.
        /// </summary>
        [Serializable]
        [Obsolete]
        public class PACKAGE_ELEMENT_FLOW
        {
            public decimal Iznos;
            public decimal minAmount; 
            public Int64 packageElementFlowId { get; set; }
            public Boolean print { get; set; }
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime validFrom;
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime valine;
            public string globalOfferCode { get; set; }
            public OFFER_PARAMS[] showParams { get; set; }

            public OFFER_PARAMS[] redeemParams { get; set; }
            public OFFER_ROW[] rows { get; set; }
            public string barcode { get; set; }

            /// <summary>
            /// "params" is a C# keyword, so the property is named Params and mapped back to the
            /// lowercase JSON key.
            /// </summary>
            [JsonProperty("params")]
            public string Params { get; set; }
            /// <summary> 0 - vrati popust% | 1-vraća kupony </summary>
            public OFFER_TYPE offerTypeId { get; set; }
        }

        /// <summary>
        /// printLocation and cut are public fields, serialized alongside the properties.
        /// </summary>
        [Serializable]
        public class PACKAGE_ELEMENT_FLOW_CAT
        {
            public string printLocation;
            public Int64 packageElementFlowId { get; set; }
            public Boolean print { get; set; }
            public OFFER_ROW[] rows { get; set; }

            public string cut;
 
        }

        /// <summary>
        /// validFrom and validTo carry date and time to the second; the amounts are plain decimals.
        /// </summary>
        [Serializable]
        public class PACKAGE_ELEMENT_FLOW_EXPORT_ACTIVATED_OFFER
        {
            public Int64 packageElementFlowId { get; set; }
            public Int64 packageElementId { get; set; }
            public Int64 flowId { get; set; }
            public String promotionCode { get; set; }
            public String barcode { get; set; }
            [JsonConverter(typeof(DayMonthYearHourDateConverter))]
            public DateTime validFrom { get; set; }
            [JsonConverter(typeof(DayMonthYearHourDateConverter))]
            public DateTime validTo { get; set; }
            public decimal amount { get; set; }
            public decimal minAmount { get; set; }
            public decimal maxAmount { get; set; }

        }

        /// <summary>
        /// An offer condition: a bill amount range, a bill time window in hours and minutes,
        /// terminal types and product filters.
        /// </summary>
        [Serializable]
        public class OFFER_PARAMS
        {
            public Boolean notOperator { get; set; }
            public Boolean mpcCard { get; set; }
            public Decimal billAmountFrom { get; set; }
            public Decimal billAmountTo { get; set; }
            [JsonConverter(typeof(HourMinuteDateConverter))]
            public DateTime billTimeFrom { get; set; }
            [JsonConverter(typeof(HourMinuteDateConverter))]
            public DateTime billTimeTo { get; set; }
            /// <summary> "terminalTypeList": ["POS","WEB", "EXT"], </summary>
            public string[] terminalTypeList { get; set; }
            public OFFER_PARAMS_PRODUCT[] products { get; set; }
            public string productOperator { get; set; }
        }
        /// <summary>
        /// A product filter with code lists at category, sub-category and product level, plus
        /// amount, unit-amount and integer quantity bounds.
        /// </summary>
        public class OFFER_PARAMS_PRODUCT
        {
            public string[] productCategoryCodes { get; set; }
            public string[] productSubCategoryCodes { get; set; }
            public string[] productCodes { get; set; }
            public Decimal amountFrom { get; set; }
            public Decimal Iznos { get; set; }
            public Decimal unitAmountFrom { get; set; }
            public Decimal unitAmountTo { get; set; }
            public int quantityFrom { get; set; }
            public int quantityTo { get; set; }
        }
        [Serializable]
        public class OFFER_ROW
        {
            public string text { get; set; }
            /// <summary>
            /// Mapped to the "params" key for the same keyword reason as in PACKAGE_ELEMENT_FLOW.
            /// </summary>
            [JsonProperty("params")]
            public string Params { get; set; }
        }
        /// <summary>
        /// Body of RequestPayment.paymentRequest. amount and discountAmount are non-nullable
        /// decimals, so an unset value is 0 rather than null.
        /// </summary>
        [Serializable]
        public class PAYMENT_TRANSACTION_INPUT
        {
            public PAYMENT_BASIC_DATA_INPUT transactionData { get; set; }
            public string paymentRequestCode { get; set; }
            public decimal amount { get; set; }
            public decimal discountAmount { get; set; }
            /// <summary>
            /// The only PascalCase member here, so its JSON key is "IsReservation" as written
            /// unless a contract resolver changes it.
            /// </summary>
            public bool IsReservation { get; set; }
            public PAYMENT_ITEM_INPUT[] paymentTransactionItems { get; set; }
        }
        [Serializable]
        public partial class PAYMENT_BASIC_DATA_INPUT
        {
            [Obsolete]
            public String transactionCode { get; set; }
            public string cardCode { get; set; }
            public Int32 transactionTypeId { get; set; }

            /// <summary>
            /// Same day.month.year 24-hour pattern as TRANSACTION_BASIC_DATA_INPUT.transactionDate.
            /// </summary>
            [JsonConverter(typeof(DayMonthYearHourDateConverter))]
            public DateTime transactionDate { get; set; }
            public Int64 memberId { get; set; }
            [Obsolete]
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime? expiryDate { get; set; }
            public string terminalCode { get; set; }
            public string locationCode { get; set; }
            public string identificationSourceCode { get; set; }
        }
        #endregion SPECIAL CLASSES
        #endregion CLASSES
    }
}
