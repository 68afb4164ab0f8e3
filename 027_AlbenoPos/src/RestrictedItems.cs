namespace Albeno.Pos
{
    /// <summary>
    /// One restricted-sale line. RestrictedIndex starts at -1 in the full constructor, meaning not
    /// yet placed in a list.
    /// </summary>
    public class RestrictedItems
    {
        private string barcode;
        private string fiscalName;
        private decimal count;
        private decimal price;
        private int itemId;
        private bool voided;
        private long flags;
        private int pair;
        private int pairindex;
        private int restrictedindex;

        public RestrictedItems()
        {

        }

        /// <summary>
        /// RestrictedIndex is not a parameter; it is always set to -1 here and assigned later.
        /// </summary>
        public RestrictedItems(string _barcode, string _fiscalName, decimal _count, int _itemId, bool _voided, long _flags, int _pair, decimal _price, int _pairindex)
        {
            barcode = _barcode;
            fiscalName = _fiscalName;
            count = _count;
            itemId = _itemId;
            voided = _voided;
            flags = _flags;
            pair = _pair;
            price = _price;
            pairindex = _pairindex;
            restrictedindex = -1;
        }

        /// b<summary>
        /// Bar code
        /// </summary>
        public string BarCode
        {
            get { return barcode; }
            set { barcode = value; }
        }

        /// b<summary>
        /// Naziv ispisa na fiskalnom racunu
        /// </summary>
        public string FiscalName
        {
            get { return fiscalName; }
            set { fiscalName = value; }
        }
        
        public decimal Count
        {
            get { return count; }
            set { count = value; }
        }
        
        public int ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        public bool Voided
        {
            get { return voided; }
            set { voided = value; }
        }

        /// b<summary>
        /// Flags for item
        /// </summary>
        public long Flags
        {            
            get { return flags; }
            set { flags = value; }
        }

        /// b<summary>
        /// Pair is ment to indentify which items are same in a list
        /// </summary>
        public int Pair
        {
            get { return pair; }
            set { pair = value; }
        }

        /// b<summary>
        /// Index of the item in the list so we can easy remove it from the list
        /// </summary>
        public int PairIndex
        {
            get { return pairindex; }
            set { pairindex = value; }
        }

        /// b<summary>
        /// Index of the item in the list so we can easy remove it from the list
        /// </summary>
        public int RestrictedIndex
        {
            get { return restrictedindex; }
            set { restrictedindex = value; }
        }

        /// b<summary>
        /// Price is important with Pair thats why we need it
        /// </summary>
        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }
    }
}
