/*
 * Flattens transaction lists into delimited strings. Each item's fields are joined with "~^" and
 * list items with "~#". The coupon codes nested inside a UstedaPoKuponima are joined with "~$", so
 * the three levels stay apart. Each list method puts a separator before every item and drops the
 * first two characters at the end, so an empty list yields an empty string.
 */
using System.Collections.Generic;

namespace LoyaltyCardHelperUtil
{
    public static class Extensions
    {
        public static string GetString(this IList<TipoviPlacanjaOnLine> listaTpo)
        {
            string strResult = "";
            foreach (var tpo in listaTpo)
            {
                strResult += "~#" + tpo.GetString();
            }
            // Example: items "a" and "b" build "~#a~#b", and Substring(2) leaves "a~#b".
            if (strResult.Length > 0)
                return strResult.Substring(2);
            return strResult;
        }
        public static string GetString(this IList<UstedaPoKuponima> listaUpk)
        {
            string strResult = "";
            foreach (var upk in listaUpk)
            {
                strResult += "~#" + upk.GetString();
            }
            if (strResult.Length > 0)
                return strResult.Substring(2);
            return strResult;
        }
        public static string GetString(this IList<StavkeRacuna> listaStr)
        {
            string strResult = "";
            foreach (var str in listaStr)
            {
                strResult += "~#" + str.GetString();
            }
            if (strResult.Length > 0)
                return strResult.Substring(2);
            return strResult;
        }

        public static string GetString(this TipoviPlacanjaOnLine Tpo)
        {
            // The numbers use ToString() with the current culture, so the decimal separator
            // follows the running thread. The field order here differs from the declaration order
            // in TipoviPlacanjaOnLine.
            string result =
                Tpo.Amount.ToString() + "~^" +
                Tpo.CurrencyCode + "~^" +
                Tpo.PaymentId.ToString() + "~^" +
                Tpo.VoucherCode;
            return result;
        }
        public static string GetString(this UstedaPoKuponima Upk)
        {
            // Enum.GetName writes the member name, such as BarcodeBill rather than 21. For a value
            // with no member it returns null, which concatenates as empty. CouponCodes must not be
            // null, since the foreach over it would throw; for example, codes A and B give
            // "...~^A~$B".
            string result =
                Upk.Amount.ToString() + "~^" +
                System.Enum.GetName(typeof(BarKodPopusti), Upk.BarKodPopusti) + "~^" +
                Upk.CurrencyCode + "~^" + 
                Upk.CouponCodes.GetString();
            return result;
        }
        public static string GetString(this StavkeRacuna Str)
        {
            // Booleans print as True or False, so the flag is written as one of those words.
            string result =
                Str.Bodovi.ToString() + "~^" +
                Str.FlagZaPopustSaKase.ToString() + "~^" + 
                Str.IdArtikal.ToString() + "~^" +
                Str.Price.ToString() + "~^" +
                Str.Quantity.ToString();
            return result;
        }
        public static string GetString(this IList<string> Str)
        {
            string strResult = "";
            foreach (var str in Str)
            {
                strResult += "~$" + str;
            }
            if (strResult.Length > 0)
                return strResult.Substring(2);
            return strResult;
        }
    }
}
