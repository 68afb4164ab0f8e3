using System.Collections.Specialized;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// What the SuperCard slip prints beside the card data: a text as QR code and extra lines, both
    /// from the shop's setup (static item PrintTextAsQrCodeSuperCardSlip and table
    /// PrintAdditionalTextSuperCardSlip). Nothing until the till has logged on.
    /// </summary>
    internal class SuperCardSlipCustomText : IPrinterCustomText
    {
        private readonly string qrCodeText;
        private readonly StringCollection additionalText;

        internal SuperCardSlipCustomText()
            : this(string.Empty, new StringCollection())
        {
        }

        internal SuperCardSlipCustomText(string qrCodeText, StringCollection additionalText)
        {
            this.qrCodeText = qrCodeText;
            this.additionalText = additionalText;
        }

        public string QrCodeText
        {
            get { return qrCodeText; }
        }

        public StringCollection AdditionalText
        {
            get { return additionalText; }
        }
    }

    internal class SuperCardSlipCustomFactory
    {
        internal IPrinterCustomText Create(StaticItemsCollection staticItems, StringCollection additionalText)
        {
            return new SuperCardSlipCustomText(staticItems.GetString(Hosts.StaticItemType.PrintTextAsQrCodeSuperCardSlip), additionalText ?? new StringCollection());
        }
    }
}
