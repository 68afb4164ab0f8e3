/*
 * Holds a number of days and a WinForms dialog result. Both are set once in the constructor and
 * can only be read afterwards, through read-only properties.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    internal class BonitetResultParameters
    {
        #region var
        private int days;
        private DialogResult results;
        #endregion

        #region Constructor
        internal BonitetResultParameters(int days, DialogResult results)
        {
            this.days = days;
            this.results = results;
        }
        #endregion

        internal int Days
        {
            get { return days; }
        }

        internal DialogResult Results
        {
            get { return results; }
        }
    }
}
