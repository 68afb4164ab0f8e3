/*
 * Describes one payment method: its id, fiscal payment type, amount settings and flags,
 * sub-methods and tags. TagCollection and PaymentMethodDictionary are weakly typed collections
 * with typed access. PaymentMethodDocument pairs a method with a document code and records whether
 * the pair is usable.
 */
namespace Albeno.Pos.Hosts
{
    using System.Collections;
    using System.Collections.Generic;
    using Albeno.Pos.Devices;
    
    class PaymentMethod
    {
        /// <summary>
        /// Id is fixed at construction, while every other scalar setting can change through its
        /// property.
        /// </summary>
        private readonly int id;
        private PaymentType fiscal;
        private decimal start;
        private decimal stop;
        private decimal back;
        private bool loyaltyConditioned;
        private string ecrmode;
        private bool hide;
        /// <summary>
        /// Both collections are created with the method and have no setters, so callers can add to
        /// them but not replace them.
        /// </summary>
        private readonly PaymentSubethodCollection paymentSubethods = new PaymentSubethodCollection();
        private readonly TagCollection tags = new TagCollection();

        public PaymentMethod(int id, PaymentType fiscal)
        {
            this.fiscal = fiscal;
            this.id = id;
        }

        public int Id
        {
            get { return this.id; }
        }

        public PaymentType Fiscal
        {
            get { return this.fiscal; }
            set { this.fiscal = value; }
        }

        /// <summary>
        /// PaymentMethodBackLimitControl reads this as the most change allowed, and there 0 means
        /// no limit.
        /// </summary>
        public decimal Back
        {
            get { return this.back; }
            set { this.back = value; }
        }        

        public decimal Start
        {
            get { return this.start; }
            set { this.start = value; }
        }

        public decimal Stop
        {
            get { return this.stop; }
            set { this.stop = value; }
        }

        public bool LoyaltyConditioned
        {
            get { return this.loyaltyConditioned; }
            set { this.loyaltyConditioned = value; }
        }

        public string ECRmode
        {
            get { return this.ecrmode; }
            set { this.ecrmode = value; }
        }

        public bool Hide
        {
            get { return this.hide; }
            set { this.hide = value; }
        }

        public PaymentSubethodCollection PaymentSubethods
        {
            get { return this.paymentSubethods; }
        }

        public TagCollection Tags
        {
            get { return this.tags; }
        }

        public class Tag
        {
            private readonly string name;
            private readonly int ptr;
            private readonly string regular;

            public Tag(int ptr, string name, string regular)
            {
                this.name = name;
                this.ptr = ptr;
                this.regular = regular;
            }

            public string Name
            {
                get { return this.name; }
            }

            public int Ptr
            {
                get { return this.ptr; }
            }

            public string Regular
            {
                get { return this.regular; }
            }
        }

        public class TagCollection : CollectionBase
        {
            /// <summary>
            /// Null items are dropped silently instead of being stored.
            /// </summary>
            public void Add(Tag item)
            {
                if (item != null)
                {
                    this.List.Add(item);
                }
            }

            /// <summary>
            /// A linear scan that returns the first tag with this ptr, or null when none matches;
            /// later duplicates are never returned.
            /// </summary>
            public Tag Find(int ptr)
            {
                foreach (Tag item in this.List)
                {
                    if (item.Ptr == ptr)
                    {
                        return item;
                    }
                }

                return null;
            }

            public Tag this[int index]
            {
                get
                {
                    // An index out of range returns null instead of throwing, unlike a plain list.
                    if (index > -1 && index < this.List.Count)
                    {
                        return (Tag)this.List[index];
                    }

                    return null;
                }
            }
        }
    }

    class PaymentMethodDictionary : DictionaryBase
    {
        /// <summary>
        /// index is a key, not a position. The getter returns null for a key that is not present,
        /// as the underlying Hashtable does, and the setter adds or replaces.
        /// </summary>
        public PaymentMethod this[int index]
        {
            get { return (PaymentMethod)this.Dictionary[index]; }
            set { this.Dictionary[index] = value; }
        }
    }

    class PaymentMethodDocument
    {
        /// <summary>
        /// Use becomes true only when the code is non-empty and the method is non-null with an Id
        /// above 0. Otherwise it keeps its previous value, which is false on a fresh instance.
        /// </summary>
        internal void SetPaymentMethodDocument(PaymentMethod paymentMethod, string documentCode)
        {
            this.PaymentMethod = paymentMethod;
            DocumentCode = documentCode;

            try
            {
                if (!string.IsNullOrEmpty(documentCode) && this.PaymentMethod != null && this.PaymentMethod.Id > 0)
                {
                    Use = true;
                }
            }
            catch
            {
                Use = false;
            }
        }

        internal PaymentMethod PaymentMethod { private set; get; }
        internal string DocumentCode { private set; get; }
        internal bool Use { private set; get; }
    }
}
