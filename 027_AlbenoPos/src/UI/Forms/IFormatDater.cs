using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Validates a DateTime input, returns Errors, and exposes a DateTime Buffer.
    /// </summary>
    internal interface IFormatDater
    {
        Errors Validator(DateTime input);
        DateTime Buffer { get; }
    }
}
