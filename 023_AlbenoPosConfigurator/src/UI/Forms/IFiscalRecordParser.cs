using System;
using Albeno.Pos.Configurator.Devices;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    /// <summary>
    /// Reads the printer's answer about its PLU records.
    /// </summary>
    interface IFiscalRecordParser
    {
        Boolean HasRecordMaxPosition(IFiscal fiscal, List<object> parser, string compare);
    }
}
