/*
 * Holds the ESIR connection and printing settings as plain read-write properties over private
 * fields. Nothing is validated, so any value assigned, including null or a negative port or baud
 * rate, is returned unchanged.
 */
using ESIR_API.Hosts;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace ESIR_API
{
    public class EsirConfiguration : IEsirConfiguration
    {
        private string host;
        private string servicePath;
        private string verifyPin;
        private int portPrint;
        private int baudRate;
        /// <summary>
        /// Paper size is the only field given a starting value, Size42. An unset host or service
        /// path reads as null, port and baud rate read as zero, and the protocol type reads as the
        /// enum's zero value.
        /// </summary>
        private PaperSizeEnum paperSize = PaperSizeEnum.Size42;
        private QrCodeGenerateType protocolType;

        public string Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        public string ServicePath
        {
            get
            {
                return servicePath;
            }
            set
            {
                servicePath = value;
            }
        }

        public int PortPrint
        {
            get
            {
                return portPrint;
            }
            set
            {
                portPrint = value;
            }
        }

        public int BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
            }
        }

        public PaperSizeEnum PaperSize
        {
            get
            {
                return paperSize;
            }
            set
            {
                paperSize = value;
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
