/*
 * Records scale and weighted items on the current receipt, shows promo messages on screen, checks
 * user rights and clears fiscal printer transactions that were left open. The three scale paths
 * and the multiply path share one flow: parse the input, open a bill on the first item through
 * InitializeBill, let host.Record fill a new record and item, then pass the quantity to OnRecord.
 * Large weighted counts can be split into a whole-part line and a fraction line, linked through
 * Pair. Rights keeps this.buffer pointed at the dialog while it is open. Skip and SkipStart read
 * the fiscal state first, then close, cancel or empty the open receipt.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno;
    using Albeno.Displays;
    using Albeno.Devices;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Displays;
    using Albeno.Pos.Displays.Ocd;
    using Albeno.Pos.AccessControl;
    using Albeno.Pos.Compacters;
    using Albeno.Pos.SCO.Loyalty;
    using Albeno.Pos.SCO;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.Scanners;
    using Albeno.Pos.Loyalty;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.Licensing;
    using Albeno.Pos.SCO.Idle;
    using Albeno.Pos.Tracking;
    using Albeno.Pos.Discounts.BogoPos;
    using Albeno.Pos.Discounts.Common;
    using Albeno.Pos.Discounts.Engine;
    using Albeno.Pos.Discounts.Engine.Model;
    using Albeno.Pos.Discounts.Engine.Model.Abstract;
    using Albeno.Pos.UI.Controls;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Shows each active promo-message modifier whose type matches the requested type or is
        /// Both, in a MessageAlert sized to its text. It then deactivates that modifier, so each
        /// activation produces one display. Any exception is swallowed and nothing is shown for it.
        /// </summary>
        private void OnInitializeBillPromoMessage(PromoMessageOnScreenType promoMessageOnScreenType)
        {
            try
            {
                // With an empty receipt there is nothing to promote, so no message is shown.
                if (this.receiptsMaster.Receipt.Items.Count == 0)
                {
                    return;
                }

                string text = string.Empty;
                foreach (IReceiptModifier receiptModifier in this.receiptModifiersManager.GetModifiers)
                {
                    text = string.Empty;
                    if (receiptModifier is PromoMessageOnScreenReceiptModifier)
                    {
                        // On an end-of-bill call, a Both modifier is activated manually so it
                        // shows again at the end. onFirstEnd is set by the first such activation,
                        // and while it stays set no further Both modifier is reactivated here, in
                        // this loop or in later calls.
                        if (promoMessageOnScreenType == PromoMessageOnScreenType.EndOfBill && !this.onFirstEnd && ((PromoMessageOnScreenReceiptModifier)receiptModifier).GetPromoMessageOnScreenType() == PromoMessageOnScreenType.Both)
                        {
                            ((PromoMessageOnScreenReceiptModifier)receiptModifier).ActivateManualy(true);
                            this.onFirstEnd = true;
                        }

                        if (((PromoMessageOnScreenReceiptModifier)receiptModifier).IsActive)
                        {
                            if (((PromoMessageOnScreenReceiptModifier)receiptModifier).GetPromoMessageOnScreenType() == promoMessageOnScreenType || ((PromoMessageOnScreenReceiptModifier)receiptModifier).GetPromoMessageOnScreenType() == PromoMessageOnScreenType.Both)
                            {
                                text = ((PromoMessageOnScreenReceiptModifier)receiptModifier).ShowMessageOnScreen(promoMessageOnScreenType);
                                if (text.Length > 0)
                                {
                                    // Each '#' marks a line break, and the line count is the
                                    // number of '#'-separated parts, so "A#B#C" gives 3.
                                    int messageHeight = text.Split(new char[]
                                        {
                                            '#'
                                        }).Length;
                                    if (messageHeight == 0)
                                    {
                                        messageHeight = text.Length / 50;
                                        text = Environment.NewLine + text;
                                    }

                                    // Each line adds 18 pixels plus a base of 50. Three lines give
                                    // 104, which the floor below raises to 200; ten lines give
                                    // 230.
                                    messageHeight = (messageHeight * 18) + 50;
                                    if (messageHeight < 200)
                                    {
                                        messageHeight = 200;
                                    }

                                    text = text.Replace("#", Environment.NewLine);
                                    // The alert is 70% of the primary screen width, e.g. 1344
                                    // pixels on a 1920-pixel screen, and messageHeight tall.
                                    MessageAlert.Show(this, text, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28), new Font("Tahoma", 12f, FontStyle.Bold), new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.7f), messageHeight), ContentAlignment.TopLeft);
                                }

                                ((PromoMessageOnScreenReceiptModifier)receiptModifier).ActivateManualy(false);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Records the item chosen through the multiply input, passing records, ptr and buffer
        /// straight to host.Record, and uses promptMaster.Count as the quantity. Only items that
        /// the host returns with flags 2 and 4 both set and a Count of 1 are recorded; every other
        /// outcome shows a message.
        /// </summary>
        private void RecordWeightMultiplyUsed(int records, int ptr, string buffer)
        {
            try
            {
                // A bill is opened on the first item. If InitializeBill fails, nothing is recorded
                // and no message is shown here.
                if (this.receiptsMaster.Receipt.Items.Count <= 0 && !this.InitializeBill())
                {
                    return;
                }

                // host.Record fills these fresh objects. Its last argument is the Ptr of the
                // receipt's Kpos2 card, or 0 when either Kpos2 or its Card is null.
                ReceiptRecord receiptRecord = ReceiptObjectsFactory.Instance.CreateRecord();
                ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
                Errors errors = this.host.Record(receiptRecord, receiptItem, records, ptr, buffer, this.receiptsMaster.Receipt.Kpos2 != null && this.receiptsMaster.Receipt.Kpos2.Card != null ? this.receiptsMaster.Receipt.Kpos2.Card.Ptr : 0);
                if (errors == null)
                {
                    // Both flag bits must be set. A missing bit and a Count other than 1 each get
                    // their own message below.
                    if ((receiptRecord.Flags & 2L) == 2L && (receiptRecord.Flags & 4L) == 4L)
                    {
                        if (receiptItem.Count == 1)
                        {
                            // The int cast truncates: a count of 12.345 gives a whole part of 12
                            // and a fraction of 0.345.
                            decimal wholeCount = (int)promptMaster.Count;
                            decimal fraction = promptMaster.Count - wholeCount;
                            // When items split is configured, a count of 10 or more whose fraction
                            // produces a Fiscals.Count string longer than four characters is
                            // recorded as two lines. One line holds the whole part and the other
                            // holds the fraction.
                            if (this.posConfiguration.Split == SplitType.Items && promptMaster.Count >= new decimal(10) && Albeno.Pos.Devices.Fiscals.Count(fraction).Length > 4)
                            {
                                // Splitting needs Capacity above 1. Otherwise the limit handler
                                // runs with null arguments and neither line is recorded.
                                if (this.receiptsMaster.Capacity > 1)
                                {
                                    ReceiptItem receiptItem2 = receiptItem.Copy();
                                    // Both Pair values come from the item count before either line
                                    // is added. With 5 items already on the receipt, the
                                    // whole-part line gets 6 and the fraction copy gets 5.
                                    receiptItem.Pair = this.receiptsMaster.Receipt.Items.Count + 1;
                                    receiptItem2.Pair = this.receiptsMaster.Receipt.Items.Count;
                                    this.OnRecord(receiptRecord, receiptItem, wholeCount, false);
                                    this.OnRecord(receiptRecord, receiptItem2, fraction, false);
                                }
                                else
                                {
                                    this.receiptsMaster_LimitCount(null, null);
                                }
                            }
                            else
                            {
                                // An unsplit count goes on one line. The last OnRecord argument is
                                // true here and false for split lines.
                                this.OnRecord(receiptRecord, receiptItem, promptMaster.Count, true);
                            }
                        }
                        else
                        {
                            Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[387]);
                        }
                    }
                    else
                    {
                        Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[385]);
                    }
                }
                else
                {
                    Message.Show(this, Strings.List[0], Strings.List[74], errors.Message);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported with its message appended after a colon and a newline.
                Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[164] + ":\n" + ex.Message);
            }
        }

        /// <summary>
        /// Records a scale barcode in which characters 2–6 hold the item code and 7–11 a value
        /// field. For example, a buffer whose characters 2–11 are 0012300456 gives item 123 and
        /// value 456, which the weighed path turns into 0.456.
        /// </summary>
        private void RecordScales(string buffer)
        {
            Errors errors = null;
            try
            {
                // A buffer shorter than 12 characters, or one with non-digits in these fields,
                // throws. The empty catch then leads to the message at the end.
                int itemCode = int.Parse(buffer.Substring(2, 5));
                int weightValue = int.Parse(buffer.Substring(7, 5));
                // A zero code or a zero value records nothing and also ends at that message.
                if (itemCode > 0 && weightValue > 0)
                {
                    if (this.receiptsMaster.Receipt.Items.Count == 0 && !this.InitializeBill())
                    {
                        return;
                    }

                    ReceiptRecord receiptRecord = ReceiptObjectsFactory.Instance.CreateRecord();
                    ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
                    // The item is looked up by its code alone, with records 2 and ptr 0, plus the
                    // same card Ptr rule as the multiply path.
                    errors = this.host.Record(receiptRecord, receiptItem, 2, 0, itemCode.ToString(), this.receiptsMaster.Receipt.Kpos2 != null && this.receiptsMaster.Receipt.Kpos2.Card != null ? this.receiptsMaster.Receipt.Kpos2.Card.Ptr : 0);
                    if (errors == null)
                    {
                        // The full scanned text is kept on the item alongside the parsed code.
                        receiptItem.BarcodeOriginal = buffer;
                        // Without flag 2 the method falls through to the final message, which uses
                        // the generic text because errors is still null.
                        if ((receiptRecord.Flags & 2L) == 2L)
                        {
                            if ((receiptRecord.Flags & 4L) == 4L)
                            {
                                // Weighed path (flag 4 set): a value of 12345 gives count 12.345,
                                // whole part 12 and fraction 0.345.
                                decimal count = (decimal)weightValue / 1000m;
                                decimal wholeCount = (decimal)((int)count);
                                decimal fraction = count - wholeCount;


                                // Input is logged before any checks. logShortCutInput is then
                                // cleared so it is attached to one logged item only.
                                this.logOnPos.ItemInput(21, count, itemCode.ToString(), "", this.logShortCutInput);
                                this.logShortCutInput = null;

                                // When this record needs the checkout-scale check, prices above
                                // 9999.99 are refused outright. A failed check resets digit entry
                                // and records nothing. A non-zero CountAccepted replaces the
                                // barcode weight, and the whole part and fraction are recomputed
                                // from it.
                                if (this.ShouldCheckOnCheckoutScale(receiptRecord))
                                {

                                    if (receiptRecord.Price > 9999.99m)
                                    {
                                        Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[76]);
                                        return;
                                    }
                                    if (!this.CheckCheckoutScale(receiptRecord, receiptItem, count))
                                    {
                                        this.digitsMaster.OnReset();
                                        return;
                                    }
                                    else
                                        if (receiptItem.CountAccepted != 0.0m)
                                    {
                                        count = receiptItem.CountAccepted;
                                        wholeCount = ((int)count);
                                        fraction = count - wholeCount;
                                    }
                                }

                                // A separately configured weighing check follows the same rules:
                                // failure resets digit entry and stops, and a non-zero
                                // CountAccepted overrides the count.
                                if (this.posConfiguration.CheckoutScale != null && this.posConfiguration.CheckoutScale.CheckoutScaleWeighingScale)
                                {
                                    if (!this.CheckoutScaleWeight(receiptRecord, receiptItem, count))
                                    {
                                        this.digitsMaster.OnReset();
                                        return;
                                    }
                                    else
                                        if (receiptItem.CountAccepted != 0.0m)
                                    {
                                        count = receiptItem.CountAccepted;
                                        wholeCount = ((int)count);
                                        fraction = count - wholeCount;
                                    }
                                }

                                // Applies the same split rule as the multiply path, using the
                                // count after any scale override.
                                if (this.posConfiguration.Split == SplitType.Items && count >= new decimal(10) && Albeno.Pos.Devices.Fiscals.Count(fraction).Length > 4)
                                {
                                    if (this.receiptsMaster.Capacity > 1)
                                    {
                                        ReceiptItem receiptItem2 = receiptItem.Copy();
                                        receiptItem.Pair = this.receiptsMaster.Receipt.Items.Count + 1;
                                        receiptItem2.Pair = this.receiptsMaster.Receipt.Items.Count;
                                        this.OnRecord(receiptRecord, receiptItem, wholeCount, false);
                                        this.OnRecord(receiptRecord, receiptItem2, count - wholeCount, false);
                                    }
                                    else
                                    {
                                        this.receiptsMaster_LimitCount(null, null);
                                        return;
                                    }
                                }
                                else
                                {
                                    this.OnRecord(receiptRecord, receiptItem, count, true);
                                }

                                // The weighed path returns here, so it never reaches the count
                                // path or the final message.
                                return;
                            }

                            // Count path (flag 4 not set): with Count3NoDecimalPoint the value
                            // field is itself the count, so 00012 records 12.
                            if (this.posConfiguration.QuantityWeightBarcodes == QuantityWeightBarcodeType.Count3NoDecimalPoint)
                            {
                                this.OnRecord(receiptRecord, receiptItem, weightValue, true);

                                this.logOnPos.ItemInput(21, weightValue, itemCode.ToString(),
                                    string.Empty, this.logShortCutInput);
                            }
                            else
                            {
                                // Otherwise the value is divided by the price times 10 to the
                                // power of host.Scales.Digits: value 250, price 2.50 and Digits 2
                                // give 250 / 250 = 1. A zero price throws before anything is
                                // recorded and ends at the final message.
                                this.OnRecord(receiptRecord, receiptItem, ((decimal)weightValue / (receiptRecord.Price * (decimal)Math.Pow(10.0, (double)host.Scales.Digits))), true);
                                this.logOnPos.ItemInput(21, ((decimal)weightValue / (receiptRecord.Price * (decimal)Math.Pow(10.0, (double)host.Scales.Digits))), itemCode.ToString(),
                                    string.Empty, this.logShortCutInput);
                            }

                            this.logShortCutInput = null;
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
            // This line is reached only on failure. It shows host.Record's error text when there
            // is one, and a generic message otherwise.
            Message.Show(this, Strings.List[0], Strings.List[74], ((errors == null) ? Strings.List[79] : errors.Message));
        }

        /// <summary>
        /// Handles a second layout, in which characters 2–7 hold a six-digit item code and 8–12 a
        /// quantity. The recorded count is that quantity times the Count the host set on the item,
        /// e.g. 3 × 2 = 6. No flag checks or splitting take place.
        /// </summary>
        private void RecordScalesKpos(string buffer)
        {
            Errors errors = null;
            try
            {
                int itemCode = int.Parse(buffer.Substring(2, 6));
                int quantity = int.Parse(buffer.Substring(8, 5));
                if (itemCode > 0 && quantity > 0)
                {
                    if (this.receiptsMaster.Receipt.Items.Count == 0 && !this.InitializeBill())
                    {
                        return;
                    }

                    ReceiptRecord receiptRecord = ReceiptObjectsFactory.Instance.CreateRecord();
                    ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
                    errors = this.host.Record(receiptRecord, receiptItem, 2, 0, itemCode.ToString(), this.receiptsMaster.Receipt.Kpos2 != null && this.receiptsMaster.Receipt.Kpos2.Card != null ? this.receiptsMaster.Receipt.Kpos2.Card.Ptr : 0);
                    if (errors == null)
                    {
                        // Flag 4 is forced on whatever the host returned.
                        receiptRecord.Flags |= 4L;
                        decimal count = (decimal)quantity * receiptItem.Count;
                        this.OnRecord(receiptRecord, receiptItem, count, false);
                        return;
                    }
                }
            }
            catch
            {
            }
            Message.Show(this, Strings.List[0], Strings.List[74], ((errors == null) ? Strings.List[79] : errors.Message));
        }

        /// <summary>
        /// Handles a third layout, in which the first seven characters are the item code and 7–11
        /// the weight in thousandths. Flag 4 is forced on, and no flag checks, checkout-scale
        /// checks or splitting take place.
        /// </summary>
        private void RecordScalesSpecial(string buffer)
        {
            Errors errors = null;
            try
            {
                int itemCode = int.Parse(buffer.Substring(0, 7));
                int weightValue = int.Parse(buffer.Substring(7, 5));
                if (itemCode > 0 && weightValue > 0)
                {
                    if (this.receiptsMaster.Receipt.Items.Count == 0 && !this.InitializeBill())
                    {
                        return;
                    }

                    ReceiptRecord receiptRecord = ReceiptObjectsFactory.Instance.CreateRecord();
                    ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
                    errors = this.host.Record(receiptRecord, receiptItem, 2, 0, itemCode.ToString(), this.receiptsMaster.Receipt.Kpos2 != null && this.receiptsMaster.Receipt.Kpos2.Card != null ? this.receiptsMaster.Receipt.Kpos2.Card.Ptr : 0);
                    if (errors == null)
                    {
                        receiptItem.BarcodeOriginal = buffer;
                        // Logged with input kind 22, where RecordScales uses 21.
                        this.logOnPos.ItemInput(22, (decimal)weightValue / 1000m, buffer.ToString(),
                            string.Empty, this.logShortCutInput);
                        this.logShortCutInput = null;
                        receiptRecord.Flags |= 4L;
                        decimal count = (decimal)weightValue / 1000m;
                        this.OnRecord(receiptRecord, receiptItem, count, true);
                        return;
                    }

                    // A lookup failure is logged with the host's error text before the message
                    // below. logShortCutInput is not cleared on this path.
                    this.logOnPos.ItemInput(22, (decimal)weightValue / 1000m, buffer.ToString(),
                      errors.Message, this.logShortCutInput);
                }
            }
            catch
            {
            }
            Message.Show(this, Strings.List[0], Strings.List[74], ((errors == null) ? Strings.List[79] : errors.Message));
        }

        /// <summary>
        /// Shows the Rights dialog modally. While it is open, this.buffer refers to the dialog, and
        /// it is set back to this form afterwards. The method returns the dialog's Result.
        /// </summary>
        public int Rights(int right, string name)
        {
            Rights rights = new Rights(host, right, name);
            this.buffer = rights;
            rights.ShowDialog(this);
            this.buffer = this;
            return rights.Result;
        }

        /// <summary>
        /// Returns 0 when the right is absent from the user's rights table. When the entry is
        /// false, it asks through the Rights dialog and returns that result. Otherwise it returns
        /// the current user's Ptr.
        /// </summary>
        public int RightsUser(int right, string name)
        {
            if (!this.host.User.Rights.Contains(right))
            {
                return 0;
            }

            if (!(bool)this.host.User.Rights[right])
            {
                return this.Rights(right, name);
            }

            return this.host.User.Ptr;
        }

        /// <summary>
        /// Clears an open fiscal transaction. It returns true when nothing is open or the
        /// transaction was closed, and false when the state can't be read or the receipt can't be
        /// cleared.
        /// </summary>
        private bool Skip()
        {
            Errors errors = null;
            FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
            errors = this.fiscal.GetFiscalTransactionState(fiscalTransactionState);
            if (errors == null)
            {
                if (fiscalTransactionState.Open)
                {
                    // An open non-fiscal document is closed, and the result depends only on that
                    // close.
                    if (this.fiscal.HasDocument)
                    {
                        return (errors = this.fiscal.CloseNonFiscalReceipt()) == null;
                    }

                    // A receipt that already holds both an amount and a tender is left untouched
                    // and reported as false.
                    if (fiscalTransactionState.Amount > 0m && fiscalTransactionState.Tender > 0m)
                    {
                        return false;
                    }
                    // When FlagCancel is set, the receipt is cancelled. The trade statistics call
                    // does not affect the return value.
                    if (this.fiscal.FlagCancel)
                    {
                        errors = this.fiscal.Cancel();
                        if (errors == null)
                        {
                            TradeItemsStatistics tradeItemsStatistics = new TradeItemsStatistics();
                            this.fiscal.GetTradeItemsStatistics(tradeItemsStatistics);
                        }

                        return errors == null;
                    }
                    // Otherwise items are deleted one at a time until the printer returns an
                    // error. Only error Ptr 31 is accepted as the end of this loop.
                    do
                    {
                        errors = this.fiscal.DeleteReceiptItem(true);
                    }
                    while (errors == null);

                    if (errors.Ptr != 31)
                    {
                        return false;
                    }

                    if ((errors = this.fiscal.GetFiscalTransactionState(fiscalTransactionState)) != null)
                    {
                        return false;
                    }

                    // After the deletions the amount must be zero. The receipt is then closed with
                    // a cash payment total registered.
                    if (fiscalTransactionState.Amount > 0m)
                    {
                        return false;
                    }

                    this.fiscal.RegisterCashPaymentTotal();
                    ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics();
                    return (errors = this.fiscal.CloseFiscalReceipt(receiptsStatistics)) == null;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the same sequence as Skip with two differences. A receipt holding both an amount
        /// and a tender is passed to DraftFault with decimal.MaxValue and then closed, instead of
        /// being refused. After the items are deleted, the state is not read again before the cash
        /// close.
        /// </summary>
        private bool SkipStart()
        {
            Errors errors = null;
            FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(fiscalTransactionState);
            if (errors == null)
            {
                if (fiscalTransactionState.Open)
                {
                    if (fiscal.HasDocument)
                    {
                        return (errors = fiscal.CloseNonFiscalReceipt()) == null;
                    }
                    if (fiscalTransactionState.Amount > 0 && fiscalTransactionState.Tender > 0)
                    {
                        DraftFault(decimal.MaxValue, ref fiscalTransactionState);
                        var receiptsStatistics = new ReceiptsStatistics();
                        return (errors = fiscal.CloseFiscalReceipt(receiptsStatistics)) == null;
                    }
                    if (this.fiscal.FlagCancel)
                    {
                        errors = fiscal.Cancel();
                        if (errors == null)
                        {
                            var tradeItemsStatistics = new TradeItemsStatistics();
                            fiscal.GetTradeItemsStatistics(tradeItemsStatistics);
                        }

                        return errors == null;
                    }

                    do
                    {
                        errors = fiscal.DeleteReceiptItem(true);
                    } while (errors == null);

                    if (errors.Ptr != 31)
                    {
                        return false;
                    }

                    this.fiscal.RegisterCashPaymentTotal();
                    var receiptsStat = new ReceiptsStatistics();
                    return (errors = fiscal.CloseFiscalReceipt(receiptsStat)) == null;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only closes an open non-fiscal document and returns no result.
        /// </summary>
        private void SkipDocument()
        {
            Logger.Log.Info("Skipping document if necessary.");

            FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
            this.fiscal.GetFiscalTransactionState(fiscalTransactionState);

            if (this.fiscal.HasDocument)
            {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                this.fiscal.CloseNonFiscalReceipt();
            }
        }

        /// <summary>
        /// On activation, idle tracking is started only when Ptr is positive and the application
        /// manager reports no active forms owned by this one.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (this.Ptr > 0 && !ApplicationManager.OwnerHasActiveForms(this))
            {
                IdleManagerContext.Current.Start();
            }
        }
    }
}
