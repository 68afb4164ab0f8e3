/*
 * Holds the process-wide ESIR state in static members and drives the fiscal service through it.
 * Initialize runs the supplied initializer, starts the printer and slip generator, and stores the
 * init parameters. It then authenticates with GetStatus, asking for a PIN through
 * OnPinRequiredEvent and verifying it when the service needs one; on success it caches device
 * attributes, taxes and a tax helper. Fiscalize closes the receipt through the invoice register,
 * prints the journal or hands it to OnPrintJournalEvent, adds a copy after a refund, and retries
 * once after a PIN prompt. PrintText, Print and GetPuPaymentMethod use the printer or
 * configuration that Initialize stores, so Initialize must run first.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using Albeno.Fiscal.Srb;
using Logger = Albeno.Fiscal.Hubie.Logger;
using ESIR_API.Configurator;
using ESIR_API.Fiscals;
using ESIR_API.Print;
using ESIR_API.Hosts;
using ESIR_API.Utilites;

namespace ESIR_API
{
    /// <summary>
    /// Interfejs za čitanje potrebnih parametara konfiguracije(provera sa L-PFR)
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Najnoviji stanje inicijalizacije
        /// </summary>
        private static LpfrAuthenticationState lpfrAuthenticationState = LpfrAuthenticationState.None;

        /// <summary>
        /// Sve PDVovi, AKCIZE i sl. sa L-PFR
        /// </summary>
        private static List<Taxes> getTaxAll = null;

        /// <summary>
        /// Dodatne informacije o modulu
        /// </summary>
        private static AssemblyInfoAttributes attributes = new AssemblyInfoAttributes();

        /// <summary>
        /// Dictionary koji se inicijalizuje prilikom authentifikacije sa L-PFR
        /// </summary>
        private static IDictionary<string, string> attributesDictionary = null;

        /// <summary>
        /// Singleton štampač sa korisničkom konfiguracijom
        /// </summary>
        private static IPrinter printer = null;		

        /// <summary>
        /// Jezik najboljeg match-a između servisa i ESIR-a
        /// </summary>
        public static string supportedLanguage = "";

        /// <summary>
        /// Konverter stringa sa karakterima iz posebnog seta karaktera u niz karaktera u ASCII formatu
        /// </summary>
        private static IEncodingConverter converter = new AsciiConverter();

        /// <summary>
        /// Prefixed to the file version when GetAssemblyInfo fills AssemblyVersion.
        /// </summary>
        private static readonly string esirIb = "431/";

        /// <summary>
        /// Copied from the init parameters at the end of Initialize and passed with brojKase to
        /// every CloseFiscalReceipt call; it stays 0 until then.
        /// </summary>
        private static int fkOrgJedinica = 0;

        /// <summary>
        /// Set with fkOrgJedinica in Initialize and forwarded to CloseFiscalReceipt; it is 0 before
        /// initialization.
        /// </summary>
        private static short brojKase = 0;

        /// <summary>
        /// Built in Initialize from a QR code generator for the configured QR type and paper size;
        /// TryFiscalization uses it to turn a journal into printable receipt data when no journal
        /// handler is subscribed.
        /// </summary>
        private static GenerateSlip slipGenerator;

        /// <summary>
        /// VerifyPin records each failed PIN attempt here, including whether the PIN was empty, and
        /// resets the count after an accepted PIN.
        /// </summary>
        private static IPinValidationCounter pinValidationCounter;

        /// <summary>
        /// Raised when the service needs a verification PIN; the handler is expected to put the PIN
        /// in eventArgs.Buffer, and an empty buffer is treated as no PIN entered.
        /// </summary>
        public static event PinRequiredDelegate OnPinRequiredEvent;

        /// <summary>
        /// When subscribed, journals, plain text and raw print bytes all go to this handler as
        /// text, and the printer is not used for them.
        /// </summary>
        public static event PinRequiredDelegate OnPrintJournalEvent;

        /// <summary>
        /// Message receiver via OnMessageReceived callback
        /// </summary>
        public static event OnMessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// Fills the shared attributes object from the version resource of the assembly file that
        /// contains Configuration and returns that same instance; device fields set by
        /// StatusResponse are not overwritten here.
        /// </summary>
        public static AssemblyInfoAttributes GetAssemblyInfo()
        {                       
            FileVersionInfo ass = FileVersionInfo.GetVersionInfo((Assembly.GetAssembly(typeof(Configuration)).Location));

            attributes.AssemblyTitle = ass.OriginalFilename;
            attributes.AssemblyDescription = ass.Comments;
            attributes.AssemblyCompany = ass.CompanyName;
            attributes.AssemblyProduct = ass.ProductName;
            attributes.AssemblyCopyright = ass.LegalCopyright;
            attributes.AssemblyVersion = esirIb + ass.FileVersion;
            // FileVersion is filled from ProductVersion, and SerialNumber below from
            // LegalTrademarks.
            attributes.FileVersion = ass.ProductVersion;
            attributes.SerialNumber = ass.LegalTrademarks;
            return attributes;
        }

        /// <summary>
        /// Returns null only when initialization and authentication both succeed, otherwise the
        /// first error met. The order is: initializer, printer start and reset, slip generator,
        /// then storing state and parameters, then authentication through StatusResponse. The state
        /// becomes Initialized before authentication, so a failure that does not reach PinRequired
        /// leaves it at Initialized, and a later call returns the already-done error.
        /// </summary>
        public static Errors Initialize(IEsirInitParameters initParameters, AlbenoFiscalHelperSrb.SDCType checkStatus, IEsirInitialize initializator)
        {
            // Created before the state checks, so even a call rejected as already initialized
            // replaces the counter.
            pinValidationCounter = new PinValidationCounterFactory().Create(initParameters.SqlConnection);
            // Initialized and Validated both block a second run; None and PinRequired let the
            // whole sequence run again, including creating a new printer.
            if (lpfrAuthenticationState == LpfrAuthenticationState.Initialized)
            {
                Logger.Log.Info("Inicijalizacija L-PRF već odrađena.");
                return new Errors("Inicijalizacija L-PRF već odrađena.", ErrorType.ServiceAuthentication);
            }
            if (lpfrAuthenticationState == LpfrAuthenticationState.Validated)
            {
                Logger.Log.Info("Autentifikacija ka L-PFR završena. Inicijalizacija već odrađena.");
                return new Errors("Autentifikacija ka L-PFR završena. Inicijalizacija već odrađena.", ErrorType.ServiceAuthentication);
            }

            // An error from the injected initializer stops here, before the printer is touched and
            // with the state unchanged.
            Errors err = initializator.Initialize(checkStatus);

            if (err != null)
                return err;

            try
            {
                // Any exception from creating, starting or resetting the printer, or from building
                // the QR generator, is caught below and returned as a Printing error.
                printer = new PrinterProtocolFactory().Create(initParameters.PrinterConfigurator);

                // Printer messages reach OnMessageReceived subscribers through
                // printer_OnMessageReceived.
                printer.OnMessageReceived += new OnMessageReceivedHandler(printer_OnMessageReceived);

                // A start error returns at once with the state unchanged, so Initialize can be
                // called again.
                err = printer.StartPrinter();

                if (err != null)
                    return err;

                printer.ResetPrinter();

                IQrCodeGenerator qrCodeGenerator = new QrCodeGeneratorFactory().Create(initParameters.PrinterConfigurator.QrCodeType, initParameters.PaperSize);
                slipGenerator = new GenerateSlip(qrCodeGenerator);
            }
            catch (Exception er)
            {
                return new Errors(er.Message, ErrorType.Printing);
            }

            // Set before authenticating; StatusResponse moves it on to PinRequired or Validated.
            lpfrAuthenticationState = LpfrAuthenticationState.Initialized;
            fiscalizationOnLineConfiguration = initParameters.FiscalizationOnLineConfiguration;
            fkOrgJedinica = initParameters.FkOrgJedinica;
            brojKase = initParameters.BrojKase;

            // Refreshes the version fields on the shared attributes before StatusResponse adds
            // device data and builds the attribute dictionary from them.
            GetAssemblyInfo();

            // The authentication result becomes the result of Initialize.
            return StatusResponse();
        }

        private static void printer_OnMessageReceived(object sender, MessageReceivedDisplay messageReceivedDisplay)
        {
            // Messages are passed on only when there is a subscriber and the message is not null.
            if (OnMessageReceived != null && messageReceivedDisplay != null)
                OnMessageReceived(sender, messageReceivedDisplay);
        }

        /// <summary>
        /// Verifikacija pin-a sa  L-PFR
        /// </summary>
        private static Errors VerifyPin(string verifyPin)        
        {
            VerifyPINResponse verifyResponse = null;

            try
            {
                Logger.Log.Info("EsirConfiguration.VerifyPin");
                // The fiscal helper checks the PIN with the service.
                verifyResponse = AlbenoFiscalHelperSrb.VerifyPin(verifyPin);
                // A rejected PIN counts as a failed attempt; the counter is told whether the PIN
                // was empty before SetCount records the error.
                if (!verifyResponse.IsOK)
                {
                    Logger.Log.Info("Verifikacioni PIN nije prošao proveru");
                    pinValidationCounter.IsEmptyPin = string.IsNullOrEmpty(verifyPin);
                    Errors err1 = new Errors("Verifikacioni PIN nije prošao proveru", ErrorType.PinValidation);
                    pinValidationCounter.SetCount(err1);
                    return err1;
                }

                // Even an accepted call can carry a status code; it goes through the same parser
                // as the GetStatus codes and is counted as a failure if it maps to an error.
                var err = EsirErrorParser.CheckGetStatusMessages(new List<string>() { verifyResponse.VPIN_GSC });
                if (err != null)
                {
                    pinValidationCounter.IsEmptyPin = string.IsNullOrEmpty(verifyPin);
                    pinValidationCounter.SetCount(err);
                    return err;
                }

                // Only a fully accepted PIN resets the failure count.
                pinValidationCounter.ResetCount();
            }
            catch (Exception ex)
            {
                // Exceptions leave the counter untouched; the exception message is appended
                // directly to the error text.
                Logger.Log.Error("Greška prilikom provere verifikacionog PIN-a.", ex);
                return new Errors("Greška prilikom provere verifikacionog PIN-a." + ex.Message, ErrorType.PinValidation);
            }
            return null;
        }

        /// <summary>
        /// Obrada odgovora ako nije moguće autentifikovati se ka L-PFR
        /// </summary>
        private static Errors StatusResponse(GetStatusResponse responce)
        {
            // V for the virtual service type, L otherwise; only the log and error text use it.
            string sufix = (AlbenoFiscalHelperSrb.TipServisa == AlbenoFiscalHelperSrb.SDCType.Vir) ? "V" : "L";
            Logger.Log.Info(String.Format("Autentifikacija ka {0}-PFR nije uspešna.", sufix) + (string.IsNullOrEmpty(responce.errorMessage) ? string.Empty : responce.errorMessage));
            // Always returns an error, so a non-OK status is treated as failed authentication.
            return new Errors(String.Format("Autentifikacija ka {0}-PFR  nije uspešna.", sufix), ErrorType.ServiceAuthentication);
        }

        /// <summary>
        /// Pokušaj da se izvede autentifikacija sa L-PFR
        /// </summary>
        private static Errors StatusResponse()
        {
            GetStatusResponse statResp = null;
            try
            {
                Logger.Log.Info("EsirConfiguration.StatusResponse()");
                // Queries the service status; every step up to reading the tax list relies on this
                // response.
                statResp = AlbenoFiscalHelperSrb.GetStatus();

                if (!statResp.IsOK)
                {
                    Logger.Log.Info("AlbenoFiscalHelperSrb.GetStatus [statResp.IsOK == false] errorMessage >> " + (string.IsNullOrEmpty(statResp.errorMessage) ? string.Empty : statResp.errorMessage));
                    // The one-argument overload always returns an error, so a non-OK status ends
                    // authentication here and leaves the state unchanged.
                    Errors err = StatusResponse(statResp);
                    if (err != null)
                    {
                        return err;
                    }
                }

                // The first language the service reports is kept; Fiscalize uses it when a request
                // has no language.
                supportedLanguage = statResp.supportedLanguages[0];

                // Status codes that map to an error stop authentication before any PIN handling.
                Errors err1 = EsirErrorParser.CheckGetStatusMessages(statResp.gsc);
                if (err1 != null)
                    return err1;

                if (statResp.isPinRequired)
                {
                    Logger.Log.Info("EsirConfiguration.StatusResponse() statResp.isPinRequired=" + statResp.isPinRequired);

                    // Set first, so every early return below leaves the state at PinRequired,
                    // which lets Initialize run again.
                    lpfrAuthenticationState = LpfrAuthenticationState.PinRequired;
                    if (OnPinRequiredEvent != null)
                    {
                        Logger.Log.Info("EsirConfiguration.StatusResponse() Entering OnPinRequiredEvent");
                        PinRequiredEventArgs eventArgs = new PinRequiredEventArgs("Neophodan je unos verifikacionog PIN-a.");
                        OnPinRequiredEvent(eventArgs);
                        if (string.IsNullOrEmpty(eventArgs.Buffer))
                        {
                            Logger.Log.Info("EsirConfiguration.StatusResponse() Neophodan je unos verifikacionog PIN-a.");
                            return new Errors("Neophodan je unos verifikacionog PIN-a.", ErrorType.PinValidation);
                        }

                        // Only asterisks of the PIN's length are logged; for example, a four-digit
                        // PIN appears as ****.
                        Logger.Log.InfoFormat("OnPinRequiredEvent eventArg = {0}", new string('*', eventArgs.Buffer.Length));

                        err1 = VerifyPin(eventArgs.Buffer);

                        if (err1 != null)
                        {
                            Logger.Log.ErrorFormat("EsirConfiguration.StatusResponse() VerifyPin {0}, Error = {1}", new string('*', eventArgs.Buffer.Length), err1.Message);
                            return err1;
                        }

                        Logger.Log.InfoFormat("EsirConfiguration.StatusResponse() VerifyPin ==> OK");
                        // Reset after a valid PIN; the success path below then sets Validated.
                        lpfrAuthenticationState = LpfrAuthenticationState.None;
                    }
                    else
                    {
                        Logger.Log.Info("EsirConfiguration.StatusResponse() Neophodan je unos verifikacionog PIN-a. (OnPinRequiredEvent is NULL)");
                        return new Errors("Neophodan je unos verifikacionog PIN-a. (OnPinRequiredEvent is NULL)", ErrorType.PinValidation);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("EsirConfiguration.StatusResponse() Exception=", ex);
                return new Errors("Autentifikacija ka L-PFR nije uspešna." + ex.Message, ErrorType.ServiceAuthentication);
            }

            // Reached only when the status is OK, no status code is an error and any required PIN
            // was verified; device data is copied onto the shared attributes before the dictionary
            // is built from them.
            attributes.Uid = statResp.uid;
            attributes.Model = statResp.model;
            attributes.SecureElementVersion = statResp.secureElementVersion;
            attributes.SoftWareVersion = statResp.softwareVersion;
            attributes.DeviceSerialNumber = statResp.deviceSerialNumber;
            attributes.LastInvoiceNumber = statResp.lastInvoiceNumber;
            // The tax list from the status response is what GetAllTaxes returns.
            getTaxAll = EsirObjectConvert.GetTaxList(statResp);
            attributesDictionary = EsirDictionary.AddAttributesDictionary(attributes);

            // A new tax helper is created on each successful authentication.
            taxHelper = new FiscalTaxHelper();

            lpfrAuthenticationState = LpfrAuthenticationState.Validated;
            return null;
        }

        /// <summary>
        /// The current step of the Initialize and authentication sequence, as set in this class.
        /// </summary>
        public static LpfrAuthenticationState AuthenticationState
        {
            get { return lpfrAuthenticationState; }
        }

        /// <summary>
        /// Lista taksa koje se mogu primeniti na artikal
        /// </summary>
        public static List<Taxes> GetAllTaxes
        {
            // Null until authentication succeeds.
            get { return getTaxAll; }
        }

        /// <summary>
        /// Dictionary koji se inicijalizuje prilikom authentifikacije sa L-PFR
        /// </summary>
        public static IDictionary<string, string> AttributesDictionary
        {
            // Null until authentication succeeds.
            get { return attributesDictionary; }
        }

        /// <summary>
        /// Set by StatusResponse on success; null before that.
        /// </summary>
        private static IFiscalTaxHelper taxHelper;

        public static IFiscalTaxHelper FiscalTaxHelper
        {
            get { return taxHelper;  }
        }

        /// <summary>
        /// Stored by Initialize only after printer setup succeeds; GetPuPaymentMethod reads its
        /// payment map.
        /// </summary>
        private static IFiscalizationOnLineConfiguration fiscalizationOnLineConfiguration;
        /// <summary>
        /// FiscalizationOnLineConfiguration
        /// </summary>
        public static IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration
        {
            get { return fiscalizationOnLineConfiguration; }
        }

        /// <summary>
        /// Informacije o L-PFR
        /// </summary>
        public static LPFRInfoForESIR GetLPFRInfo
        {
            // Queries the fiscal helper on every read; nothing is cached.
            get { return AlbenoFiscalHelperSrb.GetLPFRInfoForESIR(); }
        }

        /// <summary>
        /// Fiscalizes one invoice. On a PIN-required error it asks OnPinRequiredEvent for a PIN,
        /// verifies it and retries once. Without a handler, or when the handler leaves the buffer
        /// empty, the original PIN-required error is returned.
        /// </summary>
        public static ErrorInvoiceResponse Fiscalize(IInvoiceFiscalizationRequestParameters requestParameters, IInvoiceRegister invoiceRegister)
        {
            Logger.Log.Info("enter ESIR Fiscalize method");

            // A null request yields a Fiscalization error with no response.
            if (requestParameters == null)
            {
                Logger.Log.Info("Error. requestParameters is null");
                return new ErrorInvoiceResponse(new Errors("Niste inicijalizovali parametre zaglavlja dokumenta fiskalizacije", ErrorType.Fiscalization), null);
            }

            // Falls back to the language chosen during authentication, which is empty until
            // StatusResponse has run.
            if (string.IsNullOrEmpty(requestParameters.Language))
                requestParameters.Language = supportedLanguage;
                        
            IInvoiceResponse responseRefundHelper = null; // Tweek za refundaciju
            Logger.Log.Info("Entering TryFiscalization, ESIR Fiscalize method");
            ErrorInvoiceResponse err = TryFiscalization(requestParameters, invoiceRegister, ref responseRefundHelper);
            Logger.Log.Info("Leaving TryFiscalization, ESIR Fiscalize method");

            // Only the PIN-required tag triggers the prompt; every other result, success or error,
            // is returned unchanged.
            if ((err.Error != null) && (err.Error.ErrorTag == Messages.TAG_PIN_REQUIRED))
            {
                Logger.Log.Info("Leaving TryFiscalization, error response [tag required]");
                if (OnPinRequiredEvent != null)
                {
                    Logger.Log.Info("Entering TryFiscalization, ESIR Fiscalize method [calling OnPinRequiredEvent]");
                    PinRequiredEventArgs eventArgs = new PinRequiredEventArgs(err.Error.Message);
                    OnPinRequiredEvent(eventArgs); // Native virtual printer closed !!!

                    if (!string.IsNullOrEmpty(eventArgs.Buffer))
                    {
                        Logger.Log.Info("Entering VerifyPin, ESIR Fiscalize method");
                        Errors verr = VerifyPin(eventArgs.Buffer);
                        Logger.Log.Info("Leaving VerifyPin, ESIR Fiscalize method");

                        responseRefundHelper = null;
                        // A refund copy is never retried, even after a valid PIN; the user is
                        // asked to reprint it from the journal instead.
                        if ((invoiceRegister != null) && (invoiceRegister.InvoiceFiscalsRequest != null) && 
                            (invoiceRegister.InvoiceFiscalsRequest.transactionType == Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.TransactionTypeEnum.Refund) &&
                            (invoiceRegister.InvoiceFiscalsRequest.invoiceType == Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy))
                        {
                            return new ErrorInvoiceResponse(new Errors("Ponovite štampu kopije refundacije iz žurnala (duplikat)", ErrorType.Printing), null);
                        }

                        // After a valid PIN, one more attempt runs and its result is returned as
                        // is, even if it needs a PIN again; a rejected PIN becomes a Fiscalization
                        // error carrying the verification message.
                        if (verr == null) return TryFiscalization(requestParameters, invoiceRegister, ref responseRefundHelper);
                        return new ErrorInvoiceResponse(new Errors(verr.Message, ErrorType.Fiscalization), null);
                    }
                }

            }

            return err;
        }

        // Tweek za refundaciju
        private static ErrorInvoiceResponse TryFiscalization(IInvoiceFiscalizationRequestParameters requestParameters, IInvoiceRegister invoiceRegister, ref IInvoiceResponse responseRefundHelper)
        {
            // Closes the receipt through the register, then prints the journal or hands it over,
            // then reports errors in this order: a non-SQL close error, a print error, a deferred
            // SQL error. Any returned response prefers responseRefundHelper, which holds the
            // refund's response while its copy is being fiscalized.
            IInvoiceResponse response = null;
            Errors err;

            Logger.Log.Info("entering invoiceRegister.CloseFiscalReceipt [inside TryFiscalization]");
            err = invoiceRegister.CloseFiscalReceipt(requestParameters, out response, fkOrgJedinica, brojKase);
            string eventLogSqlError = string.Empty;
            Logger.Log.Info("leaving invoiceRegister.CloseFiscalReceipt [inside TryFiscalization]");

            if (err != null)
            {
                Logger.Log.Info("ErrorInvoiceResponse TryFiscalization returned error:" + err.Message);
                // A SQL error is held back so printing still goes ahead; any other error returns
                // at once.
                if (err.ErrorType == ErrorType.Sql)
                    eventLogSqlError = err.Message;
                else 
                    return new ErrorInvoiceResponse(err, responseRefundHelper ?? response);
            }

            // Nothing is printed without a response.
            if (response != null)
            {
                // A journal handler replaces the printer entirely and leaves err untouched.
                if (OnPrintJournalEvent != null)
                {
                    PinRequiredEventArgs eventArgs = new PinRequiredEventArgs("Prikaz žurnala");
                    eventArgs.Buffer = response.Journal;
                    OnPrintJournalEvent(eventArgs); // Virtual printer closed !!!
                }
                else
                {
                    Logger.Log.Info("printer.PrintReceipt...generating journal for printer");
                    // The slip is built from the journal, verification URL, signature flag and
                    // invoice number, and the print result replaces err.
                    err = printer.PrintReceipt(slipGenerator.PrintString(response.Journal, response.VerificationUrl, response.Signature, response.InvoiceNumber));
                    Logger.Log.Info("printer.PrintReceipt...finished");
                }
            }

            // err still holds a SQL error from closing the receipt whenever the printer was not
            // used, so on the handler path that error returns here rather than below.
            if (err != null)
            {
                Logger.Log.Info("printer.PrintReceipt returned error:" + err.Message);
                return new ErrorInvoiceResponse(err, responseRefundHelper ?? response);
            }

            // Reached only when printing replaced a deferred SQL error with success; the SQL error
            // is still reported, with the response attached.
            if (!string.IsNullOrEmpty(eventLogSqlError))
            {
                Logger.Log.Info("SqlErrorType invoiceRegister.CloseFiscalReceipt [inside TryFiscalization] ==> " + eventLogSqlError);
                return new ErrorInvoiceResponse(new Errors(eventLogSqlError, ErrorType.Sql), responseRefundHelper ?? response);
            }

            // A refund that is neither a copy nor an advance, and has a response, is followed by a
            // copy. Example: a normal refund is closed and printed, then a Copy request with a new
            // request id and the refund's reference number and time goes through this method
            // again.
            if ((requestParameters.TransactionType == Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.TransactionTypeEnum.Refund) &&
                      (requestParameters.InvoiceType != Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy) &&
                           (requestParameters.InvoiceType != Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance) && (response != null))
            {
                Logger.Log.Info("printer.PrintReceipt generating copy with signature");

                requestParameters = new InvoiceFiscalizationRequestAll(    requestParameters,
                                                                           InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy,
                                                                           Guid.NewGuid(),
                                                                           response.ReferenceInvoiceNumber,
                                                                           response.ReferenceDateTime
                                                                       );

                // Passing response by reference makes it responseRefundHelper in the nested call;
                // because that call's type is Copy, it cannot recurse again.
                return TryFiscalization(requestParameters, invoiceRegister, ref response);
            }


            // On the copy pass this swaps in the refund's response, so the caller gets the refund
            // rather than the copy.
            if (responseRefundHelper != null) response = responseRefundHelper;
            return new ErrorInvoiceResponse(response);
        }

        public static Errors PrintText(IList<string> buffer)
        {
            // Each line is followed by Environment.NewLine, so A and B become A, newline, B,
            // newline. A journal handler gets this text unconverted and null is returned;
            // otherwise it passes through the ASCII converter to the printer.
            string text = string.Empty;

            foreach (var val in buffer)
            {
                text += val + Environment.NewLine;
            }

            if (OnPrintJournalEvent != null)
            {
                PinRequiredEventArgs eventArgs = new PinRequiredEventArgs("Prikaz nefiskalnog teksta");
                eventArgs.Buffer = text;
                OnPrintJournalEvent(eventArgs); // Virtual printer closed !!!
                return null;
            }

            return printer.PrintText(converter.Convert(text));
        }

        public static Errors Print(byte[] bytes)
        {
            // A journal handler gets the raw bytes decoded as UTF-8 and null is returned;
            // otherwise the bytes are wrapped in a byte array builder and sent as a receipt.
            if (OnPrintJournalEvent != null)
            {
                PinRequiredEventArgs eventArgs = new PinRequiredEventArgs("Print komanda");
                eventArgs.Buffer = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                OnPrintJournalEvent(eventArgs); // Virtual printer closed !!!
                return null;
            }

            IByteArrayBuilder byteArray = new ByteArrayBuilder();
            byteArray.Append(bytes);
            return printer.PrintReceipt(byteArray);
        }

        public static string EncodingConverter(string buffer)
        {
            // Applies the same ASCII conversion that PrintText uses before printing.
            return converter.Convert(buffer);
        }

        /// <summary>
        /// Convert the columns Payment pos on PU, from config to tyhe correct enum to send the fiscalHelper
        /// </summary>
        public static ErrorPaymentTypeEnumConvert GetPuPaymentMethod(int buffer)
        {
            try
            {
                // Scans the map's keys for the POS payment code; the mapped text must be an exact,
                // case-sensitive enum name. Example: code 2 mapped to Card returns
                // PaymentTypeEnum.Card.
                if (fiscalizationOnLineConfiguration.PaymentsPos2PU != null)
                {
                    foreach (int payment in fiscalizationOnLineConfiguration.PaymentsPos2PU.Keys)
                    {
                        if (buffer == payment)
                        {
                            if (Enum.IsDefined(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), fiscalizationOnLineConfiguration.PaymentsPos2PU[payment]))
                            {
                                return new ErrorPaymentTypeEnumConvert((InvoiceFiscalizationRequest.PaymentTypeEnum)
                                                        Enum.Parse(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum),
                                                                                                fiscalizationOnLineConfiguration.PaymentsPos2PU[payment]));
                            }
                        }
                    }
                }

                // No matching code, or a mapped name that is not a defined payment type, returns
                // the message at index 32.
                return new ErrorPaymentTypeEnumConvert(new Errors(MessagesPrinter.List[32], ErrorType.Fiscalization));
            }
            catch
            {
                // Any exception, including one from a configuration that Initialize has not yet
                // stored, returns the message at index 31.
                return new ErrorPaymentTypeEnumConvert(new Errors(MessagesPrinter.List[31], ErrorType.Fiscalization));
            }
        }

        /// <summary>
        /// Echo test against the service; null means it answered OK. The caller's errorType is used
        /// for both kinds of failure.
        /// </summary>
        public static Errors AttentionService(ErrorType errorType)
        {
            try
            {
                Logger.Log.Info("Calling AlbenoFiscalHelperSrb.Attention [echo test]");
                AttentionResponse attResp = AlbenoFiscalHelperSrb.Attention();
                Logger.Log.Info("AlbenoFiscalHelperSrb.Attention [echo test] done");
                
                if (!attResp.IsOK)
                {
                    return AttentionService(attResp, errorType);
                }

                return null;
            }
            catch (Exception ex)
            {
                // The exception message is appended to the fixed unavailable text.
                return new Errors("L-PFR NEDOSTUPAN !!! (Exception) " + ex.Message, errorType, true);
            }
        }

        /// <summary>
        /// Pokušaj da se izvede Attention sa L-PFR
        /// </summary>
        private static Errors AttentionService(AttentionResponse response, ErrorType errorType)
        {
            // Builds the unavailable error with a V or L prefix by service type; the service's own
            // error message is only logged.
            string sufix = (AlbenoFiscalHelperSrb.TipServisa == AlbenoFiscalHelperSrb.SDCType.Vir) ? "V" : "L";
            Logger.Log.Info("Servis za fiskalizaciju se ne odaziva. (echo test)" + (string.IsNullOrEmpty(response.errorMessage) ? string.Empty : response.errorMessage));
            return new Errors(string.Format("{0}-PFR NEDOSTUPAN !!!", sufix), errorType, true);
        }
    }
}
