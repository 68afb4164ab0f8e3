/*
 * Picks the refund commander for a draft. When the draft holds a StartLifeAmountRefund property
 * (the property type ExecuteRequest attaches on a negative partial result), a
 * StartLifeRefundCommander is built from that amount plus the draft's fiscal reference document,
 * its date and the receipt number. Otherwise a NullRefundCommander is returned.
 */
using System;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.StartLife
{
    internal class DraftRefundCommander
    {
        internal static IDraftRefundCommander Create(Host host, Draft draft)
        {
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.StartLifeAmountRefund))
            {
                decimal registeredStartLifeDiscount = draft.PropertyItemCollection.GetDecimal(DraftPropertyType.StartLifeAmountRefund);
                string referenceDocumentFiscal = draft.PropertyItemCollection.GetString(DraftPropertyType.ReferenceDocumentFiscal);
                DateTime referenceDocumentDateFiscal = draft.PropertyItemCollection.GetDateTime(DraftPropertyType.ReferenceDocumentDateFiscal);
                // The receipt number is read as a long and passed as the second constructor
                // argument.
                long referenceDocumentDateNonFiscal = draft.PropertyItemCollection.GetLong(DraftPropertyType.ReceiptNumber);
                return new StartLifeRefundCommander(host, referenceDocumentDateNonFiscal, referenceDocumentFiscal, referenceDocumentDateFiscal, registeredStartLifeDiscount);
            }

            return new NullRefundCommander();
        }

    }
}
