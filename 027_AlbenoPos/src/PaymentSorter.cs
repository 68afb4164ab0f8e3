/*
 * Reorders or merges payments within a PaymentCollection. ReorderCashAtLastPosition moves the
 * payments with Id 1 to the end, keeping their relative order. For returned goods,
 * PaymentCollectionGroupedFiscalType replaces every payment of fiscal type Cash with one new Cash
 * payment holding their summed total. Both methods first collect the payments to move and only
 * then remove and add them.
 */
using System.Collections.Generic;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    /// <summary>
    /// Provides logic for sorting payments.
    /// </summary>
    internal class PaymentSorter
    {
        /// <summary>
        /// Reorders payments in the most suitable manner.
        /// </summary>
        /// <param name="payments">Payments in collection.</param>
        public static void ReorderCashAtLastPosition(PaymentCollection payments)
        {
            Logger.Log.Debug("Reordering payments.");

            // The cash payments are gathered first because removing from the collection while
            // enumerating it would break the foreach.
            IList<Payment> cashPayments = GetCashPayments(payments);
            foreach (Payment cashPayment in cashPayments)
            {
                // Removing and re-adding puts each cash payment at the end. The collection's
                // OnRemove and OnInsert subtract and re-add its Total, so the collection total is
                // unchanged.
                payments.Remove(cashPayment);
                payments.Add(cashPayment);
            }
        }

        /// <summary>
        /// Gets all payments of Cash type.
        /// </summary>
        /// <param name="payments">All paymnets.</param>
        /// <returns>Returns payments of Cash types.</returns>
        private static IList<Payment> GetCashPayments(PaymentCollection payments)
        {
            List<Payment> cashPayments = new List<Payment>();
            foreach (Payment payment in payments)
            {
                // Cash is identified by Id 1 here, whereas the grouping methods below use the
                // fiscal type.
                if (payment.Id == 1)
                {
                    cashPayments.Add(payment);
                }
            }

            return cashPayments;
        }

        public static void PaymentCollectionGroupedFiscalType(PaymentCollection payments, UI.Forms.SetBacksReturnedGoods backsReturnedGoods)
        {
            // Merging happens only when returned goods are present. Otherwise the collection is
            // left as is.
            if (backsReturnedGoods != null && backsReturnedGoods.ReturnedGoods != null)
            {
                Payment pf = GetCashFiscal(payments);  
                if(pf == null)
                {
                     return;  // Nista nije placeno gotovinom
                }
                IList<Payment> cashPayments = GetCashPaymentsAll(payments);
                foreach (Payment cashPayment in cashPayments)
                {
                     payments.Remove(cashPayment);
                }
                // The merged payment is appended after all the fiscal cash payments have been
                // removed, so the collection total stays the same.
                payments.Add(pf);
            }
        }

        private static Payment GetCashFiscal(PaymentCollection payments)
        {
            decimal total = 0;
            foreach (Payment payment in payments)
            {
                if (payment.Fiscal == Devices.PaymentType.Cash )
                {
                    total += payment.Total;
                }
            }
            // A zero sum, including positive and negative amounts that cancel out, yields null,
            // and the caller then leaves the payments untouched.
            if(total ==0.0m)
            {
              return null;
            }
          // The merged payment gets Id 1 and the summed total. Name, tags and every other field
          // are left unset.
          return new Payment( 1, total, Devices.PaymentType.Cash);
        }


        private static IList<Payment> GetCashPaymentsAll(PaymentCollection payments)
        {
            List<Payment> cashPayments = new List<Payment>();
            foreach (Payment payment in payments)
            {
                if (payment.Fiscal == Devices.PaymentType.Cash )
                {
                    cashPayments.Add(payment);
                }
            }

            return cashPayments;
        }

    }
}
