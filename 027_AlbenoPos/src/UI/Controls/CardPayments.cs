/*
 * Lists card payment names and amounts on a white background, one line every 20 pixels, and
 * repaints whenever the attached parameters raise Changed.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls {
  internal class CardPayments: Control {
    CardPaymentParameters parameters;

    /// <summary>
    /// Must be called before the first paint, because OnPaint reads parameters without checking for
    /// null.
    /// </summary>
    public void SetParameters(CardPaymentParameters parameters) {
      this.parameters = parameters;
      parameters.Changed += ParametersOnChanged;
    }

    private void ParametersOnChanged(object sender, System.EventArgs eventArgs) {
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e) {
      e.Graphics.FillRectangle(Brushes.White, 0, 0, Width, Height);
      int top = 10;
      foreach (CardPaymentParameter parameter in parameters.GetDisplayParameters()) {
        // Zero amounts are drawn in regular gray type, and non-zero amounts in bold black.
        e.Graphics.DrawString(parameter.Name, parameter.Amount == 0 ? Fonts.Regular8 : Fonts.Bold8, parameter.Amount == 0 ? Brushes.GrayDark : Brushes.Black, 20, top);
        e.Graphics.DrawString(parameter.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), parameter.Amount == 0 ? Fonts.Regular8 : Fonts.Bold8, parameter.Amount == 0 ? Brushes.GrayDark : Brushes.Black, 160, top);
        top += 20;
      }
    }
  }
}
