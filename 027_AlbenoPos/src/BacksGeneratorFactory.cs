/*
 * Chooses the refund generator from the user's refund choice: Cancel, Document and the two bill
 * variants each get their own type, and any other choice falls back to BacksReceipt with the full
 * parameter set.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Deposit = Albeno.Pos.Devices.Deposit;

namespace Albeno.Pos
{
    internal class BacksGeneratorFactory
    {
        private static string caption = "MODEL POVRATA RAČUNA";

        /// <summary>
        /// Only refundChoiceType decides the type; the other parameters are passed on to the chosen
        /// constructor.
        /// </summary>
        internal static IBacksGenerator Create(int model, int header, Host host, IFiscal fiscal, Deposit deposit, ILoyaltyCardValidator loyaltyCardValidator, string agentIp, SetBacksReturnedGoods returnedGoods, IRefundChoiceType refundChoiceType)
        {
            // Cancel gives a generator that does nothing, so callers never get null.
            if (refundChoiceType.RefundChoice == RefundChoiceType.Cancel)
            {
                return new BacksNull();
            }
            else if (refundChoiceType.RefundChoice == RefundChoiceType.Document)
            {
                return new BacksDocument(host, fiscal, deposit, returnedGoods);
            }
            else if (refundChoiceType.RefundChoice == RefundChoiceType.DocumentViaBill)
            {
                return new BacksDocumentBill(host, fiscal, deposit);
            }
            else if (refundChoiceType.RefundChoice == RefundChoiceType.DocumentViaBillSectorSelection)
            {
                // This variant passes ResultsSector, so BacksDocumentBill offers its sector choice
                // dialog.
                return new BacksDocumentBill(host, fiscal, deposit, refundChoiceType.ResultsSector);
            }
            else
            {
                // Only this receipt-based generator uses model, header, the loyalty validator and
                // agentIp.
                return new BacksReceipt(model, header, host, fiscal, deposit, loyaltyCardValidator, agentIp, returnedGoods);
            }
        }
    }
}
