/*
 * Plain holder for the ESIR connection and printer settings, filled property by property by
 * EsirConfigurationValuesReader after EsirConfigurationReader parses the setup file. No setter
 * checks its value, and a setting absent from the reader's map keeps its field default.
 */
using Albeno.Fiscal.Srb;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace ESIR_API.Configurator
{
    public class EsirConfiguration : IEsirConfiguration
    {
        private string host;
        private string servicePath;
        private string verifyPin;
        /// <summary>
        /// Filled from the "port" attribute through Int32Converter.
        /// </summary>
        private int portPrint;
        private int baudRate;
        /// <summary>
        /// Starts at Size42, the same value PaperWidthConverter yields for any text other than
        /// "Size57", so an unread and an unrecognised paper size agree.
        /// </summary>
        private PaperSizeEnum paperSize = PaperSizeEnum.Size42;
        /// <summary>
        /// Holds the enum's zero value until the "ProtocolType" attribute is read.
        /// </summary>
        private QrCodeGenerateType protocolType;

        public string Host
        {
            get
            {
                return this.host;
            }
            set
            {
                this.host = value;
            }
        }

        public string ServicePath
        {
            get
            {
                return this.servicePath;
            }
            set
            {
                this.servicePath = value;
            }
        }

        public string VerifyPin
        {
            get
            {
                return this.verifyPin;
            }
            set
            {
                this.verifyPin = value;
            }
        }

        public int PortPrint
        {
            get
            {
                return this.portPrint;
            }
            set
            {
                this.portPrint = value;
            }
        }

        public int BaudRate
        {
            get
            {
                return this.baudRate;
            }
            set
            {
                this.baudRate = value;
            }
        }

        public PaperSizeEnum PaperSize
        {
            get
            {
                return this.paperSize;
            }

            set
            {
                this.paperSize = value;
            }
        }

        public QrCodeGenerateType ProtocolType
        {
            get
            {
                return protocolType;
            }

            set
            {
                protocolType = value;
            }
        }
    }
}
