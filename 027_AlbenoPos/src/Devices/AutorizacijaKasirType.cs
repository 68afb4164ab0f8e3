/*
 * One enum member with the explicit value 1; the default value, 0, has no name.
 */
using System.IO.Ports;

using Albeno.Pos.Configuration;

using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal enum AutorizacijaKasirType
    {
        PosTransctionLastVoid = 1
    }
}
