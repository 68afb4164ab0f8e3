/*
 * Do-nothing advance manager: Manage leaves the draft and total untouched and reports no error,
 * Buffer is empty and GetRequestParameters leaves the statistics unchanged.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceFiscalManagerNone : IAdvanceFiscalManager
    {
        public Errors Manage(Albeno.Pos.Basket basket, Draft draft, ref decimal total, IDraftTaxCalculator taxCalculator)
        {
            return null;
        }

        public string Buffer
        {
            get { return string.Empty; }
        }

        public void GetRequestParameters(Guid requestId, ref ReceiptsStatistics opens)
        {

        }
    }
}
