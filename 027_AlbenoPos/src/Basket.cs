/*
 * Holds the items of a sale and turns them into a Draft. Draft copies each item into one record
 * and one DraftItem, and adds a text line for items with bit 0x1 of Flags set. CalculateTotal then
 * sums the draft items and stores the sum in both draft.Items.Total and Basket.Total, so Total is
 * only current after the latest Draft call.
 */
using System;
using System.Collections.Generic;

using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
	class Basket
	{
		public DateTime             Date;
		public long                 DropServer;
		public int                  Partner;

		public ItemCollection       Items = new ItemCollection ();

		public decimal              Total;
        /// <summary>
        /// Null means no loyalty card, which is also what LoyaltyCardInfoFactory returns for an
        /// empty card id.
        /// </summary>
        public ILoyaltyCardInfo LoyaltyCardOnBasket = null;
        public string ReferenceId = null;
        public DateTime ReferenceDateTime = new DateTime();

        public class Item : IBasketToItems
        {
            public decimal Count;
            public int Ean;
            public TradeItem Fiscal;
            public long Flags;
            public decimal Off;
            public decimal Price;
            public decimal PriceOff;
            public int Ptr;
            public int Tariff;
            
            /// <summary>
            /// Acts only when IsOnLinePrice is set; otherwise record and receiptItem stay
            /// untouched. The discounted PriceOff becomes the fiscal price and Price the original
            /// price. The copy for receiptItem is taken after record.Fiscal is updated, so it
            /// reflects the new prices.
            /// </summary>
            public void Modify(ReceiptRecord record, ReceiptItem receiptItem)
            {
                if (IsOnLinePrice)
                {
                    record.AcModel = (int)Albeno.Pos.Devices.ThermalPrinter.FiscalRecordModifierType.OnlinePrice;//99;
                    record.Fiscal.Price = PriceOff;
                    record.Fiscal.OriginalPrice = Price;
                    record.Fiscal.DiscountPercent = Off;
                    record.DiscountPercent = Off;
                    record.OriginOff = (int)Albeno.Pos.Devices.ThermalPrinter.FiscalRecordModifierType.OnlinePrice;//99;
                    record.Off = Off;

                    receiptItem.Fiscal = record.Fiscal.Copy();
                    receiptItem.AcModel = (int)Albeno.Pos.Devices.ThermalPrinter.FiscalRecordModifierType.OnlinePrice;//99;
                    receiptItem.AcModelOrigin = (int)Albeno.Pos.Devices.ThermalPrinter.FiscalRecordModifierType.OnlinePrice;//99;
                    receiptItem.DiscountPercent = Off;
                }
            }

            public decimal Total
            {
                get
                {
                    // Rounds to two places with the default to-even rounding, e.g. PriceOff 0.125
                    // and Count 1 give 0.12, not 0.13.
                    return decimal.Round(PriceOff * Count, 2);
                }
            }

            public bool IsOnLinePrice;

            public IList<BasketItemDiscountLog> BasketItemDiscountLog = new List<BasketItemDiscountLog>();

            public ProfitApp.IDraftItemFlags DraftItemFlags = (ProfitApp.IDraftItemFlags)new ProfitApp.DraftItemFrofitAppFlags();

            public decimal TaxPercentage;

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
		}

		public class ItemCollection : System.Collections.CollectionBase
		{
			/// <summary>
			/// The items typed, so a foreach over the collection reads them as Item.
			/// </summary>
			public new IEnumerator<Item> GetEnumerator()
			{
				foreach (Item item in InnerList)
					yield return item;
			}

			public void Add(Item item)
			{
				if(item != null) 
				{
					this.List.Add(item);
				}
            }

            /// <summary>
            /// The logger runs before the item is added, so its entries are already on the item
            /// when it joins the collection. A null item skips both steps, and a null logger throws
            /// when DiscountLog is called on it.
            /// </summary>
            public void Add(Item item, IBasketItemDiscountLog basketItemDiscountLog)
            {
                if (item != null)
                {
                    basketItemDiscountLog.DiscountLog(item);
                    this.List.Add(item);
                }
            }

			public Item this[int index] 
			{
				get
				{
					// Out-of-range indexes, negative ones included, return null instead of
					// throwing, so callers must check the result.
					if(index > -1 && index < this.List.Count)	
					{
						return (Item)this.List[index];
					}
				    return null;
				}
			}
		}

		/// <summary>
		/// All DraftItems share one timestamp, read once before the loop and passed for both date
		/// arguments.
		/// </summary>
		public Draft Draft(bool roundTotal)
		{
			Draft draft = new Draft ();

			if(this.Items.Count > 0)
			{
				DateTime date = DateTime.Now;

				foreach(Basket.Item item in this.Items)
				{
					draft.Records.Add (item.Fiscal.Copy());
				    
				    DraftItem draftItem = new DraftItem(
                        item.Ptr, item.Fiscal.Copy(), item.Count, 
                        item.Price, item.Off, 0,
                        item.Tariff, item.Flags, date,
					    0, date);
				    
                    draftItem.DraftItemFlags = item.DraftItemFlags;
                    draftItem.TaxPercentage = item.TaxPercentage;
                    
                    draft.Items.Add(draftItem);

					if((item.Flags & 0x1) == 0x1) // prikazuje na recviewu
					{
						 // Example: Count 2 and name "Bread" give "x2     Bread", with the count
						 // left-aligned in five characters.
						 draft.Documents[0].Add(string.Format (Digits.Local, "x{0,-5} {1}", item.Count.ToString (Digits.Local), item.Fiscal.Name));
					}
				}
			}

			draft.Deleted = 0;
			// Runs for an empty basket too, which sets Total and draft.Items.Total to zero.
			this.Total = this.CalculateTotal(draft, roundTotal);

            return draft;
		}

		/// <summary>
		/// Sums the draft items' Fiscal.Price, not the basket's PriceOff. Example with two decimals
		/// configured: 1.255 x 1 rounds away from zero to 1.26, plus 2.50 gives 3.76, and with
		/// roundTotal that becomes 4.
		/// </summary>
		private decimal CalculateTotal(Draft draft, bool roundTotal)
		{
			decimal total = 0;
			
			foreach (DraftItem item in draft.Items)
			{
				total += decimal.Round(item.Fiscal.Price * item.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
			}
			
			if(roundTotal) // ako mu se salje zaokruzen iznos, da se uuvek zaokruzi sa nulom na kraju i da nema sitnih novcica
			{
				total =  decimal.Round(total, 0, MidpointRounding.AwayFromZero);
			}
				
			draft.Items.Total = total;
			return total;
		}
	}
}
