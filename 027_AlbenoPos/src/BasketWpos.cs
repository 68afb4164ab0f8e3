/*
 * Holds a basket of BasketWpos.Item entries, with partner, card and document fields, and turns it
 * into a Draft. Draft adds one record per item and one or two DraftItems, splitting the quantity
 * into whole and fractional parts when its string from Fiscals.Count is longer than five
 * characters. The total is not recalculated: draft.Items.Total takes the Total field as it stands,
 * so Total must be set before calling Draft.
 */
using System;
using System.Collections.Generic;

using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    class BasketWpos
	{
		public string                   Buffer;
		public string                   Card;
		public string                   CardId;
		public int                      CardPtr;
		public DateTime                 Date;
		public ItemCollection           Items      = new ItemCollection ();
		public long                     Number;
		public string                   Partner;
		public int                      PartnerPtr;
		public decimal                  Total;
        public string                   DocumentId;

        public long                     Ptr;
        public long                     Ptr2;

        public IWposDocument2ReceiptLink Document2ReceiptLink;

		public class Item
		{
			public decimal Count;
			public int     Ean;
			public TradeItem Fiscal;
			public long    Flags;
			public decimal Off;
			public decimal Price;
			public decimal PriceOff;
			public int     Ptr;
			public decimal TagInsert1;
			public decimal TagInsert2;
			public int     Tariff;

            public Item(int ptr, decimal count, decimal price, decimal off, decimal priceoff, int tariff, int ean)
			{
				Count    = count;
				Ean      = ean;
                Off = off;
				Price    = price;
				PriceOff = priceoff;
				Ptr      = ptr;
				Tariff   = tariff;
			}

			public decimal Total
			{
				get
				{
					// Rounds to two places with the default to-even rounding, not away from zero.
					return decimal.Round(PriceOff * Count, 2);
				}
			}
		}

		public class ItemCollection : System.Collections.CollectionBase
		{
			/// <summary>
			/// The items typed, so a foreach over the collection reads them as Item.
			/// </summary>
			public new System.Collections.Generic.IEnumerator<BasketWpos.Item> GetEnumerator()
			{
				foreach (BasketWpos.Item item in InnerList)
					yield return item;
			}

			public void Add(BasketWpos.Item item)
			{
				if(item != null) 
				{
					this.List.Add(item);
				}
			}

            public BasketWpos.Item this[int index]
			{
				get
				{
					// An out-of-range index yields null, so callers need a null check.
					if(index > -1 && index < this.List.Count)	
					{
						return (BasketWpos.Item)this.List[index];
					}
				    return null;
				}
			}
		}

		public Draft Draft()
		{
			Draft draft = new Draft ();

			if(this.Items.Count > 0)
			{
				DateTime date = DateTime.Now;
				decimal count1, count2;

				foreach(BasketWpos.Item item in this.Items)
				{
					// Example: 3.75 splits into 3 and 0.75, while 0.75 gives 0 and 0.75 and only
					// the second part is added. Counts beyond the int range make the cast throw
					// OverflowException.
					count1 = (int)item.Count;
					count2 = item.Count - count1;

					// Records keep one entry per item even when Items receives two.
					draft.Records.Add (item.Fiscal.Copy());

					if(Fiscals.Count(item.Count).Length > 5)
					{
						// Only parts that are not zero are added.
						if(count1 != 0) draft.Items.Add(new DraftItem (item.Ptr, item.Fiscal.Copy(), count1,   item.Price, item.Off, 0, item.Tariff, item.Flags, date, 0, date)); 
						if(count2 != 0) draft.Items.Add(new DraftItem (item.Ptr, item.Fiscal.Copy(), count2,		 item.Price, item.Off, 0, item.Tariff, item.Flags, date, 0, date));
					}
					else
					{
						draft.Items.Add(new DraftItem (item.Ptr, item.Fiscal.Copy(), item.Count, item.Price, item.Off, 0, item.Tariff, item.Flags, date, 0, date));
					}

					// Example: Count 2 and name "Bread" give the line "x2     Bread".
					if((item.Flags & 0x1) == 0x1) // prikazuje na recviewu
					{
						 draft.Documents[0].Add(string.Format (Digits.Local, "x{0,-5} {1}", item.Count.ToString (Digits.Local), item.Fiscal.Name));
					}
				}
			}

			draft.Deleted = 0;
			draft.Items.Total = this.Total;

			return draft;
		}
	}
}
