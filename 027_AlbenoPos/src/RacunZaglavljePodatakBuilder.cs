/*
 * Builds a receipt header entry from receipt statistics.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Microsoft.Win32;
using System.Windows.Forms;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    class RacunZaglavljePodatakBuilder
    {
        /// <summary>
        /// Returns null when statistics, its fiscal parameter, or the wrapped buyer id is missing
        /// or empty. Otherwise it returns a buyer-id entry with ptr 0 and the wrapped buyer id as
        /// its text.
        /// </summary>
        internal IRacunZaglavljePodatak Create(ReceiptsStatistics statistics, InsertRacunZaglavljePodatakType type)
        {
            if (statistics == null)
            {
                return null;
            }

            if (statistics.ReceiptFiscalParameter == null)
            {
                return null;
            }

            if (!String.IsNullOrEmpty(statistics.ReceiptFiscalParameter.BuyerIdWrapped))
            {
                return new RacunZaglavljePodatak(0, InsertRacunZaglavljePodatakType.BuyerIdOnReceiptFlag,
                    statistics.ReceiptFiscalParameter.BuyerIdWrapped);
            }

            return null;
        }
    }
}
