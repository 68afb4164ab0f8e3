using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Edits;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// The item entry under the receipt: a code (typed, scanned or swiped) and the count it is taken with. Multiply
    /// turns the typed number into the count (CountCancel may refuse it); with WeightMultiply set and nothing typed it
    /// asks for the scale's weight (WeightRequest), which comes back through OnMultiplyWeight. Enter raises
    /// BeforeEnter, then EditsEnter with the code in Buffer and the count in Count; OnReset starts the next entry.
    /// </summary>
    internal class Prompt : Edit, IPromptSpanInitialize
    {
        public class CountCancelArgs : EventArgs
        {
            public decimal Count;
            public bool Cancel;

            public CountCancelArgs(decimal count)
            {
                Count = count;
            }
        }

        public delegate void CountCancelHandler(CountCancelArgs e);

        private decimal count = 1;
        private bool weightMultiply;
        private bool weightMultiplyUsed;
        private bool decimalEnabled = true;
        private IPromptSpan span = new PromptSpanNone();

        public event CancelEventHandler BeforeEnter;
        public event CancelEventHandler BeforeMultiply;
        public event CountCancelHandler CountCancel;
        public event EventHandler WeightRequest;

        /// <summary>
        /// Times the code entries when the point logs them (static item EnablePromptSpanLog).
        /// </summary>
        public void Initialize(Host host)
        {
            span = host.User.Point.StaticItems.GetInteger(StaticItemType.EnablePromptSpanLog) > 0 ? (IPromptSpan)new PromptSpan(host) : new PromptSpanNone();
        }

        [Browsable(false)]
        public decimal Count
        {
            get { return count; }
        }

        /// <summary>
        /// Multiply on an empty entry asks the scale for the weight.
        /// </summary>
        [DefaultValue(false)]
        public bool WeightMultiply
        {
            get { return weightMultiply; }
            set { weightMultiply = value; }
        }

        /// <summary>
        /// The count is a weight from the scale.
        /// </summary>
        [Browsable(false)]
        public bool WeightMultiplyUsed
        {
            get { return weightMultiplyUsed; }
        }

        [DefaultValue(true)]
        public bool DecimalEnabled
        {
            get { return decimalEnabled; }
            set { decimalEnabled = value; }
        }

        protected override bool Decimals
        {
            get { return decimalEnabled; }
        }

        public override bool OnDigit(char digit)
        {
            if (Buffer.Length == 0)
                span.OnStart();
            return base.OnDigit(digit);
        }

        public override bool OnLetter(char letter)
        {
            if (Buffer.Length == 0)
                span.OnStart();
            return base.OnLetter(letter);
        }

        public override bool OnEnter()
        {
            if (Buffer.Length == 0)
                return false;
            if (BeforeEnter != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                BeforeEnter(this, e);
                if (e.Cancel)
                    return false;
            }
            span.OnStop(Buffer);
            return base.OnEnter();
        }

        public override bool OnMultiply()
        {
            if (BeforeMultiply != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                BeforeMultiply(this, e);
                if (e.Cancel)
                    return false;
            }
            if (Buffer.Length == 0)
            {
                if (!weightMultiply || WeightRequest == null)
                    return false;
                WeightRequest(this, EventArgs.Empty);
                return true;
            }
            decimal typed;
            if (!decimal.TryParse(Buffer, System.Globalization.NumberStyles.Number, Albeno.Pos.Formats.Digits.Local, out typed) || typed <= 0)
                return false;
            if (CountCancel != null)
            {
                CountCancelArgs e = new CountCancelArgs(typed);
                CountCancel(e);
                if (e.Cancel)
                {
                    OnReset();
                    return false;
                }
            }
            count = typed;
            weightMultiplyUsed = false;
            span.OnReset();
            Text = string.Empty;
            return true;
        }

        public override bool OnMultiplyWeight(decimal weight)
        {
            if (weight <= 0)
                return false;
            count = weight;
            weightMultiplyUsed = true;
            Invalidate();
            return true;
        }

        public override bool OnReset()
        {
            bool changed = Buffer.Length > 0 || count != 1;
            count = 1;
            weightMultiplyUsed = false;
            span.OnReset();
            Text = string.Empty;
            Invalidate();
            return changed;
        }

        /// <summary>
        /// The prompt shows over the receipt's total while something is typed or counted, and hides again once it is empty.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            Visible = Buffer.Length > 0 || count != 1;
            base.OnTextChanged(e);
        }

        public override long Mask
        {
            get
            {
                long mask = base.Mask;
                if (Buffer.Length > 0 || weightMultiply)
                    mask |= Masks.Multiply;
                if (count != 1)
                    mask |= Masks.Delete;
                return mask;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.White);
            if (count != 1)
                e.Graphics.DrawString(count.ToString(Albeno.Pos.Formats.Digits.Local) + " x", Fonts.Bold18, weightMultiplyUsed ? Brushes.Green : Brushes.Black, new RectangleF(3, 3, Width / 3, Height - 6), Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(Buffer, Fonts.Bold18, Brushes.Black, new RectangleF(count != 1 ? Width / 3 : 3, 3, Width - 6 - (count != 1 ? Width / 3 : 0), Height - 6), Formats.LeftEllipsisWrap);
            e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
