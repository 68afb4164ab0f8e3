/*
 * Accepts bill-discount barcodes and, when the draft is rebuilt, sets matching trade items to a
 * configured final price, optionally only for activated loyalty cards. Accept checks each barcode
 * against the live receipt and stores it in choices, keyed by the raw identifier, together with
 * the receipt record it targets. ModifyDraft later re-checks every stored choice against the
 * draft, applies it, and splits an item when the barcode covers only part of its quantity.
 * AddReport then sums the per-item amounts collected in barCodeItemsDiscount. For
 * loyalty-conditioned discounts, Activate must run before Accept and ModifyDraft.
 * Deactivate(identifier) and OnReverseClear remove stored choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Albeno.Commons;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Bill discount barcode and loyalty card acceptor and applicator 
    /// </summary>
    class BarcodeTradeItemFinalPriceReceiptModifier : IReceiptModifier, IModifierActivator, IModifierAcceptor, IModifierAcceptorOnLineAuthorization, IReceiptModifierInitializator
    {
        readonly BarcodeTradeItemFinalPriceDiscount discount;
        readonly ILoyaltySeriesComparator loyaltyComparator;
        readonly Receipts receipts;
        readonly NonFiscalReceiptConfiguration configuration;
        readonly Host host;
        /// <summary>
        /// Set only by Activate and cleared only by Deactivate(), so a true value survives later
        /// Activate calls that match nothing.
        /// </summary>
        bool active;
        BillDiscountBarcodeTradeItemFinalPriceParser parser;
        /// <summary>
        /// Keyed by the exact identifier string, which is how Accept rejects a second scan of the
        /// same barcode on one bill.
        /// </summary>
        IDictionary<string, BarcodeChoice> choices;
        /// <summary>
        /// Rebuilt at the start of every ModifyDraft and filled by OnModifyDraft, so AddReport sums
        /// only the current pass.
        /// </summary>
        IList<BarCodeItemsDiscount> barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
        IDiscountApplicator discountApplicator;
        ILoyaltyCardValidator loyaltyCardValidator;

        /// <summary>
        /// Stored on every Activate, even for discounts without a loyalty condition, because the
        /// nominal-price lookup in Validate and OnModifyDraft needs it.
        /// </summary>
        ILoyaltyCardValidator loyaltyCardValidatorPricer;


        public BarcodeTradeItemFinalPriceReceiptModifier(BarcodeTradeItemFinalPriceDiscount discount, ILoyaltySeriesComparator loyaltyComparator, Receipts receipts, NonFiscalReceiptConfiguration configuration, Host host)
        {
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.receipts = receipts;
            this.configuration = configuration;
            this.host = host;
            discountApplicator = new PriceAmountDiscountApplicator();
            parser = new BillDiscountBarcodeTradeItemFinalPriceParser();
            // choices must exist before Accept or OnReverseClear is called.
            OnInitialize();
        }

        /// <summary>
        /// Initializes the fields
        /// </summary>
        private void OnInitialize()
        {
            choices = new Dictionary<string, BarcodeChoice>();
        }

        #region IReceiptModifier Members

        /// <summary>
        /// Drops every accepted barcode, so the next ModifyDraft applies nothing.
        /// </summary>
        public void OnReverseClear()
        {
            choices.Clear();
        }

        public DiscountType Discount
        {
            get { return DiscountType.BarcodeTradeItemFinalPrice; }
        }

        /// <summary>
        /// No current modifications
        /// </summary>
        public void Modify()
        {}

        public void Reverse()
        {}

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {}

        public void ReverseReceipt(Receipt receipt)
        {}

        private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
        {
            // Because ?: binds looser than ||, a null item returns false without consulting the
            // exception manager; otherwise stacking needs the discount flag plus OriginOff 11 or
            // the extra check, or an exception-manager override.
            return ( item == null ) ? false : ( discount.AllowDiscountOnRegularDiscount && ( item.OriginOff == 11 || AdditionalDiscountChecker( item ) ) )
                || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
        }

        private bool AdditionalDiscountChecker(DraftItem item)
        { 
            // Accepts an item whose regular discount has origin 1 but no percentage and is not
            // marked to persist.
            return item.OriginOff == 1 && item.Off == 0 && !item.PersistDiscount; 
        }

        /// <summary>
        /// Modifies draft items
        /// </summary>
        /// <param name="billClosing"></param>
        /// <param name="draft"></param>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
            // Taken before any choice is applied, while the same total is reduced in place as
            // choices are applied.
            decimal totalDraft = draft.Items.Total;

            // Without activation every stored barcode is reported as unused, and no rounding or
            // report is added.
            if (discount.LoyaltyConditioned && !IsActive)
            {
                AddNotUsed(draft);
                return;
            }

            foreach (BarcodeChoice choice in choices.Values)
            {
                // Items.Total already reflects earlier choices in this loop, so with a 950
                // minimum, a 1000 bill passes the first barcode but fails the second after 100 has
                // been taken off.
                if (draft.Items.Total < choice.Barcode.MinimalAmount || draft.Items.Total < discount.MinimalAmount)
                {
                    draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, Strings.List[545]));
                    continue;
                }

                // An empty string means the choice may be applied, and any other text becomes its
                // unused reason.
                string validatorResult = Validate(draft, choice);

                if (!string.IsNullOrEmpty(validatorResult))
                {
                    draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, validatorResult));
                    continue;
                }

                OnModifyDraft(draft, choice);
                draft.UsedBarcodes.Add(choice.Barcode.Number);
            }

            // Rounding runs once, after all choices have changed item prices.
            host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);            

            AddReport(draft, totalDraft - draft.Items.Total);
        }

        /// <summary>
        /// Adds unused barcodes if loyalty has not been activated
        /// </summary>
        /// <param name="draft"></param>
        /// <returns></returns>
        private void AddNotUsed(Draft draft)
        {
            foreach (BarcodeChoice choice in choices.Values)
            {
                draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, Strings.List[546]));
            }
        }

        /// <summary>
        /// Finds the discount item defined for the trade item of the draft item
        /// </summary>
        /// <param name="it"></param>
        /// <returns></returns>
        private BarcodeTradeItemFinalPriceDiscountItem FindTradeItem(DraftItem it)
        {
            foreach (BarcodeTradeItemFinalPriceDiscountItem discountItem in discount.Items)
            {
                if (discountItem.TradeItemId == it.Ptr)
                {
                    return discountItem;
                }
            }

            return null;
        }

        /// <summary>
        /// This method validates items within bill
        /// </summary>
        /// <param name="draft"></param>
        /// <param name="barcodeChoice"></param>
        /// <returns></returns>
        private string Validate(Draft draft, BarcodeChoice barcodeChoice)
        {
            OnLogger.OnDebugLog(string.Format("BarcodeTradeItemFinalPriceReceiptModifier is validating DraftItems"));

            // Counts matching items that have a discount entry, including ones later rejected for
            // price, and feeds the quantity-minimum check.
            decimal countValidated = 0;
            // Starts as a generic rejection. Each fully valid item resets it to empty, but a later
            // failing item overwrites it again, so the result reflects the last matching item
            // examined.
            string result = Strings.List[957];

            BarcodeTradeItemFinalPriceDiscountItem barcodeTradeItemFinalPriceDiscountItem = null;

            foreach (DraftItem item in draft.Items)
            {                
                    // These filters match OnModifyDraft's filters one for one, so a choice that
                    // validates finds the same items when applied.
                    if (item.ForcedDiscountApplied || item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice)
                    {
                        continue;
                    }

                if (item.LoyaltyCardNumberDiscountApplied && !discount.AllowDiscountOnRegularDiscount)
                    {
                        continue;
                    }

                    // Skips other trade items, items this discount already changed, and items with
                    // DateUser set.
                    if (item.Ptr != barcodeChoice.Record.Ptr || item.DiscountId == discount.Id || item.DateUser != DateTime.MinValue)
                    {
                        continue;
                    }

                    if (item.OriginOff != 0 && !IsAllowedDiscountOnRegulaDiscount(item))
                    {
                        continue;
                    }

                    //If it is finded how item is used in some CL as table proce
                    var getNominalPriceOnItemWithRegularDiscount = new GetNominalPriceOnItemWithRegularDiscount( loyaltyCardValidatorPricer, loyaltyComparator );

                    // Depends only on the barcode's record, not on the item, so every item in the
                    // loop gets the same value.
                    var foundRecordPrice = getNominalPriceOnItemWithRegularDiscount.FoundedValue(barcodeChoice.Record);

                    if ( foundRecordPrice > discount.MaximalTradeItemPrice)
                    {
                        OnLogger.OnDebugLog(string.Format("Price comparison failed. /foundRecordPrice [{0}] > discount.MaximalTradeItemPrice [{1}]/", foundRecordPrice, discount.MaximalTradeItemPrice));

                        result = Strings.List[466];
                        continue;
                    }


                    barcodeTradeItemFinalPriceDiscountItem = FindTradeItem(item);

                    if (barcodeTradeItemFinalPriceDiscountItem == null)
                    {
                        OnLogger.OnDebugLog(string.Format("TradeItem has not been found in BarcodeTradeItemFinalPriceDiscountItem list"));

                        result = Strings.List[544];
                        continue;
                    }

                    countValidated += item.Count;

                    // The configured final price must not exceed the current fiscal price, because
                    // otherwise the discount would raise the price.
                    if (item.Fiscal.Price < barcodeTradeItemFinalPriceDiscountItem.DiscountValue)
                    {
                        OnLogger.OnDebugLog(string.Format("Item price and discount value comparison failed. /item.Fiscal.Price [{0}] < it.DiscountValue [{1}]/", item.Fiscal.Price, barcodeTradeItemFinalPriceDiscountItem.DiscountValue));

                        result = Strings.List[958];
                        continue;
                    }

                    result = string.Empty;
            }

            //Comapre quantity minimum in bill
            if (barcodeTradeItemFinalPriceDiscountItem != null && countValidated < barcodeTradeItemFinalPriceDiscountItem.QuantityMinimum)
            {
                OnLogger.OnDebugLog(string.Format("Item quantity does not meet the necessary minimum quantity. /countValidated [{0}] < it.QuantityMinimum [{1}]/", countValidated, barcodeTradeItemFinalPriceDiscountItem.QuantityMinimum));

                result += string.Format("\nKoličina artikla ne zadovoljava akcijski uslov /trenutna količina = {0}, minimum = {1}/", countValidated.ToString("0.000", Digits.Local), barcodeTradeItemFinalPriceDiscountItem.QuantityMinimum.ToString("0.000", Digits.Local));
            }

            return result;
        }

        /// <summary>
        /// Applies bill barcode items discounts 
        /// </summary>
        /// <param name="draft"></param>
        /// <param name="barcodeChoice"></param>
        private void OnModifyDraft(Draft draft, BarcodeChoice barcodeChoice)
        {
            // Units still to discount, capped at the entry's Quantity once a matching item is
            // found.
            decimal count = barcodeChoice.Record.Count;
            BarCodeItemsDiscount barcodItemDiscount;
            DraftItem tmpItem = null;

            foreach (DraftItem item in draft.Items)
            {
                // Stops once the barcode's quantity has been used up.
                if (count <= 0)
                {
                    break;
                }

                if (item.ForcedDiscountApplied || item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice)
                {
                    continue;
                }

                if (item.LoyaltyCardNumberDiscountApplied && !discount.AllowDiscountOnRegularDiscount)
                {
                    continue;
                }

                if (item.Ptr != barcodeChoice.Record.Ptr || item.DiscountId == discount.Id || item.DateUser != DateTime.MinValue)
                {
                    continue;
                }

                if (item.OriginOff != 0 && !IsAllowedDiscountOnRegulaDiscount(item))
                {
                    continue;
                }

                //If it is finded how item is used in some CL as table proce
                var getNominalPriceOnItemWithRegularDiscount = new GetNominalPriceOnItemWithRegularDiscount(loyaltyCardValidatorPricer, loyaltyComparator);

                var foundRecordPrice = getNominalPriceOnItemWithRegularDiscount.FoundedValue(barcodeChoice.Record);

                if (foundRecordPrice > discount.MaximalTradeItemPrice)
                {
                    continue;
                }



                BarcodeTradeItemFinalPriceDiscountItem barcodeTradeItemFinalPriceDiscountItem = FindTradeItem(item);

                if (barcodeTradeItemFinalPriceDiscountItem == null)
                {
                    continue;
                }

                if (item.Fiscal.Price < barcodeTradeItemFinalPriceDiscountItem.DiscountValue)
                {
                    continue;
                }

                // Example: record count 5 and entry Quantity 3 give 3 units discounted in total.
                if (count > barcodeTradeItemFinalPriceDiscountItem.Quantity)
                {
                    count = barcodeTradeItemFinalPriceDiscountItem.Quantity;
                }

                decimal priceExcludedVat = 0;
                decimal off = 0;

                // Partial cover: a copy takes the discounted units, and the original keeps the
                // rest at full price.
                if (item.Count > count)
                {
                    tmpItem = item.Copy();
                    tmpItem.Count = count;
                    tmpItem.AdditionalData = barcodeChoice.Barcode.Number;

                    // Captured before Apply, so it is the pre-discount price used for the
                    // percentage below.
                    priceExcludedVat = tmpItem.Price;
                    if ( tmpItem.OriginOff != 0 )
                    {
                        // Logs the pre-existing regular discount first, so both steps appear in
                        // the item's discount log.
                        tmpItem.AddDaftItemDiscountLog(tmpItem, tmpItem.OriginalPrice, tmpItem.AdditionalData);
                    }

                    // Apply's result is multiplied by the unit count, rounded to the configured
                    // decimals away from zero, and taken off the running draft total.
                    decimal amount = decimal.Round(discountApplicator.Apply(tmpItem, (int)Discount, discount.Id, barcodeTradeItemFinalPriceDiscountItem.DiscountValue, discount.AllowDiscountOnRegularDiscount) * tmpItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    draft.Items.Total -= amount;

                    // The draft's own record of the amount is what gets reported, not the local
                    // rounded figure.
                    decimal appliedAmount = draft.GetAppliedAmountRaw(tmpItem, DiscountType.BarcodeTradeItemFinalPrice, discount.Id);

                    barcodItemDiscount = new BarCodeItemsDiscount(tmpItem.Ptr, appliedAmount, discount.LoyaltyConditioned, barcodeChoice.Barcode.Number);
                    barCodeItemsDiscount.Add(barcodItemDiscount);
                    draft.AddBarCodeItemsDiscountItem(barcodItemDiscount);

                    try
                    {
                       // Example: 200 before and 150 after gives 100 - 75 = 25 percent. A zero
                       // pre-discount price makes decimal division throw, and the catch leaves off
                       // at 0.
                       off  = 100 - ((tmpItem.Fiscal.Price*100)/priceExcludedVat);
                       // A zero or negative result leaves the item's existing percentage fields
                       // unchanged.
                       if (off > 0)
                       {
                           tmpItem.Off = off;
                           tmpItem.DiscountPercent = off;
                           tmpItem.Fiscal.DiscountPercent = off;
                       }
                    }
                    catch
                    {
                        off = 0;
                    }

                    tmpItem.AddDaftItemDiscountLog( tmpItem, priceExcludedVat, tmpItem.AdditionalData );

                    // The original keeps the undiscounted remainder, and count becomes zero, which
                    // ends the loop on the next pass.
                    item.Count -= count;
                    count = 0;
                }
                else
                {
                    // Whole cover: the item itself is discounted with its full count.
                    item.AdditionalData = barcodeChoice.Barcode.Number;

                    priceExcludedVat = item.Price;
                    if (item.OriginOff != 0) 
                    {
                        item.AddDaftItemDiscountLog(item, item.OriginalPrice, item.AdditionalData);
                    }

                    decimal amount = decimal.Round(discountApplicator.Apply(item, (int)Discount, discount.Id, barcodeTradeItemFinalPriceDiscountItem.DiscountValue, discount.AllowDiscountOnRegularDiscount) * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    draft.Items.Total -= amount;
                                
                    decimal appliedAmount = draft.GetAppliedAmountRaw(item, DiscountType.BarcodeTradeItemFinalPrice, discount.Id);

                    barcodItemDiscount = new BarCodeItemsDiscount(item.Ptr, appliedAmount, discount.LoyaltyConditioned, barcodeChoice.Barcode.Number);
                    barCodeItemsDiscount.Add(barcodItemDiscount);
                    draft.AddBarCodeItemsDiscountItem(barcodItemDiscount);

                    try
                    {
                        off  = 100 - ((item.Fiscal.Price*100)/priceExcludedVat);
                        if (off > 0)
                        {
                            item.Off = off;
                            item.DiscountPercent = off;
                            item.Fiscal.DiscountPercent = off;
                        }
                    }
                    catch
                    {
                        off = 0;
                    }

                    item.AddDaftItemDiscountLog( item, priceExcludedVat, item.AdditionalData );

                    // Can go negative when the item holds more units than remain, but only the
                    // else branch gets here, where item.Count is at most count.
                    count -= item.Count;
                }
            }

            // The copy is added only after the foreach finishes, so draft.Items is not changed
            // while being enumerated. At most one copy exists, because a split sets count to zero.
            if (tmpItem != null)
            {
                draft.Items.Add(tmpItem);
            }
        }

        /// <summary>
        /// Adding report to receipt
        /// </summary>
        /// <param name="draft"></param>
        /// <param name="appliedAmount"></param>
        private void AddReport(Draft draft, decimal appliedAmount)
        {
            // Replaces the passed difference with the sum of the per-item amounts collected in
            // this pass.
            appliedAmount = barCodeItemsDiscount.Sum(x => x.Amount);

            // The analytics entry is recorded even when the amount is zero.
            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.BarcodeTradeItemFinalPrice, appliedAmount, discount.LoyaltyConditioned));

            // Printing needs both the discount flag and the configuration flag, plus a non-zero
            // amount.
            if (!discount.PrintNonFiscalReceipt || !configuration.PrintBarcodeTradeItemChoice || appliedAmount == 0)
            {
                return;
            }

            // With cumulative reporting enabled, no separate document is added here.
            if (!configuration.PrintReportCummulativeDiscount)
            {
                StringCollection text = new StringCollection();

                text.Add(Strings.List[440]);
                text.Add(string.Format(Strings.List[441], appliedAmount, discount.CurrencyDisplayShortName));

                draft.Documents.Add(text);
            }
        }

        /// <summary>
        /// IModifierActivator members
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="loyaltyCardValidator"></param>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            loyaltyCardValidatorPricer = loyaltyCardValidator;

            // Discounts without a loyalty condition only keep the pricing validator.
            if (!discount.LoyaltyConditioned)
            {
                return;
            }

            // With no series and no clubs configured, any activation turns the discount on.
            if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
            {
                active = true;
            }

            foreach (string loyaltySeries in discount.LoyaltySeries)
            {
                // A series match returns before the card validator is stored, so club membership
                // is never checked.
                if (loyaltyComparator.Compare(identifier, loyaltySeries))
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

            // Club matching needs the validator, its card info response, and the club list. If any
            // of them is null, activation stays as it was.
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

            foreach (string club in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, club))
                {
                    active = true;

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BarcodeTradeItemChoiceReceiptModifier for discount id {1}", club, discount.Id);
                    }

                    break;
                }
            }
        }

        public void Deactivate()
        {
            // Clears activation and both validators, so a loyalty-conditioned discount rejects new
            // barcodes and marks stored ones unused until the next Activate.
            active = false;

            loyaltyCardValidatorPricer = null;

            loyaltyCardValidator = null;
        }

        /// <summary>
        /// Bill discount barcode and loyalty card activator members
        /// </summary>
        public bool IsActive
        {
            get { return active; }
        }

        /// <summary>
        /// IModifierAcceptor members
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension)
        {
            if (!parser.IsValid(identifier))
            {
                // Checks run in a fixed order, and the first failure throws with its numeric code.
                throw new NotAcceptableException("Bill discount barcode is not in the correct format.", 434);
            }

            BillDiscountBarcode barcode = parser.Parse(identifier);

            if (discount.Code != barcode.DiscountId)
            {
                throw new NotAcceptableException("Barcode discountId differs from the current discount code.");
            }

            // A barcode dated today is still accepted, and only earlier dates are rejected.
            if (barcode.Date < DateTime.Now.Date)
            {
                throw new IdentifierRejectedException("Barcode date has expired.", 435);
            }

            if (choices.ContainsKey(identifier))
            {
                throw new IdentifierRejectedException("Barcode has been already used on the current bill.", 438);
            }

            if (discount.LoyaltyConditioned && !IsActive)
            {
                throw new IdentifierRejectedException("Loyalty should be activated.", 436);                
            }

            // The host lookup runs only for barcodes marked unique. A true result from
            // CheckBillBarcode means the barcode is already known and is rejected.
            if (barcode.IsUnique && !CheckUniqueness(barcode))
            {
                throw new IdentifierRejectedException("Uniqueness check has failed.", 437);
            }

            ReceiptRecordError receiptRecordError = GetReceiptRecord();
            // ErrorPtr is -1 only on success, and any other value is passed on as the rejection
            // code.
            if (receiptRecordError.ErrorPtr > -1)
            {
                throw new IdentifierRejectedException("There is no tradeItems to apply.", receiptRecordError.ErrorPtr);
            }

            ReceiptRecord record = receiptRecordError.ReceiptRecord;

            if (record == null)
            {
                throw new IdentifierRejectedException("There is no tradeItems to apply.", 521);
            }

            BarcodeChoice barcodeChoice = new BarcodeChoice();
            barcodeChoice.Barcode = barcode;
            barcodeChoice.Record = record;
            // Storing the choice here is what ModifyDraft later applies; Accept itself changes no
            // prices.
            choices.Add(identifier, barcodeChoice);

            return new ModifierAcceptorInfo(discount.LoyaltyConditioned);
        }

        /// <summary>
        /// Checks for barcode uniqueness in host
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        private bool CheckUniqueness(BillDiscountBarcode barcode)
        {
            return !host.CheckBillBarcode(barcode);
        }

        private bool AdditionalDiscountChecker(ReceiptItem item)
        {
            // Receipt-item counterpart of the draft check: origin 1, no percentage, and the fiscal
            // price still equal to the original price.
            return item.Record.OriginOff == 1 && item.Record.Off == 0 && item.Fiscal.Price == item.Fiscal.OriginalPrice;
        }

        /// <summary>
        /// Finds the record on which the barcode is applied
        /// </summary>
        /// <returns></returns>
        private ReceiptRecordError GetReceiptRecord()
        {
            // The first qualifying receipt item wins, so only one record is tied to each barcode.
            foreach (ReceiptItem item in receipts.Receipt.Items)
            {
                if (item.DateUser != DateTime.MinValue)
                {
                    continue;
                }

                if (item.Record.OriginOff != 0 && !AdditionalDiscountChecker(item))
                {
                    continue;
                }

                // Like the draft overload, this lets a regularly discounted item through only when
                // stacking is allowed for AcModel 11 or the exception manager permits it.
                if (item.AcModel != 0 && !IsAllowedDiscountOnRegulaDiscount(item))
                    continue; //Find if the item.Record is listed in barcodeTradeItems

                if (item.Record.Barcode != null)
                {
                    FindInSpecifiedTradeItemsStatus findBarcodeItem = FindInSpecifiedTradeItems(item);                    
                
                    if (findBarcodeItem == FindInSpecifiedTradeItemsStatus.StatusTrue)
                    {
                        // A listed item blocked by its discount block type is skipped, and the
                        // search moves on to later items.
                        if (!host.User.Point.Sector.Unit.UseDiscountBlockType || item.Record.DiscountBlockType == 0)
                            return new ReceiptRecordError(item.Record, -1);
                    }

                    // A listed item below the minimum quantity stops the search at once with code
                    // 956, even if a later item would qualify.
                    if ( findBarcodeItem == FindInSpecifiedTradeItemsStatus.StatusFalseQuantity)
                    {
                        return new ReceiptRecordError(item.Record, 956);
                    }
                }
            }

            return new ReceiptRecordError(null, 521);
        }

        private bool IsAllowedDiscountOnRegulaDiscount(ReceiptItem item)
        {
            // && binds tighter than ||, so the exception manager alone can allow the item.
            return discount.AllowDiscountOnRegularDiscount && item.AcModel == 11
                || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
        }


        /// <summary>
        /// Finds the item within BarcodeTradeItemFinalPriceDiscount items
        /// </summary>
        /// <param name="it"></param>
        /// <returns></returns>
        private FindInSpecifiedTradeItemsStatus FindInSpecifiedTradeItems(ReceiptItem it)
        {
            foreach (BarcodeTradeItemFinalPriceDiscountItem item in discount.Items)
            {
                // Only the first entry for a trade item is checked, so duplicate entries are
                // ignored.
                if (item.TradeItemId == it.Record.Ptr)
                {
                    if (it.Record.Count < item.QuantityMinimum)
                    {
                        return FindInSpecifiedTradeItemsStatus.StatusFalseQuantity;
                    }

                    return FindInSpecifiedTradeItemsStatus.StatusTrue;
                }
            }

            return FindInSpecifiedTradeItemsStatus.StatusFalse;
        }

        #endregion

        #region IModifierAcceptor Members

        public void Deactivate(string identifier)
        {
            // Unparseable or unknown identifiers are ignored, so removing twice is harmless.
            if (!parser.IsValid(identifier) || !choices.ContainsKey(identifier))
            {
                return;
            }

            choices.Remove(identifier);
        }

        #endregion

        #region IModifierAcceptorOnLineAuthorization Members

        /// <summary>
        /// The barcode list is not read: either the discount's single online setting is returned or
        /// null is returned.
        /// </summary>
        public IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList)
        {
            try
            {
                if (discount.BarCodeDiscountOnLine.OnLineAuthorization)
                {
                    return new[] {discount.BarCodeDiscountOnLine};
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
