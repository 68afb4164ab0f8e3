/*
 * Holds the title and the two printer mode byte sequences for the opening block of a non-fiscal
 * receipt. ReceiptFormatter writes RegularMode first, switches to TitleMode for the centred title,
 * and switches back.
 */
namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class NonFiscalReceiptHeader
    {
        private readonly string title;
        private readonly byte[] titleMode;
        private readonly byte[] regularMode;

        public NonFiscalReceiptHeader(string title, byte[] titleMode, byte[] regularMode)
        {
            this.title = title;
            this.titleMode = titleMode;
            this.regularMode = regularMode;
        }

        public string Title
        {
            get { return title; }
        }

        public byte[] TitleMode
        {
            get { return titleMode; }
        }

        public byte[] RegularMode
        {
            get { return regularMode; }
        }
    }
}
