/*
 * Always reports the default buyer-ID choice without showing anything to the operator.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class BuyersIdButtonChoiceDefault : IBuyersIdButtonChoiceResult
    {
        #region IBuyersIdButtonChoiceResult Members

        public CashAccountBuyersIdButtonChoiceType ButtonChoiceType()
        {
            return CashAccountBuyersIdButtonChoiceType.Default;
        }

        #endregion
    }
}
