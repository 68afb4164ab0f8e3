using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Returns a raw parameter buffer string for the given procedureCheck string.
    /// </summary>
    internal interface IParameterHelperRawManager
    {
        string Buffer(string procedureCheck);
    }
}
