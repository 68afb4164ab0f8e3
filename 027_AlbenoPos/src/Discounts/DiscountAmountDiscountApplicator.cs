/*
 * Applies a bill discount given as an amount to a draft item, recognises two barcode layouts, and
 * supplies two receipt modifiers for barcode bill discounts. The applicator returns 0 and leaves
 * the item untouched when a guard blocks it; otherwise it writes the discount into the item and
 * its fiscal record and returns the value it was given. The choice parser checks the 28-character
 * layout and reads its fixed-position fields. Of the receipt modifiers, only ModifyDraft does
 * work: one lists unused barcodes as an extra document, and the other always reports a zero.
 */
namespace Albeno.Pos.Discounts {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using Albeno.Pos;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UI.Forms;
    using System.Windows.Forms;
    using global::WebServiceBonitet;
    using Albeno.Fiscal.Common;
    internal class DiscountAmountDiscountApplicator : IDiscountApplicator {
        /// <summary>
        /// Callers can tell whether anything was applied from the return value: 0 means no field
        /// was changed.
        /// </summary>
        public decimal Apply(DraftItem item, int discountOrigin, int discountId, decimal discountValue, bool allowDiscountOnRegularDiscount) {

            if (item.ForcedDiscountApplied) {
                return 0;
            }

            if (item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice)
                return 0;

            if (item.LoyaltyCardNumberDiscountApplied && !allowDiscountOnRegularDiscount) {
                return 0;
            }

            // The three guards above run before any write, so a rejected item keeps its earlier
            // discount fields.
            item.PersistDiscount = true;
            item.OriginOff = discountOrigin;
            item.DiscountId = discountId;
            // Worked example: OriginalPrice 200 and discountValue 50 give 100 - 5000/200 = 75 here
            // and a fiscal price of 150. If OriginalPrice is 0, the decimal division throws
            // DivideByZeroException after the first three fields have already been set.
            item.DiscountPercent = 100 - (100 * discountValue / item.OriginalPrice);
            item.Off = 100 - (100 * discountValue / item.OriginalPrice);
            item.Fiscal.DiscountPercent = 100 - (100 * discountValue / item.OriginalPrice);
            item.Fiscal.Price = item.OriginalPrice - discountValue;
            return discountValue;
        }
    }

    internal class TradeItemBarcode {

        private readonly string number;

        public TradeItemBarcode(string number) {
            this.number = number;
        }

        public string Number {
            get { return number; }
        }
    }

    internal class TradeItemBarcodeParser {
        public bool IsValid(string input) {
            // Only the length is checked, so any 13 characters pass, including non-digits. A null
            // input throws.
            return input.Length == 13;
        }

        public TradeItemBarcode Parse(string input) {
            return new TradeItemBarcode(input);
        }
    }

    internal class TradeItemChoiceBarcodeParser {

        public bool IsValid(string input) {
            // This is the same test that Parse repeats before reading any field.
            return input.StartsWith("31") && input.Length == 28;
        }

        public BillDiscountBarcode Parse(string input) {

            BillDiscountBarcode billDiscountBarcode = new BillDiscountBarcode(input);

            try {

                if (input.Length != 28 || !input.StartsWith("31")) {
                    throw new IdentifierRejectedException("Parsing error", 433);
                }

                // Layout by index: 0-1 "31", 2-7 serial, 8 unique flag, 9-10 percent, 11-16
                // discount id, 17-22 date as ddMMyy, 23-26 minimal amount, 27 control digit.
                billDiscountBarcode.SerialNumber = input.Substring(2, 6);


                // Only '0' or '1' is accepted here. Any other character is rejected with the same
                // exception as a length or prefix failure.
                if (input[8] != '0' && input[8] != '1') {
                    throw new IdentifierRejectedException("Parsing error", 433);
                }
                billDiscountBarcode.IsUnique = input[8] == '1';

                // Convert.ToDecimal uses the current culture. Text that is not a number throws
                // FormatException, which the catch below wraps.
                billDiscountBarcode.Percent = Convert.ToDecimal(input.Substring(9, 2));
                billDiscountBarcode.DiscountId = input.Substring(11, 6);
                billDiscountBarcode.Date = DateTime.ParseExact(input.Substring(17, 6),
                                                          "ddMMyy", CultureInfo.InvariantCulture);
                billDiscountBarcode.MinimalAmount = Convert.ToDecimal(input.Substring(23, 4));
                // The digit's value, not its character code, so a trailing '7' gives 7.
                billDiscountBarcode.ControlDigit = (int)char.GetNumericValue(input[27]);

            } catch (FormatException formatException)
            {
                // Format and overflow errors are rethrown as IdentifierRejectedException with the
                // same message and code, keeping the original exception as the inner one.
                throw new IdentifierRejectedException("Parsing error", formatException, 433);
            } catch (OverflowException overflowException) {
                throw new IdentifierRejectedException("Parsing error", overflowException, 433);
            }
            return billDiscountBarcode;
        }
    }


    // RACUN

    internal class UnusedBarcodesReceiptModifier : IReceiptModifier {
        public DiscountType Discount {
            get { return DiscountType.BarcodeBill; }
        }

        public void Modify() {
            return;
        }

        public void Reverse() {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt) {
            return;
        }

        public void ReverseReceipt(Receipt receipt) {
            return;
        }

        /// <summary>
        /// Produces the extra document only when the draft holds at least one unused barcode.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft) {

            if (draft.UnusedBarcodes.Count <= 0) {
                return;
            }

            // The block is laid out as a blank line, the localized heading, a blank line, one line
            // per barcode, and a closing blank line.
            var messageCollection = new StringCollection { String.Empty };


            messageCollection.Add(String.Format(UI.Strings.List[442]));
            messageCollection.Add(String.Empty);

            foreach (var unusedBarcode in draft.UnusedBarcodes) {
                messageCollection.Add(unusedBarcode.Barcode);
            }

            messageCollection.Add(String.Empty);

            draft.Documents.Add(messageCollection);
        }
    }

    internal class DisplayMessageBarcodeReceiptModifier : IReceiptModifier {
        private readonly IDiscountReporter discountReporter;

        internal DisplayMessageBarcodeReceiptModifier(IDiscountReporter discountReporter) {
            this.discountReporter = discountReporter;
        }

        public DiscountType Discount {
            get { return DiscountType.BarcodeBill; }
        }

        public void Modify() {
            return;
        }

        public void Reverse() {
            return;
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt) {
            return;
        }

        public void ReverseReceipt(Receipt receipt) {
            return;
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft) {
            // The same call is made on every draft close, whatever the draft or the closing type.
            discountReporter.Report(0, string.Empty);
        }
    }
}
