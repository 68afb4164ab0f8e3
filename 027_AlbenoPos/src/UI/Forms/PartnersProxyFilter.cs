using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Partner proxy filters: None at 0, or FilterVat.
    /// </summary>
    internal enum PartnersProxyFilter
    {
        None = 0,
        FilterVat = 1
    }
}
