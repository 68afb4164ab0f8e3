/*
 * Supplies receipt text: a string for a tariff number, plus the caption set.
 */
namespace VR_API.STRINGS
{
    public interface IVReceiptStrings
    {
        string GetTariff(int tariff);
        IVReceiptCaption GetCaptions();
    }
}
