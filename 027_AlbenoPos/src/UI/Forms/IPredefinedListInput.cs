using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// A predefined input list keyed by integer, together with a mandatory flag and a format
    /// string.
    /// </summary>
    internal interface IPredefinedListInput
    { 
        IDictionary<int, string> GetPRedefinedList { get; }
        bool Mandatory { get; }
        string FormatString { get; }

    }
}
