/*
 * Builds configuration objects with fixed starting values, a new instance on every call so callers
 * may change the result freely. Create returns a whole configuration with a POS number and a
 * fiscal printer, and each other Create method returns one sub-configuration on its own.
 * PosConfigurationManager.Get passes the result of Create to the reader, which fills it from the
 * setup file. ScaleSubconfigurationReader starts from CreateScale and then copies file values over
 * it.
 */
namespace Albeno.Pos.Configuration
{
	class PosConfigurationFactory : IPosConfigurationFactory
	{
        public IPosConfiguration Create()
        {
            PosConfiguration configuration = new PosConfiguration();
            // Only the POS number and the printer are set here; every other part is left as
            // PosConfiguration's constructor makes it.
            configuration.PosNumber = 1;
            configuration.Printer = CreateFiscalPrinter();
            return configuration;
        }

        public IFiscalPrinterConfiguration CreateFiscalPrinter()
        {
            FiscalPrinterConfiguration p = new FiscalPrinterConfiguration();
 
            // fp150 is registered as Fiscal in PrinterRegistry, so this default name maps back to
            // the same printer kind.
            p.Name = "fp150";
            p.BaudRate = 19200;
            p.Port = 1;

            return p;
        }

        public IThermalPrinterConfiguration CreateThermalPrinter()
        {
            ThermalPrinterConfiguration p = new ThermalPrinterConfiguration();

            // tm88 is registered as Thermal in PrinterRegistry.
            p.Name = "tm88";

            return p;
        }

        public IThermalPrinterSerialConfiguration CreateThermalPrinterSerial()
        {
            ThermalPrinterSerialConfiguration p = new ThermalPrinterSerialConfiguration();
            
            // TMSRB is the only ThermalSerial name in PrinterRegistry.
            p.Name = "TMSRB";
            p.BaudRate = 19200;
            p.Port = 1;

            return p; 
        }
        public IDisplayConfiguration CreateDisplay()
        {
            DisplayConfiguration d = new DisplayConfiguration();
            d.Port = 1;

            return d;
        }

        public IEftConfiguration CreateEft()
        {
			EftConfiguration eft = new EftConfiguration();
            eft.Name = "bull";
            eft.Port = 1;
            eft.InstallmentsCapability = true;
            eft.LoginRepeat = 3;
            eft.TransactionTimeout = 120;
            // PrintFlag is text because EftPrintFlag is converted with the string converter, while
            // InstallmentsCapability and LanCommunication go through the boolean converter.
            eft.PrintFlag = "1";
            eft.LanCommunication = false;
            return eft;
			
        }

        /// <summary>
        /// The type string is stored unchanged. ServerConfigurationTypes.ServerConfigurationCheckUp
        /// accepts only "sql" or "webservice", and PosConfigurationManager.CreateServer passes Sql.
        /// </summary>
        public IServerConfiguration CreateServer(string serverConfigurationTypes)
        {
            ServerConfiguration server = new ServerConfiguration();
            server.ServerType = serverConfigurationTypes;
            server.CompanyCode = 1;
            return server;
        }

        public IEpSignalConfiguration CreateEpSignal()
        {
            EpSignalConfiguration epSignal = new EpSignalConfiguration();

            #region Parametrizacija EpSignal Fiskalnog Servisa (Hardcoded)
			// Every EpSignal field is a string, which matches the string converter registered for
			// each of these entry types. Only the company code and the language id get values
			// here; the rest start as empty strings, not null.
			epSignal.Sifra_Preduzeca 				= "1";
			epSignal.Jezik_Id 						= "4";
			epSignal.DB_Server 						= string.Empty;
			epSignal.DB_Username 					= string.Empty;
			epSignal.DB_Password 					= string.Empty;
			epSignal.Sifra_OJ 						= string.Empty;
			epSignal.Broj_Kase 						= string.Empty;
			epSignal.Ip_Adresa 						= string.Empty;
			epSignal.Port 							= string.Empty;
			epSignal.Interval_Slanja_Racuna 		= string.Empty;
			epSignal.Interval_Provera_Konekcije 	= string.Empty;
			epSignal.Interval_AgentBackup 			= string.Empty;
			epSignal.TimeOutKonekcije 				= string.Empty;
            #endregion

            return epSignal;
        }

        public ISerialPortReaderConfiguration CreateReader()
        {
            SerialPortReaderConfiguration serialReader = new SerialPortReaderConfiguration();

			serialReader.Port = 1;
			serialReader.BaudRate = 9600;

			return serialReader;
        }

        public IInternalCardsConfiguration CreateInternalCards()
        {
            // No defaults are set here; the object comes back exactly as its constructor leaves
            // it.
            return new InternalCardsConfiguration();
        }

		public IScaleConfiguration CreateScale()
		{
			ScaleConfiguration scale = new ScaleConfiguration();

			// DigiDs980 is the only model ScaleModelConverter ever returns, so this default
			// matches any value read back from a file.
			scale.Model = ScaleModelType.DigiDs980;
			scale.Port = 1;
			scale.BaudRate = 1200;
			return scale;
		}

        public ICheckoutScaleConfiguration CreateCheckoutScale()
        {
            CheckoutScaleConfiguration checkoutScale = new CheckoutScaleConfiguration();

            checkoutScale.Model = CheckoutScaleModelType.BizerbaCs300;
            checkoutScale.Port = 1;

        	return checkoutScale;
        }

        public IKposConfiguration CreateKpos()
        {
            KposConfiguration kpos = new KposConfiguration();
            kpos.DepartmentCode = 1;
            kpos.DiscountPercent = 99;
            return kpos;
        }

        public IWposConfiguration CreateWpos()
        {
            WposConfiguration wpos = new WposConfiguration();
            wpos.DepartmentCode = 1;
            return wpos;
        }

        public ISposConfiguration CreateSpos()
        {
            SposConfiguration spos = new SposConfiguration();
            spos.DepartmentCode = 1;
            return spos;
        }

        public IWinServiceConfiguration CreateWinService()
        {
            WinServiceConfiguration winService = new WinServiceConfiguration();

            winService.Iphost = string.Empty;
            winService.Port = 5160;

            return winService;
        }

        public ILocalPathStarterExeption CreateLocalPathStarterExeption()
        {
            LocalPathStarterExeptionConfiguration lpse = new LocalPathStarterExeptionConfiguration();
            lpse.Path = string.Empty;
            return lpse;
        }

        public ISCOConfiguration CreateSCO()
        {
        	SCOConfiguration sco = new SCOConfiguration();

        	// The SCO ports start at 0 and its text settings start as empty strings rather than
        	// null, so the writer has a value to convert for each one.
        	sco.PortScoMain = 0;
            sco.PortScoCancel = 0; 
            sco.PortScoPosEvents = 0; 
            sco.PortScoCancelPosEvents = 0;
            sco.ScoPassword = string.Empty; 
            sco.ScoModel = string.Empty; 
            sco.ScoBarCodeGateExitFormat = string.Empty;

        	return sco;
        }
    }
}
