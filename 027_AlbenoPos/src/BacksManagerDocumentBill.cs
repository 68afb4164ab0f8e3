/*
 * Loads a document available for refund in the given sector and returns it as a
 * BacksDocumentManager, or null when the user aborts or any step fails. It lists the available
 * documents and lets the user pick one when several exist. It then loads items and payments by the
 * header id from Tags[0], validates the payments against the deposit, and asks for confirmation in
 * an import dialog titled with sectorName. Unlike BacksManagerDocument, it has no document-type
 * choice and no final server status check.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class BacksManagerDocumentBill : IBacksManager
    {
        private Host host;
        private IWin32Window owner;
        private Albeno.Pos.Devices.Deposit deposit;
        private int sector;
        private string sectorName;

        internal BacksManagerDocumentBill(Host host, IWin32Window owner, Albeno.Pos.Devices.Deposit deposit, int sector, string sectorName)
        {
            this.host = host;
            this.owner = owner;
            this.deposit = deposit;
            this.sector = sector;
            this.sectorName = sectorName;
        }

        public BacksDocumentManager Get()
        {
            Search.ResultCollection results = new Search.ResultCollection();
            Wait wait = new Wait(string.Empty);
            wait = Wait.Show(UI.Strings.List[8]);

            // The sector passed in selects which documents are listed; the unit and language still
            // come from the host's current sector.
            Errors errors = host.Server.GetAvailableDocumentsRefund(results, (int)host.User.Point.Sector.Unit.Ptr, sector, host.User.Point.Sector.Unit.Lang);
            wait.Hide();
            wait.Close();

            Logger.Log.Debug(string.Concat("BacksManagerDocumentBill.Get() [GetAvailableDocumentsRefund] ==> sectorPtr = ", sector));

            if (errors != null)
            {
                Logger.Log.Debug(string.Concat("BacksManagerDocumentBill.Get() [Error] ==> ", errors.Message));
                UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[149], errors.Message);
                return null;
            }
            
            // results[0] is the default. The choice dialog opens only for more than one result,
            // and closing it without a pick returns null.
            Search.Result result = results[0];

            if (results.Count > 1)
            {
                Logger.Log.Debug("More than one document have been found. Showing the user document choice form.");
                Baskets baskets = new Baskets("Pregled dokumenata za povrat robe", results, 248);
                baskets.ShowDialog(owner);

                if (baskets.Result == null)
                {
                    Logger.Log.Debug("Document selection aborted.");
                    return null;
                }

                result = baskets.Result;
            }

            BackCollection backs = new BackCollection();
            IList<PaymentInfo> payment = new List<PaymentInfo>();
            // The header id parsed from Tags[0] is used both to load the document and as Ptr of
            // the returned manager.
            long idHeader = Albeno.Pos.SCO.Converter.Convert2Long(result.Tags[0]);

            // The wait form is shown again for the second server call and closed before any error
            // message.
            wait = Wait.Show(UI.Strings.List[8]);
            errors = host.Server.GetDocumentRefund(backs, payment, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, idHeader);
            Logger.Log.Debug(string.Concat("BacksManagerDocumentBill.Get() [GetDocumentRefund] ==> Getting data for selected document id = ", idHeader));
            wait.Hide();
            wait.Close();

            if (errors != null)
            {
                Logger.Log.Debug(string.Concat("BacksManagerDocumentBill.Get() [GetDocumentRefund] [Error] ==> ", errors.Message));
                UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[149], errors.Message);
                return null;
            }

            // Every item starts with Count equal to its Limit.
            foreach (Back back in backs)
            {
                back.Count = back.Limit;
            }

            // Total is the sum of payment totals, so 20.00 and 4.99 give 24.99. It is stored on
            // backs only after validation passes.
            decimal total = 0;

            foreach (PaymentInfo info in payment)
            {
                total += info.Payment.Total;
            }

            // Uses the bill-specific deposit check; a failure is logged, shown to the user and
            // ends the flow with null.
            IRefundPaymentDepositStatus depo = new RefundPaymentDepositDocumentBillStatus(deposit, payment);
            errors = depo.Validate();

            if (errors != null)
            {
                Logger.Log.Debug(string.Concat("BacksManagerDocumentBill.Get() RefundPaymentDepositDocumentBillStatus.Validate method check failed [Error] ==> ", errors.Message));
                UI.Forms.Message.Show(owner, UI.Strings.List[2], UI.Strings.List[127], errors.Message);
                return null;
            }

            backs.Total = total;
            // dialog defaults to No and is read from the form before disposal, so only an explicit
            // Yes returns a manager.
            DialogResult dialog = DialogResult.No;

            using (BacksDocumentImport form = new BacksDocumentImport(backs, payment, sectorName))
            {
                form.ShowDialog(owner);
                dialog = form.DialogResult;
            }

            if (dialog == DialogResult.Yes)
            {
                return new BacksDocumentManager(backs, payment, idHeader);
            }

            return null;
        }
    }
}
