/*
 * Builds length-prefixed XML messages for the self-checkout link. Each public method gets an
 * NcrXmlMessage, either from a private builder here or from NcrMessages, then turns it into XML,
 * logs it, encodes it as UTF-8 and puts a four-byte length in front. The two ItemSold builders
 * write the same fields in the same order with the same optional flags. The plain builder adds age
 * and weight data, while the cover builder adds a quantity and a computed extended price. No state
 * is kept between calls, so the methods can be called in any order.
 */
namespace Albeno.Pos.SCO
{
    using System;
    using System.Net.Sockets;
    using System.Text;

    internal class MessageBuilderNCR
    {
        /// <summary>
        /// Returns the frame for one sold item. Price, item number, extended price and weight
        /// arrive as strings, and ItemSoldQuantityXmlMessage decides which optional fields are
        /// included.
        /// </summary>
        internal byte[] ItemSoldQuantity(string description, string barkod, string price, string itemno, bool age18plus, bool antiTheftTag, string extendedPrice, string weigth, bool itemWeightNoCheckSCO)
        {
            MITAVEL.NcrXmlMessage xmlMessage = this.ItemSoldQuantityXmlMessage(description, barkod, price, itemno, age18plus, antiTheftTag, extendedPrice, weigth, itemWeightNoCheckSCO);
            string xml = xmlMessage.GetXML();
            Albeno.Pos.Logger.Log.InfoFormat("#<<BYPOS >> ({0}) ItemSold.", "sent = " + xml);
            byte[] sourceArray = Encoding.UTF8.GetBytes(xml);
            byte[] bytes = BitConverter.GetBytes(sourceArray.Length);
            // BitConverter gives the length in the machine's byte order, so reversing it on a
            // little-endian host gives big-endian; a 300-byte body gets the prefix 00 00 01 2C.
            // Combine receives the prefix first and the body second.
            Array.Reverse(bytes);
            return MITAVEL.NcrMessages.Combine(bytes, sourceArray);
        }

        /// <summary>
        /// ItemSold for a packaging (cover) line sold together with its item: the unit price, the
        /// whole quantity and their product as the extended price, framed like ItemSoldQuantity.
        /// </summary>
        internal byte[] ItemSoldQuantityCover(string description, string barkod, string price, string itemno, bool itemWeightNoCheckSCO, bool antiTheftTag, int quantity)
        {
            MITAVEL.NcrXmlMessage xmlMessage = this.ItemSoldQuantityCoverXmlMessage(description, barkod, price, itemno, itemWeightNoCheckSCO, antiTheftTag, quantity);
            string xml = xmlMessage.GetXML();
            Albeno.Pos.Logger.Log.InfoFormat("#<<BYPOS >> ({0}) ItemSold (cover).", "sent = " + xml);
            byte[] sourceArray = Encoding.UTF8.GetBytes(xml);
            byte[] bytes = BitConverter.GetBytes(sourceArray.Length);
            Array.Reverse(bytes);
            return MITAVEL.NcrMessages.Combine(bytes, sourceArray);
        }

        /// <summary>
        /// Frames an EndTransaction message built by NcrMessages.EndTransactionB2 from the value
        /// "normal" and the given transaction id, using the same length prefix as the ItemSold
        /// frames.
        /// </summary>
        internal byte[] EndTransactionNcrSco(string transactionId)
        {
            MITAVEL.NcrXmlMessage xmlMessage = MITAVEL.NcrMessages.EndTransactionB2("normal", transactionId);
            string xml = xmlMessage.GetXML();
            Albeno.Pos.Logger.Log.InfoFormat("#<<BYPOS >> ({0}) TenderType EndTransaction(check)...", "sent = " + xml);
            byte[] sourceArray = Encoding.UTF8.GetBytes(xml);
            byte[] bytes = BitConverter.GetBytes(sourceArray.Length);
            Array.Reverse(bytes);
            return MITAVEL.NcrMessages.Combine(bytes, sourceArray);
        }

        private MITAVEL.NcrXmlMessage ItemSoldQuantityXmlMessage(string description, string barkod, string price, string itemno, bool age18plus, bool antiTheftTag, string extendedPrice, string weigth, bool itemWeightNoCheckSCO)
        {
           
            MITAVEL.NcrXmlMessage message = new MITAVEL.NcrXmlMessage();
            message.WithID();
            message.BeginMessageB2("ItemSold");
            message.StringField("Description", description);
            message.StringField("UPC", barkod);
            message.IntegerField("Price", price);
            message.IntegerField("ItemNumber", itemno);
            if (age18plus)
            {
                message.IntegerField("Age", "18");
            }
            if (antiTheftTag)
            {
                message.IntegerField("VisualVerifyRequired", "1");
            }
            // Weight and ExtendedPrice are sent only when the weight converts to a value above
            // zero. A weight of "1250.7" is sent as 1250 because the cast drops the fraction, and
            // for a zero weight the caller's extended price is not sent at all.
            decimal cnvtoDec = Albeno.Pos.SCO.Converter.Convert2Decimal(weigth);
            if (cnvtoDec > decimal.Zero)
            {
                message.IntegerField("Weight", ((int)cnvtoDec).ToString());
                message.IntegerField("ExtendedPrice", extendedPrice);
            }
            if (itemWeightNoCheckSCO)
            {
                message.IntegerField("RequiresSecurityBagging", "4");
                message.IntegerField("RequiresSubsCheck", "2");
            }
            message.EndMessage();
            return message;
        }

        private MITAVEL.NcrXmlMessage ItemSoldQuantityCoverXmlMessage(string description, string barkod, string price, string itemno, bool itemWeightNoCheckSCO, bool antiTheftTag, int quantity)
        {
            MITAVEL.NcrXmlMessage message = new MITAVEL.NcrXmlMessage();
            message.WithID();
            message.BeginMessageB2("ItemSold");
            message.StringField("Description", description);
            message.StringField("UPC", barkod);
            message.IntegerField("Price", price);
            message.IntegerField("ItemNumber", itemno);
            message.IntegerField("Quantity", quantity.ToString());
            // The extended price is computed here rather than passed in: price "250" with quantity
            // 3 gives "750".
            message.IntegerField("ExtendedPrice", (Albeno.Pos.SCO.Converter.Convert2Int(price) * quantity).ToString());
            if (antiTheftTag)
            {
                message.IntegerField("VisualVerifyRequired", "1");
            }
            if (itemWeightNoCheckSCO)
            {
                message.IntegerField("RequiresSecurityBagging", "4");
                message.IntegerField("RequiresSubsCheck", "2");
            }
            message.EndMessage();
            return message;
        }

    }
}
