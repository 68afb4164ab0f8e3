using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Albeno.Pos.UI.Edits;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The data a payment asks for (its tags: a cheque's number, a card's slip), one row each, typed on the keyboard
    /// into the current row. Enter takes the row when it matches the tag's pattern and goes on to the next; after
    /// the last row EditsEnter is raised.
    /// </summary>
    internal class Tags : Rows, IEdit
    {
        private Payment.TagCollection list;

        public event EventHandler EditsEnter;

        [Browsable(false)]
        [DefaultValue(null)]
        public Payment.TagCollection List
        {
            get { return list; }
            set
            {
                list = value;
                Reset();
                if (Count > 0)
                    Select(0);
            }
        }

        protected override int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        protected override string[] Row(int index)
        {
            return new[] { list[index].Ptr.Name, list[index].Buffer };
        }

        private bool Type(string text)
        {
            if (Current == -1)
                return false;
            list[Current].Buffer += text;
            Invalidate();
            return true;
        }

        public bool OnDecimal()
        {
            return Type(Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator);
        }

        public bool OnDelete()
        {
            if (Current == -1 || list[Current].Buffer.Length == 0)
                return false;
            list[Current].Buffer = string.Empty;
            Invalidate();
            return true;
        }

        public bool OnDigit(char digit)
        {
            return Type(digit.ToString());
        }

        public bool OnEnter()
        {
            if (Current == -1 || !Regex.IsMatch(list[Current].Buffer, list[Current].Ptr.Regular ?? string.Empty))
                return false;
            if (Current < Count - 1)
                Select(Current + 1);
            else if (EditsEnter != null)
                EditsEnter(this, EventArgs.Empty);
            return true;
        }

        public bool OnLetter(char letter)
        {
            return Type(letter.ToString());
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
            if (packet == null || Current == -1)
                return false;
            list[Current].Buffer = packet;
            Invalidate();
            return OnEnter();
        }

        public bool OnReset()
        {
            return OnDelete();
        }

        public bool OnSpace()
        {
            return Type(" ");
        }

        [Browsable(false)]
        public long Mask
        {
            get
            {
                if (Current == -1)
                    return Masks.No;
                return Masks.Digit | Masks.Letter | Masks.Space | Masks.Decimal | Masks.Packet | Masks.Enter | (list[Current].Buffer.Length > 0 ? Masks.Delete : Masks.No);
            }
        }
    }
}
