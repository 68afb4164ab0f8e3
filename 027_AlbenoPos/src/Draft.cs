/*
 * Holds the working state of one sale: its items, payments, loyalty and partner data, coupons,
 * barcode discounts, issued vouchers, points, printed documents, messages and queued API requests.
 * Most members are plain accessors. The collections built in the constructor are handed out by
 * reference, so callers fill and read them in place. A few members compute values from that state:
 * PaymentsInfo formats the payments, GetAppliedAmountRaw works out one discount's amount from an
 * item and its discount log, DiscountRedemptionRoundDifferenceTotal sums item rounding
 * differences, and TaxRateDraftItems builds a tax breakdown. Both receipt dates start at
 * DateTime.MaxValue, and SetDateTimeReceiptCreated replaces the creation time with the loyalty
 * response time when one is available.
 */
namespace Albeno.Pos {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using Albeno.Fiscal.Common;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.LoyaltyWeb;
    using Albeno.Pos.UI.Forms;
    internal class Draft {
        private int deleted;
        private long fiscal;
        private bool gratis;
        private bool giftFree;
        private long ptr;
        /// <summary>
        /// The readonly collections below have getters only, so their contents change through the
        /// returned reference while the instance itself lasts as long as the draft.
        /// </summary>
        private readonly CouponsDisplayItemCollection couponsDisplayItems;
        private readonly LoyaltyInfo loyalty;
        private string externalLoyaltyIdentifier;
        private bool applyPayments;
        private string line1;
        private readonly IList<string> showCouponMessages;
        private string voucherIssueText;
        private bool multipleVouchers;
        private IList<LoyaltyVoucher > issuedVouchers;
        private BillDiscountBarcode usedBarcode;
        private readonly IList<string> usedBarcodes;
        private decimal barcodeAppliedAmount;
        private readonly IList<UnusedBarcode> unusedBarcodes;
        private readonly IList<DraftMessage> displayMessages;
        private IList<PointItem> pointItems;
        private int totalPoints;
        private bool isSelfScaned;
        private IList<BarCodeItemsDiscount> barCodeItemsDiscounts;
        private IList<TotalPointsByCouponDiscount> totalPointsByCouponDiscount;
        private SetBacksReturnedGoods setBacksReturnedGoods;
        private PartnerInfo partnerInfoOnDocument;

        /// <summary>
        /// collection for posting API requests at the end of the sale
        /// </summary>
        private readonly DraftApiRequestCollection apiRequestJsonList;

        /// <summary>
        /// Property Collection for transport to Hubie from Wpos
        /// </summary>
        private readonly DraftPropertyItemCollection draftPropertyItemCollection;

        /// <summary>
        /// Items, records and documents are readonly and built here. Payments is not readonly and
        /// can be replaced through its setter, even with null, which PaymentsInfo checks for.
        /// </summary>
        private readonly DraftItemCollection items = new DraftItemCollection();
        private PaymentCollection payments = new PaymentCollection();
        private readonly IList<Albeno.Pos.Devices.TradeItem> records = new List<Albeno.Pos.Devices.TradeItem>();
        private readonly IList<StringCollection> documents = new List<StringCollection>();
        private DraftTotalDiscountAppliedAnalyticsCollection totalAppliedDiscount = new DraftTotalDiscountAppliedAnalyticsCollection();
        /// <summary>
        /// Stays Guid.Empty until a caller sets GuidHeaderReceipt.
        /// </summary>
        private Guid guidHeaderReceipt = Guid.Empty;

        public Draft() {
            // Seeds one empty StringCollection so that Documents[0] exists from the start.
            Documents.Add(new StringCollection());
            couponsDisplayItems = new CouponsDisplayItemCollection();
            showCouponMessages = new List<string>();
            issuedVouchers = new List<LoyaltyVoucher>();
            loyalty = new LoyaltyInfo();
            unusedBarcodes = new List<UnusedBarcode>();
            usedBarcodes = new List<string>();
            displayMessages = new List<DraftMessage>();
            pointItems = new List<PointItem>();
            barCodeItemsDiscounts = new List<BarCodeItemsDiscount>();
            totalPointsByCouponDiscount = new List<TotalPointsByCouponDiscount>();
            // DateTime.MaxValue is the same value SetDateTimeReceiptCreated falls back to when no
            // loyalty response time is available, so both dates start in that state.
            DateTimeReceiptCreated = DateTime.MaxValue;
            DateTimeReceiptFinalize = DateTime.MaxValue;
            setBacksReturnedGoods = new SetBacksReturnedGoods();
            apiRequestJsonList = new DraftApiRequestCollection();
            draftPropertyItemCollection = new DraftPropertyItemCollection();
        }

        /// <summary>
        /// Arhive purpouse
        /// </summary>
        /// <param name="couponDiscount"></param>
        /// <param name="totalPoints"></param>
        public void AddTotalPointsByCouponDiscount(CouponDiscount couponDiscount, int totalPoints) {
            // Duplicates are found with == on CouponDiscount. A second call for a discount already
            // present is ignored, so the first TotalPoints recorded stays and later values are
            // dropped.
            bool isExist = totalPointsByCouponDiscount.Any(item => item.CouponDiscount == couponDiscount);
            if (isExist) {

                return;
            }

            totalPointsByCouponDiscount.Add(new TotalPointsByCouponDiscount { CouponDiscount = couponDiscount, TotalPoints = totalPoints });
        }

        public IList<TotalPointsByCouponDiscount> TotalPointsByCouponDiscount {
            get { return totalPointsByCouponDiscount; }
        }

        public void AddCouponDisplayItem(CouponsDisplayItem item) {
            couponsDisplayItems.Add(item);
        }

        public void AddBarCodeItemsDiscountItem(BarCodeItemsDiscount item) {
            barCodeItemsDiscounts.Add(item);
        }

        public IList<BarCodeItemsDiscount> BarCodeItemsDiscounts {
            get { return barCodeItemsDiscounts; }
        }

        /// <summary>
        /// Copies DateTimeResponce from the validator's LoyaltyCardInfoResponse. A null validator,
        /// a null response or any exception while reading it sets DateTime.MaxValue instead, so a
        /// failed lookup does not leave an earlier time in place.
        /// </summary>
        public void SetDateTimeReceiptCreated(ILoyaltyCardValidator loyaltyCardValidator) {
            try {
                if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null) {
                    DateTimeReceiptCreated = loyaltyCardValidator.LoyaltyCardInfoResponse.DateTimeResponce;

                } else {
                    DateTimeReceiptCreated = DateTime.MaxValue;//reset if error
                }

            } catch {
                DateTimeReceiptCreated = DateTime.MaxValue;
            }
        }

        public DateTime DateTimeReceiptCreated { get; private set; }
        public DateTime DateTimeReceiptFinalize { get; set; }

        public CouponsDisplayItemCollection CouponsDisplayItems {
            get { return couponsDisplayItems; }
        }

        /// <summary>
        /// Read from the coupon collection's TotalCoupons on each access rather than stored here.
        /// </summary>
        public int TotalCoupons {
            get { return couponsDisplayItems.TotalCoupons; }
        }

        public LoyaltyInfo Loyalty {
            get { return loyalty; }
        }

        public string ExternalLoyaltyIdentifier {
            get { return externalLoyaltyIdentifier; }
            set { externalLoyaltyIdentifier = value; }
        }

        public int Deleted {
            get { return deleted; }
            set { deleted = value; }
        }

        public long Fiscal {
            get { return fiscal; }
            set { fiscal = value; }
        }

        public bool Gratis {
            get { return gratis; }
            set { gratis = value; }
        }

        public bool GiftFree {
            get { return giftFree; }
            set { giftFree = value; }
        }

        public string Line1 {
            get { return line1; }
            set { line1 = value; }
        }

        public DraftPropertyItemCollection PropertyItemCollection {
            get { return draftPropertyItemCollection; }
        }

        public DraftItemCollection Items {
            get { return items; }
        }

        public SetBacksReturnedGoods BacksReturnedGoods {
            get { return setBacksReturnedGoods; }
            set { setBacksReturnedGoods = value; }
        }

        public PartnerInfo PartnerInfoOnDocument {
            get { return partnerInfoOnDocument; }
            set { partnerInfoOnDocument = value; }
        }

        public PaymentCollection Payments {
            get { return payments; }
            set { payments = value; }
        }

        /// <summary>
        /// Builds one line of "name = total..." pairs, one pair per payment. Totals are formatted
        /// N2 through Digits.LocalFull, and a null payment name is replaced by an entry from
        /// UI.Strings.List. For a payment named Cash with a total of 12.5, the text is Cash =
        /// 12.50... followed by a newline, with separators set by that format.
        /// </summary>
        public string PaymentsInfo {
            get {

                string paymentsInfo = String.Empty;

                try {
                    if (payments != null && payments.Count > 0) {
                        foreach (Payment payment in payments) {
                            paymentsInfo += String.Format("{0} = {1}...", (payment.Name ?? UI.Strings.List[90]), ((payment.Total)).ToString("N2", Digits.LocalFull));
                        }

                    }

                    // The newline is added only when at least one payment was written, so an empty
                    // or null payment list gives an empty string rather than a blank line.
                    if (paymentsInfo.Length > 0) {
                        paymentsInfo += Environment.NewLine;
                    }

                } catch {
                    // Any exception while formatting discards the partial text and returns an
                    // empty string.
                    paymentsInfo = String.Empty;
                }

                return paymentsInfo;
            }
        }

        public long Ptr {
            get { return ptr; }
            set { ptr = value; }
        }

        public IList<Albeno.Pos.Devices.TradeItem> Records {
            get { return records; }
        }

        public IList<StringCollection> Documents {
            get { return documents; }
        }

        public bool ApplyPayments {
            get { return applyPayments; }
            set { applyPayments = value; }
        }

        public string VoucherIssueText {
            get { return voucherIssueText; }
            set { voucherIssueText = value; }
        }

        public IList<string> ShowCouponMessages {
            get { return showCouponMessages; }
        }

        public bool MultipleVouchers {
            get { return multipleVouchers; }
            set { multipleVouchers = value; }
        }

        /// <summary>
        /// Unlike most lists here, IssuedVouchers and PointItems can be replaced wholesale through
        /// their setters, so a reference kept by a caller can go stale.
        /// </summary>
        public IList<LoyaltyVoucher> IssuedVouchers {
            get { return issuedVouchers; }
            set { issuedVouchers = value; }
        }

        public BillDiscountBarcode UsedBarcode {
            get { return usedBarcode; }
            set { usedBarcode = value; }
        }

        public IList<string> UsedBarcodes {
            get { return usedBarcodes; }
        }

        public decimal BarcodeAppliedAmount {
            get { return barcodeAppliedAmount; }
            set { barcodeAppliedAmount = value; }
        }

        public DraftApiRequestCollection ApiRequestJsonList {
            get { return apiRequestJsonList; }
        }

        public IList<UnusedBarcode> UnusedBarcodes {
            get { return unusedBarcodes; }
        }

        public IList<DraftMessage> DisplayMessages {
            get { return displayMessages; }
        }

        public IList<PointItem> PointItems {
            get { return pointItems; }
            set { pointItems = value; }

        }

        public int TotalPoints {
            get { return totalPoints; }
            set { totalPoints = value; }
        }

        /// <summary>
        /// Returns the amount that one discount, identified by type and id, took off this item. It
        /// takes the original line total minus the fiscal line total, with each side rounded
        /// separately to RoundDecimalsConfiguration.NumberOfDecimals, midpoint away from zero. For
        /// OriginalPrice 10.00, Fiscal.Price 8.50 and Count 3 with two decimals, the result is
        /// 30.00 - 25.50 = 4.50. If neither the item nor any log entry matches, the result is 0.
        /// </summary>
        public decimal GetAppliedAmountRaw(DraftItem draftItem, DiscountType discountType, int idDiscount) {

            decimal appliedAmount = 0;
            decimal appliedAmountTotal = 0;
            appliedAmount = 0;
            // The item itself is checked first, for the case where its own OriginOff and
            // DiscountId record the requested discount.
            if (draftItem.OriginOff == (int)discountType && draftItem.DiscountId == idDiscount) {
                appliedAmount = Decimal.Round(draftItem.OriginalPrice * draftItem.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero)
                                            - Decimal.Round(draftItem.Fiscal.Price * draftItem.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            }

            foreach (var item in draftItem.DraftItemDiscountLog) {
                // The log loop checks DiscountId on each log entry. A matching entry holds the
                // price before this discount, so it replaces the item's cumulative amount.
                if (item.OriginOff == (int)discountType && item.DiscountId == idDiscount) {
                    // Each match overwrites the amount rather than adding to it, so when several
                    // log entries match, the last one in log order decides the result.
                    appliedAmount = Decimal.Round(item.OriginalPrice * item.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero)
                                        - Decimal.Round(item.Fiscal.Price * item.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                }
            }
            // appliedAmountTotal starts at 0 and is added to once, so it equals appliedAmount.
            appliedAmountTotal += appliedAmount;
            return appliedAmountTotal;
        }

        /// <summary>
        /// Replaceable collection of per-discount-type amounts; its Add keeps only positive
        /// amounts.
        /// </summary>
        public DraftTotalDiscountAppliedAnalyticsCollection TotalAppliedDiscount {
            get { return totalAppliedDiscount; }
            set { totalAppliedDiscount = value; }
        }

        public bool IsSelfScaned {
            get { return isSelfScaned; }
            set { isSelfScaned = value; }
        }

        /// <summary>
        /// Builds a new DraftItemsTaxRate from the current items on every read, so the breakdown
        /// reflects the items at that moment. Each repeated read repeats the full pass over the
        /// items.
        /// </summary>
        public DraftItemsTaxRate TaxRateDraftItems {
            get { return new DraftItemsTaxRate(items); }
        }

        public DraftLoyaltyPayment DraftLoyaltyPayment { get; set; }


        /// <summary>
        /// Adds each item's DiscountRedemptionRoundDifference and
        /// DiscountBonusRedemptionRoundDifference. Any exception during the pass returns 0 instead
        /// of a partial sum, so a failure looks the same as having no differences.
        /// </summary>
        public decimal DiscountRedemptionRoundDifferenceTotal {
            get {
                decimal discountRedemptionRoundDifferenceTotal = 0;
                try {
                    foreach (var draftItem in Items) {
                        discountRedemptionRoundDifferenceTotal += draftItem.DiscountRedemptionRoundDifference + draftItem.DiscountBonusRedemptionRoundDifference;
                    }
                } catch {
                    discountRedemptionRoundDifferenceTotal = 0;
                }

                return discountRedemptionRoundDifferenceTotal;
            }

        }

        public Guid GuidHeaderReceipt {
            get { return guidHeaderReceipt; }
            set { guidHeaderReceipt = value; }
        }

        public IRacunZaglavljePodatak RacunZaglavljePodatak { get; set; }
    }
}
