using System;
using System.ComponentModel;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Edits;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The packaging (boxes, crates) of the receipt's items, one row each, whose counts are typed on the keypad into
    /// the current row. Enter takes the row's count and goes on to the next row; after the last row it raises
    /// LastItemFinished. A count the fiscal printer cannot take (its printed form six characters or more, as
    /// OnRecord refuses it) raises LimitCount; Delete clears the row's count (OnClearCountCurrentRow).
    /// </summary>
    internal class Packaging : Rows, IEdit
    {
        private ReceiptItemCollection list;
        private string typed = string.Empty;
        private bool view;

        public event EventHandler LastItemFinished;
        public event EventHandler LimitCount;
        public event EventHandler OnClearCountCurrentRow;

        [Browsable(false)]
        [DefaultValue(null)]
        public ReceiptItemCollection List
        {
            get { return list; }
            set
            {
                list = value;
                typed = string.Empty;
                Reset();
            }
        }

        /// <summary>
        /// Shows beside each row the count the receipt holds (CountNotAccepted).
        /// </summary>
        [DefaultValue(false)]
        public bool View
        {
            get { return view; }
            set { view = value; Invalidate(); }
        }

        /// <summary>
        /// A row has a count.
        /// </summary>
        [Browsable(false)]
        public bool HasCount
        {
            get
            {
                for (int index = 0; index < Count; index++)
                    if (list[index].Count > 0)
                        return true;
                return false;
            }
        }

        public void SetCurrentPosition(int position)
        {
            typed = string.Empty;
            Select(position);
        }

        /// <summary>
        /// Makes the row at position the current one and tells whether its count can be printed.
        /// </summary>
        public bool ValidateCurrentCount(int position)
        {
            SetCurrentPosition(position);
            if (Current == -1 || Fiscals.Count(list[Current].Count).Length < 6)
                return true;
            if (LimitCount != null)
                LimitCount(this, EventArgs.Empty);
            return false;
        }

        protected override int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        protected override string[] Row(int index)
        {
            ReceiptItem item = list[index];
            string count = item.Count.ToString(Albeno.Pos.Formats.Digits.Local);
            return new[] { item.Fiscal.NameItemScreenDisplay, view ? item.CountNotAccepted.ToString(Albeno.Pos.Formats.Digits.Local) + " / " + count : count };
        }

        public bool OnDecimal()
        {
            return false;
        }

        public bool OnDelete()
        {
            if (Current == -1)
                return false;
            typed = string.Empty;
            list[Current].Count = 0;
            Invalidate();
            if (OnClearCountCurrentRow != null)
                OnClearCountCurrentRow(this, EventArgs.Empty);
            return true;
        }

        public bool OnDigit(char digit)
        {
            if (Current == -1 || typed.Length >= 6)
                return false;
            typed += digit;
            list[Current].Count = decimal.Parse(typed);
            Invalidate();
            return true;
        }

        public bool OnEnter()
        {
            if (Current == -1 || !ValidateCurrentCount(Current))
                return false;
            if (Current < Count - 1)
                SetCurrentPosition(Current + 1);
            else if (LastItemFinished != null)
                LastItemFinished(this, EventArgs.Empty);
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

        public bool OnReset()
        {
            return OnDelete();
        }

        public bool OnSpace()
        {
            return false;
        }

        [Browsable(false)]
        public long Mask
        {
            get { return Current == -1 ? Masks.No : Masks.Digit | Masks.Delete | Masks.Enter; }
        }
    }
}
