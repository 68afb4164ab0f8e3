/*
 * Plain data holders. Box gathers totals, discount, bonus, fiscal and target values together with
 * its line items, trade item records and reflections. Card holds a card's number, id, name,
 * address and pointers, and Context pairs a Card with a Stick. Callers set fields directly. Only
 * the item collection adds behaviour: it skips nulls, returns null for out-of-range indexes and
 * reassigns tariffs by PLU.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Kpos2
{
    internal class Box
    {
        public Boolean Bonus;
        public Decimal Bonus0;
        public Decimal Bonus1;
        public Int64 Fiscal;
        public Decimal Off;
        public Decimal Off1;
        public Decimal Off2;
        public Target Target;
        public Int64 TargetMSDE;
        public Decimal Total;

        /// <summary>
        /// Created together with the box, so it is not null unless a caller replaces it.
        /// </summary>
        public Box.ItemCollection Items = new Box.ItemCollection();

        public class Item
        {
            public Decimal Count;
            public DateTime Date;
            public DateTime DateUser;
            public Decimal Off;
            public Int32 Ean;
            public Int64 Flags;
            public Int32 OriginOff;
            public Decimal Price;
            public Int32 Ptr;
            public Devices.TradeItem Fiscal;
            public String Tag;
            public Int32 Tariff;
            public Int32 User;

            /// <summary>
            /// Copies every argument into its field; OriginOff stays 0 and Tag stays null.
            /// </summary>
            public Item(Int32 ptr, Devices.TradeItem fiscal, Decimal count, Decimal price, Decimal off, Int32 ean, Int32 tariff, Int64 flags, DateTime date, Int32 user, DateTime dateuser)
            {
                this.Count = count;
                this.Date = date;
                this.DateUser = dateuser;
                this.Off = off;
                this.Ean = ean;
                this.Flags = flags;
                this.Fiscal = fiscal;
                this.Price = price;
                this.Ptr = ptr;
                this.Tariff = tariff;
                this.User = user;
            }

            /// <summary>
            /// Chains to the shorter constructor, then sets OriginOff, its only extra field.
            /// </summary>
            public Item(Int32 ptr, Devices.TradeItem fiscal, Decimal count, Decimal price, Decimal off, Int32 ean, Int32 tariff, Int64 flags, DateTime date, Int32 user, DateTime dateuser, Int32 originoff)
                : this(ptr, fiscal, count, price, off, ean, tariff, flags, date, user, dateuser)
            {
                this.OriginOff = originoff;
            }
        }

        public class ItemCollection : System.Collections.CollectionBase
        {
            /// <summary>
            /// Stored beside the items but not computed from them; Add and Tariff leave it
            /// unchanged.
            /// </summary>
            public Decimal Total;

            public void Add(Box.Item item)
            {
                // A null item is dropped silently rather than stored.
                if (item != null)
                {
                    this.List.Add(item);
                }
            }

            /// <summary>
            /// Sets the tariff on every item whose Fiscal.Ptr equals plu; an item with a null
            /// Fiscal throws here.
            /// </summary>
            public void Tariff(Int32 plu, Int32 tariff)
            {
                foreach (Box.Item item in this.List)
                {
                    if (item.Fiscal.Ptr == plu)
                    {
                        item.Tariff = tariff;
                    }
                }
            }

            public Box.Item this[Int32 index]
            {
                get
                {
                    // Out-of-range indexes give null instead of throwing; with 3 items, both index
                    // 3 and index -1 return null.
                    if (index <= -1 || index >= this.List.Count)
                    {
                        return null;
                    }

                    return (Box.Item)this.List[index];
                }
            }
        }

        public System.Collections.Generic.IList<Albeno.Pos.Devices.TradeItem> Records = new System.Collections.Generic.List<Albeno.Pos.Devices.TradeItem>();
        public ReflectCollection Reflects = new ReflectCollection();
    }

    internal class Card
    {
        public String Address;
        public String Id;
        public String Name;
        public String Number;
        public Int32 Ptr;
        public Int32 User;

        public Card(Int32 ptr, String number, Int32 user, String id, String name, String address)
        {
            this.Address = address;
            this.Id = id;
            this.Name = name;
            this.Number = number;
            this.Ptr = ptr;
            this.User = user;
        }
    }

    internal class Context
    {
        public Card Card;
        public Stick Stick;
    }
}
