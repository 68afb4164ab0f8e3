/*
 * Journal-based executor, made up of three calls that must run in order. Configuration creates the
 * PDF generator, the VR_API configuration and the register reference. Init registers the recovered
 * payload again as a Copy invoice and feeds the journal text, QR code and slips to the generator.
 * OnGeneratePdf2Base64 renders the result. The receipt body comes from the caller instead of being
 * built here, and no wait form is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ESIR_API;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Newtonsoft.Json;
using VR_API;
using VR_API.CLASS_OBJECT;
using VR_API.PDF;
using AlbenoCommon = Albeno.Pos.SCO.Converter;
using VRConfiguration = Albeno.Pos.LoyaltyWeb.IVReceiptConfiguration;
using VRConfigurationClassObject = VR_API.CLASS_OBJECT.IVReceiptConfiguration;
using VRObjectClient = VR_API.CLASS_OBJECT.VReceiptConfiguration;

namespace Albeno.Pos.LoyaltyWeb
{    
    class VReceiptJournal : IVReceiptExecutor
    {
        /// <summary>
        /// Filled by the print-journal event handler while Fiscalize runs in Init, then passed to
        /// the generator.
        /// </summary>
        private string journalArgs = string.Empty;
        /// <summary>
        /// Created in Configuration; Init and OnGeneratePdf2Base64 need Configuration to have run
        /// first.
        /// </summary>
        private VR_API.PDF.PDF_JOURNAL_RS_v3 PDF_V1;
        private VR_API.CLASS_OBJECT.IVReceiptConfiguration receiptConfiguration;
        private ESIR_API.Hosts.IServer server;
        private ESIR_API.Fiscals.IInvoiceRegister invoiceRegister;

        /// <summary>
        /// Ignores cardNumber; each call replaces the generator, so any state from an earlier Init
        /// is discarded.
        /// </summary>
        public void Configuration(string cardNumber, IVReceiptConfiguration configuration, VReceiptHelper vReceiptHelper)
        {
            PDF_V1 = new VR_API.PDF.PDF_JOURNAL_RS_v3();
            receiptConfiguration = ConfigurationConverter(configuration);
            invoiceRegister = vReceiptHelper.InvoiceRegister;
            journalArgs = string.Empty;
        }

        public void Init(VR_API.CLASS_OBJECT.PDFVReceipt vReceipt,Draft draft, Albeno.Pos.Hosts.Host host)
        {
            // A zero total returns without passing any receipt data to the generator.
            if (draft.Items.Total == 0)
            {
                OnLogger.OnErrorLog("VReceiptGeneratorJournalRs exiting Generate method for Virtual receipt, draft.Items.Total equals zero.");
                return;
            }
            OnLogger.OnErrorLog("VReceiptGeneratorJournalRs calling Generate method for Virtual receipt");
            VReceiptJournalHelper receiptJournal = new VReceiptJournalHelper(draft, host.ConnectionString);
            // When the helper fails or the payload deserializes to null, Init returns without
            // initializing the generator.
            if (receiptJournal.FillParameters())
            {
                Albeno.Fiscal.Srb.InvoiceFiscalizationRequest invoiceFiscalizationRequest =
                    JsonConvert.DeserializeObject<Albeno.Fiscal.Srb.InvoiceFiscalizationRequest>(receiptJournal.Payload, new Newtonsoft.Json.JsonSerializerSettings()
                                                     {
                                                         DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include,
                                                         DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat,
                                                         Formatting = Newtonsoft.Json.Formatting.Indented
                                                     });
                if (invoiceFiscalizationRequest != null)
                {
                    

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

                    

                    // Same sequence as the single-pass generator: reset the shared register, load
                    // items and payments, clear journalArgs, subscribe, fiscalize, unsubscribe.
                    invoiceRegister.ResetInvoice();
                    invoiceRegister.RegisterReceiptItem(invoiceFiscalizationRequest.items);
                    invoiceRegister.RegisterPayment(invoiceFiscalizationRequest.payment);
                    journalArgs = string.Empty;
                    ESIR_API.Configuration.OnPrintJournalEvent += new PinRequiredDelegate(Configuration_OnPrintJournalEvent);
                    ErrorInvoiceResponse response = ESIR_API.Configuration.Fiscalize(parameters, invoiceRegister);
                    if (response.Error != null)
                    {
                        OnLogger.OnErrorLog("GENERATING RECEIPT COPY FOR VRECEIPT >> " + response.Error.Message);
                    }
                    // Removal works because delegates with the same target and method compare
                    // equal; left attached, this handler would also receive the journal text of
                    // later fiscalizations.
                    ESIR_API.Configuration.OnPrintJournalEvent -= new PinRequiredDelegate(Configuration_OnPrintJournalEvent);
                    string qr = response.InvoiceResponse.VerificationQRCode;

                    // Each payment with a slip manager contributes the output of PrintSlip(1); the
                    // list may be empty.
                    IList<StringCollection> slipCollection = new List<StringCollection>(); 
                    foreach (Payment payment in draft.Payments)
                    {
                        if (payment.SlipReceiptPrintManager != null)
                        {
                            slipCollection.Add(payment.SlipReceiptPrintManager.PrintSlip(1));
                        }
                    }

                    // The caller's receipt object goes in as given; the PDF itself is produced
                    // later by OnGeneratePdf2Base64.
                    PDF_V1.PDF_JOURNAL_RS_v3_Init(vReceipt, receiptConfiguration, journalArgs, qr, slipCollection);
                }
            }
            OnLogger.OnErrorLog("VReceiptGeneratorJournalRs calling Generate method for Virtual receipt");
        }

        private void Configuration_OnPrintJournalEvent(PinRequiredEventArgs args)
        {
            journalArgs = args.Buffer;
        }

        public VR_API.CLASS_OBJECT.MemoryStreamError OnGeneratePdf2Base64()
        {
            // Relies on Configuration and a completed Init having set up PDF_V1.
            return PDF_V1.GeneratePdf2Base64();
        }

        /// <summary>
        /// Copies seven settings field by field into the VR_API configuration type.
        /// </summary>
        private VRConfigurationClassObject ConfigurationConverter(IVReceiptConfiguration configuration)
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
