/*
 * Declares a year-type enum with explicit numbers, and a non-fiscal print contract that takes a
 * draft and extra text lines.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    internal enum EmbassyDateUserYearType
    {
        ManualInput = 2000,
        DocumentImport = 9999
    }

    internal interface IEmbassiesNonFiscal
    {
        void PrintNonFiscal(Draft draft, List<string> additionalText);
    }
}
