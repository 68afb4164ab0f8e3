using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// A gift card barcode that does not have the card's layout (AbstractCardPayParser).
    /// </summary>
    class CardBarcodeParserException : ApplicationException
    {
        public CardBarcodeParserException(string message)
            : base(message)
        { }
        public CardBarcodeParserException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
