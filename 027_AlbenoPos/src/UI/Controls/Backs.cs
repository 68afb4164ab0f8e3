/*
 * Provides a mouse and keypad list editor in which the operator enters a count for each item, up
 * to that item's limit. A running total is checked against a deposit ceiling. The BackCollection
 * assigned through List is zeroed and then edited in place. Digit, decimal, delete and enter calls
 * build a text buffer for the selected row, and only OnEnter, OnDelete or OnEnterVoidAll write a
 * count into an item and adjust the collection's Total. Arrow keys, paging and clicks move the
 * selection _Current and the first visible row _Leader, and OnCurrentChanged reloads the buffer
 * from the selected item. Back, BackCollectionNewReceipt and BackCollectionNewReceiptDraft turn
 * the edited counts into collections or a draft receipt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.UI.Edits;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.ProfitApp;
using System.Linq;
using System.Collections.Generic;

using System.ComponentModel;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// Keypad input arrives through the IEdit methods below, and Mask exposes bits that mirror the
    /// conditions those methods test.
    /// </summary>
    internal class Backs : Control, IEdit
    {
        #region Fields

        /// <summary>
        /// Upper limit for the list total: OnDigit rejects any digit that would push the total
        /// above it, and the header shows it when _View is true.
        /// </summary>
        private decimal _Deposit;
        /// <summary>
        /// Pixel height of one row: the space between header and footer split evenly among _Rows,
        /// so rows may stretch beyond 42 pixels.
        /// </summary>
        private float _Height;
        private BackCollection _List;
        /// <summary>
        /// Number of rows that fit on one page; also the step used when paging up or down.
        /// </summary>
        private int _Rows;
        /// <summary>
        /// When false the header shows "..." instead of the deposit amount.
        /// </summary>
        private bool _View;
        #endregion

        #region Delegates

        /// <summary>
        /// Handler type for events that carry a text value in EventArgsValue.
        /// </summary>
        public delegate void EventHandlerValue(object sender, EventArgsValue e);

        #endregion

        public Backs()
        {
            // OnPaint draws every pixel and OnPaintBackground is empty, so double buffering keeps
            // the frequent Invalidate calls from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // Computes _Rows and _Height from the initial height; OnSizeChanged recomputes them on
            // every resize.
            Sizes();
        }

        #region Events

        /// <summary>
        /// Raised after the selected row changes, and also when List is assigned.
        /// </summary>
        public event EventHandler CurrentChanged;
        /// <summary>
        /// Raised when a typed count would exceed the selected item's Limit.
        /// </summary>
        public event EventHandler LimitCount;
        /// <summary>
        /// Raised with the formatted would-be total when a typed count would push the total over
        /// Deposit.
        /// </summary>
        public event EventHandlerValue LimitDeposit;
        public event EventHandler TotalChanged;
        /// <summary>
        /// Raised with "[IdItem] Name" when an operation meets a deactivated item; with no
        /// subscriber, deactivated items are handled like active ones.
        /// </summary>
        public event EventHandlerValue CurrentDeactivated;

        #endregion

        /// <summary>
        /// Returns the items with a positive count, adding the same Back objects held in _List. A
        /// deactivated item is dropped and reported through CurrentDeactivated only when that event
        /// has a subscriber. Total is copied from _List rather than summed from the returned items.
        /// </summary>
        public BackCollection Back()
        {
            BackCollection backCollection = new BackCollection();
            // A null list, or one whose total is not positive, yields an empty collection with a
            // default Total.
            if (_List != null && _List.Total > 0)
            {
                foreach (Back items in _List)
                {
                    if (items.Count > 0)
                    {
                        if (items.Deactivated && this.CurrentDeactivated != null)
                        {
                            this.CurrentDeactivated(this, new EventArgsValue(string.Format("[{0}] {1}", items.IdItem, items.Name)));
                        }
                        else
                        {
                            backCollection.Add(items);
                        }
                    }
                }
                backCollection.Total = _List.Total;
            }
            return backCollection;
        }

        public BackCollection BackCollectionNewReceipt(bool roundInt)
        {
            BackCollection backCollection = null;

            try
            {
                BackCollection newBacks = new BackCollection();
                decimal total = 0;
                // Works on a deep clone so the counts in _List stay unchanged while Count is
                // overwritten below.
                BackCollection backsCopy = BackCollection.DeepClone<BackCollection>(this._List);

                if (backsCopy != null && backsCopy.Total > 0M)
                {
                    foreach (Back back in backsCopy)
                    {
                        if (back.Deactivated && this.CurrentDeactivated != null)
                            this.CurrentDeactivated(this, new EventArgsValue(string.Format("[{0}] {1}", back.IdItem, back.Name)));
                        else if (back.Count != back.Limit)
                        {
                            // Each item with room left gets Count set to the remainder of its
                            // limit; fully used items are skipped. Example: Limit 3, Count 1,
                            // PriceOff 2.50 gives Count 2 and adds 5.00 to the total.
                            decimal remainingCount = back.Limit - back.Count;
                            back.Count = remainingCount;
                            newBacks.Add(back);

                            // Each line is rounded to the configured decimals before summing, the
                            // same per-line rule OnRoundTotalOnPaymentDisplayed uses.
                            total += decimal.Round(remainingCount * back.PriceOff, (int)RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                        }
                    }

                    // With roundInt the sum is rounded to whole units, half away from zero, so
                    // 12.50 becomes 13.
                    if (roundInt)
                        total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);

                    newBacks.Total = total;
                }

                backCollection = BackCollection.DeepClone<BackCollection>(newBacks);
            }
            catch
            {
                // Any failure during cloning or calculation yields an empty collection instead of
                // an exception.
                backCollection = new BackCollection();
            }

            return backCollection;
        }

        /// <summary>
        /// Builds a draft receipt from a BackCollection. Each item with a positive count is
        /// recorded through host, priced at PriceOff with Price kept as OriginalPrice, and added
        /// both as a DraftItem and as a trade record. Payments come from onBacksProfitApp for the
        /// summed total. A null or zero-total collection yields a new Draft with no items.
        /// </summary>
        public Draft BackCollectionNewReceiptDraft(Albeno.Pos.Hosts.Host host, BackCollection backsNew, bool roundInt, IOnBacksPaymentCollection onBacksProfitApp)
        {
            Draft draft = new Draft();

            DraftItem draftItem;
            Albeno.Pos.Devices.TradeItem tradeItem;
            decimal total = 0;

            if (backsNew != null && backsNew.Total > 0)
            {
                foreach (Back back in backsNew)
                {
                    decimal count = back.Count;

                    if (count > 0)
                    {
                        ReceiptRecord receiptRecord = ReceiptObjectsFactory.Instance.CreateRecord();

                        ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();

                        // If the host reports an error, the user is alerted and a fresh empty
                        // Draft is returned, dropping lines already added for earlier items.
                        Errors errors = host.Record(receiptRecord, receiptItem, 11, back.Ptr, null, 0);
                        if (errors != null)
                        {
                            MessageAlert.Show(this, errors.Message);
                            return new Draft();
                        }

                        tradeItem = receiptItem.Fiscal;

                        // The reduced price goes into Price with no percent discount, while
                        // OriginalPrice keeps the full price.
                        tradeItem.DiscountPercent = 0;
                        tradeItem.OriginalPrice = back.Price;
                        tradeItem.Price = back.PriceOff;

                        draftItem = new DraftItem(back.Ptr, tradeItem, count, false, 0.0M, back.Price, 0.0M, back.Ean, back.Tariff, 0L, DateTime.Now, 0, DateTime.MinValue, 0, 0, 0L);

                        draftItem.TaxPercentage = receiptRecord.TaxPercentage;
                        draftItem.DraftItemFlags = new DraftItemFlagsFactory().Create(receiptRecord.IzuzetakProfitAppCashBack, receiptRecord.GrupePopustaProfitAppCashBack);
                        draft.Items.Add(draftItem);

                        draft.Records.Add(tradeItem);

                        // Same per-line rounding as BackCollectionNewReceipt, so both give the
                        // same total for the same counts and roundInt.
                        total += decimal.Round(count * back.PriceOff, (int)RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    }
                }

                if (roundInt)
                {
                    total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
                }

                draft.Items.Total = total;

                // Payments are requested for the final total, after any whole-unit rounding.
                draft.Payments = onBacksProfitApp.GetPaymentCollection(total);
            }
            return draft;
        }

        /// <summary>
        /// Fills every row to its limit, except deactivated items when CurrentDeactivated has a
        /// subscriber, which are reported instead. The total is shifted by each row's difference
        /// rather than recomputed, and TotalChanged and OnCurrentChanged fire once per filled row.
        /// Returns false only when there is no list.
        /// </summary>
        public bool OnEnterVoidAll()
        {
            if (this._List != null)
            {
                Back back = null;
                decimal limit = 0;
                for (int i = 0; i < this._List.Count; i++)
                {
                    back = this._List[i];
                    limit = back.Limit;
                    if (back.Deactivated && this.CurrentDeactivated != null)
                    {
                        this.CurrentDeactivated(this, new EventArgsValue(string.Format("[{0}] {1}", back.IdItem, back.Name)));
                    }
                    else
                    {
                        decimal oldTotal = back.Total(back.Count);
                        back.Count = limit;
                        this._List.Total += back.Total(back.Count) - oldTotal;
                        if (this.TotalChanged != null)
                        {
                            this.TotalChanged(this, new EventArgs());
                        }
                        // OnCurrentChanged reloads the buffer from the selected row, so the shown
                        // entry follows the new count if that row was filled.
                        this.OnCurrentChanged(i);
                        this.Invalidate();
                    }
                }

                // With the rounding option, the incrementally kept total is replaced by a fresh
                // whole-unit recomputation.
                if (this.RoundTotalOnPaymentDisplayed)
                {
                    this.OnRoundTotalOnPaymentDisplayed();
                    this.Invalidate();
                }
                return true;
            }
            return false;
        }

        #region IEdits

        /// <summary>
        /// Handles arrow and page keys while enabled and a list is shown; _Leader is -1 when List
        /// is null or empty. Down and Up move the selection and scroll so it stays visible. Next
        /// and Prior scroll one page without moving the selection.
        /// </summary>
        public bool OnArrow(Keys keys)
        {
            if (this.Enabled && this._Leader != -1)
            {
                switch (keys)
                {
                    case Keys.Down:
                        // Movement stops at the ends by testing what the collection returns for
                        // the neighbouring index. Leader then snaps the first visible row to the
                        // page that holds the new selection.
                        if (this._List[this._Current + 1] != null)
                        {
                            this._Leader = this.Leader(this._Current = this._Current + 1);
                            this.Invalidate();
                            this.OnCurrentChanged(this._Current);
                            return true;
                        }
                        break;

                    case Keys.Next:
                        // Pages forward only while items lie beyond the current page. Example: 10
                        // items, 4 rows, _Leader 4 gives 10 - 4 - 4 = 2, so _Leader becomes 8; at
                        // 8 the test gives 10 - 8 - 2 = 0 and paging stops.
                        if (this._List.Count - this._Leader - Math.Min(this._Rows, this._List.Count - this._Leader) > 0)
                        {
                            this._Leader += this._Rows;
                            this.Invalidate();
                            return true;
                        }
                        break;

                    case Keys.Prior:
                        if (this._Leader > 0)
                        {
                            this._Leader -= this._Rows;
                            this.Invalidate();
                            return true;
                        }
                        break;

                    case Keys.Up:
                        if (this._List[this._Current - 1] != null)
                        {
                            this._Leader = this.Leader(this._Current = this._Current - 1);
                            this.OnCurrentChanged(this._Current);
                            this.Invalidate();
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the culture's decimal separator only after at least one digit, only if none is
        /// present, and while the buffer has fewer than five characters.
        /// </summary>
        public bool OnDecimal()
        {
            if (this._List != null && this._Buffer.Length > 0 && this._Buffer.Length < 5 && this._Buffer.IndexOf(Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator) == -1)
            {
                this._Buffer = this._Buffer + Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator;
                this.Invalidate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears a typed entry and also zeroes the selected item's committed count, removing its
        /// share from the total. With an empty buffer nothing changes and false is returned.
        /// </summary>
        public bool OnDelete()
        {
            if (this._List != null)
            {
                Back back = this._List[this._Current];
                if (this._Buffer.Length > 0)
                {
                    this._Buffer = string.Empty;
                    if (back.Count > 0)
                    {
                        this._List.Total = this._List.Total - back.Total(back.Count);
                        back.Count = 0;
                        if (this.TotalChanged != null)
                            this.TotalChanged(this, new EventArgs());
                    }
                    this.Invalidate();
                    if (this.RoundTotalOnPaymentDisplayed)
                    {
                        this.OnRoundTotalOnPaymentDisplayed();
                        this.Invalidate();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks a typed digit against the item's limit and the deposit before appending it to the
        /// buffer; the item's Count changes only when the entry is committed.
        /// </summary>
        public bool OnDigit(char digit)
        {
            if (this._List != null)
            {
                Back back = this._List[this._Current];
                int separatorIndex = this._Buffer.IndexOf(Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator);
                // Caps the entry at five characters and three decimals: the part from the
                // separator onward must be shorter than four before the new digit. Example: "0,12"
                // passes (4 - 1 = 3) and may become "0,123".
                if (this._Buffer.Length < 5 && (separatorIndex == -1 || this._Buffer.Length - separatorIndex < 4))
                {
                    if (back.Deactivated && this.CurrentDeactivated != null)
                    {
                        this.CurrentDeactivated(this, new EventArgsValue(string.Format("[{0}] {1}", back.IdItem, back.Name)));
                        return false;
                    }

                    // The candidate includes the new digit, so a rejected digit leaves the buffer
                    // unchanged.
                    decimal newCount = decimal.Parse(this._Buffer + digit, Albeno.Pos.Formats.Digits.Local);

                    if (newCount > back.Limit)
                    {
                        if (this.LimitCount != null)
                            this.LimitCount(this, new EventArgs());

                        return false;
                    }

                    // The deposit check uses the total as it would be after committing the
                    // candidate count.
                    decimal totalChange = back.Total(newCount) - back.Total(back.Count);
                    decimal newTotal = this._List.Total + totalChange;
                    // With the rounding option the check is stricter: the current total is rounded
                    // to whole units and the change is rounded up. Example: total 7.40 and change
                    // 2.30 give 7 + 3 = 10 instead of 9.70, so a deposit of 9.80 rejects the
                    // digit.
                    if (this.RoundTotalOnPaymentDisplayed)
                        newTotal = decimal.Round(this._List.Total, 0, MidpointRounding.AwayFromZero) + decimal.Ceiling(totalChange);
                    if (newTotal > this._Deposit)
                    {
                        if (this.LimitDeposit != null)
                            this.LimitDeposit(this, new EventArgsValue(newTotal.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                        return false;
                    }

                    this._Buffer = this._Buffer + digit;
                    this.Invalidate();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Commits the buffer to the selected item, shifts the total by the difference and moves to
        /// the next row. An empty buffer commits zero.
        /// </summary>
        public bool OnEnter()
        {
            if (this._List == null)
            {
                return false;
            }

            Back back = this._List[this._Current];

            if (this._Buffer.Length > 0)
            {
                decimal result = this._Buffer.Length == 0 ? new decimal() : decimal.Parse(this._Buffer, Albeno.Pos.Formats.Digits.Local);
                
                // An entry equal to the current count returns false without moving on.
                if (result != back.Count)
                {
                    decimal oldTotal = back.Total(back.Count);
                    back.Count = result;

                    this._List.Total += back.Total(back.Count) - oldTotal;

                    if (this.TotalChanged != null)
                    {
                        this.TotalChanged(this, new EventArgs());
                    }

                    // Returns true only when a next row exists; on the last row the change is
                    // committed but false is returned.
                    if (this._List[this._Current + 1] != null)
                    {
                        this._Leader = this.Leader(this._Current = this._Current + 1);
                        this.OnCurrentChanged(this._Current);
                        this.Invalidate();

                        if (this.RoundTotalOnPaymentDisplayed)
                        {
                            this.OnRoundTotalOnPaymentDisplayed();
                            this.Invalidate();
                        }
                        return true;
                    }
                    this.Invalidate();
                    if (this.RoundTotalOnPaymentDisplayed)
                    {
                        this.OnRoundTotalOnPaymentDisplayed();
                        this.Invalidate();
                    }
                    
                }
                return false;
            }

            // With an empty buffer the row is cleared and the selection still advances, returning
            // true even on the last row.
            if (back.Count > 0)
            {
                this._List.Total = this._List.Total - back.Total(back.Count);
                back.Count = 0;
                if (this.TotalChanged != null)
                {
                    this.TotalChanged(this, new EventArgs());
                }
            }

            if (this._List[this._Current + 1] != null)
            {
                this._Leader = this.Leader(this._Current = this._Current + 1);
                this.OnCurrentChanged(this._Current);
            }

            this.Invalidate();
            if (this.RoundTotalOnPaymentDisplayed)
            {
                this.OnRoundTotalOnPaymentDisplayed();
                this.Invalidate();
            }
            return true;
        }

        public bool OnLetter(char letter)
        {
            return false;
        }

        public bool OnMultiply()
        {
            return false;
        }

        public bool OnMultiplyWeight(decimal weight)
        {
            return false;
        }

        public bool OnPacket(string packet)
        {
            return false;
        }

        /// <summary>
        /// Zeroes every count and the total and clears the buffer, without raising TotalChanged;
        /// the selection is kept.
        /// </summary>
        public bool OnReset()
        {
            if (this._List != null)
            {
                this._List.Total = new decimal();

                foreach (Back back in this._List)
                {
                    back.Count = new decimal();
                }
                this._Buffer = string.Empty;
                this.Invalidate();
                return true;
            }
            return false;
        }

        public bool OnSpace()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Recomputes the total from scratch instead of trusting the incrementally adjusted value.
        /// Each line of PriceOff times Count is rounded to the configured decimals, then the sum is
        /// rounded to whole units. Example: lines of 3.40 and 2.20 give 5.60, stored as 6.
        /// </summary>
        private void OnRoundTotalOnPaymentDisplayed()
        {
            decimal total = 0;
            foreach (Back back in this._List)
            {
                total += decimal.Round(back.PriceOff * back.Count, (int)RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            }
            this._List.Total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Returns the first index of the page containing current. Example: 4 rows per page and
        /// current 6 give 6 - 2 = 4.
        /// </summary>
        private int Leader(int current)
        {
            return current - current % this._Rows;
        }

        /// <summary>
        /// The header and footer bars take 42 and 41 pixels. The remaining height holds as many
        /// rows of at least 42 pixels as fit, stretched to fill it. Example: height 300 gives 217 /
        /// 42 = 5 rows of 43.4 pixels; below 125 pixels there are no rows and _Height is 0.
        /// </summary>
        private void Sizes()
        {
            this._Rows = (this.Height - 83) / 42;
            this._Height = this._Rows == 0 ? 0f : (float)(this.Height - 83) / (float)this._Rows;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// A click in the header pages back, a click in the footer pages forward when more items
        /// follow, and a click in between selects the row under the pointer. _Leader not being -1
        /// implies a non-empty list.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this._Leader != -1)
            {
                int visibleRows = Math.Min(this._Rows, this._List.Count - this._Leader);
                if ((float)e.Y < 42f)
                {
                    if (this._Leader > 0)
                    {
                        this._Leader -= this._Rows;
                        this.Invalidate();
                    }
                }
                else if ((float)e.Y <= (float)(this.Height - 42))
                {
                    // Row offset from the y position. Example: _Height 42 and y 130 give (130 -
                    // 42) / 42 = 2.09, truncated to 2, so row _Leader + 2 is selected if it is on
                    // this page.
                    int x = (int)(((float)e.Y - 42f) / this._Height);
                    int row = x + this._Leader;
                    if (this._Current != row && x < visibleRows)
                    {
                        this._Current = row;
                        this.Invalidate();
                        this.OnCurrentChanged(this._Current);
                    }
                }
                else if (this._Leader != -1 && this._List.Count - this._Leader - visibleRows > 0)
                {
                    this._Leader += this._Rows;
                    this.Invalidate();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Draws the header with the deposit, one row per visible item, and the footer with the
        /// total. The header turns dark green when earlier pages exist, and the footer when later
        /// ones do.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            float width = (float)(this.Width - 1);
            float rowHeight = this._Height - 1f;

            e.Graphics.Clear(Colors.Gray);

            Brush brush = this._Leader > 0 ? Brushes.Green : Brushes.GreenLight;
            e.Graphics.FillRectangle(brush, 1f, 1f, width, 40f);
            e.Graphics.DrawString(this._View ? this._Deposit.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) : "...", Fonts.Bold18, Brushes.White, new RectangleF(1f, 1f, width, 40f), Formats.Center);

            if (this._List != null)
            {
                // The last page may be partial, so only the remaining items are drawn.
                int visibleRows = Math.Min(this._Rows, (int)(this._List.Count - this._Leader));
                for (int i = 0; i < visibleRows; i++)
                {
                    int index = this._Leader + i;
                    Back item = this._List[index];
                    float rowTop = 42f + (this._Height * (float)i);

                    Brush brushNameUp = this._Current == index ? Brushes.Orange : Brushes.Khaki;
                    e.Graphics.FillRectangle(brushNameUp, 1f, rowTop, width, rowHeight);

                    // Deactivated items are drawn in light gray here and in the value cell.
                    e.Graphics.DrawString(item.Name, Fonts.Bold8, (item.Deactivated ? Brushes.GrayLight : Brushes.Black), new RectangleF(6f, rowTop, width - 220f, 40f), Formats.LeftEllipsisWrap);
                    if (!string.IsNullOrEmpty(item.NameClerk))
                    {
                        e.Graphics.DrawString(item.NameClerk, Fonts.Regular8, (item.Deactivated ? Brushes.GrayLight : Brushes.Black), new RectangleF(6f, rowTop + 12f, width - 220f, 40f), Formats.Right);
                    }

                    e.Graphics.FillRectangle(Brushes.White, width - 200f, rowTop, 200f, rowHeight);
                    // The value cell shows the typed buffer for the selected row, otherwise the
                    // committed count, and for a row with no count its limit in small gray text.
                    if (this._Buffer.Length > 0 && this._Current == index)
                    {
                        e.Graphics.DrawString(this._Buffer, Fonts.Bold18, item.Deactivated ? Brushes.GrayLight : Brushes.Red, new RectangleF(width - 190f, rowTop + 2f, 180f, rowHeight - 4f), Formats.LeftEllipsisWrap);
                    }
                    else if (item.Count > 0)
                    {
                        e.Graphics.DrawString(item.Count.ToString(Albeno.Pos.Formats.Digits.Local), Fonts.Bold18, item.Deactivated ? Brushes.GrayLight : Brushes.Red, new RectangleF(width - 190f, rowTop + 2f, 180f, rowHeight - 4f), Formats.LeftEllipsisWrap);
                    }
                    else
                    {
                        e.Graphics.DrawString(item.Limit.ToString(Albeno.Pos.Formats.Digits.Local), Fonts.Bold8, Brushes.Gray, new RectangleF(width - 190f, rowTop + 2f, 180f, rowHeight - 4f), Formats.Right);
                    }
                }
            }

            brush = ((this._List == null || this._Leader + this._Rows >= this._List.Count) ? Brushes.GreenLight : Brushes.Green);
            e.Graphics.FillRectangle(brush, 1f, (float)(this.Height - 41), width, 40f);
            if (this._List != null)
            {
                e.Graphics.DrawString(this._List.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold18, Brushes.White, new RectangleF(1f, (float)(this.Height - 41), width, 40f), Formats.Center);
            }

            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Recomputes the row layout and snaps _Leader to the page that holds the selection,
        /// keeping -1 while no list or an empty list is set.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            this.Sizes();
            this._Leader = (this._List == null || this._List.Count <= 0 ? -1 : this.Leader(this._Current));
            this.Invalidate();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Preloads the buffer with the selected item's count, or empties it for a zero count, so
        /// Enter without typing keeps the value. The current argument only gates the reload; the
        /// row read is always _Current.
        /// </summary>
        protected virtual void OnCurrentChanged(int current)
        {
            if (current != -1)
            {
                Back item = this._List[this._Current];
                this._Buffer = item.Count > 0 ? this._List[this._Current].Count.ToString(Albeno.Pos.Formats.Digits.Local) : string.Empty;
            }
            if (this.CurrentChanged != null)
                this.CurrentChanged(this, new EventArgs());

        }// OnCurrentChanged

        [Browsable(false)]
        public Guid GuidReceiptHeader { get; set; }

        [Browsable(false)]
        public bool AgentForced { get; set; }

        [Browsable(false)]
        public string IKOF { get; set; }

        [Browsable(false)]
        public DateTime Datum_ZatvaranjaRacuna { get; set; }

        [Browsable(false)]
        public string JIKR { get; set; }

        [Browsable(false)]
        public string PIB { get; set; }

        [Browsable(false)]
        public string BufferCodeStartLife { get; set; }

        [Browsable(false)]
        public DateTime DatumVremeRef { get; set; }

        [Browsable(false)]
        public int BacksNotAllowedOnReceipt { get; set; }

        [Browsable(false)]
        [DefaultValue(0)]
        public decimal Deposit
        {
            get
            {
                return this._Deposit;
            }
            set
            {
                // Repaints so the header shows the new amount.
                this._Deposit = value;
                this.Invalidate();
            }
        }

        [Browsable(false)]
        public ProfitAppResponseOnBacks ProfitAppOnBacks { get; set; }

        /// <summary>
        /// Assigning a collection zeroes every item's Count and its Total in place, clears the
        /// buffer and selects the first row. CurrentChanged is raised directly rather than through
        /// OnCurrentChanged, so the buffer stays empty.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public BackCollection List
        {
            get
            {
                return this._List;
            }
            set
            {
                this._List = value;
                if (this._List != null)
                {
                    this._List.Total = new decimal();
                    foreach (Back _List in this._List)
                    {
                        _List.Count = new decimal();
                    }
                }
                this._Buffer = string.Empty;
                this._Current = (this._List == null || this._List.Count <= 0 ? -1 : 0);
                this._Leader = (this._List == null || this._List.Count <= 0 ? -1 : 0);
                this.Invalidate();
                if (this.CurrentChanged != null)
                {
                    this.CurrentChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        public int Current
        {
            get
            {
                return this._Current;
            }
        }

        /// <summary>
        /// Returns zero when no list is set.
        /// </summary>
        [Browsable(false)]
        public decimal Total
        {
            get
            {
                if (this._List != null)
                    return this._List.Total;

                return new decimal();
            }
        }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool View
        {
            get
            {
                return this._View;
            }
            set
            {
                this._View = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// When true, commits recompute the total through OnRoundTotalOnPaymentDisplayed, and
        /// OnDigit checks the deposit against a whole-unit estimate.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public bool RoundTotalOnPaymentDisplayed { get; set; }



        [Browsable(false)]
        [DefaultValue(0)]
        public int PaymentBacksSpecial { get; set; }
  

        /// <summary>
        /// Text typed for the selected row, not yet committed to its Count.
        /// </summary>
        private string _Buffer = string.Empty;
        /// <summary>
        /// Index of the selected row; -1 while no list or an empty list is set.
        /// </summary>
        private int _Current = -1;
        /// <summary>
        /// Index of the first visible row, kept on a page boundary by Leader and by paging in steps
        /// of _Rows; -1 when nothing is shown.
        /// </summary>
        private int _Leader = -1;

        /// <summary>
        /// Bits mirror the checks in the edit methods: 1 when OnDecimal would append a separator, 4
        /// when OnDigit's length rule leaves room for a digit, 2 when there is an entry for
        /// OnDelete to clear, and 8 whenever a list is present. The mask is zero when no list is
        /// set.
        /// </summary>
        [Browsable(false)]
        public long Mask
        {
            get
            {
                long mask = 0;
                if (this._List != null)
                {
                    int decimalSeparatorIndex = this._Buffer.IndexOf(Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator);

                    if (this._Buffer.Length > 0 && this._Buffer.Length < 5 && this._Buffer.IndexOf(Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator) == -1)
                        mask |= 1;

                    if (this._Buffer.Length < 5 && (decimalSeparatorIndex == -1 || this._Buffer.Length - decimalSeparatorIndex < 4))
                        mask |= 4;
                    
                    if (this._Buffer.Length > 0)
                        mask |= 2;

                    mask |= 8;
                }
                return mask;
            }
        }



    }

    /// <summary>
    /// Carries one string to event handlers: either an item label of the form "[IdItem] Name" or a
    /// formatted total.
    /// </summary>
    internal class EventArgsValue : EventArgs
    {
        private string parameter = string.Empty;

        internal EventArgsValue(string parameter)
        {
            this.parameter = parameter;
        }

        internal string Parameter
        {
            get
            {
                return this.parameter;
            }
            set
            {
                this.parameter = value;
            }
        }
    }

}
