/*
 * Used by the factory for every type other than GiftCardItem. Its item properties are plain
 * settable values left at their defaults, its message is empty and HasBarCodeMask is always true.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// None service filter on POS firskal receipt
    /// </summary>
    internal class NoneExceptionalItemsOnReceiptBuilder : IExceptionalItemsOnReceipt
    {
        public Int32 Id { get; set; }
        public Int32 IdEan { get; set; }
        public String Barcode { get; set; }
        public String Name { get; set; }
        public Decimal Count { get; set; }
        public Int32 FkSt22 { get; set; }

        public string Message { get { return string.Empty; } }
        public Boolean HasBarCodeMask { get { return hasBarCodeMask; } }
      
        private bool hasBarCodeMask = true;
    }
}
