/*
 * Three-state status in which Initial is 0, so default(StatusType) and any unset field read as
 * Initial.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    public enum StatusType
    {
        Initial = 0,
        Executed = 1,
        Reversed = 2,
    }
}
