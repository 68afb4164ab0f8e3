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
    /// A whole number typed on the keypad (a document number); Current is the number, 0 while nothing is typed.
    /// </summary>
    internal class Number : Edit
    {
        protected override bool Letters
        {
            get { return false; }
        }

        [Browsable(false)]
        public long Current
        {
            get
            {
                long number;
                return long.TryParse(Buffer, out number) ? number : 0;
            }
        }
    }
}
