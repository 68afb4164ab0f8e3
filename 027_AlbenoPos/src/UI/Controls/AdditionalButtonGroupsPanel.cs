/*
 * Paints the panel's normal content, then draws green horizontal lines across its full width: one
 * along the top edge and two adjacent ones forming a bottom border.
 */
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;
using Pens = Albeno.Pos.UI.Graphics.Pens;

namespace Albeno.Pos.UI.Controls
{
    public class AdditionalButtonGroupsPanel : Panel
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            //paralelne linije koje razdvajaju zone u meniu
            Pen pen = Pens.GrayDark; ;
            pen.Color = Colors.Green;

            e.Graphics.DrawLine(pen, 0, 0, Width, 0);
            // Height - 2 and Height - 1 are the last two pixel rows, so a 50-pixel panel gets
            // lines at y 48 and 49.
            e.Graphics.DrawLine(pen, 0, Height - 2, Width, Height - 2);
            e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
        }
    }
}
