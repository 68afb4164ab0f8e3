/*
 * Mutable data holder for an item with id, code, name, barcode quantity, quantity and code id. The
 * five-argument constructor does not set Quantity, so it stays 0 until it is assigned.
 */
namespace Albeno.Pos
{
    public class FreeTradeItem
    {
        /// <summary>
        /// Leaves every field at its default: null strings and zero numbers.
        /// </summary>
        public FreeTradeItem() { }

        private int id;
        private string code;
        private string name;
        private int barcodeQuantity;
        /// <summary>
        /// Quantity is decimal while BarcodeQuantity is int, so fractional quantities are kept only
        /// here.
        /// </summary>
        private decimal quantity;
        private string codeId;

        public FreeTradeItem(int id, string code, string name, int barcodeQuantity, string codeId)
        {
            this.id = id;
            this.code = code;
            this.name = name;
            this.barcodeQuantity = barcodeQuantity;
            this.codeId = codeId;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int BarcodeQuantity
        {
            get { return barcodeQuantity; }
            set { barcodeQuantity = value; }
        }

        public decimal Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public string CodeId
        {
            get { return codeId; }
            set { codeId = value; }
        }
    }

}
