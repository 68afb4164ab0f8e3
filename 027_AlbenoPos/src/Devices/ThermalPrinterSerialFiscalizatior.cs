/*
 * Initializes and authenticates the ESIR fiscal service for a serially connected thermal printer.
 * ValidateInitialization reads the printer settings, builds the ESIR configuration and validator,
 * subscribes PIN and message handlers on the static ESIR_API.Configuration, and calls Initialize.
 * It retries once with another SDC type when the first attempt fails with a PFR exception and a
 * switch is allowed. It returns null only after authentication succeeds and Setup values are
 * stored, and it returns an Errors otherwise.
 */
using System;
using ESIR_API.Hosts;
using Albeno.Pos.Configuration;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Fiscal.Srb;

namespace Albeno.Pos.Devices
{
    internal class ThermalPrinterSerialFiscalizatior : IThermalPrinterSerialFiscalizatior
    {
        #region Fields
        private IPosConfiguration posConfiguration;
        private IFiscalsWrapper fiscalsWrapper;
        private IWin32Window owner;
        private IServer server;
        #endregion

        #region Constructors
        internal ThermalPrinterSerialFiscalizatior(IPosConfiguration posConfiguration, IWin32Window owner, IServer server)
        {
            this.posConfiguration = posConfiguration;
            this.owner = owner;
            this.server = server;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Maps the printer protocol to an ESIR QR code mode. Each of the two RawNoPrintData
        /// variants maps to its own value, and every other protocol maps to PrintData.
        /// </summary>
        private ESIR_API.QrCodeGenerateType GetQrCodeGenerateType(ProtocolType protocolType)
        {
            switch (protocolType)
            {
                case ProtocolType.RawNoPrintData:
                    return ESIR_API.QrCodeGenerateType.NoPrintData;
                case ProtocolType.RawNoPrintDataQrCode:
                    return ESIR_API.QrCodeGenerateType.NoPrintDataWithQrCode;
                default:
                    return ESIR_API.QrCodeGenerateType.PrintData;
            }
        }
        #endregion

        #region Interface IThermalPrinterSerialFiscalizatior
        public Errors ValidateInitialization()
        {
            // posConfiguration.Printer is cast both to IFiscalPrinterConfiguration (port, baud
            // rate) and to IThermalPrinterSerialConfiguration (protocol, width, service path). If
            // it does not implement both, an InvalidCastException is thrown.
            IFiscalPrinterConfiguration printer = (IFiscalPrinterConfiguration)posConfiguration.Printer;
            ProtocolType protocolType = ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).ProtocolType;
            ThermalPrinterPaperWidth paperWidth = ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).PaperWidth;
            ESIR_API.IEsirConfiguration esirConfiguration = new ESIR_API.EsirConfiguration();
            esirConfiguration.Host = "(local)";
            esirConfiguration.ServicePath = ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).FiskalizationService;
            // A Size57 width maps to PaperSizeEnum.Size32, and every other width maps to Size42.
            esirConfiguration.PaperSize = paperWidth == ThermalPrinterPaperWidth.Size57 ? AlbenoFiscalHelperSrb.PaperSizeEnum.Size32 : AlbenoFiscalHelperSrb.PaperSizeEnum.Size42;
            // Handlers are removed before being added, so calling this more than once keeps a
            // single subscription per instance.
            ESIR_API.Configuration.OnPinRequiredEvent -= new ESIR_API.PinRequiredDelegate(this.ConfigurationEsir_OnOnPinRequiredEvent);
            ESIR_API.Configuration.OnMessageReceived -= new ESIR_API.OnMessageReceivedHandler(this.ConfigurationEsir_OnMessageReceived);
            ESIR_API.Configuration.OnPinRequiredEvent += new ESIR_API.PinRequiredDelegate(this.ConfigurationEsir_OnOnPinRequiredEvent);
            ESIR_API.Configuration.OnMessageReceived += new ESIR_API.OnMessageReceivedHandler(this.ConfigurationEsir_OnMessageReceived);

            // reConfig is true only when the stored value for the reconfigure flag is 1. Setup
            // writes that flag again only after authentication succeeds below.
            bool reConfig = Setup.Get(PosConfigurationSetupFlags.C_GET_RECONFIG, 2) == 1;
            
            ESIR_API.QrCodeGenerateType qrCodeGenerateType = this.GetQrCodeGenerateType(protocolType);
            // The POS number is narrowed to short. The printer configurator always uses the
            // Generic protocol with the QR mode chosen above.
            ESIR_API.EsirConfigurationValidator esirConfigurationValidator = new ESIR_API.EsirConfigurationValidator(esirConfiguration.Host,
                esirConfiguration.ServicePath,
                (short)posConfiguration.PosNumber,
                esirConfiguration.PaperSize,
                new ESIR_API.PrinterConfigurator(printer.Port, printer.BaudRate, ESIR_API.PrinterProtocolType.Generic, qrCodeGenerateType),
                reConfig, server);

            IEsirConfigurationGenerator esirConfigurationGenerator = new VpfrConfigurationGenerator();
            // The validator receives the generator's GetCertificateData method as a delegate, not
            // its result.
            esirConfigurationValidator.CertificateVpfrInit = esirConfigurationGenerator.GetCertificateData;

            // The wait form stays open during Initialize and is closed on each return path below.
            Wait waitForm = Wait.Show(esirConfigurationGenerator.Message);
            ESIR_API.IEsirInitialize esirInitialize = new ESIR_API.EsirInternalInitialize(esirConfigurationValidator);
            ESIR_API.IEsirInitParameters esirInitParameters = esirConfigurationValidator.Parameters;
            ESIR_API.Errors esirErrors = ESIR_API.Configuration.Initialize(esirInitParameters, esirConfigurationGenerator.DefaultSdcType, esirInitialize);
            if (esirErrors != null)
            {
                EsirConfigurationGeneratorManager esirConfigurationGeneratorManager = new EsirConfigurationGeneratorManager(esirConfigurationGenerator);

                // Only a PFRException, with a switch allowed by the manager, gets one retry using
                // the manager's SDCTypeDefault. Any other error returns at once.
                if (esirErrors.ErrorType == ESIR_API.ErrorType.PFRException && esirConfigurationGeneratorManager.AllowSwitch())
                {
                    Logger.Log.Info("ESIR_API.Configuration.Initialize returns ErrorType.PFRException, SDCType switch attempt...");
                    waitForm.Close();
                    // The wait form is replaced by one naming the failed SDC type and the type
                    // being tried next.
                    waitForm = Wait.Show(string.Format("Povezivanje na {0}-PFR neuspešno.", FiscalHelperSrbStatus.GetSDCTypeFlag(esirConfigurationGenerator.DefaultSdcType)) + Environment.NewLine + FiscalHelperSrbStatus.GetSDCTypeInitializationMessageParameter(esirConfigurationGeneratorManager.SDCTypeDefault));
                    esirErrors = ESIR_API.Configuration.Initialize(esirInitParameters, esirConfigurationGeneratorManager.SDCTypeDefault, esirInitialize);
                    if (esirErrors != null)
                    {
                        waitForm.Close();
                        if (Logger.Log.IsErrorEnabled)
                        {
                            Logger.Log.ErrorFormat("/ESIR_API.Errors/ Service error response message >> {0}", FiscalHelperSrbStatus.GetSDCTypeInitializationMessage + esirErrors.Message);
                        }
                        // The returned text is the SDC initialization prefix joined to the ESIR
                        // error message, the same text that is logged.
                        return new Errors(FiscalHelperSrbStatus.GetSDCTypeInitializationMessage + esirErrors.Message);
                    }
                }
                else
                {
                    waitForm.Close();
                    if (Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.ErrorFormat("/ESIR_API.Errors/ Service error response message >> {0}", FiscalHelperSrbStatus.GetSDCTypeInitializationMessage + esirErrors.Message);
                    }
                    return new Errors(FiscalHelperSrbStatus.GetSDCTypeInitializationMessage + esirErrors.Message);
                }
            }
            // Reached after the first Initialize or the retry succeeds. Either way, the wait form
            // that is still open is closed.
            waitForm.Close();
            // A successful Initialize is not enough: the authentication state must be
            // AuthenticationSuccess. Otherwise an error naming the default SDC type is returned
            // and Setup is left unchanged.
            if (ESIR_API.Configuration.AuthenticationState != ESIR_API.LpfrAuthenticationState.AuthenticationSuccess)
            {
                return new Errors(string.Format("Neuspešno povezivanje! Autentifikacija (ESIR => {0}-PFR)", FiscalHelperSrbStatus.GetSDCTypeFlag(esirConfigurationGenerator.DefaultSdcType)));
            }

            // Reached only on success. It stores the reconfigure flag and the current service type
            // from AlbenoFiscalHelperSrb.TipServisa.
            Setup.Set(PosConfigurationSetupFlags.C_GET_RECONFIG, 2);
            Setup.SetValueCustom(PosConfigurationSetupFlags.C_GET_SDCType, AlbenoFiscalHelperSrb.TipServisa.ToString(), 1);

            EsirNotificator.Show("Autentifikacija uspešna.", string.Format("AUTENTIFIKACIJA ESIR i {0}-PFR", FiscalHelperSrbStatus.GetSDCTypeFlag()), ToolTipIcon.Info);

            return null;
        }
        #endregion

        #region Events
        private void ConfigurationEsir_OnOnPinRequiredEvent(ESIR_API.PinRequiredEventArgs args)
        {
            // Tries to bring the owner forward as a Master. A failed cast or call is ignored, so
            // the PIN dialog still opens.
            try
            {
                ((Master)owner).BringToFront();
                ((Master)owner).Activate();
            }
            catch
            {
            }
            using (InputPin pin = new InputPin(args.Message))
            {
                pin.ShowDialog(owner);
                // The entered PIN goes back to ESIR through args.Buffer once the modal dialog
                // closes.
                args.Buffer = pin.GetPin;
            }
        }

        public void ConfigurationEsir_OnMessageReceived(object sender, ESIR_API.MessageReceivedDisplay messageReceivedDisplay)
        {
            // Shows the message followed by its display type in brackets.
            MessageAlert.Show(owner, string.Format("[{1}]: {0})", messageReceivedDisplay.Message, messageReceivedDisplay.DisplayType));
        }
        #endregion
    }
}
