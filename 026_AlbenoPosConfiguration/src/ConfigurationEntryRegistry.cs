/*
 * Builds a fixed catalogue of the POS configuration layout. It records which subelements exist,
 * which configuration class and element name each uses, and which typed attributes belong to the
 * root element and to each subelement. The constructor fills two dictionaries, one keyed by
 * subelement type and one keyed by element name, and no shown member changes them afterwards.
 * Callers go from the root name or a subelement's element name to its attribute list with
 * GetAllAttributes, or look up a single subelement or attribute by its enum value. Unknown enum
 * values or element names give null or an empty list rather than throwing.
 */
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// An entry type can appear under several elements, so an attribute is identified uniquely only
    /// by element name plus entry type, not by entry type alone.
    /// </summary>
    internal class ConfigurationEntryRegistry : IConfigurationEntryRegistry
    {
        /// <summary>
        /// Keyed by subelement type, so each type has at most one description; Dictionary.Add in
        /// Initialize throws ArgumentException if a type is registered twice.
        /// </summary>
        private IDictionary<PosConfigurationSubelementType, IPosConfigurationSubelementInfo> subelements;
        /// <summary>
        /// The outer key is an element name: either the root name returned by RootElementName or a
        /// subelement's element name. The inner key is the entry type. Keys use the default
        /// case-sensitive string comparison, so EpSignal and Sco must be asked for with exactly
        /// that casing.
        /// </summary>
        private IDictionary<string, IDictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>> attributes;
        
        /// <summary>
        /// All registry contents are created here, so an instance is ready for lookups as soon as
        /// it is constructed.
        /// </summary>
        public ConfigurationEntryRegistry()
        {
            this.Initialize();
        }

        /// <summary>
        /// Fills both tables from scratch, replacing any previous dictionaries. Each Add throws on
        /// a duplicate key, so a repeated subelement type, a repeated element name, or a repeated
        /// entry type within one element stops construction with an exception.
        /// </summary>
        private void Initialize()
        {
            this.subelements = new Dictionary<PosConfigurationSubelementType, IPosConfigurationSubelementInfo>();
            // Each description pairs the enum value with the configuration class built for it and
            // with the element name that also keys its attribute map below. The last argument is
            // true only for FiscalPrinter.
            this.subelements.Add(PosConfigurationSubelementType.Eft, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Eft, typeof(EftConfiguration), "eft", false));
            this.subelements.Add(PosConfigurationSubelementType.FiscalPrinter, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.FiscalPrinter, typeof(FiscalPrinterConfiguration), "fiscal", true));
            this.subelements.Add(PosConfigurationSubelementType.Server, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Server, typeof(ServerConfiguration), "server", false));
            this.subelements.Add(PosConfigurationSubelementType.EpSignal, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.EpSignal, typeof(EpSignalConfiguration), "EpSignal", false));
            // The three serial reader subelements share SerialPortReaderConfiguration and differ
            // only by element name (reader, readerSecondary, readerQR), which is what selects
            // their separate attribute maps.
            this.subelements.Add(PosConfigurationSubelementType.SerialPortPrimaryReader, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.SerialPortPrimaryReader, typeof(SerialPortReaderConfiguration), "reader", false));
            this.subelements.Add(PosConfigurationSubelementType.SerialPortSecondaryReader, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.SerialPortSecondaryReader, typeof(SerialPortReaderConfiguration), "readerSecondary", false));
            this.subelements.Add(PosConfigurationSubelementType.SerialPortQRReader, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.SerialPortQRReader, typeof(SerialPortReaderConfiguration), "readerQR", false));
            this.subelements.Add(PosConfigurationSubelementType.InternalCards, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.InternalCards, typeof(InternalCardsConfiguration), "cards", false));
            this.subelements.Add(PosConfigurationSubelementType.Scale, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Scale, typeof(ScaleConfiguration), "scales", false));
            this.subelements.Add(PosConfigurationSubelementType.CheckoutScale, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.CheckoutScale, typeof(CheckoutScaleConfiguration), "checkoutScale", false));
            this.subelements.Add(PosConfigurationSubelementType.Kpos, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Kpos, typeof(KposConfiguration), "kpos", false));
            this.subelements.Add(PosConfigurationSubelementType.Wpos, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Wpos, typeof(WposConfiguration), "wpos", false));
            this.subelements.Add(PosConfigurationSubelementType.Spos, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Spos, typeof(SposConfiguration), "spos", false));
            this.subelements.Add(PosConfigurationSubelementType.Winservice, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Winservice, typeof(WinServiceConfiguration), "winservice", false));
            this.subelements.Add(PosConfigurationSubelementType.LocalPathStarter, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.LocalPathStarter, typeof(LocalPathStarterExeptionConfiguration), "localpathstarter", false));
            this.subelements.Add(PosConfigurationSubelementType.Sco, new PosConfigurationSubelementInfo(PosConfigurationSubelementType.Sco, typeof(SCOConfiguration), "Sco", false));

            // Each element map must be added before its entries, because attributes[name] throws
            // KeyNotFoundException for a name not yet added. Every subelement name registered
            // above gets a map here, plus one for setup, giving 17 maps.
            this.attributes = new Dictionary<string, IDictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>>();

            // setup is the same string RootElementName returns, so
            // GetAllAttributes(RootElementName) yields these ten entries.
            this.attributes.Add("setup", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            // The third argument is the attribute name inside the element. Names repeat across
            // elements: ptr means PosNumber here, but PrinterName under fiscal, ServerType under
            // server, ScaleModel under scales and CheckoutScaleModel under checkoutScale. A name
            // is therefore only meaningful together with its element.
            this.attributes["setup"].Add(PosConfigurationEntryType.PosNumber, new PosConfigurationEntryInfo(PosConfigurationEntryType.PosNumber, typeof(int), "ptr"));
            // An entry may declare an enum type such as PosModeType instead of a primitive; the
            // declared Type travels with the entry info to whoever reads the value.
            this.attributes["setup"].Add(PosConfigurationEntryType.PosMode, new PosConfigurationEntryInfo(PosConfigurationEntryType.PosMode, typeof(PosModeType), "touch"));
            this.attributes["setup"].Add(PosConfigurationEntryType.Shutdown, new PosConfigurationEntryInfo(PosConfigurationEntryType.Shutdown, typeof(ShutdownType), "kbshut"));
            this.attributes["setup"].Add(PosConfigurationEntryType.SessionClose, new PosConfigurationEntryInfo(PosConfigurationEntryType.SessionClose, typeof(SessionCloseType), "sessoff"));
            this.attributes["setup"].Add(PosConfigurationEntryType.Split, new PosConfigurationEntryInfo(PosConfigurationEntryType.Split, typeof(SplitType), "split"));
            this.attributes["setup"].Add(PosConfigurationEntryType.Express, new PosConfigurationEntryInfo(PosConfigurationEntryType.Express, typeof(bool), "express"));
            this.attributes["setup"].Add(PosConfigurationEntryType.QuantityWeight, new PosConfigurationEntryInfo(PosConfigurationEntryType.QuantityWeight, typeof(QuantityWeightBarcodeType), "numberof"));
            this.attributes["setup"].Add(PosConfigurationEntryType.ReprintDisplay, new PosConfigurationEntryInfo(PosConfigurationEntryType.ReprintDisplay, typeof(bool), "reprint"));
            this.attributes["setup"].Add(PosConfigurationEntryType.LicenseServer, new PosConfigurationEntryInfo(PosConfigurationEntryType.LicenseServer, typeof(string), "licenser"));
            this.attributes["setup"].Add(PosConfigurationEntryType.SecondaryDisplay, new PosConfigurationEntryInfo(PosConfigurationEntryType.SecondaryDisplay, typeof(bool), "secondaryDisplay"));
            // The eft map holds seven entries; its port entry is EftPort, kept apart from the port
            // entries of other elements by living in its own inner dictionary.
            this.attributes.Add("eft", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["eft"].Add(PosConfigurationEntryType.EftName, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftName, typeof(string), "name"));
            this.attributes["eft"].Add(PosConfigurationEntryType.EftPort, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftPort, typeof(int), "port"));
            this.attributes["eft"].Add(PosConfigurationEntryType.EftInstallmentsCapability, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftInstallmentsCapability, typeof(bool), "installments"));
            this.attributes["eft"].Add(PosConfigurationEntryType.EftLoginRepeat, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftLoginRepeat, typeof(int), "loginRepeat"));
            this.attributes["eft"].Add(PosConfigurationEntryType.EftTransactionTimeout, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftTransactionTimeout, typeof(int), "transactionTimeout"));
            this.attributes["eft"].Add(PosConfigurationEntryType.EftPrintFlag, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftPrintFlag, typeof(string), "PrintFlag"));
            this.attributes["eft"].Add(PosConfigurationEntryType.EftLanCommunication, new PosConfigurationEntryInfo(PosConfigurationEntryType.EftLanCommunication, typeof(bool), "lanCommunication"));
            this.attributes.Add("fiscal", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["fiscal"].Add(PosConfigurationEntryType.PrinterName, new PosConfigurationEntryInfo(PosConfigurationEntryType.PrinterName, typeof(string), "ptr"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.PrinterBaudRate, new PosConfigurationEntryInfo(PosConfigurationEntryType.PrinterBaudRate, typeof(int), "baud"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.PrinterPort, new PosConfigurationEntryInfo(PosConfigurationEntryType.PrinterPort, typeof(int), "port"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.PrinterPath, new PosConfigurationEntryInfo(PosConfigurationEntryType.PrinterPath, typeof(string), "path"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.PrinterDisplayPort, new PosConfigurationEntryInfo(PosConfigurationEntryType.PrinterDisplayPort, typeof(int), "displayPort"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.FiskalizationService, new PosConfigurationEntryInfo(PosConfigurationEntryType.FiskalizationService, typeof(string), "FiskalizationService"));

            // ThermalPrinterPaperWidth is declared as string, not as a number, and ProtocolType is
            // likewise a string rather than an enum.
            this.attributes["fiscal"].Add(PosConfigurationEntryType.ThermalPrinterPaperWidth, new PosConfigurationEntryInfo(PosConfigurationEntryType.ThermalPrinterPaperWidth, typeof(string), "ThermalPrinterPaperWidth"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.TrainingMode, new PosConfigurationEntryInfo(PosConfigurationEntryType.TrainingMode, typeof(bool), "TrainingMode"));
            this.attributes["fiscal"].Add(PosConfigurationEntryType.ProtocolType, new PosConfigurationEntryInfo(PosConfigurationEntryType.ProtocolType, typeof(string), "ProtocolType"));
            this.attributes.Add("server", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["server"].Add(PosConfigurationEntryType.ServerType, new PosConfigurationEntryInfo(PosConfigurationEntryType.ServerType, typeof(string), "ptr"));
            this.attributes["server"].Add(PosConfigurationEntryType.ServerInstanceName, new PosConfigurationEntryInfo(PosConfigurationEntryType.ServerInstanceName, typeof(string), "point"));
            // ServerLogon is declared with LogonType while its attribute name is tickets;
            // GetAttribute searches by the entry type, never by this name.
            this.attributes["server"].Add(PosConfigurationEntryType.ServerLogon, new PosConfigurationEntryInfo(PosConfigurationEntryType.ServerLogon, typeof(LogonType), "tickets"));
            this.attributes["server"].Add(PosConfigurationEntryType.ServerCompanyCode, new PosConfigurationEntryInfo(PosConfigurationEntryType.ServerCompanyCode, typeof(int), "unit"));
            this.attributes["server"].Add(PosConfigurationEntryType.ServerAgentIp, new PosConfigurationEntryInfo(PosConfigurationEntryType.ServerAgentIp, typeof(string), "agentIp"));
            // Every EpSignal entry is declared as string, including Port and the interval and
            // timeout entries, so any numeric meaning is left to the code that reads them.
            this.attributes.Add("EpSignal", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Sifra_Preduzeca, new PosConfigurationEntryInfo(PosConfigurationEntryType.Sifra_Preduzeca, typeof(string), "Sifra_Preduzeca"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Jezik_Id, new PosConfigurationEntryInfo(PosConfigurationEntryType.Jezik_Id, typeof(string), "Jezik_Id"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.DB_Server, new PosConfigurationEntryInfo(PosConfigurationEntryType.DB_Server, typeof(string), "DB_Server"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.DB_Username, new PosConfigurationEntryInfo(PosConfigurationEntryType.DB_Username, typeof(string), "DB_Username"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.DB_Password, new PosConfigurationEntryInfo(PosConfigurationEntryType.DB_Password, typeof(string), "DB_Password"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Sifra_OJ, new PosConfigurationEntryInfo(PosConfigurationEntryType.Sifra_OJ, typeof(string), "Sifra_OJ"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Broj_Kase, new PosConfigurationEntryInfo(PosConfigurationEntryType.Broj_Kase, typeof(string), "Broj_Kase"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Ip_Adresa, new PosConfigurationEntryInfo(PosConfigurationEntryType.Ip_Adresa, typeof(string), "Ip_Adresa"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Port, new PosConfigurationEntryInfo(PosConfigurationEntryType.Port, typeof(string), "Port"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Interval_Slanja_Racuna, new PosConfigurationEntryInfo(PosConfigurationEntryType.Interval_Slanja_Racuna, typeof(string), "Interval_Slanja_Racuna"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Interval_Provera_Konekcije, new PosConfigurationEntryInfo(PosConfigurationEntryType.Interval_Provera_Konekcije, typeof(string), "Interval_Provera_Konekcije"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.Interval_AgentBackup, new PosConfigurationEntryInfo(PosConfigurationEntryType.Interval_AgentBackup, typeof(string), "Interval_AgentBackup"));
            this.attributes["EpSignal"].Add(PosConfigurationEntryType.TimeOutKonekcije, new PosConfigurationEntryInfo(PosConfigurationEntryType.TimeOutKonekcije, typeof(string), "TimeOutKonekcije"));
            // reader, readerSecondary and readerQR each get their own map with the same two entry
            // types and names. A caller wanting one reader's settings must use GetAllAttributes
            // with that element name, because GetAttribute cannot tell the three apart.
            this.attributes.Add("reader", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["reader"].Add(PosConfigurationEntryType.SerialPortReaderPort, new PosConfigurationEntryInfo(PosConfigurationEntryType.SerialPortReaderPort, typeof(int), "port"));
            this.attributes["reader"].Add(PosConfigurationEntryType.SerialPortReaderBaudRate, new PosConfigurationEntryInfo(PosConfigurationEntryType.SerialPortReaderBaudRate, typeof(int), "baud"));
            this.attributes.Add("readerSecondary", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["readerSecondary"].Add(PosConfigurationEntryType.SerialPortReaderPort, new PosConfigurationEntryInfo(PosConfigurationEntryType.SerialPortReaderPort, typeof(int), "port"));
            this.attributes["readerSecondary"].Add(PosConfigurationEntryType.SerialPortReaderBaudRate, new PosConfigurationEntryInfo(PosConfigurationEntryType.SerialPortReaderBaudRate, typeof(int), "baud"));

            //QR reader
            this.attributes.Add("readerQR", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            // Adding entry types already used in another element is allowed here, because each
            // element has its own inner dictionary.
            this.attributes["readerQR"].Add(PosConfigurationEntryType.SerialPortReaderPort, new PosConfigurationEntryInfo(PosConfigurationEntryType.SerialPortReaderPort, typeof(int), "port"));
            this.attributes["readerQR"].Add(PosConfigurationEntryType.SerialPortReaderBaudRate, new PosConfigurationEntryInfo(PosConfigurationEntryType.SerialPortReaderBaudRate, typeof(int), "baud"));

            // InternalCardsValidMinutes is read from the period attribute as int, and
            // InternalCardsUseAlterTrack from alter as bool.
            this.attributes.Add("cards", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["cards"].Add(PosConfigurationEntryType.InternalCardsServerUrl, new PosConfigurationEntryInfo(PosConfigurationEntryType.InternalCardsServerUrl, typeof(string), "url"));
            this.attributes["cards"].Add(PosConfigurationEntryType.InternalCardsHostname, new PosConfigurationEntryInfo(PosConfigurationEntryType.InternalCardsHostname, typeof(string), "host"));
            this.attributes["cards"].Add(PosConfigurationEntryType.InternalCardsValidMinutes, new PosConfigurationEntryInfo(PosConfigurationEntryType.InternalCardsValidMinutes, typeof(int), "period"));
            this.attributes["cards"].Add(PosConfigurationEntryType.InternalCardsUseAlterTrack, new PosConfigurationEntryInfo(PosConfigurationEntryType.InternalCardsUseAlterTrack, typeof(bool), "alter"));
            this.attributes.Add("scales", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            // For example, GetAllAttributes("scales") returns ScaleModel (ptr, ScaleModelType),
            // ScalePort (port, int) and ScaleBaudRate (baud, int).
            this.attributes["scales"].Add(PosConfigurationEntryType.ScaleModel, new PosConfigurationEntryInfo(PosConfigurationEntryType.ScaleModel, typeof(ScaleModelType), "ptr"));
            this.attributes["scales"].Add(PosConfigurationEntryType.ScalePort, new PosConfigurationEntryInfo(PosConfigurationEntryType.ScalePort, typeof(int), "port"));
            this.attributes["scales"].Add(PosConfigurationEntryType.ScaleBaudRate, new PosConfigurationEntryInfo(PosConfigurationEntryType.ScaleBaudRate, typeof(int), "baud"));
            
            this.attributes.Add("checkoutScale", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            // Unlike scales, checkoutScale has no baud entry, and its third entry, a bool, uses
            // the long attribute name CheckoutScaleWeighingScale.
            this.attributes["checkoutScale"].Add(PosConfigurationEntryType.CheckoutScaleModel, new PosConfigurationEntryInfo(PosConfigurationEntryType.CheckoutScaleModel, typeof(CheckoutScaleModelType), "ptr"));
            this.attributes["checkoutScale"].Add(PosConfigurationEntryType.CheckoutScalePort, new PosConfigurationEntryInfo(PosConfigurationEntryType.CheckoutScalePort, typeof(int), "port"));
            this.attributes["checkoutScale"].Add(PosConfigurationEntryType.CheckoutScaleWeighingScale, new PosConfigurationEntryInfo(PosConfigurationEntryType.CheckoutScaleWeighingScale, typeof(bool), "CheckoutScaleWeighingScale"));

            // kpos, wpos and spos all reuse the sector name for their department code, each under
            // its own entry type. wpos and spos also reuse point for the hostname, as server does
            // for its instance name.
            this.attributes.Add("kpos", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["kpos"].Add(PosConfigurationEntryType.KposDepartmentCode, new PosConfigurationEntryInfo(PosConfigurationEntryType.KposDepartmentCode, typeof(int), "sector"));
            this.attributes["kpos"].Add(PosConfigurationEntryType.KposDiscountPercent, new PosConfigurationEntryInfo(PosConfigurationEntryType.KposDiscountPercent, typeof(int), "off"));
            this.attributes.Add("wpos", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["wpos"].Add(PosConfigurationEntryType.WposHostname, new PosConfigurationEntryInfo(PosConfigurationEntryType.WposHostname, typeof(string), "point"));
            this.attributes["wpos"].Add(PosConfigurationEntryType.WposDepartmentCode, new PosConfigurationEntryInfo(PosConfigurationEntryType.WposDepartmentCode, typeof(int), "sector"));
            this.attributes["wpos"].Add(PosConfigurationEntryType.WposAllowCoupons, new PosConfigurationEntryInfo(PosConfigurationEntryType.WposAllowCoupons, typeof(bool), "allowCoupons"));
            this.attributes.Add("spos", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["spos"].Add(PosConfigurationEntryType.SposHostname, new PosConfigurationEntryInfo(PosConfigurationEntryType.SposHostname, typeof(string), "point"));
            this.attributes["spos"].Add(PosConfigurationEntryType.SposDepartmentCode, new PosConfigurationEntryInfo(PosConfigurationEntryType.SposDepartmentCode, typeof(int), "sector"));
            this.attributes.Add("winservice", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["winservice"].Add(PosConfigurationEntryType.WinServiceIp, new PosConfigurationEntryInfo(PosConfigurationEntryType.WinServiceIp, typeof(string), "ip"));
            this.attributes["winservice"].Add(PosConfigurationEntryType.WinServicePort, new PosConfigurationEntryInfo(PosConfigurationEntryType.WinServicePort, typeof(int), "port"));
            this.attributes.Add("localpathstarter", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            // The only entry here is a string read from path, the same attribute name the fiscal
            // map uses for PrinterPath.
            this.attributes["localpathstarter"].Add(PosConfigurationEntryType.LocalPathStarterExeption, new PosConfigurationEntryInfo(PosConfigurationEntryType.LocalPathStarterExeption, typeof(string), "path"));
            // Sco declares its four port entries as int and the remaining three as string.
            this.attributes.Add("Sco", new Dictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>());
            this.attributes["Sco"].Add(PosConfigurationEntryType.PortScoMain, new PosConfigurationEntryInfo(PosConfigurationEntryType.PortScoMain, typeof(int), "PortScoMain"));
            this.attributes["Sco"].Add(PosConfigurationEntryType.PortScoCancel, new PosConfigurationEntryInfo(PosConfigurationEntryType.PortScoCancel, typeof(int), "PortScoCancel"));
            this.attributes["Sco"].Add(PosConfigurationEntryType.PortScoPosEvents, new PosConfigurationEntryInfo(PosConfigurationEntryType.PortScoPosEvents, typeof(int), "PortScoPosEvents"));
            this.attributes["Sco"].Add(PosConfigurationEntryType.PortScoCancelPosEvents, new PosConfigurationEntryInfo(PosConfigurationEntryType.PortScoCancelPosEvents, typeof(int), "PortScoCancelPosEvents"));
            this.attributes["Sco"].Add(PosConfigurationEntryType.ScoPassword, new PosConfigurationEntryInfo(PosConfigurationEntryType.ScoPassword, typeof(string), "ScoPassword"));
            this.attributes["Sco"].Add(PosConfigurationEntryType.ScoModel, new PosConfigurationEntryInfo(PosConfigurationEntryType.ScoModel, typeof(string), "ScoModel"));
            this.attributes["Sco"].Add(PosConfigurationEntryType.ScoBarCodeGateExitFormat, new PosConfigurationEntryInfo(PosConfigurationEntryType.ScoBarCodeGateExitFormat, typeof(string), "ScoBarCodeGateExitFormat"));
        }
        /// <summary>
        /// Returns the same literal used as the first attributes key, so the two must change
        /// together or the root's entries can no longer be found through this name.
        /// </summary>
        public string RootElementName
        {
            get
            {
                return "setup";
            }
        }

        /// <summary>
        /// Copies the descriptions into a fresh list on each call, so adding or removing items in
        /// the result does not alter the registry. With the table above it returns 16 items.
        /// </summary>
        public IList<IPosConfigurationSubelementInfo> GetAllSubelements()
        {
            IList<IPosConfigurationSubelementInfo> result = new List<IPosConfigurationSubelementInfo>();

            // The list order follows the dictionary's enumeration, which Dictionary does not
            // promise to match insertion order.
            foreach(IPosConfigurationSubelementInfo info in this.subelements.Values)
            {
                result.Add(info);
            }

            return result;
        }

        /// <summary>
        /// Returns the registered description for type, or null for an enum value not registered in
        /// Initialize, so callers must check for null.
        /// </summary>
        public IPosConfigurationSubelementInfo GetSubelement(PosConfigurationSubelementType type)
        {
            // Checking ContainsKey first avoids the KeyNotFoundException the indexer would throw
            // for a missing key.
            if (this.subelements.ContainsKey(type))
            {
                return this.subelements[type];
            }

            return null; 
        }

        /// <summary>
        /// Returns a new list of all entries for one element name: for example, ten for setup and
        /// two for each reader element. An unregistered or differently cased name gives an empty
        /// list, while a null name makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public IList<IPosConfigurationEntryInfo> GetAllAttributes(string name)
        {
            IList<IPosConfigurationEntryInfo> result = new List<IPosConfigurationEntryInfo>();

            if (this.attributes.ContainsKey(name))
            {
                foreach (IPosConfigurationEntryInfo info in this.attributes[name].Values)
                {
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// Searches each element map in turn and returns the first entry registered under type, or
        /// null if no map has it. For a type that lives in one element only, such as
        /// PrinterBaudRate in fiscal, the answer is unambiguous. SerialPortReaderPort and
        /// SerialPortReaderBaudRate exist in all three reader maps, so which instance comes back
        /// depends on enumeration order, though all three carry the same type and name.
        /// </summary>
        public IPosConfigurationEntryInfo GetAttribute(PosConfigurationEntryType type)
        {
            // Each inner dictionary is probed once until a match, so the cost grows with the
            // number of elements.
            foreach (KeyValuePair<string, IDictionary<PosConfigurationEntryType, IPosConfigurationEntryInfo>> pair in this.attributes)
            {
                if (pair.Value.ContainsKey(type))
                {
                    return pair.Value[type];
                }
            }
          
            // Reached only when no element map holds the entry type.
            return null; 
        }
    }
}
