/*
 * Typed collection of PaymentItemHelper that keeps Total as a running sum of the members' amounts
 * through the OnInsert and OnRemove hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class PaymentItemHelperCollection : CollectionBase
    {
        private decimal total;

        public decimal Total
        {
            get
            {
                return this.total;
            }
            // Setting Total replaces the running sum, and later adds and removes adjust from the
            // new value. CollectionBase.Clear does not pass through OnRemove, so it leaves Total
            // unchanged.
            set
            {
                this.total = value;
            } 
        }

        /// <summary>
        /// Null items are skipped, so they never reach the cast in OnInsert.
        /// </summary>
        public void Add(PaymentItemHelper item)
        {
            if (item != null)
            {
                List.Add(item);
            }
        }

        public void Remove(PaymentItemHelper item)
        {
            List.Remove(item);
        }

        protected override void OnInsert(int index, object value)
        {
            this.total += ((PaymentItemHelper)value).Amount;
            base.OnInsert(index, value);
        }

        protected override void OnRemove(int index, object value)
        {
            this.total -= ((PaymentItemHelper)value).Amount;
            base.OnRemove(index, value);
        }

        public PaymentItemHelper this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (index > -1 && index < List.Count)
                {
                    return ((PaymentItemHelper)List[index]);
                }
                return null;
            }
        }
    }
}
