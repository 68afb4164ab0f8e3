/*
 * Builds a B2 "Coupon" message with NcrXmlMessage, filling Id, ItemNumber, Amount and Description
 * from the arguments in that order.
 */
using MITAVEL;
using System;

namespace Albeno.Pos.SCO
{
    public class NcrMessagesOnClient
    {

        public static NcrXmlMessage CouponB2(string barkod, string id, string amount, string message)
        {
            NcrXmlMessage ncrXmlMessage = new NcrXmlMessage();
            ncrXmlMessage.WithID();
            ncrXmlMessage.BeginMessageB2("Coupon");
            ncrXmlMessage.StringField("Id", barkod);
            ncrXmlMessage.IntegerField("ItemNumber", id);
            ncrXmlMessage.StringField("Amount", amount);
            ncrXmlMessage.StringField("Description", message);
            // CouponBin with value 0 is added only when the barcode has exactly 28 characters and
            // starts with "32".
            if (barkod.StartsWith("32") && barkod.Length == 28)
                ncrXmlMessage.IntegerField("CouponBin", "0");
            ncrXmlMessage.EndMessage();
            return ncrXmlMessage;
        }
    }
}
