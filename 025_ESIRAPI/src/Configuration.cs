namespace ESIR_API
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using Albeno.Fiscal.Srb;
    using ESIR_API.Configurator;
    using ESIR_API.Fiscals;
    using ESIR_API.Print;
    using ESIR_API.Hosts;
    using log4net;
    using Newtonsoft.Json;

    /// <summary>
    /// Klasa za inicijalno postavljanje svih flegova potrebnih za dalji rad
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Predstavlja status trenutne autentifikacije ka L-PFR
        /// </summary>
        private static LpfrAuthenticationState lpfrAuthenticationState = LpfrAuthenticationState.None; 

        /// <summary>
        /// Tax list and attribute dictionary stay null until a status check passes completely.
        /// </summary>
        private static List<Taxes> getTaxAll = null;
        private static AssemblyInfoAttributes attributes = new AssemblyInfoAttributes();
        private static IDictionary<string, string> attributesDictionary = null;
        /// <summary>
        /// Null until Initialize creates it. PrintText, Print and fiscal receipt printing use it
        /// whenever no journal handler is subscribed.
        /// </summary>
        private static IPrinter printer = null;

        /// <summary>
        /// Taken from the first language in the status response and used by Fiscalize when the
        /// request has none. Empty until then.
        /// </summary>
        public static string supportedLanguage = "";

        /// <summary>
        /// Static events: handlers stay attached for the life of the process. A PIN handler answers
        /// by setting Buffer on the event args.
        /// </summary>
        private static event PinRequiredDelegate sOnPinRequiredEvent;
        private static event PinRequiredDelegate sOnPrintJournalEvent;
        private static event OnMessageReceivedHandler sOnMessageReceived;

        /// <summary>
        /// Događaj koji se aktivira u slučaju kada je neophodno uneti verifikacioni PIN
        /// </summary>
        public static event PinRequiredDelegate OnPinRequiredEvent
        {
            add { sOnPinRequiredEvent += value; }
            remove { sOnPinRequiredEvent -= value; }
        }
        
        /// <summary>
        /// Događaj koji se aktivira u slučaju kada se proverava štampa
        /// </summary>
        public static event PinRequiredDelegate OnPrintJournalEvent
        {
            add { sOnPrintJournalEvent += value; }
            remove { sOnPrintJournalEvent -= value; }
        }

        /// <summary>
        /// Događaj koji se aktivira u slučaju da ima informacija u vezi dešavanja sa štampačem
        /// </summary>
        public static event OnMessageReceivedHandler OnMessageReceived
        {
            add { sOnMessageReceived += value; }
            remove { sOnMessageReceived -= value; }
        }

        private static IEncodingConverter converter = new AsciiConverter();

        /// <summary>
        /// verzija komponente E.S.I.R.
        /// </summary>
        private static readonly string esirIb = "431/";

        /// <summary>
        /// PU organizacioni deo
        /// </summary>
        private static int fkOrgJedinica = 0;

        /// <summary>
        /// PU brojKase
        /// </summary>
        private static short brojKase = 0;
        /// <summary>
        /// Built in Initialize together with the printer. Used only on the physical print path.
        /// </summary>
        private static GenerateSlip slipGenerator;

        /// <summary>
        /// Pribavlja parametre koji se nalaze u assembly-u
        /// </summary>
        /// <returns>Vraća podatke AssemblyInfoAttributes formata</returns>
        public static AssemblyInfoAttributes GetAssemblyInfo()
        {
            // Reads this assembly's own file, fills the shared attributes instance and returns
            // that same instance, not a copy.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetAssembly(typeof(Configuration)).Location);

            attributes.AssemblyTitle = fileVersionInfo.OriginalFilename;
            attributes.AssemblyDescription = fileVersionInfo.Comments;
            attributes.AssemblyCompany = fileVersionInfo.CompanyName;
            attributes.AssemblyProduct = fileVersionInfo.ProductName;
            attributes.AssemblyCopyright = fileVersionInfo.LegalCopyright;
            attributes.AssemblyVersion = esirIb + fileVersionInfo.FileVersion;
            attributes.FileVersion = fileVersionInfo.ProductVersion;
            attributes.SerialNumber = fileVersionInfo.LegalTrademarks;

            return attributes;
        }

        /// <summary>
        /// Inicijalizuje sve informacije potrebne prilikom pokretanja fiskalizacije
        /// </summary>
        /// <param name="initParameters">parametri inicijalizacije (konekcija, konfiguracija printera, velicina papira, poslovna jedinica, broj kase)</param>
        /// <param name="checkStatus">tip servisa za fiskalizaciju</param>
        /// <param name="initializator">objekat koji vrsi inicijalizaciju servisa</param>
        /// <returns>
        /// Ukoliko inicijalizacija prodje bez ikakvih problema, 
        /// akcija vraca null.
        /// Ukoliko je do greske doslo, tada akcija vraca Errors objekat.
        /// </returns>
        public static Errors Initialize(IEsirInitParameters initParameters, 
                                        AlbenoFiscalHelperSrb.SDCType checkStatus, 
                                        IEsirInitialize initializator)
        {
            // The counter is recreated on every call, even when the state check below refuses the
            // call.
            pinValidationCounter = new PinValidationCounterFactory().Create(initParameters.SqlConnection);

            // Only Initialized and Validated refuse a new call. None and PinRequired allow
            // Initialize to be retried.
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

            // The service initializer runs before the printer. If it fails, the method returns
            // with the state unchanged.
            Errors result = initializator.Initialize(checkStatus);
            if (result != null)
            {
                return result;
            }

            try
            {
                // The printer field and its message handler are set before StartPrinter, so a
                // failed start still leaves this instance assigned.
                printer = new PrinterProtocolFactory().Create(initParameters.PrinterConfigurator);
                printer.OnMessageReceived += printer_OnMessageReceived;
                result = printer.StartPrinter();
                if (result != null)
                {
                    return result;
                }
                printer.ResetPrinter();

                IQrCodeGenerator generator = new QrCodeGeneratorFactory().Create(initParameters.PrinterConfigurator.QrCodeType, initParameters.PaperSize);
                slipGenerator = new GenerateSlip(generator);
            }
            catch (Exception ex)
            {
                return new Errors(ex.Message, ErrorType.Printing);
            }

            // The state is set before the status check. If the check fails without reaching the
            // PIN step, the state stays Initialized and later Initialize calls are refused.
            lpfrAuthenticationState = LpfrAuthenticationState.Initialized;
            fiscalizationOnLineConfiguration = initParameters.FiscalizationOnLineConfiguration;

            fkOrgJedinica = initParameters.FkOrgJedinica;
            brojKase = initParameters.BrojKase;

            GetAssemblyInfo();

            // Null only when the status, the PIN if required, and the tax data all succeed.
            return StatusResponse();
        }

        /// <summary>
        /// Prosleđuje poruke štampača pretplatnicima
        /// </summary>
        private static void printer_OnMessageReceived(object sender, MessageReceivedDisplay messageReceivedDisplay)
        {
            // Null messages are never forwarded.
            if (sOnMessageReceived != null && messageReceivedDisplay != null)
            {
                sOnMessageReceived(sender, messageReceivedDisplay);
            }
        }

        /// <summary>
        /// Verifikacioni PIN
        /// </summary>
        /// <returns>
        /// Ukoliko je uneti PIN verifikovan, 
        /// akcija vraca null.
        /// Ukoliko je uneti PIN pogresan, tada akcija vraca Errors objekat.
        /// </returns>
        private static Errors VerifyPin(string verifyPin)
        {
            // Updates the PIN failure counter on a rejected PIN and resets it only on full
            // success. Exceptions leave the counter untouched.
            VerifyPINResponse verifyPinResponse = null;
            try
            {
                Logger.Log.Info("EsirConfiguration.VerifyPin");
                verifyPinResponse = AlbenoFiscalHelperSrb.VerifyPin(verifyPin);
                if (verifyPinResponse.IsOK == false)
                {
                    Logger.Log.Info("Verifikacioni PIN nije prošao proveru");
                    // The counter is told whether the PIN was empty before it counts the failure.
                    pinValidationCounter.IsEmptyPin = string.IsNullOrEmpty(verifyPin);
                    Errors err = new Errors("Verifikacioni PIN nije prošao proveru", ErrorType.PinValidation);
                    pinValidationCounter.SetCount(err);
                    return err;
                }

                // Even with IsOK true, the status code in VPIN_GSC can still report a failure.
                Errors result = EsirErrorParser.CheckGetStatusMessages(new List<string> { verifyPinResponse.VPIN_GSC });
                if (result != null)
                {
                    pinValidationCounter.IsEmptyPin = string.IsNullOrEmpty(verifyPin);
                    pinValidationCounter.SetCount(result);
                    return result;
                }
                pinValidationCounter.ResetCount();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Greška prilikom provere verifikacionog PIN-a.", ex);
                return new Errors("Greška prilikom provere verifikacionog PIN-a." + ex.Message, ErrorType.PinValidation);
            }

            return null;
        }

        /// <summary>
        /// Provera statusa  
        /// </summary>
        /// <param name="responce">objekat statusa od SRB</param>
        /// <returns>
        /// Da li je autentifikacija uspela ili neuspela.
        /// Zavisi od odgovora SRB-a.
        /// </returns>
        private static Errors StatusResponse(GetStatusResponse responce)
        {
            // Always returns an error. The prefix is "V" for the virtual service and "L"
            // otherwise.
            var tipServisa = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.TipServisa == Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.SDCType.VSDC ? "V" : "L";
            Logger.Log.Info(string.Format("Autentifikacija ka {0}-PFR nije uspešna.", tipServisa) + (string.IsNullOrEmpty(responce.errorMessage) ? string.Empty : responce.errorMessage));
            return new Errors(string.Format("Autentifikacija ka {0}-PFR  nije uspešna.", tipServisa), ErrorType.ServiceAuthentication);
        }

        /// <summary>
        /// Provera statusa  
        /// </summary>
        /// <returns>
        /// Da li je autentifikacija uspela ili neuspela.
        /// Zavisi od odgovora SRB-a.
        /// </returns>
        private static Errors StatusResponse()
        {
            GetStatusResponse statResp = null;
            try
            {
                Logger.Log.Info("EsirConfiguration.StatusResponse()");
                statResp = AlbenoFiscalHelperSrb.GetStatus(false);
                if (statResp.IsOK == false)
                {
                    Logger.Log.Info("AlbenoFiscalHelperSrb.GetStatus [statResp.IsOK == false] errorMessage >> " + (string.IsNullOrEmpty(statResp.errorMessage) ? string.Empty : statResp.errorMessage));
                    // The overload always returns an error, so a failed status ends the method
                    // here.
                    Errors err = StatusResponse(statResp);
                    if (err != null) return err;
                }

                // A null or empty language list throws and is reported through the catch as an
                // authentication failure.
                supportedLanguage = statResp.supportedLanguages[0];

                Errors result = EsirErrorParser.CheckGetStatusMessages(statResp.gsc);
                if (result != null)
                {
                    return result;
                }

                // If any later step fails, the state stays PinRequired, so Initialize can be
                // called again.
                if (statResp.isPinRequired)
                {
                    Logger.Log.Info("EsirConfiguration.StatusResponse() statResp.isPinRequired=" + statResp.isPinRequired);
                    lpfrAuthenticationState = LpfrAuthenticationState.PinRequired;

                    if (sOnPinRequiredEvent != null)
                    {
                        Logger.Log.Info("EsirConfiguration.StatusResponse() Entering OnPinRequiredEvent");
                        PinRequiredEventArgs eventArg = new PinRequiredEventArgs("Neophodan je unos verifikacionog PIN-a.");
                        sOnPinRequiredEvent(eventArg);

                        // An empty or null answer counts as no PIN and is not sent for
                        // verification.
                        if (string.IsNullOrEmpty(eventArg.Buffer))
                        {
                            Logger.Log.Info("EsirConfiguration.StatusResponse() Neophodan je unos verifikacionog PIN-a.");
                            return new Errors("Neophodan je unos verifikacionog PIN-a.", ErrorType.PinValidation);
                        }
                        // The PIN itself is never logged.
                        Logger.Log.InfoFormat("OnPinRequiredEvent eventArg = {0}", "****");

                        Errors verificaionError = VerifyPin(eventArg.Buffer);
                        if (verificaionError != null)
                        {
                            Logger.Log.ErrorFormat("EsirConfiguration.StatusResponse() VerifyPin {0}, Error = {1}", "****", verificaionError.Message);
                            return verificaionError;
                        }
                        Logger.Log.InfoFormat("EsirConfiguration.StatusResponse() VerifyPin ==> OK");
                        // Overwritten with Validated below once the status fields are stored.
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

            // GET STATUS
            attributes.Uid = statResp.uid;
            // These fields are copied only after every check above has passed.
            attributes.Model = statResp.model;
            attributes.SecureElementVersion = statResp.secureElementVersion;
            attributes.SoftWareVersion = statResp.softwareVersion;
            attributes.DeviceSerialNumber = statResp.deviceSerialNumber;
            attributes.LastInvoiceNumber = statResp.lastInvoiceNumber;
            getTaxAll = EsirObjectConvert.GetTaxList(statResp);
            attributesDictionary = EsirDictionary.AddAttributesDictionary(attributes);

            // A new tax helper is made on each successful validation. It stays null before the
            // first one.
            taxHelper = new FiscalTaxHelper();
            lpfrAuthenticationState = LpfrAuthenticationState.Validated;
            return null;
        }

        /// <summary>
        /// Set by Initialize. Before that, VerifyPin fails inside its try and returns a PIN
        /// validation error.
        /// </summary>
        private static ESIR_API.Hosts.IPinValidationCounter pinValidationCounter;

        /// <summary>
        /// Predstavlja status trenutne autentifikacije ka L-PFR
        /// </summary>
        public static LpfrAuthenticationState AuthenticationState
        {
            get { return lpfrAuthenticationState; }
        }

        /// <summary>
        /// Definisane poreske stope
        /// </summary>
        public static List<Taxes> GetAllTaxes
        {
            get
            {
                return getTaxAll;
            }
        }

        /// <summary>
        /// Predstavlja atribute kafa uređaja
        /// </summary>
        public static IDictionary<string, string> AttributesDictionary
        {
            get { return attributesDictionary; }
        }

        private static IFiscalTaxHelper taxHelper=null;
        /// <summary>
        /// Predstvalja podatke o poreza
        /// </summary>
        public static IFiscalTaxHelper FiscalTaxHelper
        {
            get { return taxHelper; }
        }

        private static IFiscalizationOnLineConfiguration fiscalizationOnLineConfiguration = null;
        /// <summary>
        /// Predstavlja informacije o tipovima plaćanja
        /// </summary>
        public static IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration
        {
            get { return fiscalizationOnLineConfiguration; }
        }

        /// <summary>
        /// Pribavlja informacije o L-PFR-u
        /// </summary>
        public static LPFRInfoForESIR GetLPFRInfo
        {
            get
            {
                return AlbenoFiscalHelperSrb.GetLPFRInfoForESIR();
            }
        }

        /// <summary>
        /// Fiskalizuje dokument
        /// </summary>
        /// <param name="requestParameters">Objekat informacija o zaglavlju dokumenta fiskalizacije</param>
        /// <param name="invoiceRegister">Objekat stavki računa i informacija o kupcu</param>
        /// <returns>
        /// Ukoliko akcija je uspešno izvršena, vraća se null.
        /// Ukoliko je neuspešna, vraća se objekat greške <see cref="Errors"/> sa informacijama o grešci.
        /// </returns>
        public static ErrorInvoiceResponse Fiscalize(IInvoiceFiscalizationRequestParameters requestParameters,  IInvoiceRegister invoiceRegister)
        {
            Logger.Log.Info("enter ESIR Fiscalize method");
            if (requestParameters == null)
            {
                Logger.Log.Info("Error. requestParameters is null");
                return new ErrorInvoiceResponse(new Errors("Niste inicijalizovali parametre zaglavlja dokumenta fiskalizacije", ErrorType.Fiscalization), null);
            }

            // Changes the caller's object. The fallback is empty until a status check has passed.
            if (string.IsNullOrEmpty(requestParameters.Language))
                requestParameters.Language = supportedLanguage;

            IInvoiceResponse responseRefundHelper = null;

            Logger.Log.Info("Entering TryFiscalization, ESIR Fiscalize method");

            // responseRefundHelper starts null. The refund copy path fills it so the caller gets
            // the refund's response.
            ErrorInvoiceResponse errResponse = TryFiscalization(requestParameters, invoiceRegister, ref responseRefundHelper);

            Logger.Log.Info("Leaving TryFiscalization, ESIR Fiscalize method");
            
            // PIN
            if (errResponse.Error != null && errResponse.Error.ErrorTag == Messages.TAG_PIN_REQUIRED)
            {
                // Only the PIN-required tag leads to a prompt and a single retry. Any other result
                // is returned unchanged.
                Logger.Log.Info("Leaving TryFiscalization, error response [tag required]");

                if (sOnPinRequiredEvent != null)
                {
                    Logger.Log.Info("Entering TryFiscalization, ESIR Fiscalize method [calling OnPinRequiredEvent]");

                    PinRequiredEventArgs eventArg = new PinRequiredEventArgs(errResponse.Error.Message);
                    sOnPinRequiredEvent(eventArg);

                    // With no PIN entered or no handler subscribed, the original PIN error is
                    // returned.
                    if (!string.IsNullOrEmpty(eventArg.Buffer))
                    {
                        Logger.Log.Info("Entering VerifyPin, ESIR Fiscalize method");
                        Errors innerError = VerifyPin(eventArg.Buffer);
                        
                        Logger.Log.Info("Leaving VerifyPin, ESIR Fiscalize method");
                        // Cleared so the retry cannot return a response from the failed attempt.
                        responseRefundHelper = null;

                        // A refund copy is never retried here, and this check comes before the PIN
                        // result. The user is told to reprint the copy from the journal, even if
                        // the PIN was wrong.
                        if (invoiceRegister != null && invoiceRegister.InvoiceFiscalsRequest != null)
                        {
                            var transaction = invoiceRegister.InvoiceFiscalsRequest.transactionType;
                            if (transaction == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund && transaction.HasValue)
                            {
                                var InvoiceType = invoiceRegister.InvoiceFiscalsRequest.invoiceType;
                                if (InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy && InvoiceType.HasValue)
                                {
                                    return new ErrorInvoiceResponse(new Errors("Ponovite štampu kopije refundacije iz žurnala (duplikat)", ErrorType.Printing), null);
                                }
                            }
                        }

                        // Only one retry. If it hits the PIN tag again, that error is returned as
                        // is.
                        if (innerError == null)
                        {
                            return TryFiscalization(requestParameters, invoiceRegister, ref responseRefundHelper);
                        }
                        else
                        {
                           // A PIN failure here is reported as a fiscalization error.
                           return new ErrorInvoiceResponse(new Errors(innerError.Message, ErrorType.Fiscalization), null);
                        }
                    }
                }
            }
            return errResponse;
        }


        /// <summary>
        /// Signs the receipt, then prints it or hands the journal to the subscriber. A non-copy
        /// refund also produces a signed copy. The refund's own response is the one returned.
        /// </summary>
        private static ErrorInvoiceResponse TryFiscalization(IInvoiceFiscalizationRequestParameters requestParameters, IInvoiceRegister invoiceRegister, ref IInvoiceResponse responseRefundHelper)
        {
            IInvoiceResponse invoiceResponse = null;
            Logger.Log.Info("entering invoiceRegister.CloseFiscalReceipt [inside TryFiscalization]");
            // An Sql error is held back until after printing, so a signed receipt is still printed
            // before the error is reported.
            Errors result = invoiceRegister.CloseFiscalReceipt(requestParameters, ref invoiceResponse, fkOrgJedinica, brojKase);
            string errorSqlOfSigning = string.Empty;

            Logger.Log.Info("leaving invoiceRegister.CloseFiscalReceipt [inside TryFiscalization]");
            if (result != null)
            {
                Logger.Log.Info("ErrorInvoiceResponse TryFiscalization returned error:" + result.Message);
                if (result.ErrorType == ErrorType.Sql)
                {
                    errorSqlOfSigning = result.Message;
                }
                else
                {
                    return new ErrorInvoiceResponse(result, responseRefundHelper ?? invoiceResponse);
                }
            }
		
            // PRINT
            if (invoiceResponse != null)
            {
                // A journal subscriber replaces the physical printer entirely.
                if (sOnPrintJournalEvent != null)
                {
                    PinRequiredEventArgs eventArgJournal = new PinRequiredEventArgs("Prikaz žurnala");
                    eventArgJournal.Buffer = invoiceResponse.Journal;
                    sOnPrintJournalEvent(eventArgJournal);
                }
                else
                {
                    Logger.Log.Info("printer.PrintReceipt...generating journal for printer");
                    // Replaces result with the print result. This line is reached only when
                    // signing succeeded or failed with an Sql error.
                    result = printer.PrintReceipt(slipGenerator.PrintString(invoiceResponse.Journal, invoiceResponse.VerificationUrl, invoiceResponse.Signature, invoiceResponse.InvoiceNumber, invoiceResponse.NonFiscalText));
                    Logger.Log.Info("printer.PrintReceipt...finished");
                }
            }

            // If nothing was sent to the printer, result still holds any held-back Sql error, and
            // it is returned here.
            if (result != null)
            {
                Logger.Log.Info("printer.PrintReceipt returned error:" + result.Message);
                return new ErrorInvoiceResponse(result, responseRefundHelper ?? invoiceResponse);
            }

            if (!string.IsNullOrEmpty(errorSqlOfSigning))
            {
                Logger.Log.Info("SqlErrorType invoiceRegister.CloseFiscalReceipt [inside TryFiscalization] ==> " + errorSqlOfSigning);
                return new ErrorInvoiceResponse(new Errors(errorSqlOfSigning, ErrorType.Sql), responseRefundHelper ?? invoiceResponse);
            }

            // COPY
            if (requestParameters.TransactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund && requestParameters.TransactionType.HasValue)
            {
                // A refund that is not already a copy is signed again as Copy, with a new id and
                // the refund's reference number and time. The copy type stops further recursion.
                if (requestParameters.InvoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy && invoiceResponse != null)
                {
                    Logger.Log.Info("printer.PrintReceipt generating copy with signature");
                    requestParameters = new InvoiceFiscalizationRequestAll(requestParameters, InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy, Guid.NewGuid(), invoiceResponse.ReferenceInvoiceNumber, invoiceResponse.ReferenceDateTime);
                    // Passing the refund response by ref makes it the helper, so errors and
                    // success in the copy still return the refund's response.
                    return TryFiscalization(requestParameters, invoiceRegister, ref invoiceResponse);
                }
            }
            // The refund response wins over the copy's response.
            if (responseRefundHelper != null)
                invoiceResponse = responseRefundHelper;
            return new ErrorInvoiceResponse(invoiceResponse);
        }
        
        /// <summary>
        /// Stampa teksta
        /// </summary>
        /// <param name="buffer">tekst koji treba da se odstampa</param>
        /// <returns>
        /// Ukoliko akcija je uspešno izvršena, vraća se null.
        /// Ukoliko je neuspešna akcija, vraća se objekat greške <see cref="Errors"/> sa informacijama o grešci.
        /// </returns>
        public static Errors PrintText(IList<string> buffer)
        {
            // Each item ends with a newline: ["a","b"] gives "a\r\nb\r\n". An empty list gives an
            // empty string, and a null list throws.
            string bufer = string.Empty;
            foreach (string item in buffer)
            {
                bufer = bufer + item + Environment.NewLine;
            }

            // The subscriber gets the text unconverted. Only the printer path goes through the
            // encoding converter.
            if (sOnPrintJournalEvent != null)
            {
                PinRequiredEventArgs eventArgJournal = new PinRequiredEventArgs("Prikaz nefiskalnog teksta");
                eventArgJournal.Buffer = bufer;
                sOnPrintJournalEvent(eventArgJournal);
                return null;
            }
            return printer.PrintText(converter.Convert(bufer));
        }

        /// <summary>
        /// Stampa niza bajtova
        /// </summary>
        /// <param name="bytes">bajtovi koje treba da se odstampaju</param>
        /// <returns>
        /// Ukoliko akcija je uspešno izvršena, vraća se null.
        /// Ukoliko je neuspešna akcija, vraća se objekat greške <see cref="Errors"/> sa informacijama o grešci.
        /// </returns>
        public static Errors Print(byte[] bytes)
        {
            // The subscriber gets the bytes decoded as UTF-8 instead of the raw bytes. Null bytes
            // throw.
            if (sOnPrintJournalEvent != null)
            {
                PinRequiredEventArgs eventArgJournal = new PinRequiredEventArgs("Print komanda");
                eventArgJournal.Buffer = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                sOnPrintJournalEvent(eventArgJournal);
                return null;
            }

            IByteArrayBuilder builder = new ByteArrayBuilder();
            builder.Append(bytes);
            return printer.PrintReceipt(builder);
        }

        /// <summary>
        /// konvertor
        /// </summary>
        public static string EncodingConverter(string buffer)
        {
            return converter.Convert(buffer);
        }

        /// <summary>
        /// Jeste ili nije neophodno da PU sve načine plaćanja koje korisnik iz PU koristi u skladu s Pravilnikom o bližim uslovima u vezi 
        /// sa prometom roba i usluga za gotovinu i u vezi sa internom kontrolom tog prometa (“Sl. glasnik RS” ,br. 39/2019 od 15.05.2019. 
        /// godine), konvertuje u jedinstveni način za naplatu pri prometu roba i usluga za gotovinu, koji je prikazan u tabeli u 
        /// Nomenklaturnom delu, Tabela 1. Metod konvertovanja je odgovornost PU, tačnije odgovornost administratora PU. 
        /// U slučaju da se u toku rada ustanovi da konvertovanje postojećih načina plaćanja u nove nije pravilno urađeno, administrator 
        /// PU može u vreme kada nema fiskalizacije (tj. nije u toku fiskalna transakcija prometa) da menja konvertor načina plaćanja, 
        /// fajl FiscalizationOnLineConfiguration.xml. To znači da u Konfiguracionom fajlu FiscalizationOnLineConfiguration.xml konwerter 
        /// načina plaćanja omogućava PU da radi ugovorene internet opreacije, tj. opreacije s drugim ugovornim subjektima u PU. Konvertor 
        /// plaćanja nastao je iz potrebe da se održi postojeća šema načina plaćanja u svakoj PU, za postojeće načine plaćanja koji imaju 
        /// različit pravni osnov za svaki određeni način plaćanja.
        /// </summary>
        /// <param name="buffer">lokalni način plaćanja</param>
        /// <returns>konvertovani način plaćanja</returns>
        public static ErrorPaymentTypeEnumConvert GetPuPaymentMethod(int buffer)
        {
            // Keys are matched exactly. The value must be an exact, case-sensitive PaymentTypeEnum
            // name, or the key is passed over.
            ErrorPaymentTypeEnumConvert result;
            try
            {
                // A null map, or no usable match, ends in message 32. A null configuration before
                // Initialize throws and ends in message 31.
                if(FiscalizationOnLineConfiguration.PaymentsPos2PU != null)
                    foreach (int key in FiscalizationOnLineConfiguration.PaymentsPos2PU.Keys)
                    {
                        if (buffer == key && Enum.IsDefined(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), FiscalizationOnLineConfiguration.PaymentsPos2PU[key]))
                        {
                            result = new ErrorPaymentTypeEnumConvert((InvoiceFiscalizationRequest.PaymentTypeEnum)Enum.Parse(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), FiscalizationOnLineConfiguration.PaymentsPos2PU[key]));
                            return result;
                        }
                    }

                result = new ErrorPaymentTypeEnumConvert(new Errors(MessagesPrinter.List[32], ErrorType.Fiscalization));
            }
            catch
            {
                result = new ErrorPaymentTypeEnumConvert(new Errors(MessagesPrinter.List[31], ErrorType.Fiscalization));
            }
            return result;
        }

        /// <summary>
        /// Provera echo servisa 
        /// </summary>
        /// <returns>
        /// Da li postoji komunikacija servisa ili ne.
        /// Zavisi od odgovora SRB-a.
        /// </returns>
        public static Errors AttentionService(ErrorType errorType)
        {
            // Any exception is turned into an error of the given type instead of being thrown.
            try
            {
                Logger.Log.Info("Calling AlbenoFiscalHelperSrb.Attention [echo test]");
                AttentionResponse simpleResp = AlbenoFiscalHelperSrb.Attention(false);
                Logger.Log.Info("AlbenoFiscalHelperSrb.Attention [echo test] done");
                if (simpleResp.IsOK == false)
                {
                    return AttentionService(simpleResp, errorType);
                }
                return null;
            }
            catch (Exception ex)
            {
                return new Errors("L-PFR NEDOSTUPAN !!! (Exception) " + ex.Message, errorType, true); 
            }
        }
        /// <summary>
        /// Always returns an error, prefixed "V" for the virtual service and "L" otherwise.
        /// </summary>
        private static Errors AttentionService(AttentionResponse response, ErrorType errorType)
        {
            var tipServisa = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.TipServisa == Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.SDCType.VSDC ? "V" : "L";
            Logger.Log.Info("Servis za fiskalizaciju se ne odaziva. (echo test)" + (string.IsNullOrEmpty(response.errorMessage) ? string.Empty : response.errorMessage));
            return new Errors(string.Format("{0}-PFR NEDOSTUPAN !!!", tipServisa), errorType, true); 
        }
    }
}
