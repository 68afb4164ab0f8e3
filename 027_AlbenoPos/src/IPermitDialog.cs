/*
 * Exposes the Boolean outcome of a permit dialog through Result.
 */
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal interface IPermitDialog
    {
        bool Result();
    }
}
