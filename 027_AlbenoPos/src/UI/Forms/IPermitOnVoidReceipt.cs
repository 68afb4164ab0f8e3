using System.Windows.Forms;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Asks for permission to void a receipt as a DialogResult, resets with the backs digits, and
    /// says whether to reset the buttons.
    /// </summary>
    internal interface IPermitOnVoidReceipt
    { 
        DialogResult Permit();
        void Reset(Digits digitsBacks);
        bool DoResetButtons { get; }
    }
}
