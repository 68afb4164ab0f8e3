/*
 * Paints the control's Text in bold, wrapped inside a white field with a one-pixel light-gray
 * border, redrawn completely on each paint. The component container created at construction is
 * disposed with the control.
 */
namespace Albeno.Pos.UI.Controls
{
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  public class MessagePanel : Control
  {
    private IContainer components = null;

    public MessagePanel()
    {
      this.InitializeComponent();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      e.Graphics.Clear(UI.Graphics.Colors.GrayLight);
      // Clearing to gray and then filling inset by one pixel on each side leaves the gray only as
      // the border.
      e.Graphics.FillRectangle(UI.Graphics.Brushes.White, 1, 1, (this.Width - 2), (this.Height - 2));
      e.Graphics.DrawString(this.Text, UI.Graphics.Fonts.Bold8, UI.Graphics.Brushes.Black, new RectangleF(3, 3, (this.Width - 6), (this.Height - 6)), UI.Graphics.Formats.TopLeftEllipsisWrap);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
    }
  }
}
