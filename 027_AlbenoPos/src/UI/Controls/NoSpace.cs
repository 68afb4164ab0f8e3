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
    /// An entry without spaces (a card number typed by hand), up to MaxLenOfBuffer characters.
    /// </summary>
    internal class NoSpace : Edit
    {
        public int MaxLenOfBuffer
        {
            get { return MaximalLength; }
            set { MaximalLength = value; }
        }

        public override bool OnSpace()
        {
            return false;
        }
    }
}
