/*
 * Handles a special prompt letter and reports success, and sets whether lowercase letters are
 * allowed and the maximal input length.
 */
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Controls
{
    internal interface IPromptOnSpecial
    {
        /// <returns>true OK; false FAIL</returns>
        bool OnExecute(char letter);

        bool AllowLetterLowerCase { get; }
        int MaximalLength { get; }
    }
}
