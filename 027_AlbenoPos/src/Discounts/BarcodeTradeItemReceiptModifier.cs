/*
 * Applies a per-item barcode discount to a draft bill. Accept parses each scanned identifier,
 * checks it against the discount's item list, loyalty activation and earlier scans, and keeps it
 * in a per-bill barcode list, which Deactivate(string), OnReverseClear and OnInitialize shrink or
 * empty again. ModifyDraft passes every kept barcode through Apply, which discounts matching draft
 * lines, records each discounted line here and on the draft, and then lowers the draft total. For
 * loyalty-conditioned discounts Activate has to succeed first: until then Accept throws and
 * ModifyDraft marks every barcode unused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI;
using Albeno.Pos.Devices.ThermalPrinter;
using Logger = Albeno.Pos.Logger;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeTradeItemReceiptModifier : IReceiptModifier, IModifierActivator, IModifierAcceptor, IModifierAcceptorOnLineAuthorization, IReceiptModifierInitializator

    {
        private readonly TradeItemBarcodeParser parser;
        private readonly DiscountApplicatorFactory applicatorFactory;
        private readonly BarcodeTradeItemDiscount discount;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly Host host;
        /// <summary>
        /// Set by Activate and cleared by Deactivate(); it gates Accept and ModifyDraft only when
        /// the discount is loyalty-conditioned.
        /// </summary>
        private bool active;
        /// <summary>
        /// Barcodes accepted on the current bill, at most one per number because Accept rejects
        /// repeats.
        /// </summary>
        private readonly IList<TradeItemBarcode> barcodes;
        /// <summary>
        /// Recreated by each ModifyDraft run; Apply adds every barcode that discounted nothing.
        /// </summary>
        private IList<TradeItemBarcode> forRemoval;
        /// <summary>
        /// Stored by the last Activate call that got past the series check; Deactivate() drops it.
        /// </summary>
        private ILoyaltyCardValidator loyaltyCardValidator;
        /// <summary>
        /// Per-line discount records from the latest ModifyDraft run; AddReport sums their amounts.
        /// </summary>
        private IList<BarCodeItemsDiscount> barCodeItemsDiscount = new List<BarCodeItemsDiscount>();

        public BarcodeTradeItemReceiptModifier(BarcodeTradeItemDiscount discount, ILoyaltySeriesComparator loyaltyComparator, Host host)
        {
            this.parser = new TradeItemBarcodeParser();
            this.barcodes = new List<TradeItemBarcode>();
            this.applicatorFactory = new DiscountApplicatorFactory();
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.host = host;
        }
        private void OnInitialize()
        {
            if (barcodes != null) barcodes.Clear();
        }
        public void OnReverseClear()
        {
            if (barcodes != null) barcodes.Clear();
        }
        public DiscountType Discount
        {
            get { return DiscountType.BarcodeTradeItem; }
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        /// <summary>
        /// Records start fresh on each call, so the report built at the end covers only lines
        /// discounted in this run.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            barCodeItemsDiscount = new List<BarCodeItemsDiscount>();

            // Below the minimum total, or with loyalty required but not activated, every kept
            // barcode is listed as unused with one shared reason and nothing is discounted.
            if (draft.Items.Total < discount.MinimalAmount)
            {
                AddNotUsed(draft, Strings.List[545]);
                return;
            }

            if (discount.LoyaltyConditioned && !IsActive)
            {
                AddNotUsed(draft, Strings.List[546]);
                return;
            }

            this.forRemoval = new List<TradeItemBarcode>();

            decimal appliedAmount = 0;
            foreach (TradeItemBarcode barcode in barcodes)
            {
                appliedAmount += Apply(draft, barcode);
            }

            // When nothing was discounted the total and report are left alone; Apply has already
            // marked each such barcode unused.
            if (appliedAmount <= 0) return;

            // The subtracted figure is the sum of applicator results times unit counts, while
            // AddReport reports the sum of the raw amounts the draft computes per line.
            draft.Items.Total -= appliedAmount;
            this.host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
            AddReport(draft, appliedAmount);

        }

        private void AddNotUsed(Draft draft, string reason)
        {
            foreach (TradeItemBarcode barcode in barcodes)
            {
                draft.UnusedBarcodes.Add(new UnusedBarcode(barcode.Number, reason));
            }

        }

        private void AddNotUsed(Draft draft, TradeItemBarcode barcode)
        {
            draft.UnusedBarcodes.Add(new UnusedBarcode(barcode.Number, Strings.List[544]));
            forRemoval.Add(barcode);
        }

        /// <summary>
        /// Discounts every draft line that matches this barcode's trade item and returns the amount
        /// taken off. A line with exactly the required quantity is discounted whole; a larger line
        /// is split, so Count 5 with Quantity 2 gives a discounted copy of 2 and leaves 3 on the
        /// original, undiscounted by this barcode. Copies are added to draft.Items only after the
        /// loop has finished enumerating it.
        /// </summary>
        private decimal Apply(Draft draft, TradeItemBarcode barcode)
        {

            BarCodeItemsDiscount barCodeItemsDiscountItem;
            decimal appliedAmount = 0;

            // Throws NotAcceptableException when the number matches none of the discount's items;
            // Accept runs the same lookup before keeping a barcode.
            var itemDiscount = Find(barcode.Number);
            var result = new List<DraftItem>();

            foreach (var item in draft.Items)
            {
                if (item.Ptr != itemDiscount.TradeItemId) continue;
                // Only lines whose DateUser is still DateTime.MinValue qualify.
                if (item.DateUser != DateTime.MinValue) continue;

                // also we need to skip discorted
                if (item.OriginOff != 0 && !IsAllowedDiscountOnRegulaDiscount(item)) continue;

                // A line with fewer units than required gets nothing; there is no partial
                // discount.
                if (item.Count < itemDiscount.Quantity) continue;

                // The block-type check applies only when the sector unit has UseDiscountBlockType
                // switched on.
                if (host.User.Point.Sector.Unit.UseDiscountBlockType && item.DiscountBlockType != 0) continue;

                // if # forced discount applied skip this item:
                if (item.ForcedDiscountApplied) continue;
                if (item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice) continue;
                // Lines already discounted by a loyalty card qualify only when the discount allows
                // stacking on regular discounts.
                if (item.LoyaltyCardNumberDiscountApplied && !discount.AllowDiscountOnRegularDiscount)
                    continue;

                var isAllowedDiscountOnRegulaDiscount = IsAllowedDiscountOnRegulaDiscount(item);
                var allOriginalPrice = (decimal)0.0;
                if (item.Count > itemDiscount.Quantity)
                {
                    // copy surplus
                    var copy = item.Copy();
                    copy.Count = itemDiscount.Quantity;

                    // cache original price if need allow discount on other discounts
                    if (isAllowedDiscountOnRegulaDiscount)
                    {
                        // Logs the original price before the applicator changes the copy, and
                        // keeps its pre-discount Price as the base for the percentage below.
                        copy.AddDaftItemDiscountLog(copy, copy.OriginalPrice, barcode.Number);
                        allOriginalPrice = copy.Price;
                    }

                    // threat remainder
                    item.Count = item.Count - itemDiscount.Quantity;
                    copy.AdditionalData = barcode.Number;
                    result.Add(copy);
                    // calculate discount
                    appliedAmount += applicatorFactory.Create(itemDiscount.ValueApplication).Apply(copy, (int)this.Discount,
                                                                                                    this.discount.Id, itemDiscount.DiscountValue, this.discount.AllowDiscountOnRegularDiscount) * copy.Count;

                    // The recorded amount comes from the draft's own calculation for this line,
                    // discount type and id, not from the applicator's return value.
                    var amount = draft.GetAppliedAmountRaw(copy, DiscountType.BarcodeTradeItem, discount.Id);
                    barCodeItemsDiscountItem = new BarCodeItemsDiscount(copy.Ptr, amount, discount.LoyaltyConditioned, barcode.Number);
                    this.barCodeItemsDiscount.Add(barCodeItemsDiscountItem);

                    draft.AddBarCodeItemsDiscountItem(barCodeItemsDiscountItem);

                    // Restates the result as a percentage of the pre-discount price: a fiscal
                    // price of 80 against a base of 100 gives 100 - 80*100/100 = 20. A result of
                    // zero or less leaves Off and both DiscountPercent fields as they were, and
                    // any exception inside the try is swallowed with the same effect.
                    if (isAllowedDiscountOnRegulaDiscount && allOriginalPrice > 0)
                    {


                        var discountPercent = (decimal)0.0;
                        try
                        {
                            discountPercent = 100 - copy.Fiscal.Price * 100 / allOriginalPrice;
                            if (discountPercent > 0)
                            {
                                copy.Off = discountPercent;
                                copy.DiscountPercent = discountPercent;
                                copy.Fiscal.DiscountPercent = discountPercent;
                            }
                        }
                        catch { }

                        // The second log entry records the pre-discount price captured before the
                        // applicator ran.
                        copy.AddDaftItemDiscountLog(copy, allOriginalPrice, barcode.Number);
                    }

                }
                else
                {
                    // cache original price if need allow discount on other discounts
                    if (isAllowedDiscountOnRegulaDiscount)
                    {
                        // Same steps as the split branch, applied in place to the whole line.
                        item.AddDaftItemDiscountLog(item, item.OriginalPrice, barcode.Number);
                        allOriginalPrice = item.Price;
                    }

                    item.AdditionalData = barcode.Number;
                    appliedAmount += applicatorFactory.Create(itemDiscount.ValueApplication).Apply(item, (int)this.Discount,
                                                                                             this.discount.Id, itemDiscount.DiscountValue, this.discount.AllowDiscountOnRegularDiscount) * item.Count;
                    var amountDif = draft.GetAppliedAmountRaw(item, DiscountType.BarcodeTradeItem, discount.Id);
                    barCodeItemsDiscountItem = new BarCodeItemsDiscount(item.Ptr, amountDif, discount.LoyaltyConditioned, barcode.Number);
                    this.barCodeItemsDiscount.Add(barCodeItemsDiscountItem);
                    draft.AddBarCodeItemsDiscountItem(barCodeItemsDiscountItem);


                    if (isAllowedDiscountOnRegulaDiscount && allOriginalPrice > 0)
                    {
                        var discountPercent = (decimal)0.0;
                        try
                        {
                            discountPercent = 100 - item.Fiscal.Price * 100 / allOriginalPrice;
                            if (discountPercent > 0)
                            {
                                item.Off = discountPercent;
                                item.DiscountPercent = discountPercent;
                                item.Fiscal.DiscountPercent = discountPercent;
                            }
                        }
                        catch { }
                        item.AddDaftItemDiscountLog(item, allOriginalPrice, barcode.Number);
                    }
                }
            }

            foreach (var item in result)
            {
                draft.Items.Add(item);
            }

            // A barcode that discounted nothing is reported unused with its own reason and queued
            // in forRemoval.
            if (appliedAmount == 0) AddNotUsed(draft, barcode);

            return appliedAmount;
        }

        /// <summary>
        /// True when stacking is allowed and the line's OriginOff is 11, or whenever
        /// DiscountExceptionManager permits it for the line, whatever the discount's own setting.
        /// </summary>
        private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
        {
            return ((this.discount.AllowDiscountOnRegularDiscount && item.OriginOff == 11)
                    || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item));
        }

        /// <summary>
        /// The appliedAmount argument is replaced by the sum of the per-line records. The analytics
        /// entry is added even when that sum is zero; only the BarcodeAppliedAmount increment is
        /// skipped.
        /// </summary>
        private void AddReport(Draft draft, decimal appliedAmount)
        {
            appliedAmount = this.barCodeItemsDiscount.Sum(x => x.Amount);
            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(
                                                                                    DiscountType.BarcodeTradeItem,
                                                                                    appliedAmount,
                                                                                    discount.LoyaltyConditioned));

            if (appliedAmount == 0) return;
            draft.BarcodeAppliedAmount += appliedAmount;
        }

        /// <summary>
        /// Only loyalty-conditioned discounts are activated here. With no series and no club cards
        /// configured any identifier activates; otherwise the identifier must match a series, or
        /// the validator's card response must list a matching club. A failed match never clears an
        /// earlier activation.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            if (!discount.LoyaltyConditioned)
            {
                return;
            }

            if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
            {
                // if nor series neither club card present, then activate always
                active = true;
            }

            foreach (var ser in discount.LoyaltySeries)
            {
                // A series match returns before the validator is stored, so loyaltyCardValidator
                // keeps its previous value.
                if (loyaltyComparator.Compare(identifier, ser))
                {
                    active = true;
                    return;
                }
            }
            this.loyaltyCardValidator = loyaltyCardValidator;
            if (active)
            {
                return;
            }
            // A missing validator, response or club list ends the check without activating.
            if (this.loyaltyCardValidator == null)
            {
                return;
            }
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse == null)
            {
                return;
            }
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
            {
                return;
            }
            foreach (var club in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, club))
                {
                    active = true;
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BarcodeTradeItemReceiptModifier for discount id {1}", club, discount.Id);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Clears activation and the validator but keeps the accepted barcodes.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            this.loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get { return active; }
        }

        /// <summary>
        /// Checks run in order: format, membership in the discount's items, loyalty activation,
        /// then earlier use on the bill, so an unknown code fails before a loyalty or duplicate
        /// error can be raised.
        /// </summary>
        public ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension)
        {
            if (!parser.IsValid(identifier))
            {
                throw new NotAcceptableException("Bill discount barcode is not in the correct format.", 434);
            }
            var barcode = parser.Parse(identifier);

            // check barcode if it belongs to a defined discourt id
            var items = Find(barcode.Number);

            if (this.discount.LoyaltyConditioned && !this.IsActive)
            {
                throw new IdentifierRejectedException("Loyalty should be activated.", 436);
            }

            if (this.HasBarcode(barcode))
            {
                throw new IdentifierRejectedException("Barcode has been already used on the current bill.", 438);
            }

            this.barcodes.Add(barcode);
            return new ModifierAcceptorInfo(this.discount.LoyaltyConditioned);
        }

        private bool HasBarcode(TradeItemBarcode barcode)
        {
            return Find(barcode) != null;
        }

        /// <summary>
        /// Matches by barcode number only.
        /// </summary>
        private TradeItemBarcode Find(TradeItemBarcode barcode)
        {
            foreach (var item in this.barcodes)
                if (barcode.Number == item.Number) return item;
            return null;
        }

        /// <summary>
        /// Returns the first discount item whose Barcode equals the number.
        /// </summary>
        private BarcodeTradeItemDiscountItem Find(string barcode)
        {
            foreach (var itemDiscount in this.discount.Items)
                if (itemDiscount.Barcode == barcode) return itemDiscount;

            throw new NotAcceptableException("Barcode discountId differs from any of current discount codes.");
        }

        /// <summary>
        /// Invalid identifiers and numbers not on the bill are ignored without error.
        /// </summary>
        public void Deactivate(string identifier)
        {
            if (!this.parser.IsValid(identifier)) return;

            var barcode = this.parser.Parse(identifier);

            var coincidence = this.Find(barcode);
            if (coincidence != null) this.barcodes.Remove(coincidence);
        }

        /// <summary>
        /// Returns null when online authorization is off or building the list throws; otherwise one
        /// entry per discount item, each marked true and carrying the discount id as text.
        /// </summary>
        public IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList)
        {
            try
            {
                var barCodes = new List<BarCodeDiscountOnLine>();
                if (!discount.BarCodeDiscountOnLine.OnLineAuthorization) return null;
                foreach (var item in this.discount.Items)
                {
                    barCodes.Add(new BarCodeDiscountOnLine(new BillDiscountBarcode(item.Barcode), true, discount.Id.ToString()));
                }
                return barCodes;
            }
            catch
            {

                return null;
            }

        }
    }

    /// <summary>
    /// One discounted draft line: its trade item pointer, the raw amount the draft computed,
    /// whether the discount is loyalty-conditioned, and the barcode that caused it.
    /// </summary>
    internal class BarCodeItemsDiscount
    {
        internal BarCodeItemsDiscount(int idItem, decimal amount, bool isLoyalty, string barCode)
        {
            IdItem = idItem;
            Amount = amount;
            IsLoyalty = isLoyalty;
            BarCode = barCode;
        }

        internal int IdItem { get; set; }

        internal decimal Amount { get; set; }

        internal bool IsLoyalty { get; set; }

        internal string BarCode { get; set; }
    }
}
