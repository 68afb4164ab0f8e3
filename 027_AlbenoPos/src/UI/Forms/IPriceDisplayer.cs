using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Gives a decimal price and accompanying info text.
    /// </summary>
    internal interface IPriceDisplayer
    {
        string Info { get; }
        decimal Price { get; }
    }
}
