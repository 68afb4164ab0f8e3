/*
 * Refunder for a partially processed transaction. It returns the result's error message, or a
 * fixed "partially executed" text when there is no error, and copies a non-zero
 * StartLifeAmountRefund into the draft.
 */
using Albeno.Pos.Formats;

namespace Albeno.Pos.StartLife
{
    class StartLifeAmountPartial : IStartLifeAmountRefunder
    {
        private const string messageErrorOnNull = "TRANSAKCIJA DELIMIČNO IZVRŠENA.";
        private readonly DraftPropertyItemCollection eRequest;

        internal StartLifeAmountPartial(DraftPropertyItemCollection eRequest)
        {
            this.eRequest = eRequest;
        }

        public string OnRefundInfo(Draft draft)
        {
            var message = eRequest.Error == null ? messageErrorOnNull : eRequest.Error.Message;

            if (eRequest.ContainsKey(DraftPropertyType.StartLifeAmountRefund))
            {
                var amount = eRequest.GetDecimal(DraftPropertyType.StartLifeAmountRefund);
                // A zero amount is skipped, so the draft gets no refund entry; the value that is
                // stored keeps its sign.
                if (amount != 0m)
                {
                    draft.PropertyItemCollection.Add(DraftPropertyType.StartLifeAmountRefund, new DraftPropertyItem(DraftPropertyType.StartLifeAmountRefund, amount));
                }
            }

            return message;
        }
    }
}
