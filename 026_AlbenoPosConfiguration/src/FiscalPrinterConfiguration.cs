/*
 * Plain settings holder for a serial fiscal printer: a name, a baud rate and a port, each a
 * read-write property over its own field with no checks. It is also the default Printer of a new
 * PosConfiguration.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// FiscalPrinterConfiguration
    /// </summary>
    class FiscalPrinterConfiguration : IFiscalPrinterConfiguration
    {
        string name;
        int baudRate;
        int port;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }
    }
}
