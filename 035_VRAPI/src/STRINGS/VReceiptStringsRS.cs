/*
 * Supplies fixed receipt text through IVReceiptStrings and IVReceiptCaption: a tariff number maps
 * to a one-letter flag, and a caption object exposes constant labels and VAT prefixes.
 */
namespace VR_API.STRINGS
{
    public class VReceiptStringsRS : IVReceiptStrings
    {
        public VReceiptStringsRS()
        { }

        public string GetTariff(int tariff)
        {
            // Only tariffs 1 through 9 have a letter. Zero, negative values and anything above 9
            // return an empty string, so callers get no flag instead of an error.
            switch (tariff)
            {
                #region -- Tariffs --

                case 1: return "А";
                case 2: return "Г";
                case 3: return "Д";
                case 4: return "Ђ";
                case 5: return "Е";
                case 6: return "Ж";
                case 7: return "И";
                case 8: return "J";
                case 9: return "K";
                default: return string.Empty;
                #endregion
            }
        }

        public IVReceiptCaption GetCaptions()
        {
            // A new caption object is returned on each call; it holds no state, so separate
            // instances behave identically.
            return new VReceiptCaptionRS();
        }
    }

    /// <summary>
    /// Every property returns a constant literal, so values never depend on input or configuration.
    /// </summary>
    public class VReceiptCaptionRS : IVReceiptCaption
    {
        public string PIB { get { return "PIB"; } }
        public string IBFM { get { return "IBFM"; } }

        public string KASIR { get { return "Kasir"; } }

        public string S_VAT_PREFIX { get { return "С"; } }
        public string P_VAT_PREFIX { get { return "П"; } }
        public string PT_VAT_PREFIX { get { return "ПТ"; } }

        public string E_VAT_PREFIX { get { return "Е"; } }
        public string ET_VAT_PREFIX { get { return "ЕТ"; } }

        #region -- Legacy --
        public string FOOTER_ZA_UPLATU { get { return "ЗА УПЛАТУ"; } }
        public string FOOTER_CEK { get { return "ЧЕК"; } }
        public string FOOTER_KARTICA { get { return "КАРТИЦА"; } }
        public string FOOTER_GOTOVINA { get { return "ГОТОВИНА"; } }
        public string FOOTER_UPLACENO { get { return "УПЛАћЕНО"; } }
        public string FOOTER_KUSUR { get { return "КУСУР"; } }
        public string FOOTER_POVRACAJ { get { return "ПОВРАћАЈ"; } }
        public string FOOTER_DATUM_RACUNA { get { return "Datum računa"; } }
        public string FOOTER_OBAVESTENJE { get { return "Kopija je verna originalu"; } }
        #endregion

       
    }
}
