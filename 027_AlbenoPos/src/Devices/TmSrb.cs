/*
 * Drives receipt fiscalization and receipt printing for the POS through a fiscal service API and a
 * thermal printer. Start must run first: it builds the receipt headers, the formatting culture and
 * the tax-rate table from the host's company data. After that, a sale goes OpenFiscalReceipt, then
 * RegisterReceiptItem and RegisterPayment (or RegisterCashPaymentTotal), then CloseFiscalReceipt;
 * items and payments pile up in the shared invoice register until CloseFiscalReceipt sends them.
 * Deposits, X, Z and periodic reports, non-fiscal text, barcodes and the drawer pulse go straight
 * to the printer as formatted bytes or text lines. Outcomes reach the UI through OnMessageReceived
 * as well as through the returned Errors. Many interface members just return fixed values or null.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Logger = Registrator.Logger;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Devices.Serials;
using Albeno.Pos.SCO;
using ESIR_API;
using Albeno.Fiscal.Srb;
using ESIR_API.Fiscals;
using System.Linq;
using System.Text;
using System.Globalization;
using Albeno.Pos.Devices.ThermalPrinter;
using System.Collections.Specialized;
using Albeno.Pos.UI.Forms;
using InvoiceFiscalizationRequestBase = Albeno.Fiscal.Srb.InvoiceFiscalizationRequest;
using IServer = ESIR_API.Hosts.IServer;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Implements IFiscal on top of FiscalBase; a null Errors return means success throughout.
    /// </summary>
    internal class TmSrb : FiscalBase, IFiscal
    {
        private bool useDiscount;
        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
        /// <summary>
        /// Collects the items and payments of the receipt being built; OpenFiscalReceipt resets it
        /// and CloseFiscalReceipt fiscalizes its contents.
        /// </summary>
        private readonly IInvoiceRegister invoiceRegister;
        private readonly IServer server;
        private readonly Hosts.Host host;
        private readonly IEncodingConverter converter;
        /// <summary>
        /// Null means normal invoices; when set, FiscalizationResponse rebuilds every request with
        /// this invoice type.
        /// </summary>
        private InvoiceFiscalizationRequestBase.InvoiceTypeEnum? training;
        private readonly Displays.Ocd.Client.IDisplay display;
        /// <summary>
        /// Keyed by tariff code and empty until Start runs; the item registration methods read each
        /// item's tax label from it.
        /// </summary>
        private IDictionary<int, ThermalPrinter.TaxRate> taxRates;
        private readonly byte[] regularMode;
        private readonly byte[] titleMode;
        private readonly IReceiptFormatter receiptFormatter;
        private Headers headers;
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
        private IByteSequences byteSequences = new Tm88ByteSequences();
        private IStringLineTrim lineTrim;
        /// <summary>
        /// Buyer data for the current receipt, replaced by OpenFiscalReceipt and read when the
        /// request is built in FiscalizationResponse.
        /// </summary>
        private ReceiptFiscalParameter invoiceFiscalizationTemp = new ReceiptFiscalParameter();
        private SdcTypeController sdcTypeController;
        private bool barCodeGateAlignCenter;
        /// <summary>
        /// Exposed through AdditionalInfoNonFiscalTextList; nothing else in this class reads it.
        /// </summary>
        private IList<string> additionalInfoNonFiscalTextList = new List<string>();

        #region OnMessageReceived
        public event OnMessageReceivedHandler OnMessageReceived;
        /// <summary>
        /// Copies nothing and waits for subscribers, so a handler can change the passed object's
        /// fields and the caller sees the change; CloseFiscalReceipt depends on this.
        /// </summary>
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            if (OnMessageReceived != null)
                OnMessageReceived(this, messageReceivedDisplay);
        }
        #endregion

        /// <summary>
        /// Takes the host, display, formatter and mode flags from the initializator; headers and
        /// tax rates are not built here but in Start.
        /// </summary>
        internal TmSrb(IFiscalInitializator fiscalInitializator, IServer server)
        {
            host = fiscalInitializator.Host;
            this.server = server;

            // Clean journal only in the SCO mode
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
                server.ClearJournal(30);
            // The register writes through the same server instance that was passed in, paired with
            // a no-op register control.
            invoiceRegister = new ESIR_API.Fiscals.InvoiceRegister(this.server, new ESIR_API.Fiscals.InvoiceRegisterControlNull());

            converter = new AsciiConverter();

            // Leaving training null outside training mode keeps the invoice type that the request
            // parameters already carry.
            if (fiscalInitializator.TrainingMode)
                training = InvoiceFiscalizationRequestBase.InvoiceTypeEnum.Training;

            display = fiscalInitializator.Display;
            receiptFormatter = fiscalInitializator.ReceiptFormatter;
            // Both modes come from the same one-byte sequence, so report titles and body text
            // receive the same mode byte.
            regularMode = GetPrintMode(0);
            titleMode = GetPrintMode(0);
            lineTrim = new StringLineTrim(fiscalInitializator.ReceiptFormatter.PaperWidth);
            sdcTypeController = new SdcTypeController();
            barCodeGateAlignCenter = fiscalInitializator.BarCodeGateAlignCenter;
        }
        /// <summary>
        /// Builds a one-byte sequence holding the mode value cast to a byte.
        /// </summary>
        private byte[] GetPrintMode(int mode)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();

            builder.Append((byte)mode);
            return builder.ToArray();
        }

        /// <summary>
        /// Replaces the whole table, so calling Start again drops rates that are no longer
        /// supplied.
        /// </summary>
        private void InitializeTaxRates(IEnumerable<ThermalPrinter.TaxRate> rates)
        {
            taxRates = new Dictionary<int, ThermalPrinter.TaxRate>();

            foreach (ThermalPrinter.TaxRate taxRate in rates)
            {
                // Converts the name on the passed object itself, so the host's rate objects also
                // end up with converted names.
                taxRate.Name = Convert(taxRate.Name);
                // Dictionary.Add throws on a repeated code, so two rates sharing a code make Start
                // fail.
                taxRates.Add(taxRate.Code, taxRate);
            }
        }

        public string ReceiptNoLabeler() { return string.Empty; }
        public Errors Cancel() { return null; }

        public Errors PrintZReportLogged(Albeno.Pos.UI.Forms.ReportZResultFiscal result) { return PrintZReport(); }
        public Errors RemainingZReport(Albeno.Pos.UI.Forms.ReportZResultFiscal result) { return null; }
        public Errors Detects(Detects detects) { return null; }

        /// <summary>
        /// Reads the current cash balance, echoes it into the deposit object, and prints a deposit
        /// slip only for a non-zero amount; zero prints nothing and succeeds.
        /// </summary>
        public Errors Deposit(Deposit deposit, decimal amount)
        {
            CheckStatusCash status = new CheckStatusCash();
            host.GetCashInRegister(status);

            // All three deposit fields receive the balance before the deposit is applied.
            deposit.In = deposit.Out = deposit.Status = status.StanjeKase;

            decimal cash = status.StanjeKase;
            const string title = "DEPOZIT ULAZ";
            const string titleOut = "DEPOZIT IZLAZ";
            const string titleReceip = "STANJE";

            // The new balance on the slip is cash plus amount in both directions, e.g. cash 1000
            // and amount -200 print an outgoing slip for 200 with a balance of 800.
            if (amount != 0)
            {
                Albeno.Pos.Devices.ThermalPrinter.Deposit dd = new Albeno.Pos.Devices.ThermalPrinter.Deposit(amount, cash + amount, title, titleReceip, DateTime.Now);
                // A negative amount switches to the outgoing title and prints the absolute value,
                // so the slip never shows a negative sum.
                if (amount < 0) dd = new Albeno.Pos.Devices.ThermalPrinter.Deposit(-amount, cash + amount, titleOut, titleReceip, DateTime.Now);
                IByteArrayBuilder builder = new ByteArrayBuilder();

                builder.Append(receiptFormatter.FormatHeadersHeader(headers));
                builder.Append(receiptFormatter.FormatDeposit(dd, host.User.Name));
                builder.Append(byteSequences.PaperCut);

                ESIR_API.Errors errors = ESIR_API.Configuration.Print(builder.ToArray());
                if (errors != null)
                {
                    OnFiscalizationMessageReceived(new MessageReceivedDisplay
                    {
                        Message = errors.Message,
                        DisplayType = MessageReceivedDisplayType.Info
                    });
                    return new Errors(errors.Message);
                }

            }

            return null;
        }

        /// <summary>
        /// Shows up to 40 converted characters on a two-line customer display, 20 per line; a
        /// missing display counts as success.
        /// </summary>
        public Errors Display(string buffer)
        {
            if (display == null)
                return null;

            buffer = Convert(buffer);

            if (buffer.Length > 40)
                buffer = buffer.Substring(0, 40);

            try
            {
                display.Clear();
                // Input shorter than 20 characters is shown on the first line and leaves the
                // second line empty.
                display.ShowLine(1, buffer.Substring(0, Math.Min(20, buffer.Length)));
                display.ShowLine(2, buffer.Substring(Math.Min(20, buffer.Length)));

                return null;
            }
            catch
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay { Message = "DISPLAY NIJE DOSTUPAN", DisplayType = MessageReceivedDisplayType.Info });
                return new Errors("DISPLAY NIJE DOSTUPAN");
            }
        }

        public Errors CutPaper()
        {
            ESIR_API.Configuration.Print(byteSequences.PaperCut);
            return null;
        }

        public Errors CloseNonFiscalReceipt() { return null; }

        /// <summary>
        /// Sends the buffer as a single text line; a printer error is both raised as an Info
        /// message and returned.
        /// </summary>
        public Errors PrintNonFiscalText(string buffer)
        {
            IList<string> ls = new List<string>();
            ls.Add(buffer);
            ESIR_API.Errors errors = ESIR_API.Configuration.PrintText(ls);
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }
            return null;
        }

        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens) { return null; }

        /// <summary>
        /// Copies the collection line by line into a list because PrintText takes an IList of
        /// strings; a null buffer is logged and treated as success.
        /// </summary>
        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            if (buffer == null)
            {
                Albeno.Pos.SCO.OnLogger.OnDebugLog("PrintNonFiscalReceipt returns NULL. StringCollection buffer parameter has NULL value");
                return null;
            }

            IList<string> nonFiscalLines = new List<string>();
            foreach (string s in buffer)
            {
                nonFiscalLines.Add(s);
            }

            ESIR_API.Errors errors = ESIR_API.Configuration.PrintText(nonFiscalLines);
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends the drawer-open byte sequence to the printer; the drawer command goes out as a
        /// print job.
        /// </summary>
        public Errors Drawer()
        {

            ESIR_API.Errors errors = ESIR_API.Configuration.Print(byteSequences.OpenDrawer);
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }

            return null;
        }

        public Errors Duplicate() { return null; }
        public Errors Finish(ArrayList finish) { return null; }

        private void InitializeHeaders(Hosts.CompanyData company)
        {
            headers = new Headers();
            headers.Line0 = Convert(company.Name);
            headers.Line1 = Convert(company.Address);
            headers.Line2 = Convert(company.City);
            headers.Line3 = Convert(company.TaxID);
            headers.Line4 = Convert(company.DepartmentName);
            headers.Line5 = Convert(company.DepartmentAddress);
            headers.Line6 = Convert(company.DepartmentCity);
            // The business-unit code is wrapped in square brackets before conversion, like the
            // operator and terminal codes in Header.
            headers.Line7 = Convert("[" + company.PUBusinessUnitCode + "]");
            lineTrim.HeadersTrim(headers);
        }

        /// <summary>
        /// Only header number 6 is handled, the same value LinePtr reports; any other number is
        /// ignored and still returns success. Start must have run, because headers is null before
        /// it.
        /// </summary>
        public Errors Header(uint header, string buffer)
        {
            switch (header)
            {
                case 6:
                    if (string.IsNullOrEmpty(headers.Line9))
                        headers.Line9 = Convert("Kasir: " + host.User.Name);

                    if (string.IsNullOrEmpty(headers.Line10))
                        headers.Line10 = Convert("Op.Code:[" + host.User.PuOperatorCode + "]");

                    if (string.IsNullOrEmpty(headers.Line11))
                        headers.Line11 = Convert("Kasa: " + host.PosNumber);

                    if (string.IsNullOrEmpty(headers.Line12))
                        headers.Line12 = Convert("ENU:[" + host.User.Point.PUTcrCode + "]");

                    headers.Line8 = Convert(buffer);

                    break;
            }

            return null;
        }


        /// <summary>
        /// Registers one payment covering the whole receipt, using the payment method mapped from
        /// the cash payment id of the user's sector.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            // Refuses an empty receipt before the payment method lookup, so no payment is ever
            // registered without items.
            if ((invoiceRegister.Items == null) || (invoiceRegister.Items.Count == 0))
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = Albeno.Pos.UI.Strings.List[903],
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(Albeno.Pos.UI.Strings.List[903]);
            }

            // The lookup can fail when the cash id has no matching method; the service message is
            // then shown together with a UI string.
            ErrorPaymentTypeEnumConvert result = ESIR_API.Configuration.GetPuPaymentMethod(host.User.Point.Sector.Cashs.Id);
            if (result.Error != null)
            {
                string message = result.Error.Message + Environment.NewLine + Albeno.Pos.UI.Strings.List[49];
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(message);
            }
            InvoiceFiscalizationRequestBase.PaymentTypeEnum paymentType = result.PaymentType;

            // Items missing a unit price or quantity add 0 to the total.
            decimal totalAmount = invoiceRegister.Items.Sum(x => x.unitPrice.GetValueOrDefault() * x.quantity.GetValueOrDefault());
            // Rounds to cents with midpoints away from zero, e.g. 3 × 0.335 = 1.005 becomes 1.01,
            // where banker's rounding would give 1.00.
            totalAmount = Math.Round(totalAmount, 2, MidpointRounding.AwayFromZero); // ECR-8050

            ESIR_API.Errors errors = invoiceRegister.RegisterPayment(paymentType, totalAmount);
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }

            return null;
        }

        public Errors DeleteReceiptItem(bool last) { return null; }

        private string Convert(string input) { return converter.Convert(input); }

        /// <summary>
        /// Builds or adjusts the request parameters on the passed statistics object, fiscalizes the
        /// register contents and stores any response there; it returns only the error part.
        /// </summary>
        private ESIR_API.Errors FiscalizationResponse(ReceiptsStatistics opens)
        {
            // The wait window stays open for the whole service call and closes only on the normal
            // return path below.
            Albeno.Pos.UI.Forms.Wait ws = Albeno.Pos.UI.Forms.Wait.Show("FISKALIZACIJA U TOKU...");
            // Default parameters are a normal sale labelled "[POS-receiptNumber]", where the
            // receipt number is the user's point counter minus one, e.g. POS 3 and counter 58 give
            // "[3-57]".
            if (opens.InvoiceRequestParameters == null)
            {
                opens.InvoiceRequestParameters = new InvoiceFiscalizationRequestAll
                    (null, null, null,
                    string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - 1),
                    InvoiceFiscalizationRequestBase.InvoiceTypeEnum.Normal,
                    InvoiceFiscalizationRequestBase.TransactionTypeEnum.Sale,
                    null, null, opens.PK_GUID_RECEIPT,
                    host.User.Name, null, null, null);
            }

            // Wraps the existing parameters again, keeping the request id and tax reduction and
            // replacing only the invoice type with the training type.
            if (training != null) opens.InvoiceRequestParameters = new InvoiceFiscalizationRequestAll
                (opens.InvoiceRequestParameters, training, opens.InvoiceRequestParameters.RequestId, opens.InvoiceRequestParameters.ReduceTax);

            // Buyer data is applied only when a buyer id or cost-center id is present, and the tax
            // reduction then comes from the receipt parameters rather than the earlier request.
            if (!string.IsNullOrEmpty(invoiceFiscalizationTemp.BuyerIdWrapped) || !string.IsNullOrEmpty(invoiceFiscalizationTemp.BuyerCostCenterIdWrapped))
                opens.InvoiceRequestParameters = new InvoiceFiscalizationRequestAll
                    (opens.InvoiceRequestParameters, invoiceFiscalizationTemp.BuyerCostCenterIdWrapped, invoiceFiscalizationTemp.BuyerIdWrapped, opens.InvoiceRequestParameters.RequestId, invoiceFiscalizationTemp.ReduceTax);

            // The register is passed whole, so every item and payment registered since
            // OpenFiscalReceipt goes into one request.
            ESIR_API.ErrorInvoiceResponse eir = ESIR_API.Configuration.Fiscalize(opens.InvoiceRequestParameters, invoiceRegister);
            ESIR_API.Errors esirError = eir.Error;

            // An earlier response on the statistics object is kept when this call returns none.
            if (eir.InvoiceResponse != null)
                opens.InvoiceResponse = eir.InvoiceResponse;

            ws.Close();
            return esirError;
        }

        /// <summary>
        /// Fiscalizes, possibly several times after a service-type change, then splits the outcome
        /// into three paths: a failure that drops the draft, a receipt reported as fiscalized
        /// despite a print or database problem, and success. The last two both update the customer
        /// display and end with the Info "fiscalized" message.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            // Uses the same "[POS-receipt-1]" label as the default request, so the messages name
            // the receipt that was sent.
            string receiptNo = string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - 1);
            bool repeat;
            ESIR_API.Errors esirError = null;
            // A retry happens only when sdcTypeController.ChangeSdcType accepts the offline flag
            // of the error and the Dialog display type survives the message handlers.
            do
            {
                repeat = false;
                esirError = FiscalizationResponse(opens);
                // Errors without a service-type change leave the loop at once and go to the
                // handling below.
                if (esirError != null && sdcTypeController.ChangeSdcType(esirError.LpfrOffLine))
                {
                    Registrator.Logger.Log.Info(string.Format("CloseFiscalReceipt >> sdcTypeController.ChangeSdcType=true, esirError.Message:{0}", esirError.Message));
                    MessageReceivedDisplay messageReceivedDisplay = new MessageReceivedDisplay
                    {
                        Message = esirError.Message,
                        DisplayType = MessageReceivedDisplayType.Dialog,
                        FlagState = esirError.LpfrOffLine ? FlagStateType.False : FlagStateType.True
                    };
                    OnFiscalizationMessageReceived(messageReceivedDisplay);
                    // Subscribers get the same object, so a handler that replaces DisplayType with
                    // anything other than Dialog declines the retry and the loop ends with the
                    // current error.
                    switch (messageReceivedDisplay.DisplayType)
                    {
                        case MessageReceivedDisplayType.Dialog:
                            repeat = true;
                            AlbenoFiscalHelperSrb.TipServisa = FiscalHelperSrbStatus.ChangeSDCTypeFlag;
                            Setup.SetValueCustom(PosConfigurationSetupFlags.C_GET_SDCType, AlbenoFiscalHelperSrb.TipServisa.ToString(), 1);
                            Registrator.Logger.Log.Info(string.Format("results == MessageReceivedDisplayType.Dialog, switchSDC = true, TipServisa={0}", AlbenoFiscalHelperSrb.TipServisa));
                            break;
                    }
                }
            } while (repeat);

            // Reaching here with an error means the retries are over; the error type chooses
            // between dropping the draft and reporting a fiscalized receipt.
            if (esirError != null)
            {
                // Invoice-request, not-ready-yet and database-write errors are not treated as a
                // failed fiscalization and skip the draft drop; every other type takes this
                // branch.
                if (esirError.ErrorType != ESIR_API.ErrorType.InvoiceRequest &&
                    esirError.ErrorType != ESIR_API.ErrorType.InvoiceRequest_CIS_NOT_READY_YET &&
                    esirError.ErrorType != ESIR_API.ErrorType.WriteDb)
                {
                    bool drop = false;
                    if (Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.ErrorFormat("/ESIR_API.Errors/ Service error response message >> {0}", esirError.Message);
                    }
                    // Reading RequestId may throw, e.g. when the parameters were never set, so any
                    // exception becomes Guid.Empty and the draft drop is skipped.
                    Guid requestIDTemp;
                    try
                    {
                        requestIDTemp = opens.InvoiceRequestParameters.RequestId;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("Error on opens.InvoiceRequestParameters.RequestId (Drop receipt parameter invalid).", ex);
                        requestIDTemp = Guid.Empty;
                    }
                    // Repeats the property read instead of using requestIDTemp; DraftDrop's result
                    // decides whether the error asks for printing.
                    if (requestIDTemp != Guid.Empty)
                        drop = host.DraftDrop(opens.InvoiceRequestParameters.RequestId);

                    PrintReceiptFiscOnLineType messageType = PrintReceiptFiscOnLineType.PrintInfo;

                    // A dropped draft turns the error into NoPrint, otherwise PrintInfo; the
                    // caller reads this through Ptr on the stored error.
                    if (drop) messageType = PrintReceiptFiscOnLineType.NoPrint;
                    if (Logger.Log.IsWarnEnabled)
                    {
                        Logger.Log.WarnFormat("Dropping receipt as result of fiscalization error: drop = {0}", drop);
                    }
                    // The error is stored on the statistics object and also returned, so the
                    // caller gets the same instance either way.
                    opens.ERROR = new Errors(esirError.Message);
                    opens.ERROR.Ptr = (int)messageType;

                    OnFiscalizationMessageReceived(new MessageReceivedDisplay
                    {
                        Message = esirError.Message,
                        DisplayType = esirError.LpfrOffLine ? MessageReceivedDisplayType.Error : MessageReceivedDisplayType.Info,
                        FlagState = esirError.LpfrOffLine ? FlagStateType.False : FlagStateType.True
                    });

                    return opens.ERROR;
                }

                // These messages name the receipt as fiscalized, since only the printing or
                // database step failed; the database case gets its own text.
                string errorMessageFiscal = "Greška prilikom štampe računa, proverite status štampača i štampajte kopiju"; // Error while printing bill receipt
                if (esirError.ErrorType == ESIR_API.ErrorType.WriteDb)
                {
                    errorMessageFiscal = "Greška prilikom upisa podataka u bazu, obavestite administratora, nastavite sa radom";// Error while writing data to the database
                }
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = "Račun " + receiptNo + " fiskalizovan. " + errorMessageFiscal,
                    DisplayType = MessageReceivedDisplayType.Error,
                    FlagState = esirError.LpfrOffLine ? FlagStateType.False : FlagStateType.True
                });
            }

            //Iznos računa na customer displayu
            try
            {
                // Any failure while building or showing the totals is swallowed, so the customer
                // display cannot change the result.
                IFormatter formatter = new Albeno.Pos.Devices.ThermalPrinter.Formatter(10, 20);
                // Missing item totals and payment amounts count as 0.
                decimal amountTotal = invoiceRegister.Items.Sum(x => x.totalAmount ?? 0);
                decimal paymentTotal = invoiceRegister.Payments.Sum(x => x.amount ?? 0);
                StringBuilder sb = new StringBuilder();
                sb.Append(formatter.AlignLeftLeftColumn(Albeno.Pos.UI.Strings.List[509]));
                sb.Append(formatter.AlignRightRightColumn(string.Format(receiptFormatter.Culture, "{0:#,##0.00}", amountTotal)));
                sb.Append(formatter.AlignLeftLeftColumn(Albeno.Pos.UI.Strings.List[510]));
                // The second figure is payments minus total, e.g. paid 1000.00 on a total of
                // 850.00 shows 150.00, formatted with the receipt culture.
                sb.Append(formatter.AlignRightRightColumn(string.Format(receiptFormatter.Culture, "{0:#,##0.00}", paymentTotal - amountTotal)));

                this.Display(sb.ToString());
            }
            catch
            {
            }

            // Also sent after the fiscalized-with-error message, so the last message in that case
            // is Info with a True flag.
            OnFiscalizationMessageReceived(new MessageReceivedDisplay
            {
                Message = "Račun " + receiptNo + " fiskalizovan.",
                DisplayType = MessageReceivedDisplayType.Info,
                FlagState = FlagStateType.True
            });

            return null;
        }

        /// <summary>
        /// Clears the register and takes the receipt's buyer parameters; the user and ptr arguments
        /// are not read.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            // Reset on every call so buyer data from the previous receipt never reaches the next
            // request.
            invoiceFiscalizationTemp = new ReceiptFiscalParameter();

            if (statistics != null && statistics.ReceiptFiscalParameter != null)
            {
                invoiceFiscalizationTemp = statistics.ReceiptFiscalParameter;
                Errors errors = invoiceFiscalizationTemp.ValidateComponents();
                if (errors != null)
                {
                    // Can sending error to UI
                    OnFiscalizationMessageReceived(new MessageReceivedDisplay
                    {
                        Message = errors.Message,
                        DisplayType = MessageReceivedDisplayType.Info
                    });

                    return errors;
                }
            }
            // Runs only after validation passes; a validation error returns first and leaves the
            // previous register contents in place.
            invoiceRegister.ResetInvoice();
            return null;
        }

        /// <summary>
        /// Maps the POS payment id to a fiscal payment type and adds that amount to the register.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            // Payment id 652 is skipped with success and never reaches the register.
            if (payment.Id == 652)
                return null;
            // On a lookup failure the message shows the payment name, so the operator sees which
            // payment has no mapping.
            ESIR_API.ErrorPaymentTypeEnumConvert result = ESIR_API.Configuration.GetPuPaymentMethod(payment.Id);
            if (result.Error != null)
            {
                string message = result.Error.Message + Environment.NewLine + payment.Name;
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(message);
            }
            InvoiceFiscalizationRequestBase.PaymentTypeEnum paymentType = result.PaymentType;

            ESIR_API.Errors errors = invoiceRegister.RegisterPayment(paymentType, amount);
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }

            return null;
        }

        /// <summary>
        /// The tax label comes from the table filled by Start; the item name is converted and sent
        /// with no measure unit and no GTIN.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            string rateToApply = string.Empty;
            try
            {
                // A missing tariff key, or a table not yet built, throws; the catch turns both
                // into an empty label and the "no tax rate" error below.
                rateToApply = taxRates[(int)tradeItem.Tariff].Name;
            }
            catch
            {
                rateToApply = string.Empty;
            }
            if (string.IsNullOrEmpty(rateToApply))
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = Albeno.Pos.UI.Strings.List[77] + Environment.NewLine + tradeItem.Name,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(Albeno.Pos.UI.Strings.List[77] + Environment.NewLine + tradeItem.Name);
            }

            // This overload sends no quantity; the item's own Price is passed, while the price
            // argument is not read.
            ESIR_API.Errors errors = invoiceRegister.RegisterReceiptItem(
                                             new TradeItemNameMeasureUnitParse(Convert(tradeItem.Name), string.Empty),
                                             // Can sending Measure unit if we can parsing it
                                             tradeItem.Price, off, rateToApply, new GtinParseNull()
                                             // Can sending Gtin if we can parsing it
                                         );
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, except that the quantity argument is passed to the register.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            string rateToApply = string.Empty;
            try
            {
                rateToApply = taxRates[(int)tradeItem.Tariff].Name;
            }
            catch
            {
                rateToApply = string.Empty;
            }
            if (string.IsNullOrEmpty(rateToApply))
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = Albeno.Pos.UI.Strings.List[77] + Environment.NewLine + tradeItem.Name,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(Albeno.Pos.UI.Strings.List[77] + Environment.NewLine + tradeItem.Name);
            }

            ESIR_API.Errors errors = invoiceRegister.RegisterReceiptItem(
                                             new TradeItemNameMeasureUnitParse(Convert(tradeItem.Name), string.Empty),
                                             // Can sending Measure unit if we can parsing it
                                             quantity, tradeItem.Price, off, rateToApply, new GtinParseNull());
            // Can sending Gtin if we can parsing it
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }

            return null;
        }

        public Errors GetFiscalTransactionState(FiscalTransactionState state) { return null; }

        public Errors DeleteTradeItem(int ptr) { return null; }
        public Errors DeleteTradeItemAll() { return null; }
        /// <summary>
        /// Reports a fixed tariff of 4 for every requested item.
        /// </summary>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            tradeItem.Tariff = 4;
            return null;
        }
        public Errors SetTradeItem(TradeItem tradeItem, bool names) { return null; }
        public Errors SetTradeItem(TradeItem tradeItem) { return null; }
        public Errors SetTradeItem(ref List<object> records, byte id, string content) { return null; }
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff) { return null; }
        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price) { return null; }

        /// <summary>
        /// Reports unlimited capacity and no stored items.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            tradeItems.Capacity = int.MaxValue;
            tradeItems.Count = 0;
            tradeItems.Name = 32;
            return null;
        }

        public Errors PrintDiagnosticReport() { return null; }
        public Errors PrintTradeItemsReport(bool all) { return null; }

        /// <summary>
        /// Has the host fill a report for the date range, renames each tax row to its rate, then
        /// prints it with the shared report layout.
        /// </summary>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            Albeno.Pos.Devices.ThermalPrinter.Report report = new Albeno.Pos.Devices.ThermalPrinter.Report(Convert(UI.Strings.List[542]), DateTime.Now, Convert(UI.Strings.List[534]), Convert(UI.Strings.List[535]), titleMode, regularMode);

            report.Period = new Albeno.Pos.Devices.ThermalPrinter.Period(start, stop);

            Errors errors = host.GetPeriodicReport(report, start, stop);
            if (errors != null)
                return errors;

            // Each row's label becomes its rate followed by " %", e.g. rate 20 becomes "20 %".
            foreach (Albeno.Pos.Devices.ThermalPrinter.TaxRateItem item in report.Items)
            {
                item.Name = string.Format("{0} %", item.Rate);
            }

            return PrintReport(report);
        }

        /// <summary>
        /// Partial selects the session report and the fixed "STANJE PAZARA" title; otherwise the
        /// host's X report is used with its UI title.
        /// </summary>
        public Errors PrintXReport(bool partial) // Grabbing INFO
        {
            Albeno.Pos.Devices.ThermalPrinter.Report report = new Albeno.Pos.Devices.ThermalPrinter.Report(partial ? "STANJE PAZARA" : Convert(UI.Strings.List[541]),
                DateTime.Now, Convert(UI.Strings.List[534]), Convert(UI.Strings.List[535]), titleMode, regularMode);

            // A host error returns before any rows are renamed and before anything is printed.
            Errors errors = partial ? host.GetSessionReport(report) : host.GetXReport(report);
            if (errors != null)
                return errors;

            foreach (Albeno.Pos.Devices.ThermalPrinter.TaxRateItem item in report.Items)
            {
                item.Name = string.Format("{0} %", item.Rate);
            }
            return PrintReport(report);
        }

        /// <summary>
        /// Prints the headers and the report, then cuts the paper, in a single print job.
        /// </summary>
        private Errors PrintReport(Albeno.Pos.Devices.ThermalPrinter.Report report)
        {
            // A report without rows prints nothing and returns error 540.
            if (report.Items.Count == 0)
                return new Errors(540);

            IByteArrayBuilder builder = new ByteArrayBuilder();

            builder.Append(receiptFormatter.FormatReport(headers, report));
            builder.Append(byteSequences.PaperCut);

            ESIR_API.Errors errors = ESIR_API.Configuration.Print(builder.ToArray());
            if (errors != null)
            {
                OnFiscalizationMessageReceived(new MessageReceivedDisplay
                {
                    Message = errors.Message,
                    DisplayType = MessageReceivedDisplayType.Info
                });
                return new Errors(errors.Message);
            }

            return null;
        }

        /// <summary>
        /// Fills and prints the Z report the same way as the X report; PrintZReportLogged calls
        /// this and ignores its own argument.
        /// </summary>
        public Errors PrintZReport()//Grabbing INFO
        {
            Albeno.Pos.Devices.ThermalPrinter.Report report = new Albeno.Pos.Devices.ThermalPrinter.Report(Convert(UI.Strings.List[533]), DateTime.Now, Convert(UI.Strings.List[534]), Convert(UI.Strings.List[535]), titleMode, regularMode);

            Errors errors = host.GetZReport(report);
            if (errors != null)
                return errors;

            foreach (Albeno.Pos.Devices.ThermalPrinter.TaxRateItem item in report.Items)
            {
                item.Name = string.Format("{0} %", item.Rate);
            }

            return PrintReport(report);
        }

        /// <summary>
        /// The private raisers below are the only code here that fires these events.
        /// </summary>
        public event CancelEventHandler LoopEvent;
        public event CancelEventHandler WaitChanged;

        private void OnLoopEvent(CancelEventArgs e)
        {
            if (LoopEvent != null)
                LoopEvent(this, e);
        }

        private void OnWaitChanged(CancelEventArgs e)
        {
            if (WaitChanged != null)
                WaitChanged(this, e);
        }

        public int Capacity { get { return 500000; } }
        public decimal FaultLimit { get { return decimal.MaxValue; } }
        public bool FinishAll { get { return false; } }
        public bool FlagBacks { get { return true; } }
        public bool FlagCancel { get { return true; } }
        public bool FlagDetect { get { return false; } }
        public bool FlagDuplicate { get { return true; } }
        public bool FlagPaidFault { get { return false; } }
        public int FlagPaidReprintDisplay { get { return 0; } }
        public bool FlagSkipOff { get { return false; } }
        public bool FlagTimeAdjust { get { return false; } }
        public bool FlagTimeAdjustOne { get { return false; } }
        public bool FlagSkipBefore { get { return false; } }
        public bool FlagZeroPrint { get { return false; } }
        public bool Fiscalized { get { return true; } }
        public bool HasDocument { get { return false; } }
        public bool HasReceipt { get { return false; } }
        public uint Line1 { get { return 8; } }
        public uint Line2 { get { return 9; } }
        /// <summary>
        /// Same value as the header number that Header handles.
        /// </summary>
        public uint LinePtr { get { return 6; } }
        public uint LineUser { get { return 7; } }
        public bool PaidBorder { get { return false; } }
        public int PaidHeader { get { return 8; } }
        public bool PaidPartner { get { return false; } }
        public bool RaiseLoop { get { return false; } }
        public bool RaiseWait { get { return false; } }
        public bool Started { get { return true; } }
        public bool StatusOnRecord { get { return false; } }
        public int TariffLimit { get { return 9; } }
        public User User { get { return null; } }

        public bool ChangeablePrice { get { return true; } }

        public bool UseDiscount
        {
            get { return useDiscount; }
            set { useDiscount = value; }
        }

        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get { return fiscalItemDiscountDisplay; }
            set { fiscalItemDiscountDisplay = value; }
        }

        public bool IsCashbackEnabled(PaymentType type) { return true; }

        /// <summary>
        /// Needs the host's company data; the port argument is not read. Headers come first, then
        /// the formatter culture from the company LCID, then the tax rates.
        /// </summary>
        public Errors Start(Port port)
        {
            InitializeHeaders(host.GetCompany);
            receiptFormatter.Culture = new CultureInfo(host.GetCompany.Lcid);
            InitializeTaxRates(host.GetCompany.TaxRates);

            return null;
        }

        public Errors Status() { return null; }
        public void Stop() { }


        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return record;
        }

        /// <summary>
        /// Marks every tariff slot as used, whatever the array length.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            for (int i = 0; i < tariffs.Used.Length; i++)
                tariffs.Used[i] = true;

            return null;
        }

        public Errors SetTime() { return null; }
        public Errors Time(bool back) { return null; }
        /// <summary>
        /// Writes the current local time as two-digit day-month-year and 24-hour time separated by
        /// colons.
        /// </summary>
        public Errors Time(ref string date)
        {
            date = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");
            return null;
        }
        public Errors Time(ref DateTime date)
        {
            date = DateTime.Now;
            return null;
        }

        public Errors CheckServer(string parameter) { return null; }
        public Errors SetOperatorName(string name) { return null; }

        public bool RoundTotalOnPayment { get { return false; } }


        public bool NotCloseBillInstitutionOnFiscal { get { return false; } }

        public bool NoVoidItemOnFiscal { get { return false; } }

        /// <summary>
        /// Both calculations are delegated to the applied-price calculator created with the field.
        /// </summary>
        public decimal CalculateItemAmount(SaleItem item)
        {
            return amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return amountCalculator.CalculatePrice(item);
        }

        public bool SetTimeSynchronizeWithPOS { get { return false; } }

        public void EnablePercentualDiscount(bool enable)
        {
        }

        public bool FlagNonFiscalReceiptAllowed
        {
            get { return true; }
        }

        public IList<string> AdditionalInfoNonFiscalTextList
        {
            get { return additionalInfoNonFiscalTextList; }
            set { additionalInfoNonFiscalTextList = value; }
        }

        public bool OnLineFiscalization { get { return false; } }

        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            return null;
        }

        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            return null;
        }

        #region IFiscal Members


        /// <summary>
        /// Prints each entry as a Code128 barcode on its own cut slip; null or empty input is
        /// logged and treated as success.
        /// </summary>
        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            if (fiscalWriters == null)
            {
                Logger.Log.Debug(string.Format("PrintFiscalWriter is null"));
                return null;
            }
            if (fiscalWriters.Count == 0)
            {
                Logger.Log.Debug(string.Format("fiscalWriters.Count == 0"));
                return null;
            }
            Errors respErrors;
            // OpenNonFiscalReceipt always returns null here, so this check never stops the loop.
            if ((respErrors = OpenNonFiscalReceipt(null)) != null)
            {
                return respErrors;
            }
            // Each entry gets its own complete set of settings, barcode, feed and cut, so one slip
            // is printed per entry.
            foreach (FiscalWriterHelper item in fiscalWriters)
            {
                IByteArrayBuilder builder = new ByteArrayBuilder();
                //align center
                if (barCodeGateAlignCenter) builder.Append(new byte[] { 0x1B, 0x61, 0x01 });
                builder.Append(new byte[] { 0x1B, 0x3D, 0x01 });
                //setting barcode height                                
                builder.Append(new byte[] { 0x1D, 0x68, 50 });
                //setting bar width
                builder.Append(new byte[] { 0x1D, 0x48, 0x02 });
                //add HRI
                builder.Append(new byte[] { 0x1D, 0x66, 0x01 });
                //barcode width
                builder.Append(new byte[] { 0x1D, 0x77, 0x02 });

                // The trimmed content is packed as digit pairs, so characters other than digits
                // give arbitrary byte values.
                string c = item.Content.Trim();
                byte[] bb = System.Text.Encoding.ASCII.GetBytes(c);
                // Half as many bytes as digits, because set C carries two digits per byte; an odd
                // last digit takes three more bytes for the "{B" switch and the digit itself.
                byte[] bbToPrint = new byte[bb.Length / 2 + (bb.Length % 2) * 3];
                for (int i = 0, j = 0; i < bb.Length; i = i + 2)
                {
                    // Packs each pair of ASCII digits into one byte for Code128 set C, e.g. "0123"
                    // becomes bytes 1 and 23. The content must be all digits; with an odd count
                    // the last digit is sent in set B.
                    if (i + 1 == bb.Length)
                    {
                        bbToPrint[j++] = (byte)'{';
                        bbToPrint[j++] = (byte)'B';
                        bbToPrint[j++] = bb[i];
                        break;
                    }
                    // Subtracting 48, the ASCII code of '0', turns each character into its digit,
                    // e.g. '2' and '3' become 2 × 10 + 3 = 23.
                    bbToPrint[j++] = (byte)(((bb[i] - 48) * 10) + (bb[i + 1] - 48));
                }

                builder.Append(new byte[] { 0x1D, 0x6B, 0x49 });  //Code128
                // The count byte covers the "{C" prefix too, e.g. "01234" packs to 1, 23, '{',
                // 'B', '4' and the count is 5 + 2 = 7.
                builder.Append((byte)(bbToPrint.Length + 2));
                // Starts the barcode in character set C, so the packed pairs are read as two-digit
                // values.
                builder.Append(new byte[] { (byte)'{', (byte)'C' });
                builder.Append(bbToPrint);

                // The result of this job is checked only after the feed and cut below are sent, so
                // a slip is cut even when the barcode job failed.
                ESIR_API.Errors errors = ESIR_API.Configuration.Print(builder.ToArray());

                // Five blank lines push the barcode clear of the cutter, then left alignment from
                // the ESC/POS command is set again so later text is not centered.
                builder = new ByteArrayBuilder();
                builder.Append(" \r\n");
                builder.Append(" \r\n");
                builder.Append(" \r\n");
                builder.Append(" \r\n");
                builder.Append(" \r\n");
                builder.Append(new byte[] { 0x1B, 0x61, 0x00 });
                builder.Append(new byte[] { 0x1B, 0x3D, 0x01 });
                ESIR_API.Configuration.Print(builder.ToArray());

                //kidanje papira
                builder = new ByteArrayBuilder();
                // Character 29 is GS, so this sends GS V followed by the ASCII character '0' as
                // the cut command.
                string ch = System.Convert.ToString((char)29);
                builder.Append(ch + "V" + '0');
                ESIR_API.Configuration.Print(builder.ToArray());

                // The first failing entry returns its error, and the remaining entries are not
                // printed.
                if (errors != null)
                {
                    OnFiscalizationMessageReceived(new MessageReceivedDisplay
                    {
                        Message = errors.Message,
                        DisplayType = MessageReceivedDisplayType.Info
                    });
                    return new Errors(errors.Message);
                }
            }
            return null;
        }

        #endregion
    }
}
