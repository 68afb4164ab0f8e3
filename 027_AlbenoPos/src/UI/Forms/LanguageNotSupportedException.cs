using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// A language the till has no strings or digits for; Master.Start catches it and logs it.
    /// </summary>
    internal class LanguageNotSupportedException : Exception
    {
    }
}
