using System.Collections.Generic;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Checks a fiscal device's parsed records against a compare string for a maximum position.
    /// </summary>
    internal interface IFiscalRecordParser
    {
        bool HasRecordMaxPosition(IFiscal fiscal, List<object> parser, string compare);
    }
}
