/*
 * Permission source that never shows a dialog and always grants permission.
 */
namespace Albeno.Pos
{
    class PermitDialogNone : IPermitDialog
    {
        public bool Result()
        {
            return true;
        }
    }
}
