using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Exposes the payments UI generation mode together with an untyped object result.
    /// </summary>
    internal interface IGenerateUserInterface
    {
        GenerateUserInterfaceType GeneratePaymentsUserInterfaceType { get;  }
        object ObjectResult { get; }
    }
}
