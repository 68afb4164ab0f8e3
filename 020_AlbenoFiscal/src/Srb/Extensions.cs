/*
 * Extension helpers used around the fiscal requests and responses. They turn request options and
 * payment types into wire or display strings, hash a serialized request, map status codes to a
 * severity and text, and read values from certificate extensions and subject strings. They also
 * set a RestClient proxy and classify RestSharp transport failures. None of them keeps shared
 * state, so they can be called in any order. The failure helpers read the WebException carried in
 * IRestResponse.ErrorException, and GetWebExceptionStatus produces the nullable status that the
 * other WebExceptionStatus? helpers and the response IsOK checks accept.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;

namespace Albeno.Fiscal.Srb
{
    public static class Extensions
    {
        /// <summary>
        /// Each flag becomes a "1" or "0" string under a fixed key; a default Option gives
        /// omitQRCodeGen="0" and omitTextualRepresentation="0". The request constructors store this
        /// map as the request's options.
        /// </summary>
        public static Dictionary<string, string> GetOptionAsDictionary(this InvoiceFiscalizationRequest.Option option)
        {
            var result = new Dictionary<string, string>();
            result.Add("omitQRCodeGen", option.omitQRCodeGen ? "1" : "0");
            result.Add("omitTextualRepresentation", option.omitTextualRepresentation ? "1" : "0");
            return result;
        }

        /// <summary>
        /// Returns the ASCII text of the first extension whose OID ends in ".7", or null when none
        /// does. RawData is decoded as-is with no ASN.1 parsing, and ASCII decoding turns any byte
        /// above 127 into '?'.
        /// </summary>
        public static string GetPutanjaVSDC(this X509Certificate2 cert)
        {
            string ekstenzija5 = null;
            string ekstenzija7 = null;
            foreach(X509Extension extension in cert.Extensions)
            {
                // The dot is part of the suffix, so an OID such as 1.2.17 does not match; only the
                // ".7" branch ends the loop.
                if (extension.Oid.Value.EndsWith(".5"))
                {
                    ekstenzija5 = System.Text.Encoding.ASCII.GetString(extension.RawData);
                }
                else if (extension.Oid.Value.EndsWith(".7"))
                {
                    ekstenzija7 = System.Text.Encoding.ASCII.GetString(extension.RawData);
                    break;
                }
            }
            
            return ekstenzija7;
        }

        /// <summary>
        /// Returns the ASCII text of the first extension whose OID ends in ".5" and stops there, or
        /// returns null when the certificate has no such extension.
        /// </summary>
        public static string GetPutanjaTaxCore(this X509Certificate2 cert)
        {
            string ekstenzija5 = null;
            string ekstenzija7 = null;
            foreach (X509Extension extension in cert.Extensions)
            {
                if (extension.Oid.Value.EndsWith(".5"))
                {
                    ekstenzija5 = System.Text.Encoding.ASCII.GetString(extension.RawData);
                    break;
                }
                else if (extension.Oid.Value.EndsWith(".7"))
                {
                    ekstenzija7 = System.Text.Encoding.ASCII.GetString(extension.RawData);
                }
            }

            return ekstenzija5;
        }

        /// <summary>
        /// Serializes with DefaultValueHandling.Ignore, so null, zero and false members are left
        /// out, and writes dates in ISO format. The UTF-8 JSON is hashed with MD5, and the 16-byte
        /// digest comes back as a 24-character Base64 string. Changing the request's properties,
        /// their declaration order or these settings changes the result.
        /// </summary>
        public static string GetBase64(this InvoiceFiscalizationRequest req)
        {

            var json = JsonConvert.SerializeObject(req, new JsonSerializerSettings()
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            });

            // CryptoConfig resolves the name "MD5" to an MD5 implementation; the cast is needed
            // because CreateFromName returns object.
            var data = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(Encoding.UTF8.GetBytes(json));

            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Codes are matched as exact strings, and the severity comes from each case rather than
        /// from the leading digit, although the table happens to use 0 for info, 1 for warning and
        /// 2 for error.
        /// </summary>
        public static CodeDescription GetDescription(this string code)
        {
            switch (code)
            {
                case "0000":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Info, Description = "All OK" };
                case "0100":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Info, Description = "Pin OK" };
                case "0210":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Info, Description = "Internet Available" };
                case "0220":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Info, Description = "Internet Unavailable" };
                case "1100":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Warning, Description = "Storage 90% Full" };
                case "1300":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Warning, Description = "Smart Card is not present" };
                case "1400":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Warning, Description = "Audit Required" };
                case "1500":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Warning, Description = "Pin Code Required" };
                case "1999":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Warning, Description = "Undefined Warning" };
                case "2100":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Pin Not OK" };
                case "2110":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Card Locked" };
                case "2210":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "SE Locked" };
                case "2220":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "SE Communication Failed" };
                case "2230":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "SE Protocol Mismatch" };
                case "2310":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Invalid tax labels" };
                case "2400":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Not configured" };
                case "2800":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Field Required" };
                case "2801":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Field Value Too Long" };
                case "2802":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Field Value Too Short" };
                case "2803":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Invalid Field Length" };
                case "2804":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Field Out Of Range" };
                case "2805":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Invalid Field Value" };
                case "2806":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "Invalid Data Format" };
                case "2807":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "List Too Short" };
                case "2808":
                    return new CodeDescription() { CodeType = CodeTypeEnum.Error, Description = "List Too Long" };
                // An unknown code, including null, is reported as Info with Description left null,
                // so severity alone does not separate it from a known info code.
                default:
                    return new CodeDescription() { CodeType = CodeTypeEnum.Info };
            }
        }

        /// <summary>
        /// For en-US the result is the enum member name, e.g. WireTransfer. sr-Cyrl-RS and
        /// sr-Cyrl-BA share the same Cyrillic labels. Any other culture string, including null,
        /// also falls back to the member name.
        /// </summary>
        public static string Translate(this InvoiceFiscalizationRequest.PaymentTypeEnum payment, string currentLanguage)
        {
            if (currentLanguage == "en-US")
            {
                return Enum.GetName(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), payment);
            }
            else if (currentLanguage == "sr-Cyrl-RS")
            {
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
                    // A value outside the declared members gives an empty string here, whereas the
                    // en-US and fallback paths use Enum.GetName, which returns null for such a
                    // value.
                    default:
                        return "";
                }
            }
            else if (currentLanguage == "sr-Cyrl-BA")
            {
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
                }
            }

            return Enum.GetName(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), payment);
        }

        /// <summary>
        /// String concatenation treats a null part as empty, and Trim removes the leftover
        /// separator. So gtin "123" and name "Milk" give "123 Milk", a null gtin gives just the
        /// name, and both null give an empty string.
        /// </summary>
        public static string GetGtinAndName(this InvoiceFiscalizationRequest.Item i)
        {
            return (i.gtin + " " + i.name).Trim();
        }

        /// <summary>
        /// The ServiceController argument is never read. The result only tells whether the current
        /// process's Windows identity is in the built-in Administrators role, which under UAC is
        /// false for a non-elevated process.
        /// </summary>
        public static bool IsAdministrator(this ServiceController sc)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// A null or empty address leaves the client and any proxy it already has unchanged;
        /// otherwise new Uri throws UriFormatException for a malformed address.
        /// </summary>
        public static void SetProxy(this RestClient client, string proxyaddress, string proxyusername, string proxypassword)
        {
            if (!string.IsNullOrEmpty(proxyaddress))
            {
                var proxy = new WebProxy();
                proxy.Address = new Uri(proxyaddress);
                // Local addresses also go through the proxy, and the process's default credentials
                // are not offered to it.
                proxy.BypassProxyOnLocal = false;
                proxy.UseDefaultCredentials = false;
                // Credentials are attached when either part is present, so a user name with an
                // empty password is still sent.
                if (!string.IsNullOrEmpty(proxyusername) ||
                    !string.IsNullOrEmpty(proxypassword))
                {
                    proxy.Credentials = new NetworkCredential(proxyusername, proxypassword);
                }
                client.Proxy = proxy;
            }
        }

        /// <summary>
        /// Splits an X.500 subject on every comma, then joins each piece that does not start a
        /// known attribute back onto the previous attribute, restoring the comma. For CN=Ana, O="A,
        /// B", C=RS the pieces are CN=Ana, O="A, B" and C=RS. That gives CN as Ana, O as "A, B"
        /// (unquoted to A, B) and C as RS.
        /// </summary>
        public static Dictionary<string, string> SplitCertificateSubjectAttributes(this string subject)
        {
            var dictionary = new Dictionary<string, string>();
            List<string> slozeniPodaci = new List<string>();
            var PrethodniElement = "";
            var listaElemenata = subject.Split(',');
            foreach (var l in listaElemenata)
            {
                // Prefixes are tested after TrimStart, so the space after each comma does not
                // matter. Each test includes the '=', so S= does not catch STREET= or SN=.
                if (l.TrimStart().StartsWith("CN=") ||
                    l.TrimStart().StartsWith("SERIALNUMBER=") ||
                    l.TrimStart().StartsWith("G=") ||
                    l.TrimStart().StartsWith("SN=") ||
                    l.TrimStart().StartsWith("OU=") ||
                    l.TrimStart().StartsWith("O=") ||
                    l.TrimStart().StartsWith("STREET=") ||
                    l.TrimStart().StartsWith("L=") ||
                    l.TrimStart().StartsWith("S=") ||
                    l.TrimStart().StartsWith("C="))
                {
                    // The value is the untrimmed text between the first and second '='. A repeated
                    // attribute makes Add throw ArgumentException.
                    var info = l.Split('=');
                    dictionary.Add(info[0].Trim(), info[1]);
                    PrethodniElement = info[0].Trim();
                }
                else
                {
                    // Pieces that come before any recognised attribute are dropped, because there
                    // is no entry to append them to.
                    if (PrethodniElement != "")
                    {
                        dictionary[PrethodniElement] = dictionary[PrethodniElement] + "," + l;
                        if (!slozeniPodaci.Contains(PrethodniElement))
                            slozeniPodaci.Add(PrethodniElement);
                    }
                }

            }
            // Surrounding quotes are removed only from values rebuilt from several pieces; a
            // single-piece value such as CN="Ana" keeps its quotes.
            foreach (var sp in slozeniPodaci)
            {
                var vrednost = dictionary[sp];
                if (vrednost.StartsWith("\"") && vrednost.EndsWith("\""))
                {
                    dictionary[sp] = vrednost.Substring(1, vrednost.Length - 2);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns the ASCII text of the first extension whose OID ends in ".6", or null when there
        /// is none. Like the ".5" and ".7" readers, it decodes RawData without ASN.1 parsing.
        /// </summary>
        public static string GetTaxpayerIdentificationNumber(this X509Certificate2 cert)
        {
            string imeKorisnika = null;
            foreach (X509Extension extension in cert.Extensions)
            {
                if (extension.Oid.Value.EndsWith(".6"))
                {
                    imeKorisnika = System.Text.Encoding.ASCII.GetString(extension.RawData);
                    break;
                }
            }
            return imeKorisnika;
        }

        /// <summary>
        /// True only for a RestSharp Error status whose ErrorException is a WebException with
        /// KeepAliveFailure; a TimedOut or Aborted response never counts.
        /// </summary>
        public static bool IsKeepAliveFailure(this IRestResponse r)
        {
            var webEx = r.ErrorException as System.Net.WebException;
            return r.ResponseStatus == ResponseStatus.Error && 
                webEx != null &&
                webEx.Status == System.Net.WebExceptionStatus.KeepAliveFailure;
        }
        /// <summary>
        /// Returns the WebException status for Error, TimedOut or Aborted responses. It returns
        /// null otherwise, including completed responses and errors that are not WebExceptions, and
        /// the IsOK checks treat null as no transport failure.
        /// </summary>
        public static WebExceptionStatus? GetWebExceptionStatus(this IRestResponse r)
        {
            var webEx = r.ErrorException as System.Net.WebException;
            if ((r.ResponseStatus == ResponseStatus.Error ||
                r.ResponseStatus == ResponseStatus.TimedOut ||
                r.ResponseStatus == ResponseStatus.Aborted) &&
                webEx != null)
            {
                return webEx.Status;
            }
            return null;
        }
        /// <summary>
        /// Takes the nullable form that GetWebExceptionStatus produces; null gives false.
        /// </summary>
        public static bool IsKeepAliveFailure(this WebExceptionStatus? we)
        {
            return we != null && we == WebExceptionStatus.KeepAliveFailure;
        }
        /// <summary>
        /// Returns the member name, such as "ConnectFailure", or null when there is no status.
        /// </summary>
        public static string GetWebExceptionStatusName(this WebExceptionStatus? we)
        {
            if (we != null)
            {
                return Enum.GetName(typeof(WebExceptionStatus), we);
            }
            return null;
        }
        /// <summary>
        /// Looks only at the WebException in ErrorException, not at ResponseStatus; with no
        /// WebException the answer is false.
        /// </summary>
        public static bool IsTransient(this IRestResponse r, bool idempotent)
        {
            var webEx = r.ErrorException as System.Net.WebException;
            if (webEx != null)
            {
                switch (webEx.Status)
                {
                    // These failures happen before the request is sent, so a retry cannot repeat
                    // work already done on the server.
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.ConnectFailure:
                        return true;
                    // These can happen after the server has received the request, so they count as
                    // transient only when the caller passes idempotent=true; for example, Timeout
                    // with idempotent=false gives false.
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.PipelineFailure:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.KeepAliveFailure:
                    case WebExceptionStatus.Timeout:
                        return idempotent;
                    // HTTP errors count as transient only for 408, 429, 502, 503 and 504. A 400 or
                    // 500 gives false, as does a response that is not an HttpWebResponse.
                    case WebExceptionStatus.ProtocolError:
                        var resp = webEx.Response as HttpWebResponse;
                        if (resp == null) return false;
                        var statusCode = (int)resp.StatusCode;
                        return statusCode == 408 || 
                            statusCode == 429 || 
                            statusCode == 502 || 
                            statusCode == 503 || 
                            statusCode == 504;
                    // These listed statuses, Success among them, and any unlisted status all count
                    // as non-transient.
                    case WebExceptionStatus.Success:
                    case WebExceptionStatus.RequestProhibitedByProxy:
                    case WebExceptionStatus.MessageLengthLimitExceeded:
                    case WebExceptionStatus.UnknownError:
                    case WebExceptionStatus.ProxyNameResolutionFailure:
                    case WebExceptionStatus.RequestProhibitedByCachePolicy:
                    case WebExceptionStatus.TrustFailure:
                    case WebExceptionStatus.SecureChannelFailure:
                    default:
                        return false;
                }
            }
            return false;
        }
    }
}
