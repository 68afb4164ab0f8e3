/*
 * Text validators for dialog input. A loyalty voucher string passes only if the default parser
 * both validates and parses it; a retiree card passes on length alone.
 */
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    public class LoyaltyVoucherTextValidator : ITextValidator
    {
        public bool Validate(string text)
        {
            var parser = LoyaltyVoucherParserFactory.Create(text);

            if (!parser.Validate(text))
                return false;

            // Only LoyaltyVoucherParserException counts as invalid here; any other exception from
            // Parse reaches the caller.
            try
            {
                parser.Parse(text);
            }
            catch (LoyaltyVoucherParserException)
            {
                return false;
            }
            return true;
        }
    }

    public class RetireeCardTextValidator : ITextValidator
    {
        public bool Validate(string text)
        {
            // Exactly five characters of any content pass. Null text throws.
            if (text.Length == 5)
                return true;
            return false;
        }
    }
}
