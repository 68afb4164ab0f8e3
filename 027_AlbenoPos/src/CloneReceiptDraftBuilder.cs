/*
 * Turns a receipt into a Draft. The constructor keeps what DeepCopy returns for the given receipt,
 * and Draft() reads only that kept object. Draft() makes two passes over the items, skipping the
 * same ones each time. The first pass builds one DraftItem per item, adds a negating void item
 * when the item has an operator, and otherwise adds a text line for items whose flags have bit 1
 * set. The second pass copies each item's fiscal record into Draft.Records, after which the
 * deleted state and total are carried over; GetReceipt returns the kept copy.
 */
using System;

using Albeno.Pos.Formats;
using Albeno.Pos.ProfitApp;

using Albeno.Commons.Binary;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos {
    /// <summary>
    /// This class builds a Draft from a copy of a Receipt.
    /// This is done to decouple PosReceipt from Draft.
    /// </summary>
    internal class CloneReceiptDraftBuilder {

        /// <summary>
        /// Set once in the constructor to the DeepCopy result; every read in Draft() and GetReceipt
        /// goes through this field rather than the caller's receipt.
        /// </summary>
        private readonly Receipt receipt;

        internal CloneReceiptDraftBuilder(Receipt receiptOriginal) {
            this.receipt = CloneReceipt(receiptOriginal);
        }

        /// <summary>
        /// Clone receipt as a basis for a new draft.
        /// </summary>
        private Receipt CloneReceipt(Receipt source) {
            return source.DeepCopy();
        }

        #region IDraftBuilder Members

        internal Draft Draft() {
            Logger.Log.Info("Converting Receipt to Draft.");
            Draft draft = new Draft();
            // With no items the draft keeps its default Items, Records, Deleted and Total; only
            // the loyalty identifier below is still copied.
            if (receipt.Items.Count > 0) {
                foreach (ReceiptItem receiptItem in receipt.Items) {
                    // Skipped items get no DraftItem, no void item, no text line and no fiscal
                    // record, because the second loop uses the same test.
                    if (ReceiptItemStatusManager.SkipReceiptItem(receiptItem))
                    {
                        continue;
                    }

                    // Stays 0 when the model origin is not a qualifying value, Off is not positive
                    // and no DiscountOrigin is set.
                    int origin = 0;
                    var record = receiptItem.Record;

                    // A positive model origin outside the three listed values wins first; only
                    // when it does not apply is the record's Off checked.
                    if (receiptItem.AcModelOrigin > 0 
                        &&
                        receiptItem.AcModelOrigin != 12
                        &&
                        receiptItem.AcModelOrigin != 26
                        &&
                        receiptItem.AcModelOrigin != 36) {

                        origin = receiptItem.AcModelOrigin;
                    } else if (record.Off > 0) {
                        // With Off positive, the presence of Kpos2 fixes the origin at 3 instead
                        // of taking the record's OriginOff.
                        if (receipt.Kpos2 != null) {
                            origin = 3;
                        } else {
                            origin = record.OriginOff;
                        }
                    }

                    // A positive DiscountOrigin overrides whatever the branches above chose.
                    if (receiptItem.DiscountOrigin > 0) {
                        origin = receiptItem.DiscountOrigin;
                    }

                    if (Logger.Log.IsDebugEnabled) {
                        Logger.Log.DebugFormat("Crating new DraftItem {0} and adding it to Draft.", record.Ptr);
                    }

                    // The discount block type becomes 1 when a forced discount was applied,
                    // otherwise the record's own value.
                    DraftItem item = new DraftItem(
                        record.Ptr,
                        receiptItem.Fiscal.Copy(),      // Fiscal data
                        receiptItem.Count,              // Count
                        receiptItem.IsCheckoutCount,    // CheckoutCount
                        receiptItem.CountNotAccepted,   // CountNotAccepted
                        receiptItem.Fiscal.Price,       // Price
                        receiptItem.DiscountPercent,    // Disount percent
                        receiptItem.Ean,                // Barcode
                        record.Tariff,                  // OriginOff
                        record.Flags,                   // Flags
                        receiptItem.Date,               // Date
                        0,                              // User is always 0 for normal sales.
                        receiptItem.DateUser,           // DateUser
                        origin,                          // Discount origin
                        receiptItem.ForcedDiscountApplied ? 1 : record.DiscountBlockType,
                        record.NoDiscountBaseFlag
                    );

                    item.OriginalPrice = receiptItem.Fiscal.OriginalPrice;
                    if (receiptItem.User == 0) {
                        // True when the price was changed from the original, or when it is
                        // unchanged but a positive model origin is set, e.g. 100 and 100 with
                        // origin 5 still persists.
                        item.PersistDiscount = receiptItem.Fiscal.OriginalPrice != receiptItem.Fiscal.Price
                            || (receiptItem.Fiscal.OriginalPrice == receiptItem.Fiscal.Price && receiptItem.AcModelOrigin > 0);
                        item.DiscountId = record.DiscountId;
                        item.OriginalPrice = receiptItem.Fiscal.OriginalPrice;
                        // The record's discount percent is preferred; the item's percent is used
                        // only when the record holds 0.
                        item.DiscountPercent = record.DiscountPercent != 0 ? record.DiscountPercent : receiptItem.DiscountPercent;
                        // AC model 99 is used to create sale
                        if (record.AcModel == (int)FiscalRecordModifierType.OnlinePrice) {
                            // The percent is derived from the two prices, e.g. price 80 and
                            // original 100 give 100 - 8000 / 100 = 20.
                            item.DiscountPercent = 100 - receiptItem.Fiscal.Price * 100 / receiptItem.Fiscal.OriginalPrice;
                        }
                        // Rabata za pakete
                        if (item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice) {
                            item.PersistDiscount = true;
                            item.DiscountId = 0;
                            item.DiscountPercent = receiptItem.DiscountPercent;
                        }
                    }
                    if (Logger.Log.IsDebugEnabled) {
                        Logger.Log.DebugFormat("Adding DraftItem {0} to Draft.", item);
                    }
                    item.ProtectedPrice = receiptItem.Record.ProtectedPrice;
                    item.ForcedDiscountApplied = receiptItem.ForcedDiscountApplied;
                    item.LoyaltyCardNumberDiscountApplied = receiptItem.LoyaltyCardNumberDiscountApplied;
                    item.ForcedReceiptParameters = receiptItem.ForcedReceiptParameters;
                    item.TaxPercentage = receiptItem.Record.TaxPercentage;

                    // Draft item flags are built from the record's two ProfitApp cash-back fields.
                    item.DraftItemFlags =
                       new DraftItemFlagsFactory().Create(receiptItem.Record.IzuzetakProfitAppCashBack,
                        receiptItem.Record.GrupePopustaProfitAppCashBack);

                    // 10.9.2.8 LOJALTI
                    item.AdditionalDataOnReceiptItem = receiptItem.AdditionalDataOnReceiptItem;
                    item.BarcodeOriginal = receiptItem.BarcodeOriginal;

                    // Price4 original price
                    item.CenaPreTip4 = receiptItem.Record.CenaPreTip4;
                    item.ProcPopustaPreTip4 = receiptItem.Record.ProcPopustaPreTip4;
                    item.FkAkcijaModel11_PreTip4 = receiptItem.Record.FkAkcijaModel11_PreTip4;

                    item.GuidIdReference = receiptItem.GuidId;

                    //10.9.2.9 taguje se koji iznos ce se znati prilikom fiskalizacije, ako je razlicit od iznosa stavke 
                    item.FiscalPrinterRoundTotalOnPayment = receiptItem.FiscalPrinterRoundTotalOnPayment;

                    // The draft item holds its own Copy of the receipt item; the void item below
                    // gets a separate Copy.
                    item.OnReceiptItem = receiptItem.Copy();

                    draft.Items.Add(item);
                    // An item with an operator gets a second entry with count and not-accepted
                    // count negated, e.g. count 2 gives +2 then -2, added right after the first so
                    // the pair nets to zero.
                    if (receiptItem.User > 0) {
                        DraftItem void_item = new DraftItem(
                            record.Ptr,
                            receiptItem.Fiscal.Copy(),          // data in printer protocol
                            - (receiptItem.Count),              // Count
                            receiptItem.IsCheckoutCount,        // CheckoutCount
                            - (receiptItem.CountNotAccepted),   // CountNotAccepted
                            receiptItem.Fiscal.Price,           // Price
                            record.Off,                         // Discount percent
                            receiptItem.Ean,                    // Barcode
                            record.Tariff,                      // OriginOff
                            record.Flags,                       // Flags
                            receiptItem.Date,                   // Date
                            receiptItem.User,                   // Operator
                            receiptItem.DateUser,               // DateUser
                            origin,                             // Discount origin
                            record.DiscountBlockType,
                            record.NoDiscountBaseFlag
                        );
                        void_item.OriginalPrice = receiptItem.Fiscal.OriginalPrice;
                        if (Logger.Log.IsInfoEnabled) {
                            Logger.Log.InfoFormat("Adding void DraftItem {0} to Draft.", void_item);
                        }
                        void_item.GuidIdReference = receiptItem.GuidId;

                        void_item.OnReceiptItem = receiptItem.Copy();

                        draft.Items.Add(void_item);
                    } else if ((record.Flags & 1L) == 1L) {
                        // create fiscal text document
                        draft.Documents[0].Add(string.Format(Digits.Local,
                            "x{0,-5} {1}",
                            receiptItem.Count.ToString(Digits.Local),
                            receiptItem.Fiscal.NameItemScreenDisplay));

                    }
                }

                // Records gets exactly one fiscal copy per non-skipped item, in receipt order,
                // while Items may hold two entries for the same item.
                foreach (ReceiptItem receiptItem in receipt.Items) {
                    if (ReceiptItemStatusManager.SkipReceiptItem(receiptItem))
                    {
                        continue;
                    }

                    if (Logger.Log.IsDebugEnabled) {
                        Logger.Log.DebugFormat("Adding record {0} to Draft.", receiptItem.Fiscal);
                    }
                    draft.Records.Add(receiptItem.Fiscal.Copy());
                }
                draft.Deleted = receipt.Deleted;
                draft.Items.Total = receipt.Total;
            }
            //10.9.2.8 LOJALTI
            draft.ExternalLoyaltyIdentifier = receipt.ExternalLoyaltyIdentifier;
            return draft;
        }

        /// <summary>
        /// Returns the kept copy, not the receipt passed to the constructor.
        /// </summary>
        internal Receipt GetReceipt {
            get { return this.receipt; }
        }

        #endregion
    }
}
