/*
 * Reports a Boolean status and returns lines of non-slip error text as a StringCollection.
 */
using System.Collections.Specialized;
using System.Data.Sql;
using System.Windows.Forms;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal interface ICloseDayPosTerminalChecker
    {
        bool StatusOk();
        StringCollection NonSlipErrorPrint();
    }
}
