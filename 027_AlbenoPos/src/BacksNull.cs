/*
 * Implements the refund generator with an Execute that does nothing at all.
 */
namespace Albeno.Pos
{
    using System.Windows.Forms;

    internal class BacksNull : IBacksGenerator
    {
        public void Execute(IWin32Window owner)
        {
        }
    }
}
