/*
 * Sends one invoice to a fiscal signing service over HTTP and turns the reply into an
 * InvoiceFiscalizationResponsePos. SignInvoiceImpl takes the service path, certificate, proxy,
 * timeout, endpoint and headers from static settings of the partial class such as TipServisa,
 * IsBHESIR, PAC and ApiToken. It copies the caller's request, builds either a V2 body with
 * receipt-image options or a plain body through PreProcessRequestV2 or PreProcessRequest, and
 * posts it. Transport failures become status codes with a Retry flag. A 200 reply is deserialized
 * and then either turned into a grid of receipt pixels or has its text journal rebuilt or edited
 * for the language and paper width.
 */
using Albeno.QR;
using RestSharp;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;
using System.Drawing.Drawing2D;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Serialization;
using System.Linq;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
        /// <summary>
        /// Settings are checked first, and a missing path, certificate or PAC returns a BadRequest
        /// response without any network call. From the send onward, every failure is returned as a
        /// response object. Exceptions thrown while the body is built, before the try block, reach
        /// the caller. The three advance amounts work as a set: only when all are non-null do they
        /// mark a final advance and add advance lines to the journal.
        /// </summary>
        private static InvoiceFiscalizationResponsePos SignInvoiceImpl(InvoiceFiscalizationRequest entryRequest, String requestId, String language,
            Guid ID_RacunaIliSesije,
            decimal? payedInAdvance = null,
            decimal? vatInAdvance = null,
            decimal? tobePayed = null)
        {
            String saveRequestId = requestId;
            if (!String.IsNullOrEmpty (requestId) && requestId.Length > 32)
            {
                // A GUID written with dashes has 36 characters and becomes its 32 hex digits.
                // Shorter ids, and ids of exactly 32 characters, are sent unchanged.
                requestId = requestId.Replace("-", "");
            }
            // Any service type other than SYVEREL uses VSDCPath.
            String Putanja = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;

            // The two checks below cover the two known types and name the service whose path is
            // missing.
            if (String.IsNullOrEmpty(Putanja))
            {
                if (TipServisa == SDCType.SYVEREL)
                {
                    return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
                }
                if (TipServisa == SDCType.VSDC)
                {
                    return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji" };
                }
            }

            if ( TipServisa == SDCType.SYVEREL)
            {
                // For a SYVEREL service with IsBHLPFR set, the languages "sr-Cyrl-BA" and "sr-RS"
                // are refused before anything is sent.
                if (IsBHLPFR)
                {
                    if (language == "sr-Cyrl-BA" || language == "sr-RS")
                    {
                        return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije dozvoljen LPFR za BIH/RS" };
                    }
                }
            }

            var client = new RestClient(Putanja);
            // Timeout is in seconds and RestSharp expects milliseconds, so a value of 30 gives
            // 30000.
            client.Timeout = Timeout * 1000;

            // VSDC calls need the client certificate. The proxy settings and TimeoutVSDC, also in
            // seconds, apply only here and replace the general timeout.
            if ( TipServisa == SDCType.VSDC && certVSDC != null)
            {
                client.ClientCertificates = new X509CertificateCollection();
                client.ClientCertificates.Add(certVSDC);
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);
                client.Timeout = TimeoutVSDC * 1000;
            }
            else if (TipServisa == SDCType.VSDC && certVSDC == null)
            {
                return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji" };
            }


            // IsBHESIR selects its own create-invoice endpoint in place of CreateInvoicePath.
            var request = new RestRequest(CreateInvoicePath, Method.POST);
            if (IsBHESIR)
            {
                request = new RestRequest(BHEsirCreateInvoicePath, Method.POST);
            }

            request.AddHeader("content-type", "application/json");
            // RequestId se stavlja u header

            if ( TipServisa == SDCType.VSDC)
            {
                // VSDC requests must carry a PAC of at least 4 characters in the "PAC" header.
                if (String.IsNullOrEmpty(PAC) || PAC.Length < 4)
                {
                    return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "PAC kod je prazan ili kraci od 4 karaktera!!!" };
                }
                request.AddHeader("PAC", PAC);
            }

            if (!String.IsNullOrEmpty(requestId))
            {
                request.AddHeader("RequestId", requestId);
            }

            // The header carries the caller's language. The mapping of "sr-RS" to "sr-Cyrl-BA"
            // comes after it, so that mapping only affects preprocessing and journal building.
            request.AddHeader("Accept-Language", language);
            if ( language == "sr-RS")
            {
                language = "sr-Cyrl-BA";
            }
            // Modification for this fiscal: clone entryRequest to request
            var requestJson = JsonConvert.SerializeObject(entryRequest, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            // The JSON round trip gives a separate object, so later writes such as
            // epPrimljenoSredstava and preprocessing leave entryRequest untouched. With
            // DefaultValueHandling.Ignore, members holding their default values are left out and
            // come back as defaults.
            var requestCopy = JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>(requestJson, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });

            #region drugi esir
            String body = "";
            if ( IsBHESIR)
            {
                // The V2 body wraps the preprocessed invoice together with advance and
                // receipt-rendering options.
                var preparedRequest = PreProcessRequestV2(requestCopy, "");
                var requestV2 = new InvoiceFiscalizationRequestV2();
                requestV2.invoiceRequest = preparedRequest;
                // Advance
                if (requestV2.invoiceRequest.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance &&
                    requestV2.invoiceRequest.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                {
                    // An advance refund is always sent as a final advance, even without the
                    // advance amounts.
                    requestV2.advanceFinal = true;
                }
                if (payedInAdvance != null && vatInAdvance != null && tobePayed != null)
                {
                    // The last advance invoice number and time come from the copied request. They
                    // are sent together with the paid advance and its tax.
                    requestV2.advanceFinal = true;
                    requestV2.advancePaid = payedInAdvance;
                    requestV2.advanceTax = vatInAdvance;
                    requestV2.advanceLastInvoiceNumber = requestCopy.epLastAdvanceInvoice;
                    requestV2.advanceLastInvoiceDateTime = requestCopy.epLastAdvanceInvoiceDT;
                }
                requestV2.print = false;
                // The service is asked for a receipt image, not a printout. Its format and layout
                // depend on DefaultPrinter.
                requestV2.renderReceiptImage = true;
                if (DefaultPrinter == "Laser")
                {
                    // "Laser" gets a PDF in invoice layout, with no slip width or font sizes.
                    requestV2.receiptImageFormat = InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum.Pdf;
                    requestV2.receiptLayout = InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum.Invoice;
                }
                else if (DefaultPrinter == "LaserJournal")
                {
                    requestV2.receiptImageFormat = InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum.Pdf;
                    requestV2.receiptLayout = InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum.Slip;
                    // Size32 paper gives a 386-wide slip with font sizes 23 and 27. Any other
                    // paper size gives 576 with 25 and 30.
                    requestV2.receiptSlipWidth = PaperSize == PaperSizeEnum.Size32 ? 386 : 576;
                    requestV2.receiptSlipFontSizeNormal = PaperSize == PaperSizeEnum.Size32 ? 23 : 25;
                    requestV2.receiptSlipFontSizeLarge = PaperSize == PaperSizeEnum.Size32 ? 27 : 30;
                }
                else
                {
                    // Any other printer value gets a PNG slip, sized the same way as
                    // "LaserJournal".
                    requestV2.receiptImageFormat = InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum.Png;
                    requestV2.receiptLayout = InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum.Slip;                    
                    requestV2.receiptSlipWidth =  PaperSize == PaperSizeEnum.Size32 ? 386 : 576;
                    requestV2.receiptSlipFontSizeNormal = PaperSize == PaperSizeEnum.Size32 ? 23 : 25;
                    requestV2.receiptSlipFontSizeLarge = PaperSize == PaperSizeEnum.Size32 ? 27 : 30;
                }
                body = JsonConvert.SerializeObject(requestV2, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            }
            else
            {
                // The amount received is the sum of all payment amounts, so payments of 500 and
                // 300 give 800.
                requestCopy.epPrimljenoSredstava = requestCopy.payment.Sum(p => p.amount);
                var preparedRequest = PreProcessRequest(requestCopy, language);
                body = JsonConvert.SerializeObject(preparedRequest, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            }            
            #endregion

            // The prepared JSON is the whole request body.
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            // The bearer token is sent only to SYVEREL and only when one is configured.
            if (TipServisa == SDCType.SYVEREL && !String.IsNullOrEmpty(ApiToken))
            {
                request.AddHeader("Authorization", "Bearer " + ApiToken);
            }

            // The developer serial number and PAC headers are each added only when set, and only
            // for SYVEREL with IsBHESIRDeveloper.
            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                {
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                }
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                {
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
                }
            }

            try
            {
                var res = client.Execute(request);
                var content = res.Content;
                // The reply's "RequestId" header is matched by exact name. It is copied into a
                // successful result later.
                var requestIdInResponse = res.Headers.ToList().Where(y => y.Name == "RequestId").FirstOrDefault();

                #region internet not working
                // No response arrived in time: the result gets RequestTimeout, and Retry comes
                // from IsTransient.
                if (res.ResponseStatus == ResponseStatus.TimedOut)
                {
                    var result = new InvoiceFiscalizationResponsePos()
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = HttpStatusCode.RequestTimeout,
                        ErrorExceptionStatus = res.GetWebExceptionStatus()
                    };
                    result.Retry = res.IsTransient(true);
                    // When a web-exception status other than Success has a name, the message
                    // becomes that name, then "->", then the original message.
                    if (result.ErrorExceptionStatus != null && result.ErrorExceptionStatus != WebExceptionStatus.Success && result.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (result.errorMessage != null)
                        {
                            result.errorMessage = result.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + result.errorMessage;
                        }
                        else
                        {
                            result.errorMessage = result.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                    }
                    return result;
                }

                // A status code of 0 means no HTTP response was received. Together with timeout
                // and name-resolution messages, these errors count as a service outage and not as
                // a reply from the server.
                if (    res.ResponseStatus == ResponseStatus.Error && 
                        (   res.ErrorMessage == "The operation has timed out" ||
                            res.ErrorMessage.StartsWith("The remote name could not be resolved:") ||
                            res.StatusCode == 0))
                {
                    var result = new InvoiceFiscalizationResponsePos();
                    var exception = res.ErrorException;
                    if (exception != null)
                    {
                        result.errorMessage = exception.Message;
                        // Inner exception messages are chained with "->", so an exception with one
                        // inner exception gives "outer->inner".
                        while (exception.InnerException != null)
                        {
                            result.errorMessage += "->" + exception.InnerException.Message;
                            exception = exception.InnerException;
                        }
                    }
                    // Only the exact timeout message maps to RequestTimeout. Name-resolution
                    // failures and status 0 map to ServiceUnavailable.
                    if (res.ErrorMessage == "The operation has timed out")
                        result.httpStatusCode = HttpStatusCode.RequestTimeout;
                    else
                        result.httpStatusCode = HttpStatusCode.ServiceUnavailable;

                    result.ErrorExceptionStatus = res.GetWebExceptionStatus();
                    result.Retry = res.IsTransient(true);
                    if (result.ErrorExceptionStatus != null && result.ErrorExceptionStatus != WebExceptionStatus.Success && result.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (result.errorMessage != null)
                        {
                            result.errorMessage = result.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + result.errorMessage;
                        }
                        else
                        {
                            result.errorMessage = result.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                    }
                    return result;
                }

                // An aborted request is reported as ServiceUnavailable, with the same message
                // chaining and Retry logic as above.
                if (res.ResponseStatus == ResponseStatus.Aborted)
                {
                    var result = new InvoiceFiscalizationResponsePos();
                    var exception = res.ErrorException;
                    if (exception != null)
                    {
                        result.errorMessage = exception.Message;
                        while (exception.InnerException != null)
                        {
                            result.errorMessage += "->" + exception.InnerException.Message;
                            exception = exception.InnerException;
                        }
                    }
                    result.httpStatusCode = HttpStatusCode.ServiceUnavailable;

                    result.ErrorExceptionStatus = res.GetWebExceptionStatus();
                    result.Retry = res.IsTransient(true);
                    if (result.ErrorExceptionStatus != null && result.ErrorExceptionStatus != WebExceptionStatus.Success && result.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (result.errorMessage != null)
                        {
                            result.errorMessage = result.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + result.errorMessage;
                        }
                        else
                        {
                            result.errorMessage = result.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                    }
                    return result;
                }
                #endregion

                if (res.StatusCode == HttpStatusCode.OK)
                {
                    // A 200 reply is the signed invoice. Its RequestId and status code are set on
                    // the deserialized object before IsOK is checked.
                    var result = JsonConvert.DeserializeObject<InvoiceFiscalizationResponsePos>(content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    if (requestIdInResponse != null)
                    {
                        result.RequestId = requestIdInResponse.Value.ToString();
                    }
                    result.httpStatusCode = res.StatusCode;
                    if (result.IsOK)
                    {
                        // An IsBHESIR result returns here in every case, so none of the journal
                        // editing below applies to it.
                        if (IsBHESIR)
                        {
                            if (!String.IsNullOrEmpty(result.invoiceImagePngBase64))
                            {
                                try
                                {
                                    // The base64 PNG is re-saved as BMP and reloaded as a Bitmap
                                    // so its pixels can be read with GetPixel.
                                    byte[] imageBytes = Convert.FromBase64String(result.invoiceImagePngBase64);
                                    using (var pngStream = new MemoryStream(imageBytes))
                                    {
                                        using (var image = Image.FromStream(pngStream))
                                        {
                                            using (var bmpStream = new MemoryStream())
                                            {
                                                image.Save(bmpStream, System.Drawing.Imaging.ImageFormat.Bmp);
                                                using (Bitmap btm = (Bitmap)Image.FromStream(bmpStream))
                                                {
                                                    int cnt = 0;
                                                    // One bit per pixel in row-major order. With a width
                                                    // of 386, the pixel at column 5, row 2 is bit
                                                    // 2*386+5 = 777.
                                                    BitArray arr = new BitArray(btm.Width * btm.Height);
                                                    for (int i = 0; i < btm.Height; i++)
                                                    {
                                                        for (int j = 0; j < (btm.Width); j++)
                                                        {
                                                            var p = btm.GetPixel(j, i);
                                                            // Pure white sets false and pure black sets true.
                                                            // Any other colour keeps the BitArray's initial
                                                            // false, so it counts as white.
                                                            if (p.R == 255 && p.G == 255 && p.B == 255)
                                                            {
                                                                arr[cnt] = false;
                                                            }
                                                            else if (p.R == 0 && p.G == 0 && p.B == 0)
                                                            {
                                                                arr[cnt] = true;
                                                            }
                                                            cnt++;
                                                        }
                                                    }
                                                    result.ImageDots = arr;
                                                    result.ImageHeight = btm.Height;
                                                    result.ImageWidth = btm.Width;
                                                }
                                            }
                                        }
                                    }
                                    // If decoding or reading the image fails, the catch leaves
                                    // ImageDots, ImageHeight and ImageWidth unset, and the result
                                    // is still returned.
                                    imageBytes = null;
                                }
                                catch
                                { }
                            }
                            return result;
                        }

                        try
                        {
                        // The journal is touched only when the "omitTextualRepresentation" option
                        // is "0". A missing option throws and is swallowed by the catch below,
                        // which leaves the server's journal as it is. On Size32 paper the journal
                        // is rebuilt locally at width 32 for any language.
                        if (PaperSize == PaperSizeEnum.Size32 && requestCopy.options["omitTextualRepresentation"] == "0")
                        {
                            result.journal = CreateJournal(32, requestCopy, result, language, payedInAdvance, vatInAdvance, tobePayed);
                        }
                        else if (requestCopy.options["omitTextualRepresentation"] == "0")
                        {
                            // On wider paper, "sr-Cyrl-RS" keeps the server's journal and edits it
                            // line by line. "sr-Cyrl-BA" rebuilds it at width 40. Other languages
                            // keep it unchanged.
                            if (language == "sr-Cyrl-RS")
                            {
                                if (payedInAdvance != null && vatInAdvance != null && tobePayed != null)
                                {
                                    // Dots group the thousands and a comma marks the decimals, so
                                    // n2 formats 1234.5 as "1.234,50".
                                    var ni = new NumberFormatInfo() { NumberGroupSeparator = ".", NumberDecimalSeparator= "," };
                                    // The journal ends with CRLF, so splitting leaves an empty
                                    // last entry. It is dropped so AppendLine does not add an
                                    // extra blank line.
                                    var lines = result.journal.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                                    if (lines != null && lines.Count > 0 && lines[lines.Count - 1] == "")
                                    {
                                        lines.RemoveAt(lines.Count - 1);
                                    }
                                    var sb = new StringBuilder();
                                    var afterTotalLine = false;
                                    foreach (var l in lines)
                                    {
                                        // The advance lines go right after the total line. The
                                        // remaining-amount line is held until the next "===="
                                        // separator, and afterTotalLine marks that span.
                                        if (l.StartsWith("Укупан износ:"))
                                        {
                                            afterTotalLine = true;
                                            sb.AppendLine(l);
                                            // String labels ignore the "-16" format, so each label
                                            // takes its own length. The number is right-aligned in
                                            // the rest of a 40-column line: 16+24, 13+27 and 21+19
                                            // all make 40.
                                            sb.AppendLine(string.Format(ni,"{0:-16}{1,24:n2}", "Плаћено авансом:", payedInAdvance));
                                            sb.AppendLine(string.Format(ni,"{0:-13}{1,27:n2}", "ПДВ на аванс:", vatInAdvance));
                                        }
                                        else if (afterTotalLine && l.StartsWith("===="))
                                        {
                                            afterTotalLine = false;
                                            sb.AppendLine(string.Format(ni,"{0:-21}{1,19:n2}", "Преостало за плаћање:", tobePayed));
                                            sb.AppendLine(l);
                                        }
                                        else
                                        {
                                            sb.AppendLine(l);
                                        }
                                    }
                                    result.journal = sb.ToString();
                                }
                                // For invoice types other than Normal and Advance, the line
                                // starting with that exact padded text is wrapped in the two
                                // escape sequences shown. Every other line is copied unchanged.
                                if (requestCopy.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal && requestCopy.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                {
                                    var lines = result.journal.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                                    if (lines != null && lines.Count > 0 && lines[lines.Count - 1] == "")
                                    {
                                        lines.RemoveAt(lines.Count - 1);
                                    }
                                    var sb = new StringBuilder();
                                    foreach (var line2 in lines)
                                    {
                                        if (line2.StartsWith("        ОВО НИЈЕ ФИСКАЛНИ РАЧУН         "))
                                        {
                                            sb.AppendLine("\u001B!\u0010" + line2 + "\u001B!\0");
                                        }
                                        else
                                        {
                                            sb.AppendLine(line2);
                                        }
                                    }
                                    result.journal = sb.ToString();
                                }
                                if (requestCopy.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                {
                                    // Change owed is the total paid minus the invoice total. Paid
                                    // 1000 against a total of 850 gives 150. A null sum makes diff
                                    // null, and "diff > 0" is then false.
                                    var paidAmount = requestCopy.payment.Sum(p => p.amount);
                                    var totalAmount = result.totalAmount;
                                    var diff = (paidAmount == null ? (decimal?)null : paidAmount - totalAmount);
                                    if (diff > 0)
                                    {
                                        // The "Повраћај:" line is added only when no advance
                                        // amounts were passed. It goes just before the first
                                        // "====" after the total line, again in a 40-column layout
                                        // with 9+31.
                                        if ( payedInAdvance == null || vatInAdvance==null || tobePayed==null)
                                        {
                                            var ni = new NumberFormatInfo() { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };
                                            var lines = result.journal.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                                            if (lines != null && lines.Count > 0 && lines[lines.Count - 1] == "")
                                            {
                                                lines.RemoveAt(lines.Count - 1);
                                            }
                                            var sb = new StringBuilder();
                                            var afterTotalLine = false;
                                            foreach (var l in lines)
                                            {
                                                if (l.StartsWith("Укупан износ:"))
                                                {
                                                    afterTotalLine = true;
                                                    sb.AppendLine(l);
                                                }
                                                else if (afterTotalLine && l.StartsWith("===="))
                                                {
                                                    afterTotalLine = false;
                                                    sb.AppendLine(string.Format(ni,"{0:-9}{1,31:n2}", "Повраћај:", requestCopy.payment.Sum(p => p.amount) - result.totalAmount));
                                                    sb.AppendLine(l);
                                                }
                                                else
                                                {
                                                    sb.AppendLine(l);
                                                }
                                            }
                                            result.journal = sb.ToString();
                                        }
                                    }
                                }
                            }
                            else if (language == "sr-Cyrl-BA")
                            {
                                // "sr-Cyrl-BA" gets a journal rebuilt locally at width 40. That
                                // also includes callers who passed "sr-RS", which was mapped to
                                // this value earlier.
                                result.journal = CreateJournal(40, requestCopy, result, language, payedInAdvance, vatInAdvance, tobePayed);
                            }
                        }
                        }
                        catch
                        { }
                    }
                    return result;
                }

                // For any other status, the body is read as an error response. An empty or null
                // body gives a fresh object, so the status code, exception status and Retry flag
                // are always set.
                var retVal = JsonConvert.DeserializeObject<InvoiceFiscalizationResponsePos>(content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat }) ?? new InvoiceFiscalizationResponsePos();
                retVal.httpStatusCode = res.StatusCode;
                retVal.ErrorExceptionStatus = res.GetWebExceptionStatus();
                retVal.Retry = res.IsTransient(true);
                return retVal;
            }
            catch (Exception ex)
            {
                // Exceptions during the send or the reply handling become a response with
                // HttpStatusCode.Unused and the chained exception messages, so this block does not
                // rethrow.
                var retVal = new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                while (ex.InnerException != null)
                {
                    retVal.errorMessage += "->" + ex.InnerException.Message;
                    ex = ex.InnerException;
                }
                return retVal;
            }
        }

    }
}
