/*
 * Static extension methods used across the fiscalization components. They read values out of
 * certificate extensions, hash and serialize invoice requests, and pack timestamps, tax IDs and
 * amounts into fixed-width big-endian byte fields. They also turn enums and status codes into
 * display text, check RSA signatures on license and task payloads, configure an HTTP proxy, parse
 * certificate subjects, and convert hex and zlib data. The class holds no fields, so every method
 * depends only on its arguments. The only calls between methods are from IsValidLicence,
 * IsValidESIRLicence and IsValidTask into the matching VerifySignature overload. Encrypt/Decrypt,
 * ToHax/StringToByteArray and GetUnixBytes/GetDateTimeFromUnixBytes are paired encodings that must
 * stay symmetric.
 */
using ICSharpCode.SharpZipLib.Zip.Compression;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SYVEREL.Common
{
    public static class Extensions
    {

        #region InvoiceFiscalizationFlavors
        //QORE
        public static Dictionary<string, string> GetOptionAsDictionary(this InvoiceFiscalizationRequest.Option option)
        {
            // Each flag becomes the string "1" or "0" under a fixed key, so the dictionary always
            // holds exactly these two entries; for example, omitQRCodeGen = true and
            // omitTextualRepresentation = false gives {"1", "0"}.
            Dictionary<string, string> result = new Dictionary<string, string>();

            result.Add("omitQRCodeGen", option.omitQRCodeGen ? "1" : "0");
            result.Add("omitTextualRepresentation", option.omitTextualRepresentation ? "1" : "0");
            return result;
        }
        #endregion



        #region CertHelper

        #region RSCEK
        public static string GetPutanjaVSDC(this X509Certificate2 cert)
        {
            string CrlDistributionPointPath = null;
            string AuthorityInformationAccessPath = null;

            // Extensions are scanned in certificate order, and the result is the ASCII-decoded raw
            // DER bytes of the first extension whose dotted OID ends in ".7". Those bytes include
            // tag and length octets, so the text is not a clean URL. The result is null when no
            // such extension exists.
            foreach (X509Extension extension in cert.Extensions)
            {
                // This is a plain suffix test on the OID string, so "x.y.5" matches but "x.y.15"
                // does not, because its last two characters are "15" rather than ".5".
                if (extension.Oid.Value.EndsWith(".5"))
                {
                    CrlDistributionPointPath = Encoding.ASCII.GetString(extension.RawData);
                }
                else if (extension.Oid.Value.EndsWith(".7"))
                {
                    AuthorityInformationAccessPath = Encoding.ASCII.GetString(extension.RawData);
                    // Stopping here means a later ".7" extension can never replace the first one,
                    // while any ".5" extension seen earlier has no effect on the return value.
                    break;
                }

            }

            return AuthorityInformationAccessPath;
        }

        #endregion


        #region TaxCore
        public static string GetPutanjaTaxCore(this X509Certificate2 cert)
        {
            string CrlDistributionPointPath = null;
            string AuthorityInformationAccessPath = null;

            // Mirror of GetPutanjaVSDC with the roles swapped: the loop stops at the first OID
            // ending in ".5" and returns its ASCII-decoded raw bytes, or null if there is none.
            // Any ".7" extension met before it does not affect the result.
            foreach (X509Extension extension in cert.Extensions)
            {
                if (extension.Oid.Value.EndsWith(".5"))
                {
                    CrlDistributionPointPath = Encoding.ASCII.GetString(extension.RawData);
                    break;
                }
                else if (extension.Oid.Value.EndsWith(".7"))
                {
                    AuthorityInformationAccessPath = Encoding.ASCII.GetString(extension.RawData);

                }
            }

            return CrlDistributionPointPath;
        }

        public static string GetSuperiorCertificatePath(this X509Certificate2 cert)
        {
            string s = null;
            foreach (X509Extension extension in cert.Extensions)
            {

                // The match is by the OID's friendly name rather than its dotted value, so only an
                // extension the platform reports under exactly this name is picked up.
                if (extension.Oid.FriendlyName == "Authority Information Access")
                {
                    s = Encoding.ASCII.GetString(extension.RawData);
                    // The raw DER bytes are decoded as ASCII and everything before the first
                    // "http" is cut off. The bytes after the URL stay in the string, and if no
                    // "http" occurs, the whole decoded text is returned.
                    int idx = s.IndexOf("http");
                    if (idx != -1)
                    {
                        s = s.Substring(idx);
                    }
                    break;
                }
            }
            return s;
        }
        #endregion

        #region QORE

        public static string GetBase64(this InvoiceFiscalizationRequest req)
        {
            // The JSON must be produced with these exact settings, because
            // DefaultValueHandling.Ignore drops members that hold default values and the date
            // format changes the text. Any change in either alters the hash computed below.
            string s = JsonConvert.SerializeObject(req, new JsonSerializerSettings()
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            });
            // The MD5 of the UTF-8 JSON is always 16 bytes, which becomes a 24-character Base64
            // string with "==" padding.
            byte[] hash = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(Encoding.UTF8.GetBytes(s));
            string m = Convert.ToBase64String(hash);
            return m;
        }
        #endregion

        #region BPFR
        public static string GetTaxpayerIdentificationNumber(this X509Certificate2 cert)
        {
            string s = null;
            foreach (X509Extension extension in cert.Extensions)
            {

                // Returns the ASCII-decoded raw bytes of the first extension whose OID ends in
                // ".6", or null if there is none; the DER tag and length octets are not stripped.
                if (extension.Oid.Value.EndsWith(".6"))
                {
                    s = Encoding.ASCII.GetString(extension.RawData);
                    break;
                }

            }
            return s;
        }
        #endregion

        #endregion

        #region SlaveSYVEREL


        public static byte[] GetUnixBytes(this DateTime date)
        {
            // ToUniversalTime treats an Unspecified-kind value as local time, so the caller must
            // supply a Local or Utc value for the instant to be exact.
            DateTime utcDate = date.ToUniversalTime();
            DateTimeOffset utcDateOffset = new DateTimeOffset(utcDate, TimeSpan.Zero);
            // Milliseconds since the Unix epoch; any sub-millisecond part of the DateTime is
            // dropped.
            long millis = utcDateOffset.ToUnixTimeMilliseconds();
            var bytes = BitConverter.GetBytes(millis);
            // BitConverter uses host byte order, so on a little-endian host this reversal yields
            // the 8-byte big-endian form; for example, 1 ms becomes 00 00 00 00 00 00 00 01.
            Array.Reverse(bytes);
            return bytes;
        }

        public static DateTime GetDateTimeFromUnixBytes(this byte[] unixBytes)
        {
            // The caller's array is reversed in place back to host order, so it is left in the
            // reversed order after the call; the array must hold at least 8 bytes.
            Array.Reverse(unixBytes);
            long millis = BitConverter.ToInt64(unixBytes, 0);
            // DateTimeOffset.DateTime has Unspecified kind, and ToLocalTime treats Unspecified as
            // UTC, so the result is the same instant expressed in the machine's local time.
            return DateTimeOffset.FromUnixTimeMilliseconds(millis).DateTime.ToLocalTime();
        }

        public static byte[] GetTINBytes(this string tin)
        {
            // A null TIN gives 20 zero bytes, the same as an empty string.
            if (tin == null)
                return new byte[20];

            byte[] result = new byte[20];
            // The TIN is right-aligned in a 20-byte field with zero bytes on the left; for
            // example, a 9-character TIN occupies indexes 11 to 19. A TIN longer than 20
            // characters makes the start index negative and throws IndexOutOfRangeException.
            int index = 20 - tin.Length;
            foreach (char d in tin)
            {
                // Each char is narrowed to its low 8 bits, so only characters up to 0xFF keep
                // their value.
                result[index] = (byte)d;
                index++;
            }


            return result;
        }

        public static decimal GetAmountRound(this decimal amount)
        {
            // Rounds half up at the fourth decimal using truncated scaled values; for example,
            // 1.23456 gives zcentar 12345 and zchilada 123456, so cifra is 6 and the result is
            // 1.2346.
            long zcentar = (long)(amount * 10000m);
            long zchilada = (long)(amount * 100000m);
            // cifra is the fifth decimal digit, because it is the scaled-by-100000 value minus ten
            // times the scaled-by-10000 value. For 1.23454 it is 4, so the amount stays 1.2345.
            long cifra = zchilada - 10 * zcentar;
            if (cifra < 5)
                return zcentar * 0.0001m;
            else
                return zcentar * 0.0001m + 0.0001m;
        }

        public static byte[] GetAmountRoundedSE(this decimal amount)
        {
            // Math.Round with no mode uses round-half-to-even, so 1.23455 becomes 1.2346 and
            // 1.23445 becomes 1.2344. This can differ from GetAmountRound on exact halves.
            decimal rounded = Math.Round(amount, 4);
            // The amount is carried as a fixed-point integer in ten-thousandths; for example, 12.5
            // becomes 125000.
            long zchilada = (long)(rounded * 10000m);
            var bytes = BitConverter.GetBytes(zchilada);
            // BitConverter gives host order, so on a little-endian host the reversal produces an
            // 8-byte big-endian field.
            Array.Reverse(bytes);
            return bytes;
        }

        public static string GetInvoiceCounterExtension(this InvoiceFiscalizationRequest req, string currentLanguage)
        {

            // The suffix is the first letter of the invoice type name followed by the first letter
            // of the transaction type name; for example, Normal and Sale give "NS". Every language
            // other than sr-Cyrl-RS takes this same path.
            if (currentLanguage == "en-US")
            {
                return Enum.GetName(typeof(InvoiceFiscalizationRequest.InvoiceTypeEnum), req.invoiceType).Substring(0, 1) + Enum.GetName(typeof(InvoiceFiscalizationRequest.TransactionTypeEnum), req.transactionType).Substring(0, 1);
            }
            else if (currentLanguage == "sr-Cyrl-RS")
            {
                // For sr-Cyrl-RS each listed type and transaction pair maps to a fixed two-letter
                // Cyrillic suffix. Any pair not listed returns an empty string.
                string sufix = "";
                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                    sufix = "ПП";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                    sufix = "ПР";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                    sufix = "КП";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                    sufix = "КР";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                    sufix = "РП";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                    sufix = "РР";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                    sufix = "ОП";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                    sufix = "ОР";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                    sufix = "АП";
                else if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance && req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                    sufix = "АР";

                return sufix;
            }
            else
            {
                return Enum.GetName(typeof(InvoiceFiscalizationRequest.InvoiceTypeEnum), req.invoiceType).Substring(0, 1) + Enum.GetName(typeof(InvoiceFiscalizationRequest.TransactionTypeEnum), req.transactionType).Substring(0, 1);
            }



        }

        public static byte[] GetMD5Hash(this byte[] req)
        {

            // Returns the raw 16-byte MD5 digest of the whole array, without any encoding.
            byte[] hash = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(req);

            return hash;
        }

        #region BPFR
        public static string GetHeader(this HttpRequestHeaders headers, string key)
        {
            IEnumerable<string> values = null;
            // Returns null when the header is absent. When the header has several values, only the
            // first one is returned.
            if (!headers.TryGetValues(key, out values))
                return null;
            return values.First();
        }



        public static string Translate(this InvoiceFiscalizationRequest.PaymentTypeEnum payment, string currentLanguage)
        {
            // en-US returns the enum member name unchanged. sr-Cyrl-RS returns a fixed Cyrillic
            // label, or an empty string for any member without a case. Every other language falls
            // through to the enum name at the end.
            if (currentLanguage == "en-US")
                return Enum.GetName(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), payment);

            if (currentLanguage == "sr-Cyrl-RS")

                switch (payment)
                {
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.Card:
                        return "Платна картица";
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.Cash:
                        return "Готовина";
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.Check:
                        return "Чек";
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.MobileMoney:
                        return "Инстант плаћање";
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.Other:
                        return "Друго безготовинско плаћање";
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.Voucher:
                        return "Ваучер";
                    case InvoiceFiscalizationRequest.PaymentTypeEnum.WireTransfer:
                        return "Пренос на рачун";
                    default:
                        return "";
                };



            return Enum.GetName(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), payment);
        }
        #endregion



        #region SECodeExplanation

        public static string SECodeExplanation(this BaseSecureElementResponse resp)
        {
            // sw1 and sw2 are the two ISO 7816 APDU status bytes. Only the exact pairs listed are
            // explained, 0x90 0x00 means success, and any other pair gets the fallback text.
            if (resp.sw1 == 0x63 && resp.sw2 == 0x01)
                return "PIN verification required before executing a command";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x02)
                return "PIN verification failed – wrong PIN code";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x03)
                return "Wrong PIN size";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x04)
                return "Maximum number of tax categories exceeded";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x05)
                return "Maximum amount of tax exceeded (Sign Invoice) or Audit has not been started yet (End Audit)";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x06)
                return "Audit has not started yet";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x07) //disk zakljucan od strane SD
                return "Invoice fiscalization is disabled by system";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x08)
                return "Invoice DateTime must be within Certificate validity NotBefore and NotAfter";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0x10)
                return "The number of allowed PIN entries exceeded";

            else if (resp.sw1 == 0x63 && resp.sw2 == 0xFF) //brojac dostigao maksimum, morala se zamenini kartica
                return "A Secure Element counter has reached its limit. The Secure Element must be replaced.";

            else if (resp.sw1 == 0x67 && resp.sw2 == 0x00)
                return "Data must be 256 bytes long";

            else if (resp.sw1 == 0x6A && resp.sw2 == 0x80)
                return "Proof of Audit command payload provided as APDU Command Data does not match the latest Start Audit one which Secure Element expects. Probably a new Start Audit was initiated after this one was ended.";

            else if (resp.sw1 == 0x6F && resp.sw2 == 0x00)
                return "APDU Command Data cannot be recognized as a valid Proof of Audit";

            else if (resp.sw1 == 0x69 && resp.sw2 == 0x84)
                return "Referenced data reversibly blocked (invalidated) - CRC32 not valid";

            else if (resp.sw1 == 0x6D && resp.sw2 == 0x00)
                return "Instruction code not supported or invalid";

            else if (resp.sw1 == 0x90 && resp.sw2 == 0x00)
                return "OK";

            else
                return "NOT YET IMPLEMENTED";

        }

        #endregion

        #region MonitorApp
        public static string TranslateSDCState(this SYVERELState state, string lang = "sr-Cyrl-RS")
        {
            // Returns a fixed display label for each listed state and an empty string for any
            // other state.
            switch (state)
            {
                case SYVERELState.Active:
                    return "AKTIVAN";
                case SYVERELState.Boot:
                    return "STARTUJE SE";
                case SYVERELState.Inactive:
                    return "NEAKTIVAN";
                case SYVERELState.Locked:
                    return "ZAKLJUČAN";
                case SYVERELState.PowerOff:
                    return "UGAŠEN";
                case SYVERELState.LimitExceeded:
                    return "BLOKIRANA FISKALIZACIJA";
                case SYVERELState.Uninstall:
                    return "DEINSTALIRAN";
                default:
                    return "";
            }

        }

        public static string TranslateBootState(this BootStateEnum state, string lang = "sr-Cyrl-RS")
        {
            // Gives the display text for the boot step that is named; an unlisted step yields an
            // empty string.
            switch (state)
            {
                case BootStateEnum.DatabaseConfiguration:
                    return "Čitanje konfiguracione baze";
                case BootStateEnum.AlreadyPresentCard:
                    return "Provera da li je bezbednosni element već prisutan";
                case BootStateEnum.CardMonitor:
                    return "Praćenje događaja čitača kartica";
                case BootStateEnum.CardReaderDetection:
                    return "Detekcija dostupnih čitača kartica";
                case BootStateEnum.TimerConfiguration:
                    return "Konfigurisanje periodičnih događaja";
                case BootStateEnum.WebServer:
                    return "Pokretanje web servera";
                case BootStateEnum.WmiUsbDetection:
                    return "Omogućavanje detekcije prenosivih uređaja";
                case BootStateEnum.LicenseCheck:
                    return "Provera licence";
                default:
                    return "";

            }
        }

        public static string ResolveBootState(this BootStateEnum state, string lang = "sr-Cyrl-RS")
        {
            // Gives the suggested corrective action for a boot step that failed, with an empty
            // string for unlisted steps. Several steps share the same restart advice.
            switch (state)
            {
                case BootStateEnum.DatabaseConfiguration:
                    return "Reinstalirajte Albeno-PFR";
                case BootStateEnum.AlreadyPresentCard:
                    return "Ugasite i ponovo pokrenite Albeno-PFR";
                case BootStateEnum.CardMonitor:
                    return "Ugasite i ponovo pokrenite Albeno-PFR";
                case BootStateEnum.CardReaderDetection:
                    return "Povežite čitač kartica, pa ugasite i ponovo pokrenite Albeno-PFR";
                case BootStateEnum.TimerConfiguration:
                    return "Ugasite i ponovo pokrenite Albeno-PFR";
                case BootStateEnum.WebServer:
                    return "Ugasite i ponovo pokrenite Albeno-PFR";
                case BootStateEnum.WmiUsbDetection:
                    return "Ugasite i ponovo pokrenite Albeno-PFR";
                case BootStateEnum.LicenseCheck:
                    return "Uradite aktivaciju, pa ugasite i ponovo pokrenite Albeno-PFR";
                default:
                    return "";

            }
        }

        public static string Decrypt(this string cypherText, string xmlkey)
        {

            try
            {

                // This is the inverse of Encrypt. The text is Base64-decoded, decrypted with RSA
                // PKCS#1 v1.5 padding (the false argument) and read back as UTF-16 text.
                // Decryption needs the private key parameters in xmlkey.
                byte[] data = Convert.FromBase64String(cypherText);
                RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
                provider.FromXmlString(xmlkey);
                byte[] arrayDecrypt = provider.Decrypt(data, false);
                string m = Encoding.Unicode.GetString(arrayDecrypt);
                return m;

            }
            catch (Exception)
            {

                // Bad Base64, a bad key XML, a public-only key or data encrypted under a different
                // key all collapse into a null result.
                return null;
            }



        }





        /// <summary>
        /// Each check runs in order, and the first failure returns its code; 0 means every check
        /// passed. For example, a license that is correctly signed, has no hardware ID and a
        /// matching product, but a different serial number returns 52.
        /// </summary>
        public static int IsValidLicence(this LicenseResponse lic, string mrc, string xmlkey, string hardwareID, string productID, string productVersion)
        {

            if (lic != null && lic.License != null && lic.Signature != null)
            {
                if (VerifySignature(lic, xmlkey))
                {
                    // Any positive Status stored in the license is returned as the result, so it
                    // takes priority over the checks below it.
                    if (lic.License.Status > 0)
                        return lic.License.Status;

                    // A blank HardwareID in the license skips the hardware check, so such a
                    // license is accepted on any machine.
                    if (!string.IsNullOrWhiteSpace(lic.License.HardwareID))
                        if (lic.License.HardwareID != hardwareID)
                            return 51;

                    if (lic.License.SerialNumber != mrc)
                        return 52;

                    if (lic.License.ProductID != productID)
                        return 53;
                }
                else
                {
                    // Returned when the signature does not verify. A malformed Base64 signature
                    // throws from VerifySignature rather than returning this code.
                    return 55;
                }
            }
            else
            {
                // Returned when the response, its License or its Signature is null; this test runs
                // before any signature work.
                return 56;
            }

            return 0;

        }

        /// <summary>
        /// Uses the same ordered checks and codes as IsValidLicence, except that the serial number
        /// check, and so code 52, is absent.
        /// </summary>
        public static int IsValidESIRLicence(this LicenseResponse lic, string xmlkey, string hardwareID, string productID)
        {

            if (lic != null && lic.License != null && lic.Signature != null)
            {
                if (VerifySignature(lic, xmlkey))
                {
                    if (lic.License.Status > 0)
                        return lic.License.Status;

                    if (!string.IsNullOrWhiteSpace(lic.License.HardwareID))
                        if (lic.License.HardwareID != hardwareID)
                            return 51;



                    if (lic.License.ProductID != productID)
                        return 53;
                }
                else
                {
                    return 55;
                }
            }
            else
            {
                return 56;
            }

            return 0;

        }

        public static bool VerifySignature(this LicenseResponse lic, string xmlkey)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(xmlkey);
            // Only lic.Key is signed, and not License. It is serialized with the same settings as
            // the signer and encoded as UTF-16, so any change to these settings or to the encoding
            // makes every existing signature fail.
            byte[] keyJson = Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(lic.Key, new JsonSerializerSettings()
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            }));
            byte[] signature = Convert.FromBase64String(lic.Signature);
            // Checks an RSA PKCS#1 v1.5 signature over the SHA-256 digest of the key JSON, and
            // returns false on a mismatch.
            return provider.VerifyData(keyJson, new SHA256CryptoServiceProvider(), signature);
        }




        public static string GetLicenseStatusDescription(this int i)
        {
            // Code 51 has its own message; every other code, including 0 and arbitrary Status
            // values, gets the generic message with the number in parentheses.
            switch (i)
            {

                case 51:
                    return "Konfiguracija masine je promenjena(51)";
                case 52:
                    return "Licenca nije ispravna(52)";
                case 53:
                    return "Licenca nije ispravna(53)";
                case 54:
                    return "Licenca nije ispravna(54)";
                case 55:
                    return "Licenca nije ispravna(55)";
                case 56:
                    return "Licenca nije ispravna(56)";
                default:
                    return "Licenca nije ispravna(" + i.ToString() + ")";

            }
        }



        #endregion

        #region LicenseGenerator


        public static string Encrypt(this string payload, string xmlkey)
        {

            // Encrypts with RSA PKCS#1 v1.5 padding, which is the form Decrypt expects. Only
            // public key parameters are needed. Because UTF-16 uses two bytes per character, a
            // 2048-bit key fits at most 245 bytes, or 122 characters; longer payloads throw, and
            // nothing here catches that.
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(xmlkey);
            byte[] dataToEncrypt = Encoding.Unicode.GetBytes(payload);
            byte[] arrayEncrypt = provider.Encrypt(dataToEncrypt, false);
            string encryptedPayload = Convert.ToBase64String(arrayEncrypt);
            return encryptedPayload;
        }
        #endregion

        #region Cache
        public static bool CheckLicense(this LicenseResponse lic, string uid)
        {
            // When a LargeScaleLicense map is present, expiry comes from the map for a given uid,
            // or from LicenseExpirationDate when uid is blank. A date equal to the current time
            // still counts as valid, because only a date before now fails.
            if (lic != null && lic.License != null && lic.License.LargeScaleLicense != null)
            {


                if (string.IsNullOrWhiteSpace(uid))
                {
                    if (lic.License.LicenseExpirationDate.Value < DateTime.Now)
                        return false;
                    else
                        return true;


                }
                else
                {
                    // An exact uid entry takes priority over the fixed "999999999" entry checked
                    // next. A uid found in neither entry fails.
                    if (lic.License.LargeScaleLicense.ContainsKey(uid))
                    {
                        if (lic.License.LargeScaleLicense[uid] < DateTime.Now)
                            return false;
                        else
                            return true;

                    }
                    else if (lic.License.LargeScaleLicense.ContainsKey("999999999"))
                    {

                        if (lic.License.LargeScaleLicense["999999999"] < DateTime.Now)
                            return false;
                        else
                            return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            else
            {

                // Without a map, a missing response, License or expiration date means the license
                // is treated as expired.
                if (lic == null || lic.License == null || lic.License.LicenseExpirationDate == null || lic.License.LicenseExpirationDate.Value < DateTime.Now)
                    return false;
                else
                    return true;


            }

        }

        #endregion






        #region GSC
        public static string GetGSCDescription(this string gsc)
        {
            // Matching is on the exact four-character code string; unknown codes, including null,
            // return null. The codes "0590", "0600" and "0610" share their text with
            // GetMSCDescription.
            switch (gsc)
            {


                case "0000":
                    return "All OK(Komanda izvrsena bez upozorenja i gresaka)";
                case "0100":
                    return "Pin OK(PIN kod je ispravan)";
                case "0210":
                    return "Internet Available(Internet konekcija je dostupna)";
                case "0220":
                    return "Internet Unavailable(Internet konekcija nije dostupna)";
                case "1100":
                    return "Storage 90% Full(Skladiste je 90% popunjeno)";
                case "1300":
                    return "Smart Card is not present(Kartica nije dostupna)";
                case "1400":
                    return "Audit Required(Iscitavanje je neophodno)";
                case "1500":
                    return "Pin Code Required(PIN kod je neophodno uneti)";
                case "1999":
                    return "Undefined Warning(Nesto nije proslo. Kodovi proizvodjaca pokazuju sta je problem.)";
                case "2100":
                    return "Pin Not OK(uneti PIN kod nije ispravan)";
                case "2110":
                    return "Card Locked(Broj dozvoljenih unosa pogresnog PIN-a je prekoracen. Kartica je blokirana za upotrebu)";
                case "2210":
                    return "SE Locked(BE je nedostupan. Nema fiskalizovanja dokumenata dok se iscitavanje ne zavrsi)";
                case "2220":
                    return "SE Communication Failed(LPFR ne moze da se poveze sa BE)";
                case "2230":
                    return "SE Protocol Mismatch(BE ne podrzava zahtevanu verziju protokola-za ubuduce)";
                case "2310":
                    return "Invalid tax labels(Neispravne oznake poreza poslate od stane ESIR)";
                case "2400":
                    return "Not configured(LPFR nije u potpunosti konfigurisan za fiskalizaciju racuna)";
                case "0590":
                    return "Rok vazenja BE je istekao";
                case "0600":
                    return "Trenutno datum i vreme je pre datuma i vremena poslednjeg fiskalizovanog racuna";
                case "0610":
                    return "Odabrani jezik nije podrzan";
                default:
                    return null;


            }
        }
        #endregion

        #region MSC
        public static string GetMSCDescription(this string msc)
        {
            // Like GetGSCDescription, only exact code strings are matched and anything else
            // returns null.
            switch (msc)
            {


                case "9999":
                    return "License not valid(Licenca neispravna ili ne postoji)";
                case "0500":
                    return "Token za komunikaciju sa PU nje dobijen";
                case "0510":
                    return "VerifyUrl nije konfigurisan";
                case "0520":
                    return "Konfiguracija za TaxCore nije dobijena od PU";
                case "0530":
                    return "Poreske stope nisu dobijene od PU";
                case "0540":
                    return "Sertifikat za komunikaciju sa PU nije dohvacen sa PKI dela BE";
                case "0550":
                    return "Putanja za pristup TaxCore nije dobijena sa BE";
                case "0560":
                    return "Sertifikat sa javnim kljucem nije dobijen sa BE";
                case "0570":
                    return "Javni kljuc za kriptovanje paketa za iscitavanje nije dobijen sa BE";
                case "0580":
                    return "Verzija BE nije dohvacena sa BE";
                case "0590":
                    return "Rok vazenja BE je istekao";
                case "0600":
                    return "Trenutno datum i vreme je pre datuma i vremena poslednjeg fiskalizovanog racuna";
                case "0610":
                    return "Odabrani jezik nije podrzan";
                default:
                    return null;


            }
        }
        #endregion

        #region Helpers

        public static string GetGtinAndName(this InvoiceFiscalizationRequest.Item i)
        {
            // When gtin is empty, Trim removes the leading space so the result is just the name.
            // It also strips any whitespace at the outer ends of gtin or name.
            return (i.gtin + ' ' + i.name).Trim();
        }


        public static bool FillProxy(this HttpClientHandler handler, string proxyPath, string proxyUsername, string proxyPassword)
        {
            // A blank path leaves the handler untouched and returns false. HttpClientHandler
            // settings can only be changed before the handler sends its first request, so this
            // must be called before the client is used.
            if (!string.IsNullOrWhiteSpace(proxyPath))
            {
                WebProxy proxy = new WebProxy();
                // A path that is not an absolute URI makes the Uri constructor throw; the
                // exception is not caught here.
                proxy.Address = new Uri(proxyPath);
                proxy.BypassProxyOnLocal = false;
                proxy.UseDefaultCredentials = false;

                // Credentials are attached when either the username or the password is non-blank,
                // so a user with an empty password is still sent.
                if (!string.IsNullOrWhiteSpace(proxyUsername) || !string.IsNullOrWhiteSpace(proxyPassword))
                {

                    proxy.Credentials = new NetworkCredential(proxyUsername, proxyPassword);
                }

                handler.Proxy = proxy;
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion




        #region TaskMonitor
        public static bool IsValidTask(this MonitorTaskRequest lic, string xmlkey)
        {

            // True only when the request, its Tasks and its Signature are present and the
            // signature over Key verifies; a malformed Base64 signature throws instead.
            if (lic != null && lic.Tasks != null && lic.Signature != null)
            {
                if (VerifySignature(lic, xmlkey))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        public static bool VerifySignature(this MonitorTaskRequest lic, string xmlkey)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(xmlkey);
            // Same scheme as the LicenseResponse overload: the Key is serialized with identical
            // settings, encoded as UTF-16 and checked as a SHA-256 RSA signature. Signer and
            // verifier must agree byte for byte.
            byte[] keyJson = Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(lic.Key, new JsonSerializerSettings()
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            }));
            byte[] signature = Convert.FromBase64String(lic.Signature);
            return provider.VerifyData(keyJson, new SHA256CryptoServiceProvider(), signature);
        }

        #endregion



        #region Certificate Validation

        public static Dictionary<string, string> SplitCertificateSubjectAttributes(this string subject)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            List<string> specials = new List<string>();
            string lastKeyAdded = "";
            // Splitting on every comma also breaks quoted values. Segments that do not start with
            // a known attribute prefix are glued back onto the previous attribute below.
            var attributePairs = subject.Split(',');
            foreach (string attributePair in attributePairs)
            {
                // A segment opens a new attribute only when, after leading whitespace is removed,
                // it begins with one of these exact uppercase prefixes.
                if (attributePair.TrimStart().StartsWith("CN=") ||
                    attributePair.TrimStart().StartsWith("SERIALNUMBER=") ||
                    attributePair.TrimStart().StartsWith("G=") ||
                    attributePair.TrimStart().StartsWith("SN=") ||
                    attributePair.TrimStart().StartsWith("OU=") ||
                    attributePair.TrimStart().StartsWith("O=") ||
                    attributePair.TrimStart().StartsWith("STREET=") ||
                    attributePair.TrimStart().StartsWith("L=") ||
                    attributePair.TrimStart().StartsWith("S=") ||
                    attributePair.TrimStart().StartsWith("C=")
                    )
                {
                    // Only the text between the first and second '=' is kept as the value. The key
                    // is trimmed, but the value keeps its own spacing. A repeated key makes Add
                    // throw ArgumentException.
                    var nameValue = attributePair.Split('=');
                    dic.Add(nameValue[0].Trim(), nameValue[1]);
                    lastKeyAdded = nameValue[0].Trim();
                }
                else
                {
                    // A segment that does not match a prefix and appears before any attribute has
                    // been added is discarded.
                    if (lastKeyAdded != "")
                    {
                        // The comma removed by Split is restored. For example, CN="Shop, Branch
                        // 2", O=X first yields CN = "Shop and then CN = "Shop, Branch 2".
                        dic[lastKeyAdded] = dic[lastKeyAdded] + "," + attributePair;
                        if (!specials.Contains(lastKeyAdded))
                        {
                            specials.Add(lastKeyAdded);
                        }
                    }
                }
            }
            // Quotes are stripped only from values that were rebuilt from several segments. A
            // quoted value that contains no comma keeps its quotes.
            foreach (var sp in specials)
            {
                var val = dic[sp];
                if (val.StartsWith("\"") && val.EndsWith("\""))
                {
                    dic[sp] = val.Substring(1, val.Length - 2);
                }
            }


            return dic;
        }
        #endregion

        public static bool CheckASCIIEncoding(this string candidate)
        {
            try
            {
                // This encoder throws on any character above 0x7F instead of substituting it, so
                // the call succeeds only for pure ASCII input.
                Encoding enc = Encoding.GetEncoding(
                       "us-ascii",
                       new EncoderExceptionFallback(),
                       new DecoderExceptionFallback());

                byte[] bytes = enc.GetBytes(candidate);

                return true;
            }
            catch
            {
                // Both non-ASCII text and a null candidate end up here and return false.
                return false;
            }
        }


        public static bool CheckDateRange(this DateTime date)
        {

            try
            {
                // Both bounds are compared in UTC. The lower bound is one second past midnight, so
                // exactly 1900-01-01 00:00:00 UTC is rejected.
                if (date.ToUniversalTime() < new DateTime(1900, 1, 1, 0, 0, 1, DateTimeKind.Utc) || date.ToUniversalTime() > new DateTime(9999, 12, 31, 23, 59, 59, DateTimeKind.Utc))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }


        }

        public static BaseResponse<bool, bool> VerifyCertAndChain(this X509Certificate2 cert, bool isPki)
        {



            var reply = new BaseResponse<bool, bool>();
            // The status code is OK even when verification or chain building fails; callers must
            // read data1, data2 and errorMessage instead.
            reply.httpStatusCode = HttpStatusCode.OK;
            try
            {

                // data1 is the result of Verify under the platform's default chain policy.
                reply.data1 = cert.Verify();

                using (var chain = new X509Chain())
                {
                    // data2 comes from a separate chain built with these settings: online
                    // revocation checks for every element except the root, evaluated at the
                    // current local time.
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                    chain.ChainPolicy.VerificationTime = DateTime.Now;

                    reply.data2 = chain.Build(cert);

                    // Index 0 is the certificate itself and higher indexes move toward the root.
                    // Every element status message is appended to errorMessage after a "level i"
                    // prefix.
                    for (int i = 0; i < chain.ChainElements.Count; i++)
                    {

                        X509ChainElement element = chain.ChainElements[i];

                        if (element.ChainElementStatus.Length > 0)
                        {
                            if (isPki)
                            {
                                reply.errorMessage += $"Greska na nivou {i}:";
                                foreach (X509ChainStatus status in element.ChainElementStatus)
                                {

                                    reply.errorMessage += $"{status.Status}: {status.StatusInformation}";

                                }
                            }
                            else
                            {
                                reply.errorMessage += $"Greska na nivou {i}:";
                                foreach (X509ChainStatus status in element.ChainElementStatus)
                                {

                                    reply.errorMessage += $"{status.Status}: {status.StatusInformation}";

                                }
                            }
                        }



                    }
                }
            }
            catch (Exception e)
            {
                // Any exception replaces all text gathered so far with its message, and data2 may
                // keep its default false.
                reply.errorMessage = e.Message;

            }

            return reply;

        }



        /// <summary>
        /// Each pair of hex digits becomes one byte; for example, "0A1B" gives {0x0A, 0x1B}. An
        /// odd-length string or a non-hex digit throws.
        /// </summary>
        public static byte[] StringToByteArray(this string hex) => Enumerable.Range(0, hex.Length)
                    .Where(x => x % 2 == 0)
                    .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                    .ToArray();


        /// <summary>
        /// Each character becomes its code point in uppercase hex with at least two digits; for
        /// example, "A1" gives "4131". Characters above 0xFF produce more than two digits, so only
        /// text within that range round-trips through StringToByteArray.
        /// </summary>
        public static string ToHax(this string value)
                => string.Join("", value.Select(c => string.Format("{0:X2}", Convert.ToInt32(c))));



        public static byte[] DecompressZLIB(this byte[] data)
        {
            byte[] output = null;
            try
            {
                using (var output1 = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(output1))
                    {
                        // The default Inflater expects a zlib header, so raw deflate data without
                        // one fails and yields null.
                        var inflater = new Inflater();
                        inflater.SetInput(data);

                        byte[] outputBuffer = new byte[1024];
                        // Output is drained 1024 bytes at a time until the end of the compressed
                        // stream is reached.
                        while (!inflater.IsFinished)
                        {
                            int count = inflater.Inflate(outputBuffer);
                            // No output while more input is needed means the compressed data ended
                            // early, so the method returns null without returning partial output.
                            if (count == 0 && inflater.IsNeedingInput)
                                return null;
                            writer.Write(outputBuffer, 0, count);
                        }
                    }
                    output = output1.ToArray();
                }
            }
            catch
            {

            }
            // Null here means decompression threw, for example on corrupt data. On success this
            // holds the full decompressed bytes.
            return output;
        }

        #endregion







    }
}
