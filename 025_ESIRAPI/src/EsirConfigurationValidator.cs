/*
 * Builds the parameter set that the fiscal helper needs at startup and holds the optional PFR
 * certificate data that goes with it. The full constructor asks a server object for company,
 * language, org unit and device name by register number, and puts the host into the SQL connection
 * string. The short constructor uses fixed defaults and a HostDummy, and sets no connection
 * string. EsirInternalInitialize reads both Parameters and CertificateVpfrInit in its constructor,
 * so the certificate must be assigned before that. The file also defines the configuration carrier
 * types and lookup tables that map Serbian display labels to the helper's enum values.
 */
using ESIR_API.Hosts;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace ESIR_API
{
  public class EsirConfigurationValidator
  {
    /// <summary>
    /// Composite format whose {0} slot receives the host argument of the first constructor through
    /// string.Format.
    /// </summary>
    private const string connection = "data source={0};initial catalog=hubie_pos;user id=<user>;password=<password>";
    /// <summary>
    /// Read by LocalConfiguration, so it must be assigned before that call; only the full
    /// constructor sets it, as the short one uses a local HostDummy instead.
    /// </summary>
    private IServer server;
    private Host host;
    /// <summary>
    /// Assigned a fresh EsirInitParameters in each constructor, so the null initializer never
    /// survives construction.
    /// </summary>
    private readonly IEsirInitParameters parameters = null;

    /// <summary>
    /// Fixed values that the short constructor copies in place of server-supplied company, language
    /// and org-unit values.
    /// </summary>
    private readonly int sifraPreduzeca = 1;
    private readonly int jezikId = 4;
    private readonly int fkOrgJedinica = 2;
    /// <summary>
    /// Tax-free label handed to the server through GetConfiguration in the short constructor only.
    /// </summary>
    private readonly string taxFreeLabel = "C";

    /// <summary>
    /// Create configuration for ESIR component
    /// </summary>
    /// <param name="host">Hostname or IP address of the database server</param>
    /// <param name="putanjaServisa">Services directory path</param>
    /// <param name="brojKase">Store ID number</param>
    /// <param name="paperSize">Define od paper roll according to printer type eg:</param>
    /// <param name="configurator">Printer configurator detail for printer options</param>
    /// <param name="activateLicence">Activates licence based on input devices. Work only if the device is not licenced earlier</param>
    /// <param name="server">Data Source</param>
    public EsirConfigurationValidator(string host, string putanjaServisa, short brojKase, PaperSizeEnum paperSize, IPrinterConfigurator configurator, bool activateLicence, IServer server)
    {
      Logger.Log.Info($"EsirConfigurationValidator started at: {System.DateTime.Now}");
      this.parameters = new EsirInitParameters();
      this.server = server;
      // SqlConnection is set only on this path; the short constructor leaves it unset.
      this.parameters.SqlConnection = string.Format(connection, host);

      // Runs after the server field is assigned because it calls the server. It fills company,
      // language, org unit, device name and the online fiscalization configuration, and the lines
      // below then add the caller's own values.
      LocalConfiguration(brojKase);

      this.parameters.PutanjaServisa = putanjaServisa;
      this.parameters.BrojKase = brojKase;
      this.parameters.PaperSize = paperSize;
      // OnInitialize reads this flag to decide whether licensing runs; the short constructor never
      // sets it, so it stays false there.
      this.parameters.ActivateLicence = activateLicence;

      this.parameters.PrinterConfigurator = configurator;

      Logger.Log.Info($"EsirConfigurationValidator finished at: {System.DateTime.Now}");
    }

    /// <summary>
    /// No database lookup: the fixed field defaults are used, and SqlConnection, UserDeviceName and
    /// ActivateLicence keep their default values.
    /// </summary>
    public EsirConfigurationValidator(string putanjaServisa, short brojKase, PaperSizeEnum paperSize, IPrinterConfigurator configurator)
    {
      Logger.Log.Info($"EsirConfigurationValidator started at: {System.DateTime.Now}");
      this.parameters = new EsirInitParameters();
      IServer server = new HostDummy();
      this.parameters.SifraPreduzeca = sifraPreduzeca;
      this.parameters.JezikId = jezikId;
      this.parameters.FkOrgJedinica = fkOrgJedinica;
      this.parameters.PutanjaServisa = putanjaServisa;
      this.parameters.BrojKase = brojKase;
      this.parameters.PaperSize = paperSize;


      // Only TaxFreeLabel is set here, so the server call sees zero for the numeric fields.
      IGetConfiguration getConfig = new GetConfiguration() { TaxFreeLabel = taxFreeLabel };

      // The result must be non-null, because OnInitialize later reads its PaymentsPos2PU.
      IFiscalizationOnLineConfiguration fConfig = server.FiscalizationOnLineConfiguration(getConfig);

      this.parameters.FiscalizationOnLineConfiguration = fConfig;

      this.parameters.PrinterConfigurator = configurator;

      Logger.Log.Info($"EsirConfigurationValidator finished at: {System.DateTime.Now}");
    }

    /// <summary>
    /// Returns the same instance every time, so changes made through it are seen by
    /// EsirInternalInitialize.
    /// </summary>
    public IEsirInitParameters Parameters
    {
      get { return parameters; }
    }

    /// <summary>
    /// Passes an empty GetConfiguration to the server and then copies whatever values the call left
    /// on it. The same object then goes to FiscalizationOnLineConfiguration, so that second call
    /// sees the filled values.
    /// </summary>
    private void LocalConfiguration(short brojKase)
    {
      IGetConfiguration getConfig = new GetConfiguration();
      server.GetConfiguration(brojKase, getConfig);
      this.parameters.SifraPreduzeca = getConfig.SifraPreduzeca;
      this.parameters.JezikId = getConfig.JezikId;
      this.parameters.FkOrgJedinica = getConfig.FkOrgJedinica;
      this.parameters.UserDeviceName = getConfig.UserDeviceName;

      IFiscalizationOnLineConfiguration fConfig = server.FiscalizationOnLineConfiguration(getConfig);
      this.parameters.FiscalizationOnLineConfiguration = fConfig;
    }

    /// <summary>
    /// Never set by either constructor. When it stays null, OnInitialize passes null for PAK,
    /// serial and proxy settings and a timeout of 60.
    /// </summary>
    private CertificateData certificateVpfrInit;
    public CertificateData CertificateVpfrInit
    {
      get => certificateVpfrInit;
      set => certificateVpfrInit = value;
    }
  }

  /// <summary>
  /// Mutable carrier that is passed to the server calls and read back afterwards.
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
  }
  /// <summary>
  /// PaymentsPos2PU starts as an empty map and can be replaced, while TaxFreeLabel is fixed at
  /// construction.
  /// </summary>
  public class FiscalizationOnLineConfiguration : IFiscalizationOnLineConfiguration
  {
    private readonly string _taxFreeLabel;
    public FiscalizationOnLineConfiguration(string taxFreeLabel)
    {
      this.PaymentsPos2PU = new Dictionary<int, string>();
      _taxFreeLabel = taxFreeLabel;
    }

    public Dictionary<int, string> PaymentsPos2PU { get; set; }

    public string TaxFreeLabel
    {
      get
      {
        return _taxFreeLabel;
      }
    }
  }
  /// <summary>
  /// Each method builds a new dictionary on every call, so a caller may change the result without
  /// affecting later calls.
  /// </summary>
  public class EsirDictionary
  {
    /// <summary>
    /// Keys are distinct literals added in a fixed order, so Add never meets a duplicate; values
    /// come straight from the attributes and may be null.
    /// </summary>
    internal static IDictionary<string, string> AddAttributesDictionary(AssemblyInfoAttributes attributes)
    {
      IDictionary<string, string> attrb = new Dictionary<string, string>();
      attrb.Add("Kompanija", attributes.AssemblyCompany);
      attrb.Add("Proizvod", attributes.AssemblyProduct);
      attrb.Add("Opis proizvoda", attributes.AssemblyDescription);
      attrb.Add("Serijski broj", attributes.SerialNumber);
      attrb.Add("Verzija", attributes.AssemblyVersion);
      attrb.Add("L-PFR", " ");
      attrb.Add("Uid", attributes.Uid);
      attrb.Add("Model", attributes.Model);
      attrb.Add("Secure element version", attributes.SecureElementVersion);
      attrb.Add("Software version", attributes.SoftWareVersion);
      attrb.Add("Device serial number", attributes.DeviceSerialNumber);
      attrb.Add("Last invoice number", attributes.LastInvoiceNumber);
      return attrb;
    }

    /// <summary>
    /// Maps the display names of invoice types to the helper's InvoiceTypeEnum values.
    /// </summary>
    public static Dictionary<string, InvoiceFiscalizationRequest.InvoiceTypeEnum> GetInvoiceTypeList()
    {
      Dictionary<string, InvoiceFiscalizationRequest.InvoiceTypeEnum> dInvType = new Dictionary<string, InvoiceFiscalizationRequest.InvoiceTypeEnum>
      {
        { "Običan", InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal },
        { "Predračun", InvoiceFiscalizationRequest.InvoiceTypeEnum.Proforma },
        { "Kopija", InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy },
        { "Obuka", InvoiceFiscalizationRequest.InvoiceTypeEnum.Training },
        { "Avans", InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance }
      };
      return dInvType;
    }

    /// <summary>
    /// Maps the display names of payment methods to PaymentTypeEnum values.
    /// </summary>
    public static Dictionary<string, InvoiceFiscalizationRequest.PaymentTypeEnum> GetPaymentTypeList()
    {
      Dictionary<string, InvoiceFiscalizationRequest.PaymentTypeEnum> dPayType = new Dictionary<string, InvoiceFiscalizationRequest.PaymentTypeEnum>
      {
        { "Ostala plaćanja", InvoiceFiscalizationRequest.PaymentTypeEnum.Other },
        { "Gotovina", InvoiceFiscalizationRequest.PaymentTypeEnum.Cash },
        { "Kartica", InvoiceFiscalizationRequest.PaymentTypeEnum.Card },
        { "Ček", InvoiceFiscalizationRequest.PaymentTypeEnum.Cheque },
        { "Prenos na račun", InvoiceFiscalizationRequest.PaymentTypeEnum.WireTransfer },
        { "Vaučer", InvoiceFiscalizationRequest.PaymentTypeEnum.Voucher },
        { "Mobilni novac", InvoiceFiscalizationRequest.PaymentTypeEnum.MobileMoney }
      };
      return dPayType;
    }

    /// <summary>
    /// Only two transaction types are mapped, sale and refund.
    /// </summary>
    public static Dictionary<string, InvoiceFiscalizationRequest.TransactionTypeEnum> GetTransactionTypeList()
    {
      Dictionary<string, InvoiceFiscalizationRequest.TransactionTypeEnum> dTransType = new Dictionary<string, InvoiceFiscalizationRequest.TransactionTypeEnum>
      {
        { "Prodaja", InvoiceFiscalizationRequest.TransactionTypeEnum.Sale },
        { "Refundacija", InvoiceFiscalizationRequest.TransactionTypeEnum.Refund }
      };
      return dTransType;
    }

    /// <summary>
    /// The empty-string key maps to BuyerIdType.NULL, so a blank selection looks up with no
    /// exception.
    /// </summary>
    public static Dictionary<string, BuyerIdType> GetBuyerIdTypeList()
    {
      Dictionary<string, BuyerIdType> dBuyerIdType = new Dictionary<string, BuyerIdType>
      {
        { string.Empty, BuyerIdType.NULL },
        { "PIB KUPCA", BuyerIdType.PIB_KUPCA },
        { "JMBG (DOMAĆE FIZIČKO LICE)", BuyerIdType.JMBG },
        { "BROJ LIČNE KARTE", BuyerIdType.BROJ_LK },
        { "BROJ IZBEGLIČKE LEGITIMACIJE", BuyerIdType.BROJ_IZBEGLICKE_LEG },
        { "EBS (STRANO FIZIČKO LICE SA BORAVKOM U RS)", BuyerIdType.EBS },
        { "BROJ PASOŠA (DOMAĆE FIZIČKO LICE)", BuyerIdType.PASOS_DOMACI },
        { "BROJ PASOŠA (STRANO FIZIČKO LICE)", BuyerIdType.PASOS_STRANI },
        { "BROJ DIPLOMATSKE LEGITIMACIJE", BuyerIdType.BROJ_DIPL_LEG },
        { "BROJ LIČNE KARTE MDK", BuyerIdType.BROJ_LK_MDK },
        { "BROJ LIČNE KARTE MNE", BuyerIdType.BROJ_LK_MNE },
        { "BROJ LIČNE KARTE ALB", BuyerIdType.BROJ_LK_ALB },
        { "BROJ LIČNE KARTE BIH", BuyerIdType.BROJ_LK_BIH },
        { "PORESKI ID IZ STRANE DRŽAVE (TIN)", BuyerIdType.PIB_STRANI_TIN }
      };
      return dBuyerIdType;
    }

    /// <summary>
    /// As with buyer IDs, the empty-string key maps to the NULL member.
    /// </summary>
    public static Dictionary<string, BuyerCostCenterIdType> GetBuyerCostCenterIdTypeList()
    {
      Dictionary<string, BuyerCostCenterIdType> dBuyerCostCId = new Dictionary<string, BuyerCostCenterIdType>
      {
        { string.Empty, BuyerCostCenterIdType.NULL },
        { "Broj ZPPPDV", BuyerCostCenterIdType.Broj_ZPPPDV },
        { "Broj obrasca operatera za refakciju", BuyerCostCenterIdType.Broj_obrasca_ref },
        { "Broj SNPDV", BuyerCostCenterIdType.Broj_SNPDV },
        { "Broj LNPDV", BuyerCostCenterIdType.Broj_LNPDV },
        { "Broj PPO-PDV", BuyerCostCenterIdType.Broj_PPOPDV },
        { "Broj ZPPO-PDV", BuyerCostCenterIdType.Broj_ZPPOPDV },
        { "Broj MPPO-PDV", BuyerCostCenterIdType.Broj_MPPOPDV },
        { "Broj IPPO-PDV", BuyerCostCenterIdType.Broj_IPPOPDV },
        { "Broj jednonamenskog vaučera (ukoliko ima broj)", BuyerCostCenterIdType.BrojJednonamenskogVaucera }
      };
      return dBuyerCostCId;
    }
  }
}
