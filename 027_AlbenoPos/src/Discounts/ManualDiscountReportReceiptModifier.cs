/*
 * Totals the manual price changes on a draft and always records that total in the draft's discount
 * analytics. When printing is enabled, it may also append a non-fiscal report of the total. An
 * item counts as manually changed when it has no user or user date, its OriginOff is 1, and its
 * fiscal price differs from its fiscal original price. Each item adds the rounded original line
 * amount minus the rounded current line amount. For example, an original price of 10.00, a price
 * of 8.50 and a count of 3, at two decimals, give 30.00 − 25.50 = 4.50.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.Discounts
{
    internal class ManualDiscountReportReceiptModifier : IReceiptModifier
    {
        private readonly bool printNonFiscalReceipt;

        private readonly string currencyDisplayShortName;

        private readonly NonFiscalReceiptConfiguration configuration;
        
        public ManualDiscountReportReceiptModifier(bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
        {
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;
            this.configuration = configuration;
        }

        public DiscountType Discount { get { return DiscountType.Null; } }

        public void Modify() { }

        public void Reverse() { }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt) { }

        public void ReverseReceipt(Receipt receipt) { }
        
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            decimal amountOfManualDiscount = 0.0M;
            foreach (DraftItem item in draft.Items)
            {
                // An item priced above its original also passes this test and lowers the total.
                if (item.DateUser == System.DateTime.MinValue && item.User == 0 && item.OriginOff == 1 && item.Fiscal.OriginalPrice != item.Fiscal.Price)
                {
                    amountOfManualDiscount += System.Math.Round(item.Fiscal.OriginalPrice * item.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero) - System.Math.Round(item.Fiscal.Price * item.Count, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero) ;
                }
            }

            // The analytics entry is added before the print checks, so it is recorded even when
            // the total is zero and nothing is printed.
            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.Null, amountOfManualDiscount, false));

            // The report needs both non-fiscal printing and the manual-discount print option.
            if (!this.printNonFiscalReceipt || !this.configuration.PrintManualDiscount)
            {
                return;
            }

            // The report is printed only for a positive total, and only when the cumulative
            // discount report is off.
            if (amountOfManualDiscount > 0 && this.configuration.PrintReportCummulativeDiscount == false)
            {
                StringCollection document = new StringCollection();
                document.Add(UI.Strings.List[513].ToUpper());
                document.Add(UI.Strings.List[185]);
                document.Add(string.Empty);
                document.Add(UI.Strings.List[440]);
                // The amount is formatted with two decimals and followed by the currency short
                // name, through the string-table pattern.
                document.Add(string.Format(UI.Strings.List[441], amountOfManualDiscount.ToString("N2", Formats.Digits.LocalFull), this.currencyDisplayShortName));
                document.Add(string.Empty);

                draft.Documents.Add(document);
            }
      }
    }
}
