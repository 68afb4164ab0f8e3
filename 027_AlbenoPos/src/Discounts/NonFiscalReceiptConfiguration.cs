/*
 * Turns static configuration items into print flags for discount report sections. Each flag is set
 * once in FromStaticItems and exposed through a read-only property, so the values cannot change
 * after construction. Eight flags are the negation of a Disable setting, so a true setting turns
 * that section off. The cumulative flag reads an Enable setting directly. TradeItemReceiptModifier
 * checks PrintReportCummulativeDiscount and adds its own savings block only when that flag is
 * false.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    internal class NonFiscalReceiptConfiguration
    {
        private bool printMixMatch;
        private bool printManualDiscount;
        private bool printRegularDiscount;
        private bool printBillDiscount;
        private bool printBarcodeTradeItem;
        private bool printBarcodeTradeItemChoice;
        private bool printBarcodeBill;
        private bool printConditionedDiscountByGroups;
        private bool printReportCummulativeDiscount;

        public static NonFiscalReceiptConfiguration FromStaticItems(StaticItemsCollection items)
        {
            // printReportCummulativeDiscount is the only value that is not negated. If GetBoolean
            // returns false for every item, all eight print flags come out true and the cumulative
            // flag comes out false.
            return new NonFiscalReceiptConfiguration
                       {
                           printMixMatch = !items.GetBoolean(StaticItemType.DisableReportMixMatch),
                           printManualDiscount = !items.GetBoolean(StaticItemType.DisableReportManualDiscount),
                           printRegularDiscount = !items.GetBoolean(StaticItemType.DisableReportRegularDiscount),
                           printBillDiscount = !items.GetBoolean(StaticItemType.DisableReportBillDiscount),
                           printBarcodeTradeItem = !items.GetBoolean(StaticItemType.DisableReportBarcodeTradeItem),
                           printBarcodeTradeItemChoice = !items.GetBoolean(StaticItemType.DisableReportBarcodeTradeItemChoice),
                           printBarcodeBill = !items.GetBoolean(StaticItemType.DisableReportBarcodeBill),
                           printConditionedDiscountByGroups = !items.GetBoolean(StaticItemType.DisableReportConditionedDiscountByGroups),
                           printReportCummulativeDiscount = items.GetBoolean(StaticItemType.EnableReportCummulativeDiscount)
                       };
        }

        public bool PrintMixMatch
        {
            get { return this.printMixMatch; }
        }

        public bool PrintManualDiscount
        {
            get { return this.printManualDiscount; }
        }

        public bool PrintRegularDiscount
        {
            get { return this.printRegularDiscount; }
        }

        public bool PrintBillDiscount
        {
            get { return this.printBillDiscount; }
        }

        public bool PrintBarcodeTradeItem
        {
            get { return this.printBarcodeTradeItem; }
        }

        public bool PrintBarcodeTradeItemChoice
        {
            get { return this.printBarcodeTradeItemChoice; }
        }

        public bool PrintBarcodeBill
        {
            get { return this.printBarcodeBill; }
        }

        public bool PrintConditionedDiscountByGroups
        {
            get { return this.printConditionedDiscountByGroups; }
        }

        public bool PrintReportCummulativeDiscount
        {
            get { return this.printReportCummulativeDiscount; }
        }
    }
}
