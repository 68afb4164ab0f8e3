/*
 * Draws the Start Life refund notice as a red title bar with a fixed header and a white band over
 * the bottom 238 pixels. It then draws the message in bold red, centred and wrapped, and a dark
 * gray one-pixel outline.
 */
using System.Drawing;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.ProfitApp
{
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    internal class StartLifeBacksRefundInfoPainter: IFormInfoPainter
    {
        private const string header = "START LIFE - POVRAT NOVCA";
        private readonly string message;

        internal StartLifeBacksRefundInfoPainter(string message)
        {
            this.message = message;
        }

        public void Paints(Graphics dr, int Width, int Height)
        {
            // Popunjava pozadinu
            dr.Clear(Colors.GrayLight);
            // Popunjava deo ekrana 
            dr.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0, 0, Width, 22);
            // Ispis eventualnog naslova
            dr.DrawString(header, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Formats.Center);

            // On the 480x320 form this band covers y 82 to 320, under most of the message area.
            dr.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, 0, Height - 238, Width, 238);

            // The text box starts below the 22-pixel title bar and is 410 high, taller than the
            // form itself.
            dr.DrawString(message, Fonts.Bold12, Albeno.Pos.UI.Graphics.Brushes.Red, new RectangleF(1, 23, Width - 2, 410), Albeno.Pos.UI.Graphics.Formats.CenterEllipsisWrap);
            // Width - 1 and Height - 1 keep the right and bottom edges of the outline inside the
            // drawable area.
            dr.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
