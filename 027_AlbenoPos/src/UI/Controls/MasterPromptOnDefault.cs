/*
 * Fallback prompt behaviour that accepts every letter, disallows lower case letters and caps input
 * at 30 characters.
 */
namespace Albeno.Pos.UI.Controls
{
    internal class MasterPromptOnDefault : IPromptOnSpecial
    {
        public bool OnExecute(char letter)
        {
            return true;
        }
        public bool AllowLetterLowerCase
        {
            get { return false; }
        }
        public int MaximalLength
        {
            get { return 30; }
        }
    }
}
