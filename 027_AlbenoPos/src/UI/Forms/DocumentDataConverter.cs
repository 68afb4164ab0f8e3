/*
 * Copies a header-data entry's Ptr, FlagType and Buffer into a new RacunZaglavljePodatak and wraps
 * it in a fresh Draft.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    internal class DocumentDataConverter
    {
        internal Draft Convert(IRacunZaglavljePodatak buffer)
        {
            return new Draft()
            {
                RacunZaglavljePodatak = new RacunZaglavljePodatak(buffer.Ptr, buffer.FlagType, buffer.Buffer)
            };
        }
    }
}
