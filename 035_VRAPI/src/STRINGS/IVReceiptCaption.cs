/*
 * Read-only caption set in which every member is a get-only string, grouped as identifier
 * captions, VAT prefixes and FOOTER_ entries.
 */
namespace VR_API.STRINGS
{
    public interface IVReceiptCaption
    {
        string PIB { get;}
        string IBFM { get; }
        string KASIR { get; }
        /// <summary>
        /// Five VAT prefix captions, one each for S, P, PT, E and ET.
        /// </summary>
        string S_VAT_PREFIX { get; }
        string P_VAT_PREFIX { get; }
        string PT_VAT_PREFIX { get; }
        string E_VAT_PREFIX { get; }
        string ET_VAT_PREFIX { get; }
        string FOOTER_ZA_UPLATU { get; }
        string FOOTER_CEK { get; }
        string FOOTER_KARTICA { get; }
        string FOOTER_GOTOVINA { get; }
        string FOOTER_UPLACENO { get; }
        string FOOTER_KUSUR { get; }
        string FOOTER_POVRACAJ { get; }
        string FOOTER_DATUM_RACUNA { get; }
        string FOOTER_OBAVESTENJE { get; }
    }
}
