/*
 * Holds the card-payment figures for a transaction as at most one CardPaymentParameter per
 * CardPaymentType, and raises Changed whenever an entry is added or removed. Typed getters read
 * the limit, personal payments and leftover amounts, and report 0 when a type is absent.
 * RemoveZeroValue drops entries whose amount is zero. Setting an entry's Amount does not raise
 * Changed.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class CardPaymentParameter
    {
        private readonly CardPaymentType paymentType;
        private readonly string name;
        private decimal amount;

        public CardPaymentParameter(CardPaymentType paymentType, string name, decimal amount)
        {
            this.paymentType = paymentType;
            this.name = name;
            this.amount = amount;
        }

        public CardPaymentType PaymentType
        {
            get { return paymentType; }
        }

        public string Name
        {
            get { return name; }
        }

        public decimal Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }
    }

    internal class CardPaymentParameters
    {
        private readonly IList<CardPaymentParameter> parameters;
        private bool proceed;

        public CardPaymentParameters()
        {
            this.parameters = new List<CardPaymentParameter>();
        }

        /// <summary>
        /// Linear scan that returns the first match's amount or 0, so a missing type and a zero
        /// amount look the same.
        /// </summary>
        private decimal GetPaymentByType(CardPaymentType paymentType)
        {
            foreach (CardPaymentParameter p in this.parameters)
                if (p.PaymentType == paymentType)
                    return p.Amount;

            return 0;
        }

        public decimal Limit
        {
            get { return GetPaymentByType(CardPaymentType.Limit); }
        }

        public decimal Payments
        {
            get { return GetPaymentByType(CardPaymentType.PersonalPayments); }
        }

        public decimal Leftover
        {
            get { return GetPaymentByType(CardPaymentType.Other); }
        }

        /// <summary>
        /// A second entry of a type already present is ignored silently and raises no Changed
        /// event; the first entry keeps its amount.
        /// </summary>
        public void Add(CardPaymentParameter payment)
        {
            foreach (CardPaymentParameter item in parameters)
            {
                if (item.PaymentType == payment.PaymentType) return;
            }
            
            this.parameters.Add(payment);
            this.OnChanged();
        }

        public void Remove(CardPaymentType paymentType)
        {
            CardPaymentParameter paymentToRemove = null;
            
            foreach (CardPaymentParameter item in parameters)
            {
                if (item.PaymentType == paymentType)
                {
                    paymentToRemove = item;
                    break;
                }
            }

            // Changed fires only when an entry was actually removed.
            if (paymentToRemove == null) return;

            parameters.Remove(paymentToRemove);
            this.OnChanged();
        }

        /// <summary>
        /// Removing inside foreach would invalidate the enumerator. So each pass finds one zero
        /// entry, removes it outside the loop, and starts over until a pass finds none. With
        /// amounts 0, 5, 0 this takes three passes, removes two entries and raises Changed twice.
        /// </summary>
        public void RemoveZeroValue()
        {
            CardPaymentParameter paymentToRemove = null; 
            bool callRecursive;
            do
            {  
                paymentToRemove = null;
                foreach (CardPaymentParameter item in parameters)
                {
                    if (item.Amount == 0m)
                    {
                        paymentToRemove = item;
                        break;
                    }
                }
                if(paymentToRemove!=null)
                {
                    callRecursive = true;
                    parameters.Remove(paymentToRemove);
                    this.OnChanged();
                }
                else
                {
                    callRecursive = false;
                }


            } while(callRecursive);
        }

        /// <summary>
        /// Returns the entry itself, so its Amount can be changed in place; returns null when the
        /// type is absent.
        /// </summary>
        public CardPaymentParameter this[CardPaymentType paymentType]
        {
            get
            {
                foreach (CardPaymentParameter p in this.parameters)
                    if (p.PaymentType == paymentType)
                        return p;

                return null;
            }
        }

        /// <summary>
        /// Returns the live internal list, not a copy; adding through it skips the one-per-type
        /// check and raises no Changed event.
        /// </summary>
        public IList<CardPaymentParameter> GetDisplayParameters()
        {
            return this.parameters;
        }

        public bool Proceed
        {
            get
            {
                return proceed;
            }
            set
            {
                this.proceed = value;
            }
        }

        public event EventHandler Changed;

        private void OnChanged()
        {
            if (this.Changed != null)
                this.Changed(this, EventArgs.Empty);
        }
    }
}
