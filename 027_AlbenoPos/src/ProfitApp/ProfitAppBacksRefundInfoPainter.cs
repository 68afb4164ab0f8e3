/*
 * Paints a refund summary panel: a red title bar, the total refund, then the split of that total
 * between the part credited back to the ProfitApp balance and the cash still owed to the customer.
 * The constructor stores both amounts, and Paints derives the cash part from them, drawing either
 * that amount or a no-cash warning. Paints overwrites the stored ProfitApp amount with its capped
 * value, so later calls see the capped figure.
 */
using System.Drawing;
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.ProfitApp
{
  using Brushes = Albeno.Pos.UI.Graphics.Brushes;
  using Pens = Albeno.Pos.UI.Graphics.Pens;
  using Formats = Albeno.Pos.UI.Graphics.Formats;

  internal class ProfitAppBacksRefundInfoPainter : IFormInfoPainter
  {
    private decimal backsProfitApp;
    private readonly decimal backsTotal;

    internal ProfitAppBacksRefundInfoPainter(decimal backsProfitApp, decimal backsTotal)
    {
      this.backsProfitApp = backsProfitApp;
      this.backsTotal = backsTotal;
    }

    public void Paints(Graphics dr, int Width, int Height)
    {
      dr.Clear(Colors.GrayLight);
      
      dr.FillRectangle(Brushes.Red, 0, 0, Width, 22);
      dr.DrawString("PROFIT APP - POVRAT NOVCA", Fonts.Bold8, Brushes.White, new RectangleF(1, 1, Width - 2, 20), Formats.Center);

      dr.DrawString("UKUPAN IZNOS POVRAĆAJA: " + this.backsTotal.ToString("N2", Digits.LocalFull), Fonts.Bold10, Brushes.Black, new RectangleF(1, 23, Width - 2, 58), Formats.CenterEllipsisWrap);


      dr.FillRectangle(Brushes.White, 0, Height - 238, Width, 238);

      if(this.backsProfitApp > 0)
      {
        // Caps the ProfitApp credit at the total: a credit of 150 against a total of 100 becomes
        // 100.
        this.backsProfitApp = this.backsProfitApp > this.backsTotal ? this.backsTotal : this.backsProfitApp;

        dr.DrawString("IZNOS VRAĆEN NA PROFITAPP STANJE", Fonts.Bold10, Brushes.GrayDarker, new RectangleF(1, 23, Width - 2, 248), Formats.CenterEllipsisWrap);

        dr.DrawString(this.backsProfitApp.ToString("N2", Digits.LocalFull), Fonts.Bold10, Brushes.GrayDarker, new RectangleF(1, 23, Width - 2, 288), Formats.CenterEllipsisWrap);
      }
      // For a total of 100 and a credit of 30 this is 70 in cash; a refund fully covered by the
      // credit gives 0 and takes the warning branch below.
      var cashBackAmount = this.backsTotal - this.backsProfitApp;

      if(cashBackAmount > 0)
      {
        dr.DrawString("IZNOS NOVCA KOJI VRAĆATE", Fonts.Bold18, Brushes.Red, new RectangleF(1, 23, Width - 2, 410), Formats.CenterEllipsisWrap);

        dr.DrawString(cashBackAmount.ToString("N2", Digits.LocalFull), Fonts.Bold18, Brushes.Red, new RectangleF(1, 23, Width - 2, 465), Formats.CenterEllipsisWrap);
      }
      else
      {
        dr.DrawString("NE VRAĆATE NOVAC KUPCU !!!", Fonts.Bold18, Brushes.Red, new RectangleF(1, 23, Width - 2, 410), Formats.CenterEllipsisWrap);
      }


      dr.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
    }
  }

  
}
