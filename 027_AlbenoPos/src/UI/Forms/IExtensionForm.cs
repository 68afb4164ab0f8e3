/*
 * An extension input dialog that takes an allowed input length range and receives reader events.
 * It is shown over an owner window and exposes its dialog text and dialog result.
 */
using System.Windows.Forms;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    internal interface IExtensionForm
    {
        void SetInputLengthRange(int minimal, int maximal);
        string DialogText { get; }
        void ReaderReceived(object sender, ReaderEventArgs e);
        DialogResult ShowDialog(IWin32Window owner);
        DialogResult DialogResult { get; }
    }
}
