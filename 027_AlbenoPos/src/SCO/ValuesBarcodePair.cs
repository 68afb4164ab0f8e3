namespace Albeno.Pos.SCO
{ 
    /// <summary>
    /// Links a barcode to its pair and its position in the receipt list; Unknown marks barcodes
    /// that were not recognised.
    /// </summary>
    public struct ValuesBarcodePair
    {
        /// <summary>
        /// The pair value of a barcode that has no pair (SelfScanItemsCollection.AddItem's -1).
        /// </summary>
        public const int IdPairNoPair = -1;

        public string Barcode;
        public int PairIndex;
        public bool Unknown;
        public int IndexListReceipt;
    }
}
