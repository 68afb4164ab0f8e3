using System;

namespace Albeno.Pos.StartLife
{
    /// <summary>
    /// StartLifeAgent implementation that is NOT configured or disabled.
    /// All calls are skipped (no error is generated).
    /// </summary>
    internal class StartLifeManageNull: IStartLifeManage
    {

        /// <summary>
        /// Stub used when the card service is off: no buffer is ever returned and the calls do
        /// nothing.
        /// </summary>
        public LifeStartResponse Buffer
        {
            get { return null; }
        }

        public void CardInfo(string input)
        {
        }

        public void Reset()
        {
        }
    }
}
