/*
 * Generates the PDF copy in one synchronous pass while a wait form is shown. VReceiptJournalHelper
 * supplies the fiscal payload and reference values. The payload is deserialized and registered
 * again through the shared invoice register as a Copy invoice. During fiscalization the journal
 * text arrives through the print-journal event and is stored in journalArgs. That text then goes
 * to the PDF_JOURNAL_RS_v3 generator with the QR code and card slips. A false helper result, a
 * null request or a missing invoice response ends the run without a PDF, and the wait form is
 * closed on each of those returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ESIR_API;
using Albeno.Pos.SCO;
using VR_API;
using VR_API.CLASS_OBJECT;
using AlbenoCommon = Albeno.Pos.SCO.Converter;
using VRConfiguration = Albeno.Pos.LoyaltyWeb.IVReceiptConfiguration;
using VRConfigurationClassObject = VR_API.CLASS_OBJECT.IVReceiptConfiguration;
using VRObjectClient = VR_API.CLASS_OBJECT.VReceiptConfiguration;

namespace Albeno.Pos.LoyaltyWeb
{  
    /// <summary>
    /// Builds a PDF copy of a completed fiscal sale by registering its recovered fiscal data as
    /// a copy invoice, capturing the journal text and verification QR code, and attaching
    /// card-payment slips.
    /// </summary>
    class VReceiptGeneratorJournalRs : IVReceiptGenerator
    {
        /// <summary>
        /// Supplies the URLs, token and storage settings that ConfigurationConverter copies into
        /// the VR_API configuration object.
        /// </summary>
        private IVReceiptConfiguration configuration;
        /// <summary>
        /// Register taken from VReceiptHelper; Generate resets it before loading items and
        /// payments, so contents from an earlier receipt don't reach this copy.
        /// </summary>
        private readonly ESIR_API.Fiscals.IInvoiceRegister invoiceRegister;
        /// <summary>
        /// Holds the journal text captured by Configuration_OnPrintJournalEvent during Fiscalize;
        /// if the event is not raised it stays empty, and the empty text goes to the PDF.
        /// </summary>
        private string journalArgs = string.Empty;
        /// <summary>
        /// Copied unchanged into the PDF additional info of every receipt this instance generates.
        /// </summary>
        private readonly string loyaltyCardNumber = string.Empty;
        
        internal VReceiptGeneratorJournalRs(string cardNumber, IVReceiptConfiguration configuration, VReceiptHelper vReceiptHelper)
        {            
            this.configuration = configuration;
            invoiceRegister = vReceiptHelper.InvoiceRegister;
            try
            {
                loyaltyCardNumber = cardNumber;
            }
            catch
            {
                loyaltyCardNumber = string.Empty;
            }
            journalArgs = string.Empty;
        }

        /// <summary>
        /// Returns at once for a zero total, before the wait form is shown or the register is
        /// touched. Otherwise the order matters: helper values, register reset and fill, event
        /// subscription, Fiscalize, unsubscription, and only then the PDF, because journalArgs must
        /// already hold the text raised during Fiscalize.
        /// </summary>
        public void Generate(Draft draft, Albeno.Pos.Hosts.Host host)
        {
            if (draft.Items.Total == 0)
            {
                OnLogger.OnErrorLog("VReceiptGeneratorJournalRs exiting Generate method for Virtual receipt, draft.Items.Total equals zero.");
                return;
            }
            OnLogger.OnErrorLog("VReceiptGeneratorJournalRs calling Generate method for Virtual receipt");
            // The form is hidden and closed at the end of the method or on the missing-response
            // return; any return added in between must close it too.
            UI.Forms.Wait waitForm = UI.Forms.Wait.Show("GENERISANJE PDF KOPIJE RAČUNA U TOKU...");
            VR_API.CLASS_OBJECT.PDFVReceiptAdditionalInfo PDFVReceiptAdditionalInfo = new VR_API.CLASS_OBJECT.PDFVReceiptAdditionalInfo();
            PDFVReceiptAdditionalInfo.LoyaltyCardNumber = loyaltyCardNumber;
            PDFVReceiptAdditionalInfo.SectorId = host.User.Point.Sector.Id.ToString();
            PDFVReceiptAdditionalInfo.SectorName = host.User.Point.Sector.Name;
            PDFVReceiptAdditionalInfo.ReceiptTotal = draft.Items.Total;
            // Points are fixed at "0" on this path; the sector values come from the current user's
            // point.
            PDFVReceiptAdditionalInfo.LoyaltyPoint = "0";
            PDFVReceiptAdditionalInfo.GUIDReceipt = draft.GuidHeaderReceipt;

            VReceiptJournalHelper receiptJournal = new VReceiptJournalHelper(draft, host.ConnectionString);
            // False only when the database fallback throws; the form is then closed below and no
            // PDF is produced.
            if (receiptJournal.FillParameters())
            {
                // A payload that is the JSON literal null yields a null request, which skips
                // generation.
                Albeno.Fiscal.Srb.InvoiceFiscalizationRequest invoiceFiscalizationRequest =
                           Newtonsoft.Json.JsonConvert.DeserializeObject<Albeno.Fiscal.Srb.InvoiceFiscalizationRequest>(
                           receiptJournal.Payload, new Newtonsoft.Json.JsonSerializerSettings()
                           {
                               DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include,
                               DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat,
                               Formatting = Newtonsoft.Json.Formatting.Indented
                           });
                if (invoiceFiscalizationRequest != null)
                {                   
                    // Invoice number, referenced journal number and its date come from the helper
                    // rather than the payload, and a fresh GUID is used so the copy is a distinct
                    // request.
                    IInvoiceFiscalizationRequestParameters parameters = new InvoiceFiscalizationRequestAll(
                        invoiceFiscalizationRequest.buyerCostCenterId,
                        invoiceFiscalizationRequest.buyerId,
                        invoiceFiscalizationRequest.dateAndTimeOfIssue,
                        receiptJournal.InvoiceNo,
                        Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy,
                        invoiceFiscalizationRequest.transactionType,
                        receiptJournal.JikrDokumentReference,
                        receiptJournal.DateTimeReference,
                        Guid.NewGuid(),
                        invoiceFiscalizationRequest.cashier);

                    // Reset first so items and payments already on the shared register are not
                    // fiscalized again with this copy.
                    invoiceRegister.ResetInvoice();
                    invoiceRegister.RegisterReceiptItem(invoiceFiscalizationRequest.items);
                    invoiceRegister.RegisterPayment(invoiceFiscalizationRequest.payment);
                    // Cleared before subscribing so text from an earlier run cannot reach this PDF
                    // if no journal event is raised now.
                    journalArgs = string.Empty;
                    // Subscribed just before Fiscalize because the journal text is delivered
                    // through this event while fiscalization runs.
                    ESIR_API.Configuration.OnPrintJournalEvent += new PinRequiredDelegate(Configuration_OnPrintJournalEvent);
                    ErrorInvoiceResponse response = ESIR_API.Configuration.Fiscalize(parameters, invoiceRegister);
                    // An error is logged; processing continues and reads InvoiceResponse
                    // below when one was returned.
                    if (response.Error != null)
                    {
                        OnLogger.OnErrorLog("GENETARING RECEIPT COPY FOR VRECEIPT >> " + response.Error.Message);
                    }
                    // A new delegate with the same target and method equals the one added, so this
                    // removes the subscription; otherwise this instance would stay attached and
                    // its handler would run on later fiscalizations.
                    ESIR_API.Configuration.OnPrintJournalEvent -= new PinRequiredDelegate(Configuration_OnPrintJournalEvent);
                    // Without a response there is no QR code, so the run stops here after closing
                    // the form, even when Error was null.
                    if (response.InvoiceResponse == null)
                    {
                        waitForm.Hide();
                        waitForm.Close();
                        return;
                    }
                    string qr = response.InvoiceResponse.VerificationQRCode;
                
                    GenerateReceiptStringCollection ReceiptStringCollection = new GenerateReceiptStringCollection();
                    // Builds the receipt body from the draft; the additional info prepared above
                    // is attached to it next.
                    PDFVReceipt PDFVReceipt = ReceiptStringCollection.SetStringCollection(draft, host);

                    PDFVReceipt.AdditionalInfo = PDFVReceiptAdditionalInfo;
                   
                    VRConfigurationClassObject VReceiptConfiguration = ConfigurationConverter();

                    VR_API.PDF.PDF_JOURNAL_RS_v3 PDF_V2 = new VR_API.PDF.PDF_JOURNAL_RS_v3();
                    IList<StringCollection> slipCollection = new List<StringCollection>();
                    // Each payment with a slip manager adds the collection returned by
                    // PrintSlip(1); with no such payments the list stays empty.
                    foreach (Payment payment in draft.Payments)
                    {
                        if (payment.SlipReceiptPrintManager != null)
                        {
                            slipCollection.Add(payment.SlipReceiptPrintManager.PrintSlip(1));
                        }
                    }

                    PDF_V2.PDF_JOURNAL_RS_v3_Init(PDFVReceipt, VReceiptConfiguration, journalArgs, qr, slipCollection);
                    
                    // The result carries Ok_Web and a message; a message is logged at error level
                    // in both cases, and the receipt GUID appears only in the failure text.
                    VR_API.CLASS_OBJECT.VReceiptError Ok = PDF_V2.GenerateTestPdf();
                    if (Logger.Log.IsErrorEnabled && Ok != null && !string.IsNullOrEmpty(Ok.Message))
                    {
                        Logger.Log.ErrorFormat(
                            Ok.Ok_Web ? "VReceipt generator message is {0}." : "VReceipt generator failed! Error message is {0}. GUID_RECEIPT: {1}",
                            Ok.Message, draft.GuidHeaderReceipt);
                    }
                }
            }
            waitForm.Hide();
            waitForm.Close();
            OnLogger.OnErrorLog("VReceiptGeneratorJournalRs calling Generate method for Virtual receipt");
        }

        private void Configuration_OnPrintJournalEvent(PinRequiredEventArgs args)
        {
            journalArgs = args.Buffer;
        }

        /// <summary>
        /// Copies seven settings field by field into a new VR_API object, because the PDF library
        /// takes its own configuration type rather than the local one.
        /// </summary>
        private VRConfigurationClassObject ConfigurationConverter()
        {
            VRConfigurationClassObject vrConfiguration = new VRObjectClient();
            vrConfiguration.PrimaryURL = configuration.PrimaryURL;
            vrConfiguration.SecondaryURL = configuration.SecondaryURL;
            vrConfiguration.TimeOutMillisec = configuration.TimeOutMillisec;
            vrConfiguration.Token = configuration.Token;
            vrConfiguration.StorageType = configuration.StorageType;
            vrConfiguration.ConnectionString = configuration.ConnectionString;
            vrConfiguration.PathHDD = configuration.PathHDD;
            return vrConfiguration;
        }
    }
}
