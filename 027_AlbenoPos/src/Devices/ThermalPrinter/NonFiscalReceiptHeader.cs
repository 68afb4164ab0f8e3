/*
 * Immutable holder for a title and two printer byte sequences, one for title mode and one for
 * regular mode. ReceiptFormatter writes the RegularMode bytes ahead of the non-fiscal header rule.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    class NonFiscalReceiptHeader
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
