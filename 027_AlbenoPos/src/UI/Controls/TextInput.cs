using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// Entry with a title and a message above it (the clerk's password on the start page, amounts and codes in
    /// dialogs). The Keyboard decides whether letters are taken; UseDecimalNumber lets an amount have decimals.
    /// </summary>
    internal class TextInput : Edit
    {
        private string title = string.Empty;
        private string message = string.Empty;
        private KeyboardType keyboard = KeyboardType.Numeric;
        private bool useDecimalNumber;

        public string Title
        {
            get { return title; }
            set { title = value ?? string.Empty; Invalidate(); }
        }

        public string Message
        {
            get { return message; }
            set { message = value ?? string.Empty; Invalidate(); }
        }

        [DefaultValue(KeyboardType.Numeric)]
        public KeyboardType Keyboard
        {
            get { return keyboard; }
            set { keyboard = value; }
        }

        [DefaultValue(false)]
        public bool UseDecimalNumber
        {
            get { return useDecimalNumber; }
            set { useDecimalNumber = value; }
        }

        protected override bool Letters
        {
            get { return keyboard == KeyboardType.Alphanumeric; }
        }

        protected override bool Decimals
        {
            get { return useDecimalNumber; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.KhakiLight);
            e.Graphics.DrawString(title, Fonts.Bold14, Brushes.Black, new RectangleF(3, 3, Width - 6, 40), Formats.CenterEllipsisWrap);
            e.Graphics.DrawString(message, Fonts.Bold8, Brushes.Black, new RectangleF(3, 43, Width - 6, Height - 99), Formats.CenterEllipsisWrap);
            Rectangle box = new Rectangle(8, Height - 54, Width - 16, 46);
            e.Graphics.FillRectangle(Enabled ? Brushes.White : Brushes.GrayLight, box);
            e.Graphics.DrawString(Shown, Fonts.Bold18, Brushes.Black, new RectangleF(box.X + 3, box.Y + 3, box.Width - 6, box.Height - 6), Formats.Center);
            e.Graphics.DrawRectangle(Pens.GrayDark, box);
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
