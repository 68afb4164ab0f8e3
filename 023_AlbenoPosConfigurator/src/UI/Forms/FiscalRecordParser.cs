/*
 * Decides whether a parsed fiscal record matches a compare string, with a check that depends on
 * the device type: for Fp700cg the first field must contain the string, and for Fp600 the second
 * field must equal it exactly.
 */
using System;
using Albeno.Pos.Configurator.Devices;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    class FiscalRecordParser : IFiscalRecordParser
    {

        public Boolean HasRecordMaxPosition(IFiscal fiscal, List<object> parser, string compare)
        {

            Boolean head = false;
            if (fiscal is Fp700cg)
            {
                try
                {
                    head = parser[0].ToString().Contains(compare);
                }
                catch
                {
                    head = false;
                }
            }

            // A list that is too short or holds a null entry throws inside the try and gives
            // false. Any other device type also gives false.
            if (fiscal is Fp600)
            {
                try
                {
                    head = (parser[1].ToString() == compare);
                }
                catch
                {
                    head = false;
                }
            }

            return head;
        }
    }
}
