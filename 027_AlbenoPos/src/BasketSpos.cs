/*
 * Holds a basket of BasketSpos.Item entries and turns it into a Draft, splitting some quantities
 * into a whole DraftItem and a fractional one. Unlike Basket, Draft computes no total: it copies
 * the Total field into draft.Items.Total, so Total must be set before Draft is called.
 */
using System;
using System.Collections.Generic;

using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
	class BasketSpos
	{
		public string               Buffer;
		public string               Card;
		public string               CardId;
		public int                  CardPtr;
		public DateTime             Date;
		public ItemCollection       Items      = new ItemCollection ();
		public long                 Number;
		public bool                 PaidPartner;
		public string               Partner;
		public int                  PartnerPtr;
		public decimal              Total;

		public long					Ptr;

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
					// Rounds to two places with the default to-even rounding, e.g. 0.125 gives
					// 0.12.
					return decimal.Round(PriceOff * Count, 2);
				}
			}
		}

		public class ItemCollection : System.Collections.CollectionBase
		{
			public void Add(BasketSpos.Item item)
			{
				if(item != null) 
				{
					this.List.Add(item);
				}
			}

			public BasketSpos.Item this[int index] 
			{
				get
				{
					// Out-of-range indexes return null instead of throwing.
					if(index > -1 && index < this.List.Count)	
					{
						return (BasketSpos.Item)this.List[index];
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

				foreach(BasketSpos.Item item in this.Items)
				{
					// The int cast truncates toward zero: 2.5 gives 2 and 0.5, and -2.5 gives -2
					// and -0.5. A count beyond the int range throws OverflowException.
					count1 = (int)item.Count;
					count2 = item.Count - count1;

					// One record is added per item even when two DraftItems follow, so Records and
					// Items can differ in count.
					draft.Records.Add (item.Fiscal.Copy());

					// The split happens only when the quantity string from Fiscals.Count is longer
					// than five characters. Both parts keep the full Price and Off.
					if(Fiscals.Count(item.Count).Length > 5)
					{
						// With a quantity below one the whole part is zero, so only parts
						// that are not zero are added.
						if(count1 != 0) draft.Items.Add(new DraftItem (item.Ptr, item.Fiscal.Copy(), count1,   item.Price, item.Off, 0, item.Tariff, item.Flags, date, 0, date)); 
						if(count2 != 0) draft.Items.Add(new DraftItem (item.Ptr, item.Fiscal.Copy(), count2,		 item.Price, item.Off, 0, item.Tariff, item.Flags, date, 0, date));
					}
					else
					{
						draft.Items.Add(new DraftItem (item.Ptr, item.Fiscal.Copy(), item.Count, item.Price, item.Off, 0, item.Tariff, item.Flags, date, 0, date));
					}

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
