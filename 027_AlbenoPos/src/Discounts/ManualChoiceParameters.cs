/*
 * Holds an operator decision together with whether one was given. IsMade starts false and becomes
 * true on any set of Decision, including false.
 */
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Discounts
{
    internal class ManualChoiceParameters
    {
        private bool isMade;

        private bool decision;

        public bool IsMade
        {
            get
            {
                return this.isMade;
            }
        }

        public bool Decision
        {
            get
            {
                return this.decision;
            }

            set
            {
                this.decision = value;
                this.isMade = true;
            }
        }
    }
}
