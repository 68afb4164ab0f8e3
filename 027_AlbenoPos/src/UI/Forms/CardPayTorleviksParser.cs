/*
 * Turns a 19-character gift card barcode into a CardPay by reading fixed positions, then derives
 * the validity end and expiry from the start date; any other length throws.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    class CardPayTorleviksParser : AbstractCardPayParser
    {
        string serialno="6087435";

        public override CardPay Parse(string input, decimal amount)
        {
            CardPay cardPay = new CardPay(input);
	
            // Layout by index: serial 0 to 6, number 7 to 13, valid-from date from 14, control
            // digit at 18, the last character.
            if (input.Length == 19)
            {
                cardPay.Type = CardPayType.GiftCardTorlevikS;
                cardPay.SerialNumber = ParseInput(input, 0, 7);
                cardPay.Number = ParseInput(input, 7, 7);
                cardPay.ValidFrom  = ParseDateValidFrom(input, 14);
                // ValidTo is built from ValidFrom and Expiry from ValidTo, so these three
                // assignments must keep this order.
                cardPay.ValidTo = ParseDateValidTo(cardPay.ValidFrom, 5);
                cardPay.Expiry = ParseExpiry(cardPay.ValidTo);
                cardPay.ControlDigit = ParseInt(input, 18, 1);
                cardPay.Amount = amount;
            }
            else
            {
                throw new CardBarcodeParserException(string.Format("Incorrect length of gift card barcode. correct value = {0}, input value = {1}.", 19, input.Length));
            }

            return cardPay;
        }

        public override bool Validate(String input)
        {
            return true;
        }
    }
}
