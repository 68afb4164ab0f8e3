/*
 * Picks the voucher parser by prefix and flags which voucher shapes get special handling.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSevenParserFactory
    {
        public static IVoucherSevenParser Create(string input)
        {
            // Only "72" gets the internal parser; every other prefix, "71" and "73" included, goes
            // to the external parser with its two leading characters. Input shorter than two
            // characters throws in Substring.
            if (input.StartsWith("72"))
            {
                return new VoucherSevenInternalParser();
            }
            else
            {
                return new VoucherSevenExternalParser(input.Substring(0, 2));
            }
        }
        /// <summary>
        /// Returns false only for a SuperCard sector with a 27-character "71" input or a
        /// 19-character "72" input.
        /// </summary>
        public static bool LoyaltyVoucherGeneralExceptions(string input, LoyaltyCardType loyaltyCardType)
        {
            if (loyaltyCardType == LoyaltyCardType.SuperCard)
            {
                if (input.Length == 27 && input.Substring(0, 2) == "71")
                {
                    return false; //For Super Card External Voucher is Hard Coded Type 
                }
                if (input.Length == 19 && input.Substring(0, 2) == "72")
                {
                    return false; //For Super Card Internal Voucher is Hard Coded Type 
                }
            }
            return true;
        }
    }
}
