namespace Albeno.Pos.SCO
{ 
    /// <summary>
    /// Links a barcode to its pair and its position in the receipt list; Unknown marks barcodes
    /// that were not recognised.
    /// </summary>
    public struct ValuesBarcodePair
    {
        public string Barcode;
        public int PairIndex;
        public bool Unknown;
        public int IndexListReceipt;
    }
}
