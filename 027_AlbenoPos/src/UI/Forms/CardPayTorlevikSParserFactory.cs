/*
 * Factory that always returns a new Torleviks parser, whatever type is passed.
 */
namespace Albeno.Pos.UI.Forms
{
    class CardPayTorleviksParserFactory
    {
	public static ICardPayParser Create(CardPayType type)
        {
            return new CardPayTorleviksParser();
        }
    }
}
