/*
 * Holds the result of a document lookup: the item collection, its payments and a Ptr, all set once
 * in the constructor and shared by reference. BacksManagerDocument stores the chosen search
 * result's Ptr. BacksManagerDocumentBill stores the header id parsed from Tags[0].
 */
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class BacksDocumentManager
    {
        private long ptr;
        private BackCollection backs;
        private IList<PaymentInfo> payment;

        internal BacksDocumentManager(BackCollection backs, IList<PaymentInfo> payment, long ptr)
        {
            this.backs = backs;
            this.payment = payment;
            this.ptr = ptr;
        }

        internal BackCollection Backs
        {
            get
            {
                return backs;
            }
        }

        internal IList<PaymentInfo> Payments
        {
            get
            {
                return payment;
            }
        }

        internal long Ptr
        {
            get
            {
                return ptr;
            }
        }
    }
}
