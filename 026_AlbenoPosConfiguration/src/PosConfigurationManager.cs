/*
 * Front end for the configuration subsystem. Get builds a default configuration through the
 * factory and then overwrites it with values read from the fixed setup file name. Save writes a
 * configuration back under that same name. The Create methods hand out fresh defaults from the
 * factory. Get makes a new object on every call, so two results never share state.
 */
namespace Albeno.Pos.Configuration
{
	class PosConfigurationManager : IPosConfigurationManager
	{
        private readonly IPrinterRegistry registry;
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationReader reader;
        private readonly IPosConfigurationWriter writer;

        /// <summary>
        /// Get resolves this name against the application base directory inside the reader, while
        /// Save hands it to the writer unchanged.
        /// </summary>
        private const string configFile = "Albeno.Pos.setup";

        public PosConfigurationManager(IPrinterRegistry registry, IPosConfigurationFactory factory, IPosConfigurationReader reader, IPosConfigurationWriter writer)
        {
            this.registry = registry;
            this.factory = factory;
            this.reader = reader;
            this.writer = writer;
        }

        public IPosConfiguration Get()
        {
            IPosConfiguration configuration = factory.Create();
            // The reader fills the object in place, so the factory's defaults stay only where the
            // reader sets nothing.
            reader.Read(configFile, configuration);
            return configuration;
        }

        public void Save(IPosConfiguration configuration)
        {
            writer.Write(configFile, configuration);
        }

        public IPosConfiguration Create()
        {
            return factory.Create();
        }
        
        public IEftConfiguration CreateEft()
        {
            return factory.CreateEft();
        }
		
        public IPrinterConfiguration CreatePrinter(string printerName)
        {
            // The registry lookup can run up to three times. Names that are not registered map to
            // Unknown and return null, so callers must check the result. The returned object
            // carries the factory's default name, not printerName: for example, "fp600" is Fiscal,
            // so the result is a fiscal printer configuration named "fp150".
            if (registry.GetPrinterType(printerName) == PrinterType.Fiscal)
                return factory.CreateFiscalPrinter();
            else if (registry.GetPrinterType(printerName) == PrinterType.Thermal)
                return factory.CreateThermalPrinter();
            else if (registry.GetPrinterType(printerName) == PrinterType.ThermalSerial)
                return factory.CreateThermalPrinterSerial();
            else return null;
        }

        public IDisplayConfiguration CreateDisplay()
        {
            return factory.CreateDisplay();
        }

        public IServerConfiguration CreateServer()
        {
            // The server type is always Sql here, even though the factory method accepts any
            // string.
            return factory.CreateServer(ServerConfigurationTypes.Sql);
        }

        public IEpSignalConfiguration CreateEpSignal()
        {
            return factory.CreateEpSignal();
        }

        public ISerialPortReaderConfiguration CreateReader()
        {
            return factory.CreateReader();
        }

        public IInternalCardsConfiguration CreateInternalCards()
        {
            return factory.CreateInternalCards();
        }

		public IScaleConfiguration CreateScale()
		{
			return factory.CreateScale();
		}

        public ICheckoutScaleConfiguration CreateCheckoutScale()
        {
        	return factory.CreateCheckoutScale();
        }

        public IKposConfiguration CreateKpos()
        {
            return factory.CreateKpos();
        }
        public IWposConfiguration CreateWpos()
        {
            return factory.CreateWpos();
        }

        public ISposConfiguration CreateSpos()
        {
            return factory.CreateSpos();
        }

        public IWinServiceConfiguration CreateWinService()
        {
            return factory.CreateWinService();
        }

        public ILocalPathStarterExeption CreateLocalPathStarterExeption()
        {
            return factory.CreateLocalPathStarterExeption();
        }

        public ISCOConfiguration CreateSCO()
        {
        	return factory.CreateSCO();
        }
	}
}
