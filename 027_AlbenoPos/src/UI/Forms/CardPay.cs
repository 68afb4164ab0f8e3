namespace Albeno.Pos.UI.Forms
{
    internal class CardPay
    {
    }

    internal interface ICardPayParser
    {
    }
}
namespace Albeno.Pos.UI.Forms
{
    internal abstract class AbstractCardPayParser : ICardPayParser
    {
        public abstract CardPay Parse(string input, decimal amount);
        public abstract bool Validate(string input);
    }
}
