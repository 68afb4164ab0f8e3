using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// An item that may not share a receipt with other items (a gift card service, or none): the
    /// receipt refuses to mix it with the rest (Receipt.ExceptionOnExceptionalItemsOnReceipt).
    /// </summary>
    internal interface IExceptionalItemsOnReceipt
    {
        Int32 Id { get; set; }
        Int32 IdEan { get; set; }
        String Barcode { get; set; }
        String Name { get; set; }
        Decimal Count { get; set; }
        Int32 FkSt22 { get; set; }
        string Message { get; }
        Boolean HasBarCodeMask { get; }
    }
}
