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
    /// The search text of the list dialogs (letters and digits, MinLength to MaxLength characters). With a
    /// MarkerLength, the first MarkerLength characters are underlined in red.
    /// </summary>
    internal class WhatInput : Edit
    {
        private int markerLength;

        public int MaxLength
        {
            get { return MaximalLength; }
            set { MaximalLength = value; }
        }

        public int MinLength
        {
            get { return MinimalLength; }
            set { MinimalLength = value; }
        }

        [DefaultValue(0)]
        public int MarkerLength
        {
            get { return markerLength; }
            set { markerLength = value; Invalidate(); }
        }

        /// <summary>
        /// A packet here is a character the dialog's own keys type ('-', '/', '\'): it is added to the text.
        /// </summary>
        public override bool OnPacket(string packet)
        {
            return packet != null && Add(packet);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (markerLength > 0 && Buffer.Length > 0)
            {
                string marked = Buffer.Substring(0, System.Math.Min(markerLength, Buffer.Length));
                SizeF size = e.Graphics.MeasureString(marked, Fonts.Bold18);
                e.Graphics.DrawLine(Pens.Red, 3, Height - 6, 3 + size.Width, Height - 6);
            }
        }
    }
}
