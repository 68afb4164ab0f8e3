namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// An item that must stand alone on a receipt (a gift card): Id is its item, 0 when none is
    /// configured; HasBarCodeMask says whether its number is read through the barcode mask.
    /// </summary>
    internal interface IExceptionalItemsOnReceipt
    {
        int Id { get; }

        bool HasBarCodeMask { get; }
    }
}
