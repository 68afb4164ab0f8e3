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
        /// Signs one invoice with the configured fiscal service and returns the parsed reply.
        /// Configuration and transport problems are returned as error responses rather than thrown.
        /// When the advance amounts are all supplied, they are sent to BH ESIR and written into the
        /// printed journal.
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
                // Over 32 characters, hyphens are stripped. A 36-character GUID string becomes 32
                // hex characters. Shorter ids are sent unchanged.
                requestId = requestId.Replace("-", "");
            }
            String Putanja = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;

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
                if (IsBHLPFR)
                {
                    // A BH local service is refused for sr-Cyrl-BA and sr-RS before any request is
                    // sent.
                    if (language == "sr-Cyrl-BA" || language == "sr-RS")
                    {
                        return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije dozvoljen LPFR za BIH/RS" };
                    }
                }
            }

            var client = new RestClient(Putanja);
            // Timeout is in seconds, so 30 gives 30000 ms.
            client.Timeout = Timeout * 1000;

            // VSDC requires the client certificate. The proxy settings and the VSDC timeout
            // replace the defaults only on this path.
            if ( TipServisa == SDCType.VSDC && certVSDC != null)
            {
                client.ClientCertificates = new X509CertificateCollection();
                client.ClientCertificates.Add(certVSDC);
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);
                client.Timeout = TimeoutVSDC * 1000;
            }
            else if (TipServisa == SDCType.VSDC && certVSDC == null)
            {
                // Without a certificate the VSDC call stops before anything is sent.
                return new InvoiceFiscalizationResponsePos() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji" };
            }


            var request = new RestRequest(CreateInvoicePath, Method.POST);
            if (IsBHESIR)
            {
                // BH ESIR posts to its own invoice path.
                request = new RestRequest(BHEsirCreateInvoicePath, Method.POST);
            }

            request.AddHeader("content-type", "application/json");
            // RequestId se stavlja u header

            if ( TipServisa == SDCType.VSDC)
            {
                // VSDC requires a PAC header of at least 4 characters.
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

            request.AddHeader("Accept-Language", language);
            if ( language == "sr-RS")
            {
                // This runs after the Accept-Language header is added, so the service still
                // receives the caller's value. The body, the journal branches and CreateJournal
                // see sr-Cyrl-BA, which sends sr-RS to the sr-Cyrl-BA journal branch below.
                language = "sr-Cyrl-BA";
            }
            // Modification for this fiscal: clone entryRequest to request
            var tmpString = JsonConvert.SerializeObject(entryRequest, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            // Round-tripping through JSON gives a separate copy. Setting epPrimljenoSredstava and
            // preprocessing then never touch the caller's entryRequest. Members at their default
            // value are dropped on the way out and left at defaults on the way back.
            var request2 = JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>(tmpString, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });

            #region drugi esir
            String body = "";
            if ( IsBHESIR)
            {
                var request22 = PreProcessRequestV2(request2, "");
                var request23 = new InvoiceFiscalizationRequestV2();
                request23.invoiceRequest = request22;
                // Advance
                if (request23.invoiceRequest.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance &&
                    request23.invoiceRequest.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                {
                    // An advance refund is always sent as final, even without advance amounts.
                    request23.advanceFinal = true;
                }
                // Advance settlement fields are sent only when all three amounts are given. The
                // last advance invoice number and time come from the copied request.
                if (payedInAdvance != null && vatInAdvance != null && tobePayed != null)
                {
                    request23.advanceFinal = true;
                    request23.advancePaid = payedInAdvance;
                    request23.advanceTax = vatInAdvance;
                    request23.advanceLastInvoiceNumber = request2.epLastAdvanceInvoice;
                    request23.advanceLastInvoiceDateTime = request2.epLastAdvanceInvoiceDT;
                }
                // The service renders the receipt image rather than printing it.
                request23.print = false;
                request23.renderReceiptImage = true;
                // "Laser" asks for a PDF invoice layout with no slip sizing. "LaserJournal" asks
                // for a PDF slip. Any other value asks for a PNG slip, which the OK branch turns
                // into dots.
                if (DefaultPrinter == "Laser")
                {
                    request23.receiptImageFormat = InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum.Pdf;
                    request23.receiptLayout = InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum.Invoice;
                }
                else if (DefaultPrinter == "LaserJournal")
                {
                    request23.receiptImageFormat = InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum.Pdf;
                    request23.receiptLayout = InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum.Slip;
                    // Size32 paper uses a 386-pixel slip with fonts 23/27. Other sizes use 576
                    // with 25/30.
                    request23.receiptSlipWidth = PaperSize == PaperSizeEnum.Size32 ? 386 : 576;
                    request23.receiptSlipFontSizeNormal = PaperSize == PaperSizeEnum.Size32 ? 23 : 25;
                    request23.receiptSlipFontSizeLarge = PaperSize == PaperSizeEnum.Size32 ? 27 : 30;
                }
                else
                {
                    request23.receiptImageFormat = InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum.Png;
                    request23.receiptLayout = InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum.Slip;                    
                    request23.receiptSlipWidth =  PaperSize == PaperSizeEnum.Size32 ? 386 : 576;
                    request23.receiptSlipFontSizeNormal = PaperSize == PaperSizeEnum.Size32 ? 23 : 25;
                    request23.receiptSlipFontSizeLarge = PaperSize == PaperSizeEnum.Size32 ? 27 : 30;
                }
                body = JsonConvert.SerializeObject(request23, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            }
            else
            {
                // The amount received is the sum of all payment amounts, e.g. 500 + 350.50 =
                // 850.50.
                request2.epPrimljenoSredstava = request2.payment.Sum(p => p.amount);
                var request22 = PreProcessRequest(request2, language);
                body = JsonConvert.SerializeObject(request22, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            }            
            #endregion

            request.AddParameter("application/json", body, ParameterType.RequestBody);

            // The bearer token is sent only to SYVEREL and only when one is configured.
            if (TipServisa == SDCType.SYVEREL && !String.IsNullOrEmpty(ApiToken))
            {
                request.AddHeader("Authorization", "Bearer " + ApiToken);
            }

            // The developer serial and PAC headers are each added only when non-empty.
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
                var requestIdInResponse = res.Headers.ToList().Where(y => y.Name == "RequestId").FirstOrDefault();

                #region internet not working
                // The error text is prefixed with the web exception status name when one exists,
                // e.g. "<name>->Timed out". Retry comes from IsTransient.
                if (res.ResponseStatus == ResponseStatus.TimedOut)
                {
                    var retVal3 = new InvoiceFiscalizationResponsePos()
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = HttpStatusCode.RequestTimeout,
                        ErrorExceptionStatus = res.GetWebExceptionStatus()
                    };
                    retVal3.Retry = res.IsTransient(true);
                    if (retVal3.ErrorExceptionStatus != null && retVal3.ErrorExceptionStatus != WebExceptionStatus.Success && retVal3.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (retVal3.errorMessage != null)
                        {
                            retVal3.errorMessage = retVal3.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + retVal3.errorMessage;
                        }
                        else
                        {
                            retVal3.errorMessage = retVal3.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                    }
                    return retVal3;
                }

                // Transport errors with no usable HTTP status are handled here. A timeout message
                // maps to 408. Name-resolution failure or status 0 maps to 503. The inner
                // exception messages are chained with "->".
                if (    res.ResponseStatus == ResponseStatus.Error && 
                        (   res.ErrorMessage == "The operation has timed out" ||
                            res.ErrorMessage.StartsWith("The remote name could not be resolved:") ||
                            res.StatusCode == 0))
                {
                    var retVal3 = new InvoiceFiscalizationResponsePos();
                    var tmp3 = res.ErrorException;
                    if (tmp3 != null)
                    {
                        retVal3.errorMessage = tmp3.Message;
                        while (tmp3.InnerException != null)
                        {
                            retVal3.errorMessage += "->" + tmp3.InnerException.Message;
                            tmp3 = tmp3.InnerException;
                        }
                    }
                    if (res.ErrorMessage == "The operation has timed out")
                        retVal3.httpStatusCode = HttpStatusCode.RequestTimeout;
                    else
                        retVal3.httpStatusCode = HttpStatusCode.ServiceUnavailable;

                    retVal3.ErrorExceptionStatus = res.GetWebExceptionStatus();
                    retVal3.Retry = res.IsTransient(true);
                    if (retVal3.ErrorExceptionStatus != null && retVal3.ErrorExceptionStatus != WebExceptionStatus.Success && retVal3.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (retVal3.errorMessage != null)
                        {
                            retVal3.errorMessage = retVal3.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + retVal3.errorMessage;
                        }
                        else
                        {
                            retVal3.errorMessage = retVal3.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                    }
                    return retVal3;
                }

                // An aborted request is reported as 503, with the same message chaining and retry
                // flag as above.
                if (res.ResponseStatus == ResponseStatus.Aborted)
                {
                    var retVal3 = new InvoiceFiscalizationResponsePos();
                    var tmp3 = res.ErrorException;
                    if (tmp3 != null)
                    {
                        retVal3.errorMessage = tmp3.Message;
                        while (tmp3.InnerException != null)
                        {
                            retVal3.errorMessage += "->" + tmp3.InnerException.Message;
                            tmp3 = tmp3.InnerException;
                        }
                    }
                    retVal3.httpStatusCode = HttpStatusCode.ServiceUnavailable;

                    retVal3.ErrorExceptionStatus = res.GetWebExceptionStatus();
                    retVal3.Retry = res.IsTransient(true);
                    if (retVal3.ErrorExceptionStatus != null && retVal3.ErrorExceptionStatus != WebExceptionStatus.Success && retVal3.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (retVal3.errorMessage != null)
                        {
                            retVal3.errorMessage = retVal3.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + retVal3.errorMessage;
                        }
                        else
                        {
                            retVal3.errorMessage = retVal3.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                    }
                    return retVal3;
                }
                #endregion

                if (res.StatusCode == HttpStatusCode.OK)
                {
                    // httpStatusCode is overwritten with the real status, whatever the body
                    // contained. The RequestId header from the reply, when present, is copied in.
                    var retVal3 = JsonConvert.DeserializeObject<InvoiceFiscalizationResponsePos>(content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    if (requestIdInResponse != null)
                    {
                        retVal3.RequestId = requestIdInResponse.Value.ToString();
                    }
                    retVal3.httpStatusCode = res.StatusCode;
                    if (retVal3.IsOK)
                    {
                        if (IsBHESIR)
                        {
                            if (!String.IsNullOrEmpty(retVal3.invoiceImagePngBase64))
                            {
                                try
                                {
                                    // The PNG is re-saved as BMP and read back as a Bitmap so that
                                    // GetPixel can be used. Pure white gives false and pure black
                                    // gives true. Any other colour keeps the BitArray default of
                                    // false. Bits are row-major, so index = row * width + column;
                                    // with width 576, pixel (10, 2) lands at 1162.
                                    byte[] imageBytes = Convert.FromBase64String(retVal3.invoiceImagePngBase64);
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
                                                    var tmp2 = btm.Width * btm.Height;
                                                    BitArray arr = new BitArray(tmp2);
                                                    for (int i = 0; i < btm.Height; i++)
                                                    {
                                                        for (int j = 0; j < (btm.Width); j++)
                                                        {
                                                            var p = btm.GetPixel(j, i);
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
                                                    retVal3.ImageDots = arr;
                                                    retVal3.ImageHeight = btm.Height;
                                                    retVal3.ImageWidth = btm.Width;
                                                }
                                            }
                                        }
                                    }
                                    imageBytes = null;
                                }
                                catch
                                { }
                            }
                            // BH ESIR replies return here, before any journal rework, since their
                            // receipt comes as an image.
                            return retVal3;
                        }

                        // With 32-column paper the journal is rebuilt locally at width 32. This
                        // applies only when the request asked for a textual representation ("0").
                        try
                        {
                        if (PaperSize == PaperSizeEnum.Size32 && request2.options["omitTextualRepresentation"] == "0")
                        {
                            retVal3.journal = CreateJournal(32, request2, retVal3, language, payedInAdvance, vatInAdvance, tobePayed);
                        }
                        else if (request2.options["omitTextualRepresentation"] == "0")
                        {
                            if (language == "sr-Cyrl-RS")
                            {
                                if (payedInAdvance != null && vatInAdvance != null && tobePayed != null)
                                {
                                    // Group separator "." and decimal ",", so 1234.5 prints as
                                    // "1.234,50". Each label's length plus the alignment width
                                    // makes 40 characters, e.g. 16 + 24 for the advance line.
                                    var ni = new NumberFormatInfo() { NumberGroupSeparator = ".", NumberDecimalSeparator= "," };
                                    var lines = retVal3.journal.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                                    // The journal ends with CRLF, so Split leaves a trailing empty
                                    // entry. Dropping it stops AppendLine from adding an extra
                                    // blank line.
                                    if (lines != null && lines.Count > 0 && lines[lines.Count - 1] == "")
                                    {
                                        lines.RemoveAt(lines.Count - 1);
                                    }
                                    var sb = new StringBuilder();
                                    var is0 = false;
                                    foreach (var l in lines)
                                    {
                                        // The advance lines go right after the total line. The
                                        // remaining-amount line is held until the next "===="
                                        // separator, and is0 marks that span.
                                        if (l.StartsWith("Укупан износ:"))
                                        {
                                            is0 = true;
                                            sb.AppendLine(l);
                                            sb.AppendLine(string.Format(ni,"{0:-16}{1,24:n2}", "Плаћено авансом:", payedInAdvance));
                                            sb.AppendLine(string.Format(ni,"{0:-13}{1,27:n2}", "ПДВ на аванс:", vatInAdvance));
                                        }
                                        else if (is0 && l.StartsWith("===="))
                                        {
                                            is0 = false;
                                            sb.AppendLine(string.Format(ni,"{0:-21}{1,19:n2}", "Преостало за плаћање:", tobePayed));
                                            sb.AppendLine(l);
                                        }
                                        else
                                        {
                                            sb.AppendLine(l);
                                        }
                                    }
                                    retVal3.journal = sb.ToString();
                                }
                                if (request2.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal && request2.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                {
                                    var lines = retVal3.journal.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                                    if (lines != null && lines.Count > 0 && lines[lines.Count - 1] == "")
                                    {
                                        lines.RemoveAt(lines.Count - 1);
                                    }
                                    var sb = new StringBuilder();
                                    foreach (var line2 in lines)
                                    {
                                        // The match includes the exact padding of the 40-column
                                        // line, so a change in spacing stops the wrapping. The
                                        // matched line is wrapped in printer escape sequences, and
                                        // the second one is appended after the text.
                                        if (line2.StartsWith("        ОВО НИЈЕ ФИСКАЛНИ РАЧУН         "))
                                        {
                                            sb.AppendLine("\u001B!\u0010" + line2 + "\u001B!\0");
                                        }
                                        else
                                        {
                                            sb.AppendLine(line2);
                                        }
                                    }
                                    retVal3.journal = sb.ToString();
                                }
                                // Change is added only when payments exceed totalAmount and the
                                // three advance amounts are not all supplied. Payments of 1000
                                // against a total of 850.50 print "150,50". A null sum makes diff
                                // null and the comparison false.
                                if (request2.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                {
                                    var sum12 = request2.payment.Sum(p => p.amount);
                                    var sum2 = retVal3.totalAmount;
                                    var diff = (sum12 == null ? (decimal?)null : sum12 - sum2);
                                    if (diff > 0)
                                    {
                                        if ( payedInAdvance == null || vatInAdvance==null || tobePayed==null)
                                        {
                                            var ni = new NumberFormatInfo() { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };
                                            var lines = retVal3.journal.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                                            if (lines != null && lines.Count > 0 && lines[lines.Count - 1] == "")
                                            {
                                                lines.RemoveAt(lines.Count - 1);
                                            }
                                            var sb = new StringBuilder();
                                            var is0 = false;
                                            foreach (var l in lines)
                                            {
                                                if (l.StartsWith("Укупан износ:"))
                                                {
                                                    is0 = true;
                                                    sb.AppendLine(l);
                                                }
                                                else if (is0 && l.StartsWith("===="))
                                                {
                                                    is0 = false;
                                                    // The "Повраћај:" line goes just before the first
                                                    // "====" that follows the total line.
                                                    sb.AppendLine(string.Format(ni,"{0:-9}{1,31:n2}", "Повраћај:", request2.payment.Sum(p => p.amount) - retVal3.totalAmount));
                                                    sb.AppendLine(l);
                                                }
                                                else
                                                {
                                                    sb.AppendLine(l);
                                                }
                                            }
                                            retVal3.journal = sb.ToString();
                                        }
                                    }
                                }
                            }
                            else if (language == "sr-Cyrl-BA")
                            {
                                // For sr-Cyrl-BA, including sr-RS mapped above, the journal is
                                // rebuilt locally at width 40.
                                retVal3.journal = CreateJournal(40, request2, retVal3, language, payedInAdvance, vatInAdvance, tobePayed);
                            }
                        }
                        }
                        catch
                        { }
                    }
                    return retVal3;
                }

                // For non-OK replies the body is read as the error response. The status and retry
                // flag come from the transport.
                var retVal = JsonConvert.DeserializeObject<InvoiceFiscalizationResponsePos>(content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat }) ?? new InvoiceFiscalizationResponsePos();
                retVal.httpStatusCode = res.StatusCode;
                retVal.ErrorExceptionStatus = res.GetWebExceptionStatus();
                retVal.Retry = res.IsTransient(true);
                return retVal;
            }
            catch (Exception ex)
            {
                // Unused (306) marks failures thrown while building, sending or handling the
                // request. The inner exception messages are chained with "->".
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
