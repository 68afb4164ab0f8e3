/*
 * Lets the operator enter item identifiers with quantities for one coupon discount and writes them
 * straight into the shared draft's PointItems list. The combined quantity of that coupon's entries
 * is capped at maximalQuantity. Keypad input flows through digitsMaster into promptMaster; the
 * prompt's BeforeEnter and BeforeMultiply events and the OnEnter and OnMultiply overrides check
 * the cap, and EditsEnter adds the entry. The mode field decides how keys act, and List mode,
 * toggled by pushList or the L operator key, turns Delete into removal of the selected row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.UI.Forms
{
    internal class PointItems : Base
    {
        /// <summary>
        /// Input state read and changed by OnDigit, OnDelete, OnMultiply, ValidateQuantity, AddItem
        /// and ToggleList.
        /// </summary>
        private enum ModeType
        {
            Default,
            /// <summary>
            /// Set after a multiply so a second multiply is ignored; deleting a digit or adding an
            /// item returns to Default.
            /// </summary>
            EnteredQuantity,
            /// <summary>
            /// Browsing the entry list: digits are swallowed and Delete removes the selected entry
            /// from the draft.
            /// </summary>
            List
        }

        /// <summary>
        /// Upper bound on the sum of quantities of every draft entry carrying this coupon, also
        /// shown as the remainder.
        /// </summary>
        private readonly Int32           maximalQuantity;
        /// <summary>
        /// Holds entries for all coupons in one list; this form only touches those whose
        /// CouponDiscount equals couponDiscount.
        /// </summary>
        private readonly Draft           draft;
        private          ModeType        mode;
        private readonly CouponDiscount  couponDiscount;

        #region ** controls ** 

        private IContainer components;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Albeno.Pos.UI.Controls.Button buttonDelete;
        private Albeno.Pos.UI.Controls.Push   pushList;
        private Albeno.Pos.UI.Controls.Header header;
        private Albeno.Pos.UI.Controls.TextBox     quantityRemainder;
        private Albeno.Pos.UI.Controls.Prompt     promptMaster;
        private Albeno.Pos.UI.Controls.Results    resultsSearch;
        private Albeno.Pos.UI.Controls.Digits     digitsMaster;
        #endregion

        public PointItems()
        {
            InitializeComponent();
            mode                   = ModeType.Default;
            // Quantities are whole numbers, matching the Int32 casts of promptMaster.Count.
            promptMaster.DecimalEnabled = false;
            digitsMaster.Owner     = promptMaster;
            // The result list stays inactive until ToggleList enters List mode.
            resultsSearch.Enabled  = false;
            resultsSearch.List     = new ResultCollection();
        }

        public PointItems(Int32 maximalQuantity, Draft draft, CouponDiscount couponDiscount)
            : this()
        {
            this.maximalQuantity = maximalQuantity;
            this.draft = draft;
            this.couponDiscount = couponDiscount;
            // The coupon description sits above the localized string at the header's Ptr index.
            header.Buffer = couponDiscount.Description + Environment.NewLine + Strings.List[header.Ptr];
            this.ShowReminder();
        }

        protected override Boolean OnDigit(char digit)
        {
            if (mode == ModeType.List) return true;
            digitsMaster.OnDigit(digit);
            return true;
        }

        protected override Boolean OnDecimal()
        {
            digitsMaster.OnDecimal();
            return true;
        }

        protected override Boolean OnDelete()
        {
            if (mode == ModeType.List)
            {
                if (resultsSearch.Current == -1) return true;
                // Rows skip other coupons' entries, so the row index is mapped back to a draft
                // entry through ItemAt.
                draft.PointItems.Remove(this.ItemAt(resultsSearch.Current));
                this.RefreshResults();
            }
            else
            {
                digitsMaster.OnDelete();
                if (mode == ModeType.EnteredQuantity) mode = ModeType.Default;
            }
            return true;
        }

        protected override Boolean OnEnter()
        {
            // ValidateQuantity has already shown the message and reset the prompt, so the enter is
            // not forwarded.
            if (!ValidateQuantityOnEnter()) return true;
            digitsMaster.OnEnter();
            return true;
        }
        
        public override void OnBuffer(String buffer)
        {
            digitsMaster.OnPacket(buffer);
        }

        private Boolean ValidateQuantityOnEnter()
        {
            // Counts the typed quantity plus what is already entered, e.g. maximum 5 with 3
            // entered and a count of 3 gives 6 and fails.
            return ValidateQuantity((Int32)promptMaster.Count + GetQuantity());
        }

        protected override Boolean OnMultiply()
        {
            if (mode != ModeType.Default) return true;
            if (!ValidateQuantityOnMultiply()) return true;
            digitsMaster.OnMultiply();
            mode = ModeType.EnteredQuantity;
            return true;
        }

        private Boolean ValidateQuantityOnMultiply()
        {
            // An empty buffer counts as 1; otherwise the typed digits are checked alone, without
            // the existing total.
            Int32 quantity = 1;
            if (!String.IsNullOrEmpty(promptMaster.Buffer))
                quantity = Convert.ToInt32(promptMaster.Buffer);
            return ValidateQuantity(quantity);
        }

        private Boolean ValidateQuantity(Int32 quantity)
        {
            if (quantity > maximalQuantity)
            {
                Message.Show(this, Strings.List[0], Strings.List[565], Strings.List[203]);
                // A rejected entry is cleared and any pending multiply dropped, so the operator
                // starts over.
                promptMaster.OnReset();
                mode = ModeType.Default;
                return false;
            }

            return true;
        }

        protected override Boolean OnEscape()
        {
            // Cancelling does not undo entries AddItem has already written into the draft.
            DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }

        protected override Boolean OnYes()
        {
            DialogResult = DialogResult.OK;
            Close();
            return true;
        }

        protected override Boolean OnNo()
        {
            DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }

        protected override Boolean OnArrow(Keys keys)
        {
            resultsSearch.OnArrow(keys);
            return true;
        }

        protected override Boolean OnOperator(Keys keys)
        {
            // Flipping Pushed raises PushChanged, which calls ToggleList.
            if (keys == Keys.L) pushList.Pushed = !pushList.Pushed;
            return true;
        }

        private void AddItem()
        {
            // The same identifier under the same coupon merges into one entry, so its quantity
            // accumulates.
            PointItem pointItem = this.Find(promptMaster.Buffer);
            if (pointItem == null)
            {
                pointItem = new PointItem();
                pointItem.Identifier = promptMaster.Buffer;
                draft.PointItems.Add(pointItem);
            }
            pointItem.Quantity += (Int32)promptMaster.Count;
            pointItem.CouponDiscount = couponDiscount;

            digitsMaster.OnReset();
            mode = ModeType.Default;
            RefreshResults();
            // Position among this coupon's entries, matching RefreshResults rows; e.g. draft
            // A(this), B(other), C(this) and adding C selects 1.
            Int32 i = 0;
            foreach (PointItem pi in draft.PointItems)
            {
                if (pi.CouponDiscount == couponDiscount)
                {
                    if (pi == pointItem) break;
                    i++;
                }
            }
            resultsSearch.Select(i);
            ShowReminder();
        }

        private PointItem Find(String identifier)
        {
            foreach (PointItem pointItem in draft.PointItems)
            {
                if (pointItem.Identifier == identifier && pointItem.CouponDiscount == couponDiscount) return pointItem;
            }
            return null;
        }

        private PointItem ItemAt(Int32 index)
        {
            // Maps a row index from RefreshResults to the matching entry of this coupon.
            foreach (PointItem pointItem in draft.PointItems)
            {
                if (pointItem.CouponDiscount != couponDiscount) continue;
                if (index == 0) return pointItem;
                index--;
            }
            return null;
        }

        private void RefreshResults()
        {
            ResultCollection coll = new ResultCollection();
            // Row numbers start at 1, while ItemAt and Select use zero-based positions.
            Int32 i = 1;
            foreach (PointItem item in draft.PointItems)
            {
                if (item.CouponDiscount == couponDiscount)
                {
                    // Row text is the quantity prefixed with x, e.g. x3.
                    coll.Add(new Result(0, i, item.Identifier, 'x' + item.Quantity.ToString(Digits.Local)));
                    i++;
                }
            }
            resultsSearch.List = coll;
        }

        private void ToggleList()
        {
            if (mode == ModeType.List) 
            {
                mode = ModeType.Default;
                resultsSearch.Enabled = false;
                // Leaving List mode moves the selection to the last row.
                resultsSearch.Select(resultsSearch.List.Count - 1);
                buttonDelete.Enabled = false;
            }
            else 
            {
                // Clears any half-typed entry before browsing.
                promptMaster.OnReset();
                mode = ModeType.List;
                resultsSearch.Enabled = true;
                buttonDelete.Enabled = true;
            }
        }

        private Int32 GetQuantity()
        {
            Int32 quantity = 0;
            foreach (PointItem pointItem in draft.PointItems)
            {
                if (pointItem.CouponDiscount == couponDiscount) quantity += pointItem.Quantity;
            }
            return quantity;
        }

        private void ShowReminder()
        {
            // E.g. maximum 10 with 4 entered shows 6.
            quantityRemainder.Buffer = Strings.List[566] + (maximalQuantity - GetQuantity()).ToString(Digits.Local);
        }

        #region ** events **

        private void promptMaster_EditsEnter(object sender, EventArgs e)
        {
            AddItem();
        }

        private void promptMaster_BeforeEnter(object sender, CancelEventArgs e)
        {
            // Cancelling stops the prompt from completing an enter that would exceed the cap.
            if (!ValidateQuantityOnEnter()) e.Cancel = true;
        }

        private void promptMaster_BeforeMultiply(object sender, CancelEventArgs e)
        {
            if (!ValidateQuantityOnMultiply()) e.Cancel = true;
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonDelete_Clicked(object sender, EventArgs e)
        {
            OnDelete();
        }

        private void pushList_PushChanged(object sender, EventArgs e)
        {
            ToggleList();
        }

        #endregion
        
        
        #region ** designer code **

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// promptMaster is hidden at the same position as quantityRemainder, and buttonDelete
        /// starts disabled until List mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonDelete = new Albeno.Pos.UI.Controls.Button();
            this.pushList = new Albeno.Pos.UI.Controls.Push();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.quantityRemainder = new Albeno.Pos.UI.Controls.TextBox();
            this.promptMaster = new Albeno.Pos.UI.Controls.Prompt();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(700, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 39;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // buttonDelete
            // 
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonDelete.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonDelete.Location = new System.Drawing.Point(0, 0);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonDelete.Ptr = 443;
            this.buttonDelete.Size = new System.Drawing.Size(100, 40);
            this.buttonDelete.TabIndex = 1;
            this.buttonDelete.Clicked += new System.EventHandler(this.buttonDelete_Clicked);
            // 
            // pushList
            // 
            this.pushList.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.pushList.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.pushList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.pushList.Location = new System.Drawing.Point(100, 0);
            this.pushList.Name = "pushList";
            this.pushList.Ptr = 41;
            this.pushList.Size = new System.Drawing.Size(100, 40);
            this.pushList.TabIndex = 1;
            this.pushList.PushChanged += new System.EventHandler(this.pushList_PushChanged);
            // 
            // header
            // 
            this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.header.Location = new System.Drawing.Point(0, 0);
            this.header.Name = "header";
            this.header.Ptr = 565;
            this.header.Size = new System.Drawing.Size(800, 40);
            this.header.TabIndex = 2;
            // 
            // quantityRemainder
            // 
            this.quantityRemainder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.quantityRemainder.AutoSize = false;
            this.quantityRemainder.Location = new System.Drawing.Point(0, 40);
            this.quantityRemainder.Name = "promptMaster";
            this.quantityRemainder.Size = new System.Drawing.Size(800, 40);
            this.quantityRemainder.TabIndex = 2;
            // 
            // promptMaster
            // 
            this.promptMaster.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.promptMaster.Location = new System.Drawing.Point(0, 40);
            this.promptMaster.Name = "promptMaster";
            this.promptMaster.Size = new System.Drawing.Size(800, 40);
            this.promptMaster.TabIndex = 2;
            this.promptMaster.WeightMultiply = false;
            this.promptMaster.EditsEnter += new System.EventHandler(this.promptMaster_EditsEnter);
            this.promptMaster.Visible = false;
            this.promptMaster.BeforeEnter += new System.ComponentModel.CancelEventHandler(this.promptMaster_BeforeEnter);
            this.promptMaster.BeforeMultiply += new System.ComponentModel.CancelEventHandler(this.promptMaster_BeforeMultiply);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(0, 80);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.Size = new System.Drawing.Size(800, 100);
            this.resultsSearch.TabIndex = 3;
            // 
            // digitsMaster
            // 
            this.digitsMaster.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.digitsMaster.Location = new System.Drawing.Point(280, 360);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 11;
            // 
            // PointItems
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.digitsMaster);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.pushList);
            this.Controls.Add(this.header);
            this.Controls.Add(this.promptMaster);
            this.Controls.Add(this.quantityRemainder);
            this.Controls.Add(this.resultsSearch);
            this.Name = "PointItems";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
