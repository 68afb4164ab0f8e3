/*
 * Applies a percentage bill discount carried by a scanned coupon barcode to the eligible lines of
 * a draft bill. Accept parses, checks and stores one barcode per bill, while Activate and the
 * parameterless Deactivate set the loyalty flag that a loyalty-conditioned discount needs. For
 * those discounts Activate must succeed before Accept, and the flag is checked again in
 * ModifyDraft. ModifyDraft then reads the stored barcode, filters lines through GetToApply,
 * reprices them in ApplyToItems, recomputes the bill total from the lines, and fills analytics,
 * slips and a display message through AddReport and AddReportAdditionalSlip.
 * Deactivate(identifier) and OnReverseClear drop the stored barcode and release it with the
 * assistant.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;

#endregion

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountReceiptModifier : IReceiptModifier, IModifierActivator, IModifierAcceptor, IModifierAcceptorOnLineAuthorization, IReceiptModifierInitializator
    {
        #region Fields

        private readonly BarcodeBillDiscountDiscount discount;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly Host host;
        private readonly IModifierAcceptorAssistant assistant;
        private readonly IDiscountReporter reporter;
        private readonly NonFiscalReceiptConfiguration configuration;
        private readonly BillDiscountBarcodeParser parser;
        /// <summary>
        /// True once Activate matched a loyalty identifier to this discount; it stays true across
        /// later Activate calls until Deactivate() clears it.
        /// </summary>
        private bool active;
        /// <summary>
        /// The coupon accepted for the current bill, or null; a non-null value makes Accept reject
        /// any further barcode, and ModifyDraft does nothing while it is null.
        /// </summary>
        private BillDiscountBarcode barcode;
        /// <summary>
        /// Per-line amounts granted in the latest ModifyDraft run; ModifyDraft replaces the list
        /// before each run, and AddReport sums it for the reported total.
        /// </summary>
        private IList<BarCodeItemsDiscount> barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
        /// <summary>
        /// Validator kept by Activate for the club-card check; Deactivate() clears it.
        /// </summary>
        private ILoyaltyCardValidator loyaltyCardValidator;

        #endregion

        #region Constructors

        public BarcodeBillDiscountReceiptModifier(BarcodeBillDiscountDiscount discount, ILoyaltySeriesComparator loyaltyComparator, Host host, IModifierAcceptorAssistant assistant,
                                                  IDiscountReporter reporter, NonFiscalReceiptConfiguration configuration)
        {
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.host = host;
            this.assistant = assistant;
            this.reporter = reporter;
            this.configuration = configuration;
            parser = new BillDiscountBarcodeParser();
            OnInitialize();
        }

        #endregion

        #region Other

        private void OnInitialize()
        {
            barcode = null;
        }

        /// <summary>
        /// Releases the stored barcode's number with the assistant and then forgets it, so a new
        /// coupon can be accepted on the bill.
        /// </summary>
        public void OnReverseClear()
        {
            if (barcode != null)
            {
                assistant.Deactivate(barcode.Number);
            }
            barcode = null;
        }

        #endregion

        #region IModifier Members

        /// <summary>
        /// Identifies this modifier as the BarcodeBill kind; the same value tags repriced lines
        /// through OriginOff.
        /// </summary>
        public DiscountType Discount
        {
            get { return DiscountType.BarcodeBill; }
        }

        /// <summary>
        /// Empty: this modifier does its work only in ModifyDraft, and Modify, Reverse,
        /// ModifyReceipt and ReverseReceipt are no-ops.
        /// </summary>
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
        /// Runs its gates in order: barcode present, total within the barcode's range, loyalty
        /// satisfied. It then reprices lines and builds reports. Every failed gate after the first
        /// records the barcode in draft.UnusedBarcodes with a reason instead of throwing.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            // Reset so that amounts from an earlier run on the same modifier are not counted again
            // by AddReport.
            barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Modifying draft by BillDiscountReceiptModifier for discount id {0}", discount.Id);

            if (barcode == null)
            {
                Logger.Log.Debug("Barcode has not been accepted. Aborting draft modification.");
                return;
            }

            // The range check uses the discount, the current line total and the barcode's own
            // minimal amount; the validator's Message becomes the unused-barcode reason.
            IBarcodeBillDiscountAmountRangeValidator validator = new BarcodeBillDiscountValidator().
                Create(discount, draft.Items.Total, barcode.MinimalAmount);
            if (validator.NotValid())
            {
                Logger.Log.Debug("Total amount is outside of defined boundaries. Aborting draft modification.");
                draft.UnusedBarcodes.Add(new UnusedBarcode(barcode.Number, validator.Message));
                return;
            }

            // Checked again here because Deactivate() can clear the loyalty flag after the barcode
            // was accepted.
            if (discount.LoyaltyConditioned && (IsActive == false))
            {
                Logger.Log.Debug("Loyalty condition check has failed. Aborting draft modification.");
                draft.UnusedBarcodes.Add(new UnusedBarcode(barcode.Number, Strings.List[546]));
                return;
            }

            decimal appliedAmount = ApplyToItems(draft);
            // Slot 0 receives the discount summary from AddReport and slot 1 the optional screen
            // text from AddReportAdditionalSlip; both start empty so the joining below works when
            // either stays unset.
            string[] displaymessage = new string[] { "", "" };
            AddReport(draft, appliedAmount, displaymessage);

            // A zero result means ApplyToItems marked the barcode unused, so no extra slip is
            // considered.
            if (appliedAmount > 0)
            {
                AddReportAdditionalSlip(draft, displaymessage);
            }
            // Two non-empty messages are separated by three line breaks; otherwise the single
            // non-empty one, or nothing, remains in slot 0.
            if (displaymessage[0].Length > 0 && displaymessage[1].Length > 0)
                displaymessage[0] = displaymessage[0] + "\n\n\n" + displaymessage[1];
            else
                displaymessage[0] = displaymessage[0] + displaymessage[1];

            // Nothing is reported when both messages are empty, for example when printing is
            // disabled for this discount.
            if (displaymessage[0].Length > 0)
            {
                reporter.Report(discount.Id, String.Format("{0}:  {1}{2}", discount.DiscountDescription, displaymessage[0], assistant.Eot));
            }
        }

        /// <summary>
        /// Reprices every eligible line, then derives the granted amount as the old total minus the
        /// recomputed line sum; e.g. a total of 200.00 recomputed to 180.00 gives 20.00. Only a
        /// non-zero result updates draft.Items.Total and sets draft.UsedBarcode.
        /// </summary>
        private decimal ApplyToItems(Draft draft)
        {
            decimal originalAmount = draft.Items.Total;
            IList<DraftItem> toApply = GetToApply(draft);

            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Got {0} items for application.", toApply.Count);

            bool isAllowedDiscountOnRegulaDiscount;

            foreach (DraftItem draftItem in toApply)
            {
                if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Applying discount on item {0}", draftItem);

                // Lines whose regular discount permits stacking get a discount log entry at their
                // original price before repricing and another at their current Price afterwards.
                isAllowedDiscountOnRegulaDiscount = IsAllowedDiscountOnRegulaDiscount(draftItem);
                if (isAllowedDiscountOnRegulaDiscount) draftItem.AddDaftItemDiscountLog(draftItem, draftItem.OriginalPrice, barcode.Number);

                // Every selected line is tagged with this discount and barcode number, and its
                // percentages start at the barcode percent.
                draftItem.PersistDiscount = true;
                draftItem.OriginOff = (int)DiscountType.BarcodeBill;
                draftItem.DiscountId = discount.Id;
                draftItem.DiscountPercent = barcode.Percent;
                draftItem.Off = barcode.Percent;
                draftItem.Fiscal.DiscountPercent = barcode.Percent;
                draftItem.AdditionalData = barcode.Number;
                // When stacking is not allowed, the barcode percent is applied to OriginalPrice,
                // so any earlier price reduction is replaced rather than compounded.
                if (isAllowedDiscountOnRegulaDiscount)
                {
                    // Stacked case: the barcode percent is taken off the already reduced Price,
                    // not OriginalPrice, and rounded to 2 decimals.
                    draftItem.Fiscal.Price = Decimal.Round(draftItem.Price * (1 - barcode.Percent / 100), 2);

                    decimal ProcenatPopusta = 0;
                    try
                    {
                        // Recomputes the combined percent against OriginalPrice; e.g.
                        // OriginalPrice 100.00 and fiscal price 81.00 give 19, which replaces the
                        // barcode percent. A zero OriginalPrice throws DivideByZeroException,
                        // which is caught here, leaving the barcode percent in place.
                        ProcenatPopusta = (100 - ((draftItem.Fiscal.Price * 100) / draftItem.OriginalPrice));
                        if (ProcenatPopusta > 0)
                        {
                            draftItem.Off = ProcenatPopusta;
                            draftItem.Fiscal.DiscountPercent = ProcenatPopusta;
                        }
                    }
                    catch { }

                    draftItem.AddDaftItemDiscountLog(draftItem, draftItem.Price, barcode.Number);
                }
                else draftItem.Fiscal.Price = Decimal.Round(draftItem.OriginalPrice * (1 - barcode.Percent / 100), 2);

                if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("DraftItem after application {0}", draftItem);

                // The per-line raw amount is kept both in this modifier's list, for AddReport, and
                // on the draft.
                decimal AppliedAmountRaw = draft.GetAppliedAmountRaw(draftItem, DiscountType.BarcodeBill, discount.Id);
                BarCodeItemsDiscount barCodeItemsDiscount1 = new BarCodeItemsDiscount(draftItem.Ptr, AppliedAmountRaw, discount.LoyaltyConditioned, barcode.Number);
                barCodeItemsDiscount.Add(barCodeItemsDiscount1);
                draft.AddBarCodeItemsDiscountItem(barCodeItemsDiscount1);
            }

            decimal appliedAmount = originalAmount - GetActualAmount(draft);
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Bill amount before application was {0}", originalAmount);
                Logger.Log.DebugFormat("Calculated applied amount is {0}", appliedAmount);
            }

            // A zero difference means no counted line price changed; the barcode is marked unused,
            // and the total and UsedBarcode are left as they were.
            if (appliedAmount == 0)
            {
                Logger.Log.Debug("Aborting application because calculated applied amount is 0.");
                draft.UnusedBarcodes.Add(new UnusedBarcode(barcode.Number, Strings.List[544]));
                return 0;
            }

            // The total is replaced by the recomputed line sum and then passed to the host's
            // payment-rounding helper.
            draft.Items.Total = GetActualAmount(draft);
            host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Calculated actual bill amount is {0}", draft.Items.Total);

            draft.UsedBarcode = barcode;
            return appliedAmount;
        }

        /// <summary>
        /// Keeps a line only if it passes every filter: no forced discount, not non-discountable,
        /// no loyalty-card discount unless stacking is allowed, DateUser unset, no prior discount
        /// other than a stackable one, included by the trade-item lists, and not discount-blocked.
        /// </summary>
        private IList<DraftItem> GetToApply(Draft draft)
        {
            List<DraftItem> result = new List<DraftItem>();
            foreach (DraftItem item in draft.Items)
            {
                if (item.ForcedDiscountApplied)
                {
                    continue;
                }

                if (item.OriginOff == (int)DiscountType.NonDiscountable)
                {
                    continue;
                }

                if (item.LoyaltyCardNumberDiscountApplied && discount.AllowDiscountOnRegularDiscount == false)
                {
                    continue;
                }

                // Lines with a DateUser value are skipped here and are also left out of
                // GetActualAmount.
                if (item.DateUser != DateTime.MinValue)
                {
                    continue;
                }

                // Only items without a discount, or with a regular discount that allows another one, are considered
                if ((item.OriginOff != 0) && !IsAllowedDiscountOnRegulaDiscount(item))
                {
                    continue;
                }

                // Both tests false means excluded: with Specified only listed items pass, with
                // AllExceptSpecified every unlisted item passes, and any other ApplyToItems value
                // selects no lines.
                if (IsSpecified(item) == false && IsNotException(item) == false)
                {
                    continue;
                }

                //Check discount blocked...
                if (host.User.Point.Sector.Unit.UseDiscountBlockType && (item.DiscountBlockType != 0))
                {
                    // Reached only when the cashier's unit enables block types and the line has a
                    // non-zero DiscountBlockType.
                    continue;
                }

                result.Add(item);
            }
            return result;
        }

        private bool IsSpecified(DraftItem item)
        {
            return (discount.ApplyToItems == ApplicationBehaviorType.Specified)
                   && discount.TradeItems.Contains(item.Ptr);
        }

        private bool IsNotException(DraftItem item)
        {
            return ((discount.ApplyToItems == ApplicationBehaviorType.AllExceptSpecified)
                    && discount.TradeItemExceptions.Contains(item.Ptr) == false);
        }

        /// <summary>
        /// Stacking is allowed when the discount permits it and the line's discount came from a
        /// regular item discount, or when DiscountExceptionManager allows it for the line
        /// regardless of this discount's setting.
        /// </summary>
        private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
        {
            return (discount.AllowDiscountOnRegularDiscount && item.OriginOff == (int)DiscountType.RegularItemDiscount)
                || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
        }

        /// <summary>
        /// Gets actual amount calculated on actual draft items. If discount are applied then actual amount here 
        /// will lower then draft items total.
        /// </summary>
        /// <param name="draft">Current draft.</param>
        /// <returns></returns>
        private decimal GetActualAmount(Draft draft)
        {
            // Each line is rounded separately to RoundDecimalsConfiguration.NumberOfDecimals,
            // midpoint away from zero, before summing; e.g. 1.335 × 1 with 2 decimals becomes
            // 1.34. Lines with DateUser set or with Count zero or negative are not counted.
            decimal amount = 0;
            foreach (DraftItem item in draft.Items)
            {
                if (item.DateUser == DateTime.MinValue
                    && item.Count > 0)
                {
                    amount += decimal.Round(item.Fiscal.Price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                }
            }
            return amount;
        }

        private void AddReport(Draft draft, decimal appliedAmount, string[] displaymessages)
        {
            // The caller's amount is overwritten with the sum of per-line raw amounts, so the
            // report uses those rather than the value passed in.
            appliedAmount = barCodeItemsDiscount.Sum(x => x.Amount);
            // The analytics entry is added on every call, even when the amount is zero.
            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.BarcodeBill, appliedAmount, discount.LoyaltyConditioned));

            // Slips and display text need the discount's own flag, the configuration flag and a
            // non-zero amount.
            if (discount.PrintNonFiscalReceipt == false || configuration.PrintBarcodeBill == false || appliedAmount == 0)
            {
                return;
            }

            // With cumulative reporting enabled no per-discount slip is added, but Line1 and the
            // display message below are still set.
            if (configuration.PrintReportCummulativeDiscount == false)
            {
                Logger.Log.Info("Adding report to the draft.");

                StringCollection report = new StringCollection();
                report.Add(String.Empty);
                report.Add(Strings.List[440]);
                report.Add(String.Format(Strings.List[441], appliedAmount.ToString("N2", Formats.Digits.LocalFull), discount.CurrencyDisplayShortName));
                report.Add(String.Empty);

                // The coupon number lines are added only when the assistant's Eot is non-empty;
                // the number is printed through GetMaskedNumber with 4 and '*'.
                if (assistant.Eot != String.Empty)
                {
                    string no = "Barkod kupon:";
                    report.Add(no);
                    report.Add(this.barcode.Number.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.HiddenFromRight));
                    report.Add(String.Empty);
                }

                draft.Documents.Add(report);
            }
            // The %1 placeholders are substituted by plain Replace; the percent uses invariant
            // culture and the amount local N2 formatting.
            draft.Line1 = Strings.List[351].Replace("%1", barcode.Percent.ToString(System.Globalization.CultureInfo.InvariantCulture));
            displaymessages[0] = Strings.List[454].Replace("%1", appliedAmount.ToString("N2", Formats.Digits.LocalFull));
        }

        /// <summary>
        /// Adds a free-text slip when the discount's additional-slip flag is on and either no limit
        /// is set or the total reaches the limit.
        /// </summary>
        private void AddReportAdditionalSlip(Draft draft, string[] displaymessages)
        {
            StringCollection report;
            // Read after ApplyToItems, so this is the already discounted and rounded total.
            decimal RaTotal = draft.Items.Total;
            if (discount.BillDiscountAdditionalSlip.DaLiStampaSlip)
            {
                if (discount.BillDiscountAdditionalSlip.LimitRacuna == 0 || RaTotal >= discount.BillDiscountAdditionalSlip.LimitRacuna)
                {
                    report = new StringCollection();
                    int count = discount.BillDiscountAdditionalSlip.Poruka.Length / 30;
                    int ostatak = discount.BillDiscountAdditionalSlip.Poruka.Length % 30;
                    for (int i = 0; i <= count; i++)
                    {
                        if (i == count)
                        {
                            report.Add(discount.BillDiscountAdditionalSlip.Poruka.Substring(discount.BillDiscountAdditionalSlip.Poruka.Length - ostatak, ostatak));
                        }
                        else
                        {
                            report.Add(discount.BillDiscountAdditionalSlip.Poruka.Substring(i * 30, 30));
                        }
                    }

                    draft.Documents.Add(report);
                    // Screen text goes to slot 1 only when the slip itself is added.
                    if (discount.BillDiscountAdditionalSlip.DaLiPrikazNaEkranu)
                    {
                        displaymessages[1] = discount.BillDiscountAdditionalSlip.PorukaZaEkran;
                    }
                }
            }
        }

        /// <summary>
        /// Only affects loyalty-conditioned discounts. Activation succeeds when no series or club
        /// cards are configured, when the identifier matches a series, or when the validator's
        /// card-info clubs match a configured club card; otherwise active keeps its previous value.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            if (discount.LoyaltyConditioned == false)
            {
                return;
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Attempting to activate loyalty with identifier {0}, by BarcodeBillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
            }

            // Added for any
            if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
            {
                active = true;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Loyalty identifier {0} has been activated by BarcodeBillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
                }
            }

            // A series match returns before the validator is stored, so loyaltyCardValidator keeps
            // whatever an earlier call left.
            foreach (string series in discount.LoyaltySeries)
            {
                if (loyaltyComparator.Compare(identifier, series))
                {
                    active = true;
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier {0} has been activated by BarcodeBillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
                    }
                    return;
                }
            }

            this.loyaltyCardValidator = loyaltyCardValidator;
            // Already active, either from the empty-configuration case or a previous call, so the
            // club check is skipped.
            if (active == true)
                return;

            // A missing validator, response or club list leaves active false without error.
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

            foreach (string clubCard in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, clubCard))
                {
                    active = true;
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BarcodeBillDiscountReceiptModifier for discount id {1}", clubCard, discount.Id);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Clears only loyalty state; the accepted barcode is kept, so ModifyDraft will then mark a
        /// loyalty-conditioned barcode unused.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get { return active; }
        }

        #endregion

        #region IModifierAcceptor Members

        /// <summary>
        /// Validates a scanned coupon and stores it. Each failure throws NotAcceptableException or
        /// IdentifierRejectedException, most with a numeric code, and leaves the stored barcode
        /// unchanged. Checks run in order: format, discount code, expiry, one barcode per bill,
        /// loyalty, host uniqueness for unique barcodes, then the assistant.
        /// </summary>
        public ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension)
        {
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Accepting barcode {0}", identifier);

            if (parser.IsValid(identifier) == false)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Bill discount barcode is not in the correct format. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                }
                throw new NotAcceptableException("Bill discount barcode is not in the correct format.", 434);
            }

            BillDiscountBarcode result = parser.Parse(identifier);
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Parsed barcode is {0}", result);

            if (discount.Code != result.DiscountId)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Barcode discountId differs from the current discount code. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                }
                throw new NotAcceptableException("Barcode discountId differs from the current discount code.");
            }
            // A barcode dated today is still accepted; only dates before today fail.
            if (result.Date < DateTime.Now.Date)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Barcode date has expired. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                }
                throw new IdentifierRejectedException("Barcode date has expired.", 435);
            }

            if (barcode != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Barcode has been already used on the current bill. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                }
                throw new IdentifierRejectedException("Barcode has been already used on the current bill.", 438);
            }

            if (discount.LoyaltyConditioned && IsActive == false)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Loyalty should be activated. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                }
                throw new IdentifierRejectedException("Loyalty should be activated.", 436);
            }

            // Only barcodes parsed as unique are checked with the host.
            if (result.IsUnique)
            {
                if (CheckUniqueness(result) == false)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Uniqueness check has failed. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                    }
                    throw new IdentifierRejectedException("Uniqueness check has failed.", 437);
                }
            }

            // The assistant is asked last, so it only sees barcodes that passed every local check;
            // it can still refuse one.
            if (assistant.Accept(identifier) == false)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Cannot accept bill discount twice on the same bill. Barcode has been rejected by BillDiscountReceiptModifier for discount id {0}", discount.Id);
                }
                throw new NotAcceptableException("Cannot accept bill discount twice on the same bill.", 447);
            }

            barcode = result;
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Barcode {0} has been accepted by BillDiscountReceiptModifier for discount id {1}", barcode, discount.Id);

            // The result tells the caller whether this discount depends on loyalty.
            return new ModifierAcceptorInfo(discount.LoyaltyConditioned);
        }

        /// <summary>
        /// Passes when the host's CheckBillBarcode returns false for this barcode.
        /// </summary>
        private bool CheckUniqueness(BillDiscountBarcode barcode)
        {
            return host.CheckBillBarcode(barcode) == false;
        }

        #endregion

        #region IModifierChecker Members

        /// <summary>
        /// Ignores malformed identifiers and does nothing when no barcode is held. The stored
        /// barcode is cleared only if the numbers match, but the assistant is told to deactivate
        /// the identifier in either case.
        /// </summary>
        public void Deactivate(string identifier)
        {
            if ((parser.IsValid(identifier) == false) || (barcode == null))
            {
                return;
            }

            BillDiscountBarcode candidate = parser.Parse(identifier);
            if (barcode.Number == candidate.Number)
            {
                barcode = null;
            }

            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Deactivating barcode {0} by BillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
            assistant.Deactivate(identifier);
        }

        #endregion

        #region IModifierAcceptor Members


        /// <summary>
        /// The barcode list is not read; the result is a one-element array with the discount's
        /// on-line settings when on-line authorization is enabled, otherwise null. Any exception,
        /// such as one from a null BarCodeDiscountOnLine, also yields null.
        /// </summary>
        public IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList)
        {
            try
            {
                if (discount.BarCodeDiscountOnLine.OnLineAuthorization)
                {
                    return new BarCodeDiscountOnLine[] { discount.BarCodeDiscountOnLine };
                }
                else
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
