/*
 * Handles a failed service call by working out what the customer paid for the service on this
 * draft and asking the cashier to return it. OnRefundInfo sums the matching draft items, stores
 * the sum under StartLifeAmountRefund and builds the message. If that key is already present, it
 * returns an empty message and adds nothing, so repeated calls do not record the refund twice.
 */
using System;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;

namespace Albeno.Pos.StartLife
{
    class StartLifeAmountOnError : IStartLifeAmountRefunder
    {
        /// <summary>
        /// Item id of the service line, read from the point's static items by the factory.
        /// </summary>
        private readonly int startLifeIdUsluga;

        internal StartLifeAmountOnError(int startLifeIdUsluga)
        {
            this.startLifeIdUsluga = startLifeIdUsluga;
        }

        public string OnRefundInfo(Draft draft)
        {
            var amount = OnStartLifeAdditionalPayment(draft);
            var message = string.Empty;
            
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.StartLifeAmountRefund))
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.Warn(string.Format("An error (invalid collection item) in StartLifeAmountOnError. draft.PropertyItemCollection already contains key DraftPropertyType.StartLifeAmountRefund: DecimalValue:{0}",
                                                  draft.PropertyItemCollection.GetDecimal(DraftPropertyType.StartLifeAmountRefund)));
                }
                return message;
            }

            if (Logger.Log.IsWarnEnabled)
            {
                Logger.Log.Warn(string.Format("OnStartLifeAdditionalPayment in StartLifeAmountOnError. AddPayReduce value:{0}", amount));
            }

            // Only a positive sum produces a message and a stored amount; a zero sum leaves the
            // draft untouched and returns empty text.
            if (amount > 0m)
            {
                message = "SERVIS NIJE DOSTUPAN\n\nVRATITE UPLATU NA IME START LIFE U IZNOSU\n\n" + amount.ToString(Digits.LocalFull);
                draft.PropertyItemCollection.Add(DraftPropertyType.StartLifeAmountRefund, new DraftPropertyItem(DraftPropertyType.StartLifeAmountRefund, amount));
            }

            return message;
        }

        private decimal OnStartLifeAdditionalPayment(Draft draft)
        {
            var addPayReduce = 0m;

            foreach (var item in draft.Items)
            {
                // Only lines whose DateUser is still DateTime.MinValue and whose Ptr equals the
                // service id are counted. Each line is rounded to the configured decimals,
                // midpoint away from zero, before it is added. For example, at two decimals a
                // price of 33.335 times 1 adds 33.34.
                if (item.DateUser == DateTime.MinValue && item.Ptr == startLifeIdUsluga)
                {
                    addPayReduce += decimal.Round(item.Fiscal.Price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals,
                                                  MidpointRounding.AwayFromZero);

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Reduction on Service error.item {0}, quantity = {1}, price = {2}, currentAmountOnAdditionalPays = {3}",
                                               item.Fiscal.Name,
                                               item.Count, item.Fiscal.Price, addPayReduce);
                    }
                }
            }

            return addPayReduce;
        }
    }
}
