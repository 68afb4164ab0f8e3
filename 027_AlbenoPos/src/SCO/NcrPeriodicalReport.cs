/*
 * Holds one periodical report request as an integer id and a period string. The constructor and
 * Clear reset them to 0 and empty; they are set through SetId and SetPeriod and read back through
 * ID and PERIOD.
 */
namespace Albeno.Pos.SCO
{
    /// <summary>
    /// NcrPeriodicalReport
    /// </summary>
    class NcrPeriodicalReport
    {
        private int id;
        private string period = string.Empty;

        internal NcrPeriodicalReport()
        {
            Clear();
        }
        /// <summary>
        /// Reusing one instance for a new request starts with Clear so no old id or period carries
        /// over.
        /// </summary>
        internal void Clear()
        {
            period = string.Empty;
            id = 0;
        }
        internal void SetId(int _id)
        {
            id = _id;
        }
        internal void SetPeriod(string _period)
        {
            period = _period;
        }

        internal int ID
        {
            get
            {
                return id;
            }
        }
        internal string PERIOD
        {
            get
            {
                return period;
            }
        }
    }
}
