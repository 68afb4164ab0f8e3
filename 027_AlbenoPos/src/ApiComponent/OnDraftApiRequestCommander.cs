/*
 * Runs the draft's API request command, then the draft refund, and shows the combined refund text
 * to the user. The request repeats while its response error has Ptr 5 and the user confirms the
 * retry prompt. Results are logged and the slip printed only on the final pass. The refunder's
 * text is extended with a notice when the refund fiscalization fails, and the dialog appears only
 * when the text ends up non-empty.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Forms;
using log4net;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Albeno.Pos.ApiComponent
{
    internal class OnDraftApiRequestCommander
    {
        private readonly Host host;
        private readonly Albeno.Pos.Devices.IFiscal fiscal;

        internal OnDraftApiRequestCommander(Host host, Albeno.Pos.Devices.IFiscal fiscal)
        {
            this.host = host;
            this.fiscal = fiscal;
        }

        internal void Executor(Draft draft, System.Windows.Forms.IWin32Window owner)
        {
            bool retry;
            Errors errors = null;
            StartLifeAmountRefundFactory factory = new StartLifeAmountRefundFactory();
            IDraftApiRequestCommand command = DraftApiRequestCommandFactory.Create(draft, host);

            IStartLifeAmountRefunder refunder;
            DraftPropertyItemCollection responseCollection;

            do
            {
                // Reset on every pass, so a declined prompt or any error other than Ptr 5 ends the
                // loop after this pass.
                retry = false;
                responseCollection = command.ExecuteRequest(draft.GuidHeaderReceipt);
                errors = responseCollection.Error;

                if (errors != null && errors.Ptr == 5)
                {
                    if (Permit.Show(owner, errors.Message, "DA LI ŽELITE DA PONOVITE POZIV SERVISU?"))
                    {
                        retry = true;
                    }
                }

                // Reset to the no-op refunder on each pass. On the final pass it is replaced by a
                // factory-built refunder only when the response holds an error.
                refunder = new StartLifeAmountNull();

                if (!retry)
                {
                    if(errors != null)
                    {
                        refunder = factory.Create(responseCollection, host);
                    }

                    command.LogResults();
                    command.PrintNonFiscalReceipt(fiscal);
                }
            }
            while (retry);

            // refunder is assigned by now because a do-while body runs at least once.
            string refundInfo = refunder.OnRefundInfo(draft);

            IDraftRefundCommander draftRefunder = DraftRefundCommander.Create(host, draft);
            errors = draftRefunder.ExecuteDraftOnRefund(fiscal);

            if (errors != null)
            {
                if(Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.Error(errors.Message);
                }
                
                refundInfo += string.Concat(Environment.NewLine, "Greška prilikom fiskalizacije automatskog povrata", Environment.NewLine, "Odradite vraćanje sredstava kupcu kroz ručni povrat sa računa.");
            }

            if (!string.IsNullOrEmpty(refundInfo))
            {
                using (ProfitApp.BacksRefundInfo answerDisplay = new ProfitApp.BacksRefundInfo(refundInfo))
                {
                    answerDisplay.ShowDialog(owner);
                }
            }
        }
    }
}
