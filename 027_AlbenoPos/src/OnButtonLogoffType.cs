/*
 * Distinguishes the log-off, break and empty button actions; ButtonLogoff is 0, the default.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    internal enum OnButtonLogoffType
    {
        ButtonLogoff,
        ButtonBreak,
        Empty
    }
}
