using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Output for a secondary screen: shows on a Screen, displays backs for a draft at an index, or
    /// displays line fields given as strings.
    /// </summary>
    internal interface ISecondaryDisplay
    {
        void DisplayBack(Draft drafts, string currency, int current);
        void Show(Screen secondaryFormScreen); 
        void Display(string buffer, string price, string count, string amount, string paid, string total, string back);
    }
}
