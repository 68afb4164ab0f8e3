namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The reader dialog's layout: MScan asks for the QR code from the customer's phone (the self-scan
    /// basket).
    /// </summary>
    internal enum InputReaderLayoutType
    { 
        MScan = 0
    }
}
