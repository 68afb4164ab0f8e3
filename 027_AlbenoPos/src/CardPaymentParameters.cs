/*
 * Keeps card payment lines with at most one line per CardPaymentType and raises Changed whenever
 * Add, Remove or RemoveZeroValue actually alters the list. Lookups scan the list for the first
 * line of the requested type. Limit, Payments and Leftover read the amounts of the Limit,
 * PersonalPayments and Other lines. Proceed is a plain flag carried alongside the list.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class CardPaymentParameters
    {
        private readonly IList<CardPaymentParameter> parameters;
        private bool proceed;

        public CardPaymentParameters()
        {
            parameters = new List<CardPaymentParameter>();
        }

        /// <summary>
        /// Returns 0 when no line of the type exists, so a missing line looks the same as one
        /// holding 0; the indexer returns null instead when the difference matters.
        /// </summary>
        private decimal GetPaymentByType(CardPaymentType paymentType)
        {
            foreach (CardPaymentParameter p in parameters)
            {
                if (p.PaymentType == paymentType)
                {
                    return p.Amount;
                }
            }

            return 0;
        }

        public decimal Limit
        {
            get
            {
                return GetPaymentByType(CardPaymentType.Limit);
            }
        }

        public decimal Payments
        {
            get
            {
                return GetPaymentByType(CardPaymentType.PersonalPayments);
            }
        }

        public decimal Leftover
        {
            get
            {
                return GetPaymentByType(CardPaymentType.Other);
            }
        }

        /// <summary>
        /// A line whose type already exists is dropped silently: the first one stays and Changed is
        /// not raised.
        /// </summary>
        public void Add(CardPaymentParameter payment)
        {
            foreach (CardPaymentParameter p in parameters)
            {
                if (p.PaymentType == payment.PaymentType)
                {
                    return;
                }
            }

            parameters.Add(payment);

            OnChanged();
        }

        /// <summary>
        /// Removes only the first line of the type and raises Changed only when something was
        /// removed.
        /// </summary>
        public void Remove(CardPaymentType paymentType)
        {
            CardPaymentParameter parameterFound = null;

            foreach (CardPaymentParameter p in parameters)
            {
                if (p.PaymentType == paymentType)
                {
                    parameterFound = p;

                    break;
                }
            }

            if (parameterFound == null)
            {
                return;
            }

            parameters.Remove(parameterFound);

            OnChanged();
        }

        /// <summary>
        /// Restarts the scan after each removal, since removing inside the foreach would invalidate
        /// its enumerator. For amounts [0, 5, 0], two passes remove the zeros and the third finds
        /// none and stops; Changed fires twice.
        /// </summary>
        public void RemoveZeroValue()
        {
            CardPaymentParameter parameterFound;
            bool removed;

            do
            {
                parameterFound = null;

                foreach (CardPaymentParameter p in parameters)
                {
                    if (p.Amount == 0)
                    {
                        parameterFound = p;

                        break;
                    }
                }

                if (parameterFound != null)
                {
                    removed = true;

                    parameters.Remove(parameterFound);

                    OnChanged();
                }
                else
                {
                    removed = false;
                }
            }

            while (removed);
        }

        public CardPaymentParameter this[CardPaymentType paymentType]
        {
            get
            {
                foreach (CardPaymentParameter p in parameters)
                {
                    if (p.PaymentType == paymentType)
                    {
                        return p;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the live internal list, so lines added through it skip the one-per-type check
        /// and raise no Changed.
        /// </summary>
        public IList<CardPaymentParameter> GetDisplayParameters()
        {
            return parameters;
        }

        public bool Proceed
        {
            get
            {
                return proceed;
            }
            set
            {
                proceed = value;
            }
        }

        public event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
