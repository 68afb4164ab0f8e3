/*
 * Typed list of payment submethods built on CollectionBase. Add and Insert ignore null items, and
 * the indexer returns null instead of throwing for an index outside 0 to Count - 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Pos
{
    internal class PaymentSubethodCollection : CollectionBase
    {
        public void Add(PaymentSubmethod item)
        {
            if (item != null)
            {
                this.List.Add(item);
            }
        }

        public void Insert(int index, PaymentSubmethod item)
        {
            if (item != null)
            {
                this.List.Insert(index, item);
            }
        }

        public PaymentSubmethod this[int index]
        {
            get
            {
                if (index <= -1 || index >= this.List.Count)
                {
                    return null;
                }

                return (this.List[index] as PaymentSubmethod);
            }
        }
    }
}
