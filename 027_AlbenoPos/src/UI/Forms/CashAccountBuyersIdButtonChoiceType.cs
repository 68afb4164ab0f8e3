using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Button choice for the cash account buyer id: None, Default or Manual.
    /// </summary>
    internal enum CashAccountBuyersIdButtonChoiceType
    {
        None = 0,
        Default = 1,
        Manual = 2
    }
}
