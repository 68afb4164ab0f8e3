/*
 * Gathers the settings the fiscal layer reads for a thermal printer: the host, the training-mode
 * flag, whether gate barcodes are centred, an optional customer display and a receipt formatter.
 * The host constructor calls Initialize at once, so all values come from the thermal printer
 * serial configuration when the object is created. The parameterless constructor leaves every
 * reference null and training mode off. Everything is then exposed through read-only properties.
 */
using Albeno.Displays.Ocd.Client;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using System;
using System.Globalization;

namespace Albeno.Pos.Devices
{
    class FiscalInitializator : IFiscalInitializator
    {
        private Host host;
        private bool trainingMode;
        private IDisplay display;
        private IReceiptFormatter receiptFormatter;
        private bool barCodeGateAlignCenter;

        internal FiscalInitializator(Host host, IThermalPrinterSerialConfiguration thermalPrinterSerialConfiguration)
        {
            this.host = host;
            this.Initialize(thermalPrinterSerialConfiguration);
        }

        internal FiscalInitializator()
        {
            this.host = null;
            this.trainingMode = false;
            this.display = null;
            this.receiptFormatter = null;
        }

        /// <summary>
        /// Reads host.GetCompany.Lcid for the formatter's culture, so host must be non-null when
        /// this runs.
        /// </summary>
        internal void Initialize(IThermalPrinterSerialConfiguration thermalPrinterSerialConfiguration)
        {
            ProtocolType protocolType = thermalPrinterSerialConfiguration.ProtocolType;
            ThermalPrinterPaperWidth paperWidth = thermalPrinterSerialConfiguration.PaperWidth;
            // Any nonzero TrainingMode value switches training mode on.
            this.trainingMode = thermalPrinterSerialConfiguration.TrainingMode != 0;
            // Centring applies only to the NCR protocol on paper of width Size80.
            this.barCodeGateAlignCenter = ((protocolType == ProtocolType.Ncr) && (paperWidth == ThermalPrinterPaperWidth.Size80));

            // A display is set up only when one is configured with a port above zero; otherwise
            // the field keeps the value it already had.
            if ((thermalPrinterSerialConfiguration.Display != null) && (thermalPrinterSerialConfiguration.Display.Port > 0))
            {
                 if (protocolType == ProtocolType.Ncr)
                 {
                    this.display = new DisplaySeriesNcr(thermalPrinterSerialConfiguration.Display.Port);
                }
                 else
                 {
                    // Other protocols open a serial display named "COM" plus the port number at
                    // 9600 baud; for example, port 3 becomes "COM3".
                    Albeno.Displays.Ocd.Client.IDisplayConfiguration displayConfiguration = new Albeno.Displays.Ocd.Client.DisplayConfiguration();
                    displayConfiguration.DisplayType = DisplayType.Serial;
                    displayConfiguration.PortName = String.Format("COM{0}", thermalPrinterSerialConfiguration.Display.Port);
                    displayConfiguration.BaudRate = 9600;
                    // Any failure while creating the display is swallowed and leaves Display null,
                    // so code that uses Display must allow for null.
                    try
                    {
                        this.display = new DisplayFactory().Create(displayConfiguration);
                    }
                    catch
                    {
                        this.display = null;
                    }
                }
            }
            // The paper width's enum value sets the formatter's two sizes. A width value of 42
            // would give (42 - 2) / 2 = 20 and 42.
            this.receiptFormatter = new ReceiptFormatter(new Formatter((((int) paperWidth) - 2) / 2, (int) paperWidth), ReceiptFormatSectionType.Thermal, new CultureInfo(this.host.GetCompany.Lcid));
        }

        public Host Host
        {
            get
            {
                return this.host;
            }
        }

        public bool TrainingMode
        {
            get
            {
                return this.trainingMode;
            }
        }

        public IDisplay Display
        {
            get
            {
                return this.display;
            }
        }

        public IReceiptFormatter ReceiptFormatter
        {
            get
            {
                return this.receiptFormatter;
            }
        }

        public bool BarCodeGateAlignCenter
        {
            get
            {
                return this.barCodeGateAlignCenter;
            }
        }
    }
}
