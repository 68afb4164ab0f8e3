/*
 * Guides the user through loading a back-office document and returns it as a BacksDocumentManager,
 * or null on any abort or error. In order, the user chooses a document type, the server is
 * searched, and the user picks one document when several match. Items and payments are then
 * loaded, the payments are checked against the deposit, the user confirms in an import dialog, and
 * the server checks the document's status. Each server or validation error is shown in a message
 * box and ends the flow with null.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class BacksManagerDocument : IBacksManager
    {
        private Host host;
        private IWin32Window owner;
        private Albeno.Pos.Devices.Deposit deposit;

        internal BacksManagerDocument(Host host, IWin32Window owner, Albeno.Pos.Devices.Deposit deposit)
        {
            this.host = host;
            this.owner = owner;
            this.deposit = deposit;
        }

        public BacksDocumentManager Get()
        {
            BacksDocumentsSelect select = new BacksDocumentsSelect(host.User.Point.Sector.BacksDocumentBo);
            string documentType = select.GetDocument();

            if (documentType == null)
            {
                Logger.Log.Debug("Document type selection aborted.");
                return null;
            }

            Search.ResultCollection results = new Search.ResultCollection();
            Wait wait = new Wait(string.Empty);
            // The wait form covers only the Basket search and is closed before any message box
            // appears.
            wait = Wait.Show(UI.Strings.List[156]);

            Errors errors = host.Server.Basket(results, (int)host.User.Point.Sector.Unit.Ptr, (int)host.User.Point.Sector.Ptr, host.User.Point.Sector.Unit.Lang, documentType);
            wait.Hide();
            wait.Close();

            Logger.Log.Debug(string.Concat("BacksManagerDocument.Get() [IBacksManager] ==> DocumentType = ", documentType));


            if (errors != null)
            {
                Logger.Log.Debug(string.Concat("BacksManagerDocument.Get() [Error] ==> ", errors.Message));
                UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[149], errors.Message);
                return null;
            }

            // The first result is the default pick; the choice dialog appears only when more than
            // one document came back.
            Search.Result result = results[0];

            if (results.Count > 1)
            {
                Logger.Log.Debug("More than one document have been found. Showing the user document choice form.");
                Baskets baskets = new Baskets("Pregled dokumenata: " + documentType, results, 248);
                baskets.ShowDialog(owner);

                if (baskets.Result == null)
                {
                    Logger.Log.Debug("Document selection aborted.");
                    return null;
                }

                result = baskets.Result;
            }

            if(Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Document {0} has been choosen.", result.Name);
                Logger.Log.DebugFormat("Retrieving document {0}.", result.Ptr);
            }

            // The document date is parsed from Tags[1] of the chosen result and passed to both
            // Back and BackCheck.
            DateTime datium = Albeno.Pos.SCO.Converter.Convert2Datum(result.Tags[1]);
            BackCollection backs = new BackCollection();
            IList<PaymentInfo> payment = new List<PaymentInfo>();

            // When host.Server is null the load is skipped and errors is still null from the
            // search step. The flow then continues with empty items and payments.
            if (host.Server != null)
            {
                errors = host.Server.Back(backs, payment, host.PosNumber, result.Ptr, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, (int)host.User.Point.Sector.Ptr, datium);
                Logger.Log.Debug("Retreiving items and payments collections from back-office.");
            }

            if (errors != null)
            {
                Logger.Log.Debug(string.Concat("Retreiving items and payments collections [Error] ==> ", errors.Message));
                UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[149], errors.Message);
                return null;
            }

            // Every item starts with Count equal to its Limit before the import dialog shows it.
            foreach (Back back in backs)
            {
                back.Count = back.Limit;
            }

            // The total is the sum of payment totals, not item amounts: payments of 10.00 and 5.50
            // give 15.50. It is set on backs only after deposit validation passes.
            decimal total = 0;

            foreach (PaymentInfo info in payment)
            {
                total += info.Payment.Total;
            }

            // Payments are checked against the deposit before the user sees the items.
            IRefundPaymentDepositStatus depo = new RefundPaymentDepositDocumentStatus(deposit, payment);
            errors = depo.Validate();

            if (errors != null)
            {
                UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], string.Empty, errors.Message);
                return null;
            }

            backs.Total = total;

            using (BacksImport form = new BacksImport(backs, payment, "Pregled stavki: " + result.Name))
            {
                // Any dialog result other than Yes aborts; the using block disposes the form
                // either way.
                if (form.ShowDialog(owner) != System.Windows.Forms.DialogResult.Yes)
                {
                    Logger.Log.Debug("Operation aborted. (BacksImport on form exit)");
                    return null; 
                }
            }

            // The status check runs after the user confirmed, so an error here still discards the
            // confirmed selection.
            errors = host.Server.BackCheck(result.Ptr, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, datium);
            Logger.Log.Debug("Checking document status on back-office. (Is status ready for processing...)");

            if (errors != null)
            {
                Logger.Log.Debug(string.Concat("Checking document status on back-office [Error] ==> ", errors.Message));
                UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], string.Empty, errors.Message);
                return null;
            }

            return new BacksDocumentManager(backs, payment, result.Ptr);
        }
    }
}
