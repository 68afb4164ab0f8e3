/*
 * Returns the special-character prompt when the list holds at least one special, else the default
 * prompt.
 */
namespace Albeno.Pos.UI.Controls
{
    internal class PromptOnSpecialFactory
    {
        internal IPromptOnSpecial Create(IPromptOnSpecialList buffer,Digits digitsMaster)
        {
            if (buffer.Specials.Length > 0)
                return new MasterPromptOnSpecial(buffer, digitsMaster);
            return new MasterPromptOnDefault();
        }
    }
}
