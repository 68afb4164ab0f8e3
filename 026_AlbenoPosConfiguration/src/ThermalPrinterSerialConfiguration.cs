/*
 * Holds the settings of a serial thermal printer. It combines the serial fiscal printer fields
 * (name, baud rate and port) with display, fiscalization service, paper width, training mode and
 * protocol. The setters store values as given, with no range checks.
 */
namespace Albeno.Pos.Configuration
{
    internal class ThermalPrinterSerialConfiguration : IThermalPrinterSerialConfiguration
    {
        private string name;
        private int baudRate;
        private int port;
        /// <summary>
        /// A new instance starts at Size57, while the converter falls back to Size80 for unknown
        /// text. An instance whose width is never read from storage therefore keeps 57.
        /// </summary>
        private ThermalPrinterPaperWidth paperWidth = ThermalPrinterPaperWidth.Size57;
        /// <summary>
        /// Zero by default and stored as a plain int.
        /// </summary>
        private int trainingMode;
        /// <summary>
        /// Defaults to the enum member whose value is zero.
        /// </summary>
        private ProtocolType protocolType;
        /// <summary>
        /// Null until a display configuration is assigned.
        /// </summary>
        private IDisplayConfiguration display;
        private string fiskalizationService;

        public string Name
        {
            get { return (this.name); }
            set { this.name = value; }
        }

        public int BaudRate
        {
            get { return (this.baudRate); }
            set { this.baudRate = value; }
        }

        public int Port
        {
            get { return (this.port); }
            set { this.port = value; }
        }

        public ThermalPrinterPaperWidth PaperWidth
        {
            get { return (this.paperWidth); }
            set { this.paperWidth = value; }
        }

        public int TrainingMode
        {
            get { return (this.trainingMode); }
            set { this.trainingMode = value; }
        }

        public ProtocolType ProtocolType
        {
            get { return (this.protocolType); }
            set { this.protocolType = value; }
        }

        public IDisplayConfiguration Display
        {
            get { return (this.display); }
            set { this.display = value; }
        }

        public string FiskalizationService
        {
            get { return (this.fiskalizationService); }
            set { this.fiskalizationService = value; }
        }
    }
}
