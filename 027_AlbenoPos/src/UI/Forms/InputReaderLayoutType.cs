namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The reader dialog's layout: MScan, or LoyaltySPoint, which asks for the QR code from the
    /// customer's phone.
    /// </summary>
    internal enum InputReaderLayoutType
    { 
        MScan = 0,
        LoyaltySPoint = 1
    }
}
