using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Reports whether an external app is activated, validates it, and gives its button id.
    /// </summary>
    internal interface IExternalAppConfigurator
    {
        bool Activated();
        Errors Validation();
        int IdButton { get; }
    }
}
