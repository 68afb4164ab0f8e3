/*
 * Plain holder for the connection and printer settings that the values reader fills from the setup
 * file. Each property reads and writes its field directly. The strings start null and the numbers
 * start at zero, while paper size and protocol type start at Size80 and Base.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API.Configurator
{
    public class EsirConfiguration : IEsirConfiguration
    {
        private string host;

        private string servicePath;

        private string verifyPin;

        private int portPrint;

        private int baudRate;

        public string Host
        {
            get { return host; }
            set { host = value; }
        }        

        public string ServicePath
        {
            get { return servicePath; }
            set { servicePath = value; }
        }

        public string VerifyPin
        {
            get { return verifyPin; }
            set { verifyPin = value; }
        }

        public int PortPrint
        {
            get { return portPrint; }
            set { portPrint = value; }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        public AlbenoFiscalHelperSrb.PaperSizeEnum PaperSize { get => paperSize; set => paperSize = value; }
        public QrCodeGenerateType ProtocolType { get => protocolType; set => protocolType = value; }

        /// <summary>
        /// Set here, so a configuration that was never read from a file still has a paper size and
        /// protocol type.
        /// </summary>
        private AlbenoFiscalHelperSrb.PaperSizeEnum paperSize = AlbenoFiscalHelperSrb.PaperSizeEnum.Size80;
        private QrCodeGenerateType protocolType=QrCodeGenerateType.Base;
    }
}
