/*
 * An immutable pair of a barcode and a reason; both are set once in the constructor and exposed
 * read-only.
 */
namespace Albeno.Pos
{
    internal class UnusedBarcode
    {
        private readonly string barcode;
        private readonly string reason;

        public UnusedBarcode(string barcode, string reason)
        {
            this.barcode = barcode;
            this.reason = reason;
        }

        public string Barcode
        {
            get { return barcode; }
        }

        public string Reason
        {
            get { return reason; }
        }
    }
}
