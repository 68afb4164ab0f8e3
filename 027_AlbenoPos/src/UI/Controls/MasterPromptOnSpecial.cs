/*
 * Prompt behaviour that hands listed special characters to a Digits handler, allows lower case
 * letters and caps input at 500 characters.
 */
namespace Albeno.Pos.UI.Controls
{
    internal class MasterPromptOnSpecial : IPromptOnSpecial
    {
        private readonly char[] specials;
        private readonly Digits digitsMaster;

        internal MasterPromptOnSpecial(IPromptOnSpecialList buffer, Digits digitsMaster)
        {
            this.specials = buffer.Specials;
            this.digitsMaster = digitsMaster;
        }

        /// <summary>
        /// Passes a null Digits, so OnExecute accepts every letter.
        /// </summary>
        internal MasterPromptOnSpecial() : this(new PromptOnSpecialList(),null)
        {
 
        }
        /// <summary>
        /// Returns the handler's result for the first matching special; other letters, or any
        /// letter when no handler is set, return true.
        /// </summary>
        public bool OnExecute(char letter)
        {
            foreach (char s in specials)
            {
                if (digitsMaster != null && letter == s)
                {
                    return digitsMaster.OnLetter(s);
                }
            }
            return true;
        }
        public bool AllowLetterLowerCase
        {
            get { return true; }
        }
        public int MaximalLength
        {
            get { return 500; }
        }
    }
}
