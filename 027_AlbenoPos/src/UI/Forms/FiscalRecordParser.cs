/*
 * Tests whether a parsed fiscal record matches a comparison string, using a different rule per
 * device type. For Fp700cg the first element must contain the string. For Fp600 the second element
 * must equal it exactly.
 */
namespace Albeno.Pos.UI.Forms
{
    using System.Collections.Generic;

    using Albeno.Pos.Devices;

    internal class FiscalRecordParser : IFiscalRecordParser
    {
        public bool HasRecordMaxPosition(IFiscal fiscal, List<object> parser, string compare)
        {
            bool toReturn = false;
            if (fiscal is Fp700cg)
            {
                // An index past the end of the list or a null element makes the result false
                // instead of throwing.
                try
                {
                    toReturn = parser[0].ToString().Contains(compare);
                }
                catch { toReturn = false; }
            }
            if (fiscal is Fp600)
            {
                try
                {
                    toReturn = parser[1].ToString() == compare;
                }
                catch { toReturn = false; }
            }
            return toReturn;
        }
    }
}
