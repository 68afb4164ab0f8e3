/*
 * Sets up and runs a fiscal invoicing service. EsirConfigurationValidator gathers cash-register
 * settings into an EsirInitParameters object, taking them either from an IServer host or from
 * fixed values. EsirInternalInitialize hands those settings to AlbenoFiscalHelperSrb.Initialize,
 * then sets the user device name and optional licensing through EsirDataManager. That initialize
 * call returns a message for each SDCType; Initialize later picks the message for the requested
 * type, and only when it is empty stores that type as the helper's service type. EsirErrorParser
 * turns status codes into an Errors object, EsirObjectConvert maps status tax rates into Taxes
 * lists, and EsirDictionary supplies label-to-enum maps. CertificateVpfrInit must be set on the
 * validator before EsirInternalInitialize is built, because its constructor runs initialization at
 * once.
 */
using Albeno.Fiscal.Srb;
using ESIR_API.Hosts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;
using static Albeno.Fiscal.Srb.InvoiceFiscalizationRequest;
using ESIR_API;


namespace ESIR_API
{
    /// <summary>
    /// Holds either a payment type with a null Error, or an Error with PaymentType forced to
    /// Other. Callers should check Error first, because Other alone does not tell the two apart.
    /// </summary>
    public class ErrorPaymentTypeEnumConvert
    {

        private Errors error;
        private PaymentTypeEnum paymentType;

        public ErrorPaymentTypeEnumConvert(PaymentTypeEnum paymentType)
        {
            this.paymentType = paymentType;
            this.error = null;
        }

        public ErrorPaymentTypeEnumConvert(Errors error)
        {
            this.paymentType = PaymentTypeEnum.Other;
            this.error = error;
        }

        public Errors Error
        {
            get { return error; }
        }

        public PaymentTypeEnum PaymentType
        {
            get { return paymentType; }
        }

    }

    /// <summary>
    /// Pairs an optional Errors with an optional invoice response. The one-argument constructor
    /// sets only the response, so Error stays at its default of null, the same as in the
    /// parameterless constructor.
    /// </summary>
    public class ErrorInvoiceResponse
    {
        private Errors errors;
        private IInvoiceResponse invoiceResponse;

        internal ErrorInvoiceResponse()
        {
            this.errors = null;
            this.invoiceResponse = null;
        }

        internal ErrorInvoiceResponse(Errors errors, IInvoiceResponse invoiceResponse)
        {
            this.errors = errors;
            this.invoiceResponse = invoiceResponse;
        }

        internal ErrorInvoiceResponse(IInvoiceResponse invoiceResponse)
        {
            this.invoiceResponse = invoiceResponse;
        }

        public Errors Error
        {
            get { return errors; }
        }

        public IInvoiceResponse InvoiceResponse
        {
            get { return invoiceResponse; }
        }

    }

    /// <summary>
    /// Base of the configuration exceptions, so a catch on this type also catches
    /// EsirConfigurationInvalidFileFormatException.
    /// </summary>
    [Serializable()]
    public class EsirConfigurationException : ApplicationException
    {
        public EsirConfigurationException() : base() { }
        public EsirConfigurationException(string message) : base(message) { }
        public EsirConfigurationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Needed for the Serializable pattern, so that the exception can be rebuilt from
        /// serialized data.
        /// </summary>
        protected EsirConfigurationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Narrower configuration exception for a bad file format; it adds no members of its own beyond
    /// the standard four constructors.
    /// </summary>
    [Serializable()]
    public class EsirConfigurationInvalidFileFormatException : EsirConfigurationException
    {
        public EsirConfigurationInvalidFileFormatException() : base() { }
        public EsirConfigurationInvalidFileFormatException(string message) : base(message) { }
        public EsirConfigurationInvalidFileFormatException(string message, Exception innerException) : base(message, innerException) { }
        protected EsirConfigurationInvalidFileFormatException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Builds an EsirInitParameters object in one of two ways. The host constructor fills the
    /// connection string, company, language and org-unit values through the IServer. The other
    /// constructor uses the fixed readonly values below together with a HostDummy server.
    /// </summary>
    public class EsirConfigurationValidator
    {
        /// <summary>
        /// Format template whose {0} receives the host name in the first constructor. The second
        /// constructor never sets SqlConnection, so it stays null there.
        /// </summary>
        private const string connection = "data source={0};initial catalog=hubie_pos;user id=posnet;password=PASSWORD_PLACEHOLDER";
        private IServer server;
        private Host host;
        private readonly IEsirInitParameters parameters;

        /// <summary>
        /// These fixed values are used only by the constructor without a host; the host constructor
        /// takes the matching values from the server instead.
        /// </summary>
        private readonly int sifraPreduzeca = 1;
        private readonly int jezikId = 4;
        private readonly int fkOrgJedinica = 2;
        private readonly string taxFreeLabel = "C";

        /// <summary>
        /// The server field is assigned before LocalConfiguration runs, because that method calls
        /// into the server; reordering these lines would make it dereference a null field.
        /// </summary>
        public EsirConfigurationValidator(string host, string putanjaServisa, short brojKase, PaperSizeEnum paperSize, IPrinterConfigurator configurator,bool activateLicence, IServer server)
        {
            Logger.Log.Info($"EsirConfigurationValidator started at: {DateTime.Now}");
            this.parameters = new EsirInitParameters();
            this.server = server;
            this.parameters.SqlConnection = string.Format(connection, host);
            // Fills SifraPreduzeca, JezikId, FkOrgJedinica, UserDeviceName and the online
            // fiscalization configuration from the server before the caller-supplied values are
            // copied in below.
            LocalConfiguration(brojKase);
            parameters.PutanjaServisa = putanjaServisa;
            parameters.BrojKase = brojKase;
            parameters.PaperSize = paperSize;
            parameters.ActivateLicence = activateLicence;
            parameters.PrinterConfigurator = configurator;
            Logger.Log.Info($"EsirConfigurationValidator finished at: {DateTime.Now}");
        }

        /// <summary>
        /// Needs no database host. The online configuration comes from a local HostDummy instead of
        /// the server field, which is left unassigned, and SqlConnection is never set.
        /// </summary>
        public EsirConfigurationValidator(string putanjaServisa, short brojKase, PaperSizeEnum paperSize, IPrinterConfigurator configurator)
        {
            Logger.Log.Info($"EsirConfigurationValidator started at: {DateTime.Now}");
            this.parameters = new EsirInitParameters();
            IServer server = new HostDummy();

            parameters.SifraPreduzeca = sifraPreduzeca;
            parameters.JezikId = jezikId;
            parameters.FkOrgJedinica = fkOrgJedinica;

            parameters.PutanjaServisa = putanjaServisa;
            parameters.BrojKase = brojKase;
            parameters.PaperSize = paperSize;

            IGetConfiguration getConfiguration = new GetConfiguration();
            // Only this constructor sets TaxFreeLabel on the request object. The host path relies
            // on whatever the server puts into the object it is given.
            getConfiguration.TaxFreeLabel = taxFreeLabel;

            // The request object, with only TaxFreeLabel filled in, is passed to the dummy host to
            // produce the payment mapping used later by initialization.
            IFiscalizationOnLineConfiguration fiscalizationOnLineConfiguration = server.FiscalizationOnLineConfiguration(getConfiguration);
            parameters.FiscalizationOnLineConfiguration = fiscalizationOnLineConfiguration;

            parameters.PrinterConfigurator = configurator;

            Logger.Log.Info($"EsirConfigurationValidator finished at: {DateTime.Now}");

        }

        public IEsirInitParameters Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Uses a single GetConfiguration object as both the output of server.GetConfiguration and
        /// the input of FiscalizationOnLineConfiguration, so the second call sees the values that
        /// the first call wrote.
        /// </summary>
        private void LocalConfiguration(short brojKase)
        {

            IGetConfiguration getConfiguration = new GetConfiguration();

            server.GetConfiguration(brojKase, getConfiguration);

            // Dobijanje informacija iz HUBIE baze

            parameters.SifraPreduzeca = getConfiguration.SifraPreduzeca;
            parameters.JezikId = getConfiguration.JezikId;
            parameters.FkOrgJedinica = getConfiguration.FkOrgJedinica;
            parameters.UserDeviceName = getConfiguration.UserDeviceName;

            // The result must not be null: EsirInternalInitialize later reads its PaymentsPos2PU
            // without a null check.
            IFiscalizationOnLineConfiguration fiscalizationOnLineConfiguration = server.FiscalizationOnLineConfiguration(getConfiguration);
            parameters.FiscalizationOnLineConfiguration = fiscalizationOnLineConfiguration;

        }

        /// <summary>
        /// Optional certificate and proxy data. When it is null, initialization passes nulls and a
        /// 60 second timeout. It must be assigned before EsirInternalInitialize is constructed to
        /// have any effect.
        /// </summary>
        public CertificateData CertificateVpfrInit { get; set; }

    }

    /// <summary>
    /// Mutable carrier passed to the server, which reads and fills its properties during
    /// configuration lookups.
    /// </summary>
    public class GetConfiguration : IGetConfiguration
    {

        public int SifraPreduzeca
        {
            get;
            set;
        }

        public int JezikId
        {
            get;
            set;
        }

        public int FkOrgJedinica
        {
            get;
            set;
        }

        public string TaxFreeLabel
        {
            get;
            set;
        }

        public string UserDeviceName
        {
            get;
            set;
        }

        public GetConfiguration() { }

    }

    /// <summary>
    /// Holds the payment mapping sent to initialization and a tax-free label that is fixed at
    /// construction.
    /// </summary>
    public class FiscalizationOnLineConfiguration : IFiscalizationOnLineConfiguration
    {
        private readonly string _taxFreeLabel;

        public FiscalizationOnLineConfiguration(string taxFreeLabel)
        {
            // Starts as an empty map, so callers can add entries without a null check; the public
            // setter can still replace it with another map or with null.
            PaymentsPos2PU = new Dictionary<int, string>();
            _taxFreeLabel = taxFreeLabel;
        }

        public Dictionary<int, string> PaymentsPos2PU
        {
            get;
            set;
        }

        public string TaxFreeLabel
        {
            get { return _taxFreeLabel; }
        }

    }

    /// <summary>
    /// Maps display labels to values for UI lists. Dictionary.Add throws on a repeated key, so
    /// every label within one method must stay unique.
    /// </summary>
    public class EsirDictionary
    {
        /// <summary>
        /// Builds a label-to-value map of assembly and device attributes for display. The L-PFR
        /// entry carries a single space rather than a value, which gives that label an
        /// empty-looking line.
        /// </summary>
        internal static IDictionary<String, String> AddAttributesDictionary(AssemblyInfoAttributes attributes)
        {
            IDictionary<String, String> dicAttributes = new Dictionary<String, String>();
            dicAttributes.Add("Kompanija", attributes.AssemblyCompany);
            dicAttributes.Add("Proizvod", attributes.AssemblyProduct);
            dicAttributes.Add("Opis proizvoda", attributes.AssemblyDescription);
            dicAttributes.Add("Serijski broj", attributes.SerialNumber);
            dicAttributes.Add("Verzija", attributes.AssemblyVersion);
            dicAttributes.Add("L-PFR", " ");
            dicAttributes.Add("Uid", attributes.Uid);
            dicAttributes.Add("Model", attributes.Model);
            dicAttributes.Add("Secure element version", attributes.SecureElementVersion);
            dicAttributes.Add("Software version", attributes.SoftWareVersion);
            dicAttributes.Add("Device serial number", attributes.DeviceSerialNumber);
            dicAttributes.Add("Last invoice number", attributes.LastInvoiceNumber);

            return dicAttributes;
        }

        public static Dictionary<string, InvoiceTypeEnum> GetInvoiceTypeList()
        {
            Dictionary<string, InvoiceTypeEnum> list = new Dictionary<string, InvoiceTypeEnum>();
            list.Add("Običan", InvoiceTypeEnum.Normal);
            list.Add("Predračun", InvoiceTypeEnum.ProForma);
            list.Add("Kopija", InvoiceTypeEnum.Copy);
            list.Add("Obuka", InvoiceTypeEnum.Training);
            list.Add("Avans", InvoiceTypeEnum.Advance);

            return list;
        }

        public static Dictionary<string, PaymentTypeEnum> GetPaymentTypeList()
        {
            Dictionary<string, PaymentTypeEnum> list = new Dictionary<string, PaymentTypeEnum>();
            list.Add("Ostala plaćanja", PaymentTypeEnum.Other);
            list.Add("Gotovina", PaymentTypeEnum.Cash);
            list.Add("Kartica", PaymentTypeEnum.Card);
            list.Add("Ček", PaymentTypeEnum.Check);
            list.Add("Prenos na račun", PaymentTypeEnum.WireTransfer);
            list.Add("Vaučer", PaymentTypeEnum.Voucher);
            list.Add("Mobilni novac", PaymentTypeEnum.MobileMoney);

            return list;
        }

        public static Dictionary<string, TransactionTypeEnum> GetTransactionTypeList()
        {
            Dictionary<string, TransactionTypeEnum> list = new Dictionary<string, TransactionTypeEnum>();
            list.Add("Prodaja", TransactionTypeEnum.Sale);
            list.Add("Refundacija", TransactionTypeEnum.Refund);

            return list;
        }

        public static Dictionary<string, BuyerIdType> GetBuyerIdTypeList()
        {
            Dictionary<string, BuyerIdType> list = new Dictionary<string, BuyerIdType>();
            // The empty-string key maps to NULL, so a blank selection in a list resolves to "no
            // buyer id".
            list.Add(string.Empty, BuyerIdType.NULL);
            list.Add("PIB KUPCA", BuyerIdType.PIB_KUPCA);
            list.Add("JMBG (DOMAĆE FIZIČKO LICE)", BuyerIdType.JMBG);
            list.Add("BROJ LIČNE KARTE", BuyerIdType.BROJ_LK);
            list.Add("BROJ IZBEGLIČKE LEGITIMACIJE", BuyerIdType.BROJ_IZBEGLICKE_LEG);
            list.Add("EBS (STRANO FIZIČKO LICE SA BORAVKOM U RS)", BuyerIdType.EBS);
            list.Add("BROJ PASOŠA (DOMAĆE FIZIČKO LICE)", BuyerIdType.PASOS_DOMACI);
            list.Add("BROJ PASOŠA (STRANO FIZIČKO LICE)", BuyerIdType.PASOS_STRANI);
            list.Add("BROJ DIPLOMATSKE LEGITIMACIJE", BuyerIdType.BROJ_DIPL_LEG);
            list.Add("BROJ LIČNE KARTE MDK", BuyerIdType.BROJ_LK_MDK);
            list.Add("BROJ LIČNE KARTE MNE", BuyerIdType.BROJ_LK_MNE);
            list.Add("BROJ LIČNE KARTE ALB", BuyerIdType.BROJ_LK_ALB);
            list.Add("BROJ LIČNE KARTE BIH", BuyerIdType.BROJ_LK_BIH);
            list.Add("PORESKI ID IZ STRANE DRŽAVE (TIN)", BuyerIdType.PIB_STRANI_TIN);
            return list;
        }

        public static Dictionary<string, BuyerCostCenterIdType> GetBuyerCostCenterIdTypeList()
        {
            Dictionary<string, BuyerCostCenterIdType> list = new Dictionary<string, BuyerCostCenterIdType>();
            // As with buyer id types, an empty label maps to NULL for "no cost center id".
            list.Add(string.Empty, BuyerCostCenterIdType.NULL);
            list.Add("Broj ZPPPDV", BuyerCostCenterIdType.Broj_ZPPPDV);
            list.Add("Broj obrasca operatera za refakciju", BuyerCostCenterIdType.Broj_obrasca_ref);
            list.Add("Broj SNPDV", BuyerCostCenterIdType.Broj_SNPDV);
            list.Add("Broj LNPDV", BuyerCostCenterIdType.Broj_LNPDV);
            list.Add("Broj PPO-PDV", BuyerCostCenterIdType.Broj_PPOPDV);
            list.Add("Broj ZPPO-PDV", BuyerCostCenterIdType.Broj_ZPPOPDV);
            list.Add("Broj MPPO-PDV", BuyerCostCenterIdType.Broj_MPPOPDV);
            list.Add("Broj IPPO-PDV", BuyerCostCenterIdType.Broj_IPPOPDV);
            list.Add("Broj jednonamenskog vaučera (ukoliko ima broj)", BuyerCostCenterIdType.BrojJednonamenskogVaucera);
            return list;
        }

    }

    /// <summary>
    /// Turns the string status codes returned by a status call into a single Errors object, or into
    /// null when nothing blocks the caller.
    /// </summary>
    internal class EsirErrorParser
    {

        /// <summary>
        /// Returns null for a null or empty list. Each entry is normalised by trimming and removing
        /// '/' and '"' characters, then looked up; entries with no known message are skipped.
        /// Error-state messages are joined with newlines into one ServiceAuthentication error,
        /// unless AllowPinEntryOnInit holds, in which case null is returned even when errors were
        /// found.
        /// </summary>
        internal static Errors CheckGetStatusMessages(List<string> gsList)
        {
            Errors _errors = null;

            if (gsList == null || gsList.Count == 0)
            {
                return _errors;
            }

            string errorMessages = string.Empty;

            foreach (string val in gsList)
            {
                LpfrMessagesType message = LpfrMessage.GetMessages(val.Trim().Replace(@"/", "").Replace("\"", ""));

                if (message != null)
                {


                    // Exceptional1300 depends only on the whole list, so the first recognised
                    // message decides: for a list holding just "1300", a SmartCardNotPresent error
                    // is returned at once, whatever state 1300 itself has.
                    if (Exceptional1300(gsList))
                    {
                        Logger.Log.Info($"EsirErrorParser.CheckGetStatusMessages >> Exceptional1300 << MessageState={message.MessageState} forced AS ERROR to prevent pin on AlbenoFiscalHelperSrb.GetStatus,Message={message.Message}");
                        _errors = new Errors(LpfrMessagesType.SmartCardNotPresent.Message, ErrorType.ServiceAuthentication);
                        return _errors;
                    }
                    else
                    {
                        Logger.Log.Info($"EsirErrorParser.CheckGetStatusMessages MessageState={message.MessageState},Message={message.Message}");

                        if (message.MessageState == LpfrMessagesState.Error)
                        {
                            errorMessages += message.Message + Environment.NewLine;
                        }
                    }
                }


            }

            // Example: the list ["1500", "2400", X], where X is an error code, collects X's
            // message but still returns null, because both 1500 and 2400 are present.
            bool bAllowPinEntryOnInit = AllowPinEntryOnInit(gsList);

            if (string.IsNullOrEmpty(errorMessages) || bAllowPinEntryOnInit)
            {
                return _errors;
            }

            return _errors = new Errors(errorMessages, ErrorType.ServiceAuthentication);
        }

        /// <summary>
        /// True only when the list has exactly one entry and that entry normalises to "1300". For
        /// example, ["\"1300\""] gives true, while ["1300", "1500"] gives false because the count
        /// is 2.
        /// </summary>
        private static bool Exceptional1300(List<string> gsList)
        {
            bool bExceptional1300 = false;

            // if GetStatus has only one message, 1300, forces user to insert pek. This is a workaround untile following situation is fixed on LPFR
            foreach (string val in gsList)
            {
                string statusCode = val.Trim().Replace(@"/", "").Replace("\"", "");
                if (statusCode == "1300")
                {
                    bExceptional1300 = true;
                }
            }
            return bExceptional1300 && gsList.Count==1;
        }

        /// <summary>
        /// True only when both "1500" and "2400" appear after normalisation, in any order; either
        /// code alone gives false.
        /// </summary>
        private static bool AllowPinEntryOnInit(List<string> gsList)
        {
            bool bTwoFactorAuth = false;
            bool b2400 = false;

            foreach (string val in gsList)
            {
                     string statusCode = val.Trim().Replace(@"/","").Replace("\"","");

                     if (statusCode == "1500") // dvofaktorska autentodikacija aktivna
                     {
                         bTwoFactorAuth = true;
                     }

                     if (statusCode == "2400") // filter aktivan
                     {
                         b2400 = true;
                     }

            }
            

            if (bTwoFactorAuth == false)
            {
                return false;
            }

            return b2400;
        }

    }

    /// <summary>
    /// Only declares the OnMessageReceived event that the interface requires; nothing in this class
    /// raises it.
    /// </summary>
    public class OnMessageReceivedInform : IOnMessageReceivedInform
    {
        public event OnMessageReceivedHandler OnMessageReceived;

    }

    /// <summary>
    /// Immutable pair of message text and display type; the message is always set by the
    /// constructor, replacing its initial empty string.
    /// </summary>
    public class MessageReceivedDisplay
    {
        private MessageReceivedDisplayType displayType;
        private string message = string.Empty;

        public MessageReceivedDisplay(string message, MessageReceivedDisplayType displayType)
        {
            this.message = message;
            this.displayType = displayType;
        }

        public string Message
        {
            get { return message; }
        }

        public MessageReceivedDisplayType DisplayType
        {
            get { return displayType; }
        }
    }

    /// <summary>
    /// Plain settings bag, filled by EsirConfigurationValidator and read by EsirInternalInitialize
    /// when it calls the fiscal helper.
    /// </summary>
    public class EsirInitParameters : IEsirInitParameters
    {

        public string SqlConnection
        {
            get;
            set;
        }

        public int SifraPreduzeca
        {
            get;
            set;
        }

        public int JezikId
        {
            get;
            set;
        }

        public string PutanjaServisa
        {
            get;
            set;
        }

        public int FkOrgJedinica
        {
            get;
            set;
        }

        public short BrojKase
        {
            get;
            set;
        }

        public IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration
        {
            get;
            set;
        }

        public PaperSizeEnum PaperSize
        {
            get;
            set;
        }

        public IPrinterConfigurator PrinterConfigurator
        {
            get;
            set;
        }

        public string UserDeviceName
        {
            get;
            set;
        }

        public bool ActivateLicence
        {
            get;
            set;
        }

        public EsirInitParameters() { }

    }

    /// <summary>
    /// Serial printer settings, fixed at construction and logged once when the object is created.
    /// </summary>
    public class PrinterConfigurator : IPrinterConfigurator
    {

        private int portNo;
        private int baudRate;
        private PrinterProtocolType printerProtocolType;
        private QrCodeGenerateType qrCodeType;

        public PrinterConfigurator(int portNo, int baudRate, PrinterProtocolType printerProtocolType, QrCodeGenerateType qrCodeType)
        {
            this.portNo = portNo;
            this.baudRate = baudRate;
            this.printerProtocolType = printerProtocolType;
            this.qrCodeType = qrCodeType;
            Logger.Log.Info($"PrinterConfigurator parameters: portNo={portNo}, baudRate={baudRate}, printerProtocolType={printerProtocolType}, qrCodeType={qrCodeType}");
        }

        public int PortNo
        {
            get { return portNo; }
        }

        public int BaudRate
        {
            get { return baudRate; }
        }

        public PrinterProtocolType ProtocolType
        {
            get { return printerProtocolType; }
        }

        public QrCodeGenerateType QrCodeType
        {
            get { return qrCodeType; }
        }

    }

    /// <summary>
    /// Runs the fiscal helper's initialization inside the constructor and keeps the returned
    /// message for each SDCType. Initialize then only looks up that stored result, so constructing
    /// this object is the expensive step and can fail with an exception.
    /// </summary>
    public class EsirInternalInitialize : IEsirInitialize
    {
        private EsirConfigurationValidator validator;
        private IDictionary<SDCType, String> onInitialize;

        public EsirInternalInitialize(EsirConfigurationValidator validator)
        {
            this.validator = validator;
            // OnInitialize has to run before the two log calls, because LogInitializeDictionary
            // needs its result, and the global service type logged afterwards may already have
            // been changed by initialization.
            this.onInitialize = OnInitialize();
            LogInitializeDictionary(onInitialize);
            LogInitializeEsirConfigurationValidator(validator);
        }

        /// <summary>
        /// Finds the stored message for the requested type. A missing or empty message means
        /// success: the global TipServisa is set to that type and null is returned. A non-empty
        /// message becomes a PFRException error, and the global setting is left unchanged.
        /// </summary>
        public Errors Initialize(SDCType checkStatus)
        {
            try
            {
                string initMessage = string.Empty;

                if (onInitialize.ContainsKey(checkStatus))
                {
                    initMessage = onInitialize[checkStatus];
                }

                Errors _errors = string.IsNullOrEmpty(initMessage) ? null : new Errors(initMessage, ErrorType.PFRException);

                if (_errors == null)
                {
                    AlbenoFiscalHelperSrb.TipServisa = checkStatus;
                }

                return _errors;

            }
            catch (Exception e)
            {
                Logger.Log.Warn("Exception has been caught on EsirInternalInitialize.", e);
                return new Errors("Greška prilikom inicijalizacije L-PFR. " + e.Message, ErrorType.ServiceAuthentication);
            }
        }

        /// <summary>
        /// Logs each SDCType that reported a non-empty message; these are the types that Initialize
        /// will later refuse. Logging failures are caught so that they cannot stop construction.
        /// </summary>
        private void LogInitializeDictionary(IEnumerable<KeyValuePair<SDCType, String>> onInitialize)
        {
            try
            {
                foreach (KeyValuePair<SDCType, String> entry in onInitialize)
                {
                    if (!string.IsNullOrEmpty(entry.Value))
                    {
                        Logger.Log.Error($"EsirInternalInitialize Initialize >> LogInitializeDictionary: SDCType = {entry.Key}, message = {entry.Value}");
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Log.Warn("Exception has been caught on LogInitializeDictionary.", e);
            }

        }

        private void LogInitializeEsirConfigurationValidator(EsirConfigurationValidator validator)
        {
            if (validator.CertificateVpfrInit != null)
            {
                // The Pak and proxy password are written as "***" when present and as empty when
                // absent; the serial, timeout, address and user name are logged as they are.
                Logger.Log.Info(String.Format("EsirInternalInitialize PFR certificate elements (CertificateVpfrInit): Pak={0}, Serial={1}, VsdcProxyTimeOut={2}, VsdcProxyAddress={3}, VsdcProxyUserName={4},VsdcProxyPassword={5}", string.IsNullOrEmpty(validator.CertificateVpfrInit.Pak) ? string.Empty : "***", validator.CertificateVpfrInit.Serial, validator.CertificateVpfrInit.VsdcProxyTimeOut, validator.CertificateVpfrInit.VsdcProxyAddress, validator.CertificateVpfrInit.VsdcProxyUserName, string.IsNullOrEmpty(validator.CertificateVpfrInit.VsdcProxyPassword) ? string.Empty : "***"));
            }

            // Replaces whatever follows "password=" up to the next ';', in any letter case, with
            // *** before logging. A null connection string, as left by the hostless constructor,
            // becomes empty.
            string safeSqlConnection = System.Text.RegularExpressions.Regex.Replace(validator.Parameters.SqlConnection ?? string.Empty, "password=[^;]*", "password=***", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            Logger.Log.Info(String.Format("EsirInternalInitialize Initialize: SqlConnection={0}, SifraPreduzeca={1}, JezikId={2}, PutanjaServisa={3}, FkOrgJedinica={4}, BrojKase={5}, PaperSize={6}, DefaultSDCType={7}", safeSqlConnection, validator.Parameters.SifraPreduzeca, validator.Parameters.JezikId, validator.Parameters.PutanjaServisa, validator.Parameters.FkOrgJedinica, validator.Parameters.BrojKase, validator.Parameters.PaperSize, TipServisa));

        }

        /// <summary>
        /// When CertificateVpfrInit is null, the certificate and proxy arguments are null and the
        /// timeout is 60. After initialization it sets the user device name and runs licensing, in
        /// that order, so both run on the freshly initialized helper. It returns the helper's
        /// per-type message map.
        /// </summary>
        private IDictionary<SDCType, String> OnInitialize()
        {
            var response = AlbenoFiscalHelperSrb.Initialize(validator.Parameters.SqlConnection, validator.Parameters.SifraPreduzeca, validator.Parameters.JezikId, validator.Parameters.PutanjaServisa, validator.Parameters.FkOrgJedinica, validator.Parameters.BrojKase, validator.Parameters.FiscalizationOnLineConfiguration.PaymentsPos2PU, validator.Parameters.PaperSize, (validator.CertificateVpfrInit == null) ? null : validator.CertificateVpfrInit.Pak, (validator.CertificateVpfrInit == null) ? null : validator.CertificateVpfrInit.Serial, (validator.CertificateVpfrInit == null) ? 60 : validator.CertificateVpfrInit.VsdcProxyTimeOut, (validator.CertificateVpfrInit == null) ? null : validator.CertificateVpfrInit.VsdcProxyAddress, (validator.CertificateVpfrInit == null) ? null : validator.CertificateVpfrInit.VsdcProxyUserName, (validator.CertificateVpfrInit == null) ? null : validator.CertificateVpfrInit.VsdcProxyPassword);

            IEsirDataManager dataManager = new EsirDataManager();
            dataManager.SetUserDeviceName(validator.Parameters.UserDeviceName);
            dataManager.LPFRLicencing(validator.Parameters.ActivateLicence);

            return response;
        }

    }

    /// <summary>
    /// Wraps two follow-up calls to the fiscal helper that are made after initialization; neither
    /// of them reports failure back to its caller.
    /// </summary>
    internal class EsirDataManager : IEsirDataManager
    {
        /// <summary>
        /// Sets the helper's user device name only when it is currently unset, so an existing name
        /// is never overwritten. A failure while reading the current name counts as unset, and an
        /// empty buffer stops the method without calling the helper.
        /// </summary>
        public void SetUserDeviceName(string buffer)
        {
            string sUserDeviceName;

            try
            {
                sUserDeviceName = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.EsirData.UserDeviceName;   // ovde moze dovdoi do exceptiona jer UserDevice ne mora bit nikad inicijalizovan
            }
            catch
            {
                Logger.Log.Info($"Exception was thrown while parsing AlbenoFiscalHelperSrb.EsirData.UserDeviceName");
                sUserDeviceName = string.Empty;
            }

            if (string.IsNullOrEmpty(sUserDeviceName))
            {
                //calling only when userDeviceName is not set
                if (string.IsNullOrEmpty(buffer))
                {
                    Logger.Log.Info($"Input buffer is {"null / empty"}; SetUserDeviceName {"aborted"}:");
                    return;
                }
                Logger.Log.Info($"calling SetUserDeviceName method /UserDeviceName is null or empty/");
                BaseResponse response = AlbenoFiscalHelperSrb.SetUserDeviceName(buffer);

                // The response is only logged; a failed set leaves the name empty, and the same
                // check will try again on the next call.
                if (response.IsOK)
                {
                    Logger.Log.Info($"SetUserDeviceName method finished; UserDeviceName set to: {buffer}");
                }
                else
                {
                    Logger.Log.Info($"SetUserDeviceName method finished with errors; UserDeviceName NOT set to: {buffer}");
                }

            }

        }

        /// <summary>
        /// Calls the helper's licensing only when activate is true; the result is only written to
        /// the log.
        /// </summary>
        public void LPFRLicencing(bool activate)
        {
            if (activate)
            {
                Logger.Log.Info($"Enterning LPFRLicencing method");
                BaseResponse getResponse = AlbenoFiscalHelperSrb.LPFRLicencing();
                Logger.Log.Info($"LPFRLicencing method finished; getResponse.IsOK: {getResponse.IsOK}");
            }
            else
            {
                Logger.Log.Info($"LPFRLicencing skipped, activate licence parameter was false");
            }
        }

    }

    /// <summary>
    /// Converts helper status data into Taxes and TaxGroup objects and searches the current tax
    /// set.
    /// </summary>
    internal class EsirObjectConvert
    {
        /// <summary>
        /// Returns an empty list when the status or its current rates are null. Otherwise the
        /// current rates come first, marked Current, followed by every entry of allTaxRates whose
        /// validFrom differs from the current one, so the current set is not listed twice. Rates
        /// are rounded to two places away from zero, for example 19.995 becomes 20.00 and 9.994
        /// becomes 9.99.
        /// </summary>
        internal static List<Taxes> GetTaxList(GetStatusResponse statResp)
        {
            List<Tax> tList;
            TaxGroup taxGroup;

            Taxes taxes = new Taxes();
            List<Taxes> listOfTaxes = new List<Taxes>();

            if (statResp == null || statResp.currentTaxRates == null)
            {
                return listOfTaxes;
            }

            taxes.ValidFrom = statResp.currentTaxRates.validFrom;
            taxes.Current = true;
            taxes.TaxGroups = new List<TaxGroup>();

            foreach (TaxCategorySDC gr in statResp.currentTaxRates.taxCategories)
            {
                taxGroup = new TaxGroup();
                taxGroup.Name = gr.name;
                tList = new List<Tax>();

                foreach (TaxRate t in gr.taxRates)
                {
                    tList.Add(new Tax()
                    {
                        FiscalLabel = t.label,
                        Rate = decimal.Round(t.rate, 2, MidpointRounding.AwayFromZero)
                    });
                }
                taxGroup.Taxes = tList;
                taxes.TaxGroups.Add(taxGroup);
            }

            listOfTaxes.Add(taxes);

            // Only an exact validFrom match skips an entry, so each other entry of allTaxRates is
            // added as a separate non-current Taxes item.
            foreach (TaxRateGroupSDC allTax in statResp.allTaxRates)
            {
                if (allTax.validFrom != statResp.currentTaxRates.validFrom)
                {
                    taxes = new Taxes();
                    taxes.ValidFrom = allTax.validFrom;
                    taxes.Current = false;
                    taxes.TaxGroups = new List<TaxGroup>();

                    foreach (TaxCategorySDC gr in allTax.taxCategories)
                    {
                        taxGroup = new TaxGroup();
                        taxGroup.Name = gr.name;
                        tList = new List<Tax>();

                        foreach (TaxRate t in gr.taxRates)
                        {
                            tList.Add(new Tax()
                            {
                                FiscalLabel = t.label,
                                Rate = decimal.Round(t.rate, 2, MidpointRounding.AwayFromZero)
                            });
                        }

                        taxGroup.Taxes = tList;
                        taxes.TaxGroups.Add(taxGroup);

                    }
                    listOfTaxes.Add(taxes);
                }
            }

            return listOfTaxes;
        }

        /// <summary>
        /// Compares labels without regard to case by upper-casing both sides, and returns the first
        /// match within the current tax sets, or null. The label argument must not be null, since
        /// ToUpper is called on it.
        /// </summary>
        internal static Tax GetCurrentTaxByLabel(string label)
        {
            foreach (Taxes s in Configuration.GetAllTaxes)
            {
                if (s.Current)
                {
                    foreach (TaxGroup sg in s.TaxGroups)
                    {
                        foreach (Tax ss in sg.Taxes)
                        {
                            if (ss.FiscalLabel.ToUpper() == label.ToUpper())
                            {
                                return ss;
                            }
                        }
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Returns the first tax of the first group named "VAT-EXCL", in any case, within a current
        /// tax set, or null when there is none; the inner loop only serves to take that group's
        /// first tax.
        /// </summary>
        internal static Tax GetCurrentTaxFree()
        {
            foreach (Taxes s in Configuration.GetAllTaxes)
            {
                if (s.Current)
                {
                    foreach (TaxGroup sg in s.TaxGroups)
                    {
                        foreach (Tax ss in sg.Taxes)
                        {
                            if (sg.Name.ToUpper() == "VAT-EXCL")
                            {
                                return ss;
                            }
                        }
                    }
                }
            }
            return null;
        }

    }


    /// <summary>
    /// Event data that passes an INotificatorHelper to file-watcher handlers; the helper is fixed
    /// at construction.
    /// </summary>
    public class FileWatcherEventArgs : EventArgs
    {

        private INotificatorHelper notifyHelper;

        public FileWatcherEventArgs(INotificatorHelper notifyHelper)
        {
            this.notifyHelper = notifyHelper;
        }

        public INotificatorHelper NotifyHelper
        {
            get { return this.notifyHelper; }
        }
    }


}
