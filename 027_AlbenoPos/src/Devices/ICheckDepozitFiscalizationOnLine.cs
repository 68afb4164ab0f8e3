/*
 * Validates using an IWin32Window owner, which can parent dialogs, and returns a Boolean result.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal interface ICheckDepozitFiscalizationOnLine
    {
        Boolean Validate(IWin32Window owner);
    }
}
