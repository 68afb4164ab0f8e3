/*
 * Finishes a receipt by sending each stored id to host.Server.Basket together with the document
 * link, and joins any errors into one Errors object.
 */
using System.Collections.Generic;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using System;

namespace Albeno.Pos
{
    class DocumentOnReceiptWebShop : IDocumentOnReceipt
    {
        private IList<long> ids;
        private IWposDocument2ReceiptLink documentLink;
        private Host host;
        private IPermitDialog dialog;

        internal DocumentOnReceiptWebShop(IList<long> ids, IWposDocument2ReceiptLink documentLink, Host host, IPermitDialog dialog)
        {
            this.ids = ids;
            this.documentLink = documentLink;
            this.host = host;
            this.dialog = dialog;
        }

        public Errors DocumentFinish(decimal Total)
        {
            // With no ids there is nothing to send. The dialog is not shown and the result is
            // success.
            if (ids.Count == 0)
            {
                return null;
            }

            // A zero total needs the user's permission through the dialog; a refusal ends here
            // with no error and no server calls.
            if (Total == 0)
            {
                bool isPermit = dialog.Result();
                if (!isPermit)
                {
                    return null;
                }
            } 

            string errorMessage = String.Empty;            
            Errors error;

            foreach (long po in ids)
            {
                // The cast to int keeps only the low 32 bits in the default unchecked context. A
                // failure on one id does not stop the remaining ids.
                error = host.Server.Basket((int)po, documentLink);
                if (error != null)
                {
                    errorMessage += " - " + error.Message + Environment.NewLine;
                }
            }

            // Trim removes the leading space of the first entry and the final newline. For
            // example, failures "A" and "B" give "- A" + NewLine + " - B".
            errorMessage = errorMessage.Trim();
            if (String.IsNullOrEmpty(errorMessage))
            {
                return null;
            }

            return new Errors(errorMessage);
        }
    }
}
