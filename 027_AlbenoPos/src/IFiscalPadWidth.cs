/*
 * Supplies the fiscal row layout as a row width, left and right column widths, and a Formatter
 * from the thermal printer namespace.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

using FiscalWriter = System.IO.StreamWriter;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos
{
    internal interface IFiscalPadWidth
    {
        int RowWidth { get; }
        int LeftWidth { get; }
        int RightWidth { get; }
        Formatter LineFormatter { get; }
    }
}
