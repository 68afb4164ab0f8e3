/*
 * Lets a cashier scan a discount barcode, pick one trade item on the open receipt, and later gives
 * one unit of that item the barcode's percent discount when the draft is built. Accept checks the
 * barcode, asks the extension for an item through Choose, and stores the pair in the choices
 * dictionary under the scanned identifier. Deactivate(string) and OnReverseClear remove those
 * entries. ModifyDraft walks the stored choices, marks each barcode as used or unused on the
 * draft, and records amounts per item that AddReport sums. For a loyalty-conditioned discount,
 * Activate must set the active flag first, or Accept rejects the barcode and ModifyDraft reports
 * every stored one as unused.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections.Specialized;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeTradeItemChoiceReceiptModifier : IReceiptModifier, IModifierActivator, IModifierAcceptor, IModifierAcceptorOnLineAuthorization, IReceiptModifierInitializator
    {
        private readonly BarcodeTradeItemChoiceDiscount discount;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly Receipts receipts;
        private readonly NonFiscalReceiptConfiguration configuration;
        private readonly Host host;
        /// <summary>
        /// Set only by Activate and only for loyalty-conditioned discounts; Deactivate clears it.
        /// For other discounts it stays false and the checks that read it skip it.
        /// </summary>
        private bool active;
        private readonly TradeItemChoiceBarcodeParser parser;
        /// <summary>
        /// Maps the scanned identifier to its parsed barcode and chosen receipt record. The key
        /// also serves as the duplicate check in Accept, so one identifier can be stored only once
        /// per bill.
        /// </summary>
        private IDictionary<string, BarcodeChoice> choices;
        private readonly IDiscountApplicator discountApplicator;
        private ILoyaltyCardValidator loyaltyCardValidator;
        /// <summary>
        /// Set on every Activate call, even when the discount has no loyalty condition. It is
        /// passed to the nominal price lookup in both Choose and ModifyDraft.
        /// </summary>
        private ILoyaltyCardValidator loyaltyCardValidatorPricer;
        /// <summary>
        /// Rebuilt at the start of each ModifyDraft pass, so AddReport sums only the amounts from
        /// the current pass.
        /// </summary>
        IList<BarCodeItemsDiscount> barCodeItemsDiscount = new List<BarCodeItemsDiscount>();

        public BarcodeTradeItemChoiceReceiptModifier(BarcodeTradeItemChoiceDiscount discount, ILoyaltySeriesComparator loyaltyComparator, Receipts receipts, NonFiscalReceiptConfiguration configuration, Host host)
        {
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.receipts = receipts;
            this.configuration = configuration;
            this.host = host;
            discountApplicator = new PercentDiscountApplicator();
            parser = new TradeItemChoiceBarcodeParser();
            // Creates the choices dictionary, which must exist before Accept, Deactivate(string)
            // or ModifyDraft touch it.
            this.OnInitialize();
        }

        private void OnInitialize()
        {
            choices = new Dictionary<string, BarcodeChoice>();
        }

        public void OnReverseClear()
        {
            choices.Clear();
        }

        public DiscountType Discount
        {
            get { return DiscountType.BarcodeTradeItemChoice; }
        }

        public void Modify()
        { }

        public void Reverse()
        { }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        { }

        public void ReverseReceipt(Receipt receipt)
        { }

        /// <summary>
        /// A null item yields false. Otherwise the item passes when stacking is allowed and its
        /// OriginOff is 11, or when the exception manager allows it.
        /// </summary>
        private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
        {
            if (item == null)
                return false;

            return (discount.AllowDiscountOnRegularDiscount && item.OriginOff == 11) || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
        }
        
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            // Reset so amounts recorded by an earlier pass over a draft are not counted again.
            barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
            BarCodeItemsDiscount craftNumberDiscount;

            // Snapshot of the total before any barcode is applied; AddReport receives the
            // difference.
            decimal total = draft.Items.Total;

            // If loyalty is required but not activated, every stored barcode is reported unused
            // and the draft is left unchanged.
            if (discount.LoyaltyConditioned && !IsActive)
            {
                AddNotUsed(draft);
                return;
            }

            foreach (var choice in choices.Values)
            {
                // Both minimums are compared with the running total, which earlier choices in this
                // loop have already lowered. Example: total 1000, minimum 900, the first choice
                // takes 150, so the second choice sees 850 and is reported unused.
                if (draft.Items.Total < choice.Barcode.MinimalAmount || draft.Items.Total < discount.MinimalAmount)
                    draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, Strings.List[545]));
                else
                {
                    var sale = Find(draft, choice.Record);
                    // A missing item always ends here and is rejected, because the DraftItem
                    // overload returns false for null. An item with a nonzero OriginOff passes
                    // only when stacking is allowed.
                    if (sale == null || sale.OriginOff != 0)
                    {
                        if (!IsAllowedDiscountOnRegulaDiscount(sale))
                        {
                            draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, Strings.List[544]));
                            continue;
                        }                        
                    }

                    // The price limit is checked again at draft time against the record chosen
                    // during Accept.
                    IGetNominalPriceOnItemWithRegularDiscount getNominalPriceStandAlone = new GetNominalPriceOnItemWithRegularDiscount(loyaltyCardValidatorPricer, loyaltyComparator);
                    var nominalPrice = getNominalPriceStandAlone.FoundedValue(choice.Record);
                    if (nominalPrice > discount.MaximalTradeItemPrice)
                        draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, Strings.List[466]));
                    else
                    {
                        // Only one unit is discounted. For a line with count 3, a one-unit copy
                        // carries the discount and the original line drops to count 2.
                        if (sale.Count > 1)
                        {
                            var draftItem = sale.Copy();
                            draftItem.Count = 1;
                            draftItem.AdditionalData = choice.Barcode.Number;

                            // The amount that Apply returns is subtracted from the draft total
                            // right away, which the minimum check above depends on.
                            draft.Items.Total -= discountApplicator.Apply(draftItem, (int)Discount, discount.Id, choice.Barcode.Percent, discount.AllowDiscountOnRegularDiscount);

                            draft.Items.Add(draftItem);
                            // The amount recorded for the barcode is read back from the draft, not
                            // taken from the value Apply returned.
                            decimal appliedAmount = draft.GetAppliedAmountRaw(draftItem, DiscountType.BarcodeTradeItemChoice, discount.Id);
                            craftNumberDiscount = new BarCodeItemsDiscount(draftItem.Ptr, appliedAmount, discount.LoyaltyConditioned, choice.Barcode.Number);
                            barCodeItemsDiscount.Add(craftNumberDiscount);
                            draft.AddBarCodeItemsDiscountItem(craftNumberDiscount);

                            sale.Count -= 1;
                        }
                        else
                        {
                            // A single-unit line is discounted in place, and the barcode number is
                            // stored on it.
                            sale.AdditionalData = choice.Barcode.Number;

                            draft.Items.Total -= discountApplicator.Apply(sale, (int)Discount, discount.Id, choice.Barcode.Percent, discount.AllowDiscountOnRegularDiscount);
                            decimal appliedAmount = draft.GetAppliedAmountRaw(sale, DiscountType.BarcodeTradeItemChoice, discount.Id);
                            craftNumberDiscount = new BarCodeItemsDiscount(sale.Ptr, appliedAmount, discount.LoyaltyConditioned, choice.Barcode.Number);
                            barCodeItemsDiscount.Add(craftNumberDiscount);
                            draft.AddBarCodeItemsDiscountItem(craftNumberDiscount);
                        }

                        // Reached by both branches, so every barcode that got a discount is listed
                        // once as used.
                        draft.UsedBarcodes.Add(choice.Barcode.Number);
                    }
                }
            }

            // Rounding runs once, after all choices are applied and before the report amount is
            // worked out.
            host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
            AddReport(draft, total - draft.Items.Total);
        }

        /// <summary>
        /// Used only when loyalty is required but not active; every stored barcode gets the same
        /// reason.
        /// </summary>
        private void AddNotUsed(Draft draft)
        {
            foreach (var choice in choices.Values)
                draft.UnusedBarcodes.Add(new UnusedBarcode(choice.Barcode.Number, Strings.List[546]));
        }

        /// <summary>
        /// Returns the first draft line for the record's Ptr that has no forced discount, is not an
        /// online-price line, has no loyalty-card discount unless stacking is allowed, does not
        /// already carry this discount id, and has a DateUser of DateTime.MinValue.
        /// </summary>
        private DraftItem Find(Draft draft, ReceiptRecord record)
        {
            foreach (DraftItem item in draft.Items)
            {
                if (!item.ForcedDiscountApplied && item.OriginOff != (int)FiscalRecordModifierType.OnlinePrice)
                {
                    if (!item.LoyaltyCardNumberDiscountApplied || this.discount.AllowDiscountOnRegularDiscount)
                    {
                        if (item.Ptr == record.Ptr)
                        {
                            if (item.DiscountId != discount.Id)
                            {
                                if (item.DateUser == DateTime.MinValue)
                                {
                                    return item;
                                }   
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The reported amount is the sum of the per-item amounts recorded in this pass. The
        /// analytics entry is added even when the amount is zero.
        /// </summary>
        private void AddReport(Draft draft, decimal appliedAmount)
        {
            appliedAmount = barCodeItemsDiscount.Sum(x => x.Amount);
            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.BarcodeTradeItemChoice, appliedAmount, discount.LoyaltyConditioned));
            // The printed slip also needs the discount flag, the configuration flag and a nonzero
            // amount. When cumulative reporting is on, no separate slip is added here.
            if (!discount.PrintNonFiscalReceipt || !configuration.PrintBarcodeTradeItemChoice || appliedAmount == 0)
                return;

            if (!configuration.PrintReportCummulativeDiscount)
            {
                var report = new StringCollection();
                report.Add(Strings.List[440]);
                report.Add(String.Format(Strings.List[441], appliedAmount, discount.CurrencyDisplayShortName));

                draft.Documents.Add(report);
            }
        }

        /// <summary>
        /// Stores the pricer validator first, then tries in turn: no series and no clubs configured
        /// (any card activates), a matching loyalty series, and a matching card club from the
        /// validator's response.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            loyaltyCardValidatorPricer = loyaltyCardValidator;
            if (!discount.LoyaltyConditioned)
                return;

            // Both lists are empty, so the loops below do nothing, and the method returns at the
            // active check after storing the validator.
            if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
                this.active = true;

            foreach (var series in discount.LoyaltySeries)
                if (this.loyaltyComparator.Compare(identifier, series))
                {
                    this.active = true;
                    return;
                }
            // Reached only when no series matched, so the validator is kept just for the club
            // checks below.
            this.loyaltyCardValidator = loyaltyCardValidator;
            if (active) return;
            // A missing validator, response or club list leaves the modifier inactive without an
            // error.
            if (this.loyaltyCardValidator == null) return;
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse == null) return;
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null) return;
            
            foreach (var series in discount.LoyaltyClubCards)
                if (this.loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, series))
                {
                    active = true;
                    if (Logger.Log.IsDebugEnabled)
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BarcodeTradeItemChoiceReceiptModifier for discount id {1}",series,discount.Id);
                    return;
                }
        }

        /// <summary>
        /// Clears both validators along with the flag, so the next nominal price lookup runs
        /// without a pricer validator until Activate runs again.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            this.loyaltyCardValidatorPricer = null;
            this.loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get { return active; }
        }

        /// <summary>
        /// Runs the checks in a fixed order (format, discount code, date, duplicate, loyalty,
        /// uniqueness, eligible items) and throws on the first failure. The choice is stored only
        /// after an item has been found.
        /// </summary>
        public ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension)
        {
            if (!parser.IsValid(identifier))
                throw new NotAcceptableException("Bill discount barcode is not in the correct format.", 434);

            var barcode = parser.Parse(identifier);
            if (discount.Code != barcode.DiscountId)
                throw new NotAcceptableException("Barcode discountId differs from the current discount code.");

            // A barcode dated today is still accepted, because only whole dates are compared.
            if (barcode.Date < DateTime.Now.Date)
                throw new IdentifierRejectedException("Barcode date has expired.", 435);

            if (choices.ContainsKey(identifier))
                throw new IdentifierRejectedException("Barcode has been already used on the current bill.", 438);

            if (discount.LoyaltyConditioned && !IsActive)
                throw new IdentifierRejectedException("Loyalty should be activated.", 436);

            // The host uniqueness check runs only for barcodes flagged as unique.
            if (barcode.IsUnique && !CheckUniqueness(barcode))
                throw new IdentifierRejectedException("Uniqueness check has failed.", 437);

            if (GetPresent().Count == 0)
                throw new IdentifierRejectedException("There is no tradeItems to apply.", 521);

            // Choose returns null when the picked item is rejected. The cashier can retry or
            // decline, and declining throws a silent exception. A cancelled pick makes Choose
            // throw on its own.
            var record = Choose(identifier, extension);
            while (record == null)
            {
                if (!extension.AskForChoice(Strings.List[461], Strings.List[462]))
                    throw new SilentAcceptorException("There is no particular trade item on the bill.");

                record = Choose(identifier, extension);
            }

            BarcodeChoice barcodeChoice = new BarcodeChoice();
            barcodeChoice.Barcode = barcode;
            barcodeChoice.Record = record;
            choices.Add(identifier, barcodeChoice);
            return new ModifierAcceptorInfo(discount.LoyaltyConditioned);
        }

        private bool CheckUniqueness(BillDiscountBarcode barcode)
        {
            return !host.CheckBillBarcode(barcode);
        }

        /// <summary>
        /// Eligible receipt lines have a DateUser of DateTime.MinValue, OriginOff 0, AcModel 0 or
        /// allowed stacking, a barcode, a trade item within the discount's scope, flag bit 4 clear,
        /// and block type 0 when the unit uses block types. The same list is offered to the
        /// extension in Choose.
        /// </summary>
        private IList<ReceiptRecord> GetPresent()
        {
            var records = new List<ReceiptRecord>();
            foreach (ReceiptItem item in receipts.Receipt.Items)
            {
                if (item.DateUser == DateTime.MinValue && item.Record.OriginOff == 0)
                {
                    if (item.Record.AcModel == 0 || IsAllowedDiscountOnRegulaDiscount(item))
                        if (item.Record.Barcode != null && FindTradeItem(item.Record.Ptr))
                            if ((item.Record.Flags & 4) != 4)
                                if (!host.User.Point.Sector.Unit.UseDiscountBlockType || item.Record.DiscountBlockType == 0)
                                    records.Add(item.Record);
                }
            }

            return records;
        }

        /// <summary>
        /// Same rule as the DraftItem overload, but checks the record's AcModel instead of
        /// OriginOff.
        /// </summary>
        private bool IsAllowedDiscountOnRegulaDiscount(ReceiptItem item)
        {
            return ((discount.AllowDiscountOnRegularDiscount && item.Record.AcModel == 11) || 
                DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item));
        }

        /// <summary>
        /// The extension picks a barcode from the eligible list, which is resolved through the host
        /// and matched to a receipt record by Ptr. Every later rejection shows a message and
        /// returns null, so Accept can offer a retry.
        /// </summary>
        private ReceiptRecord Choose(string identifier, IModifierAcceptorExtension extension)
        {
            var barcode = extension.Extend(identifier, discount.ExplicitChoice, GetPresent());
            if (barcode == null)
                throw new SilentAcceptorException("The process has been cancelled.");

            var record = this.GetFromDatabase(barcode);
            if (record == null)
            {
                return null;
            }
            ReceiptRecord itemToDiscount = FindInRecords(record.Ptr);
            if (itemToDiscount == null)
            {
                return null;
            }

            if (!FindTradeItem(record.Ptr))
            {
                extension.ShowMessage(Strings.List[0], Strings.List[464], Strings.List[463]);
                return null;
            }
            if ((record.Flags & 4) == 4)
            {
                extension.ShowMessage(string.Empty, "ARTIKAL JE RINFUZNI (MERLJIV NA VAGI)." + Environment.NewLine
                    + Environment.NewLine + "NE PODLEŽE IZABRANOJ AKCIJI (barkod popust - artikal po izboru)", string.Empty);
                return null;
            }
            // Counts choices already stored for this Ptr. Example: a record with count 2 and two
            // earlier choices gives 3 > 2, so it is rejected.
            if ((GetApplicationCount(record.Ptr) + 1) > itemToDiscount.Count)
            {
                extension.ShowMessage(Strings.List[0], Strings.List[464], Strings.List[467]);
                return null;
            }

            if (itemToDiscount.AcModel != 0)
            {
                if(!discount.AllowDiscountOnRegularDiscount || itemToDiscount.AcModel != 11)
                {
                    if(!DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(itemToDiscount))
                    {
                        extension.ShowMessage(Strings.List[0], Strings.List[464], Strings.List[465]);
                        return null;
                    }
                }                
            }
            if (host.User.Point.Sector.Unit.UseDiscountBlockType && itemToDiscount.DiscountBlockType != 0)
            {
                extension.ShowMessage(Strings.List[0], Strings.List[464], Strings.List[522]);
                return null;
            }

            // The nominal price lookup uses the pricer validator stored by the last Activate call,
            // which is null after Deactivate.
            IGetNominalPriceOnItemWithRegularDiscount getNominalPriceStandAlone = new GetNominalPriceOnItemWithRegularDiscount(loyaltyCardValidatorPricer, loyaltyComparator);
            var foundedValue = getNominalPriceStandAlone.FoundedValue(itemToDiscount);
            if (foundedValue > discount.MaximalTradeItemPrice)
            {
                extension.ShowMessage(Strings.List[0], String.Format("{0}{3}{1}: {2}", Strings.List[464], Strings.List[862], discount.MaximalTradeItemPrice.ToString("0.00", Formats.Digits.Local), Environment.NewLine),
                    String.Format("{0}{3}{1}: {2}", Strings.List[466], Strings.List[863], foundedValue.ToString("0.00", Formats.Digits.Local), Environment.NewLine));

                return null;
            }

            return itemToDiscount;
        }

        /// <summary>
        /// Number of stored choices pointing at this Ptr, used to keep choices from outnumbering
        /// the units on the receipt.
        /// </summary>
        private int GetApplicationCount(int ptr)
        {
            int count = 0;
            foreach (var choice in choices.Values)
            {
                if (choice.Record.Ptr == ptr) count++;
            }

            return count;
        }

        /// <summary>
        /// In Specified mode the trade item list works as an allow list. In any other mode the
        /// exception list works as a block list.
        /// </summary>
        private bool FindTradeItem(int ptr)
        {
            if (discount.ApplyToItems == ApplicationBehaviorType.Specified)
                return FindInSpecifiedTradeItems(ptr);

            return FindInTradeItemExceptions(ptr) == false;
        }

        private bool FindInSpecifiedTradeItems(int ptr)
        {
            foreach (var item in discount.TradeItems)
                if (item == ptr)
                    return true;

            return false;
        }

        private bool FindInTradeItemExceptions(int ptr)
        {
            foreach (var item in discount.TradeItemExceptions)
                if (item == ptr)
                    return true;

            return false;
        }

        private ReceiptRecord FindInRecords(int ptr)
        {
            foreach (ReceiptRecord record in receipts.Receipt.Records)
                if (record.Ptr == ptr)
                    return record;

            return null;
        }

        /// <summary>
        /// Returns null whenever the host reports an error, and Choose treats that as a rejected
        /// pick.
        /// </summary>
        private ReceiptRecord GetFromDatabase(string extensionIdentifier)
        {
            var record = ReceiptObjectsFactory.Instance.CreateRecord();
            var item = ReceiptObjectsFactory.Instance.CreateItem();
            Errors error = this.host.Record(record, item, 2, 0, extensionIdentifier, 0);
            if (error != null)
            {
                return null;
            }
            return record;
        }

        /// <summary>
        /// Identifiers that are not valid or were never stored are ignored, so calling this more
        /// than once is harmless.
        /// </summary>
        public void Deactivate(string identifier)
        {
            if (!parser.IsValid(identifier) || !choices.ContainsKey(identifier))
                return;

            choices.Remove(identifier);
        }

        /// <summary>
        /// Returns a one-element list holding the discount's own online settings when online
        /// authorization is on, and null otherwise or when reading the settings throws.
        /// </summary>
        public IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList)
        {
            try
            {
                if (discount.BarCodeDiscountOnLine.OnLineAuthorization)
                    return new List<BarCodeDiscountOnLine>() { discount.BarCodeDiscountOnLine };
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
