/*
 * No-op request command: ExecuteRequest returns a new empty property collection for any receipt
 * id, and logging and slip printing do nothing.
 */
using System;

namespace Albeno.Pos.ApiComponent
{
    internal class DraftNullRequestCommand: IDraftApiRequestCommand
    {
        public DraftPropertyItemCollection ExecuteRequest(Guid receiptGuid)
        {
            return new DraftPropertyItemCollection();
        }

        public void LogResults()
        {
            return;
        }

        public void PrintNonFiscalReceipt(Albeno.Pos.Devices.IFiscal fiscal)
        {
            return;
        }
    }
}
