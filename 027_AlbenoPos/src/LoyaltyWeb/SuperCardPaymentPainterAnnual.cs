/*
 * Paints the loyalty-card balance summary for a card payment onto a supplied Graphics surface. The
 * constructor rounds the allowed redemption total, builds a PaymentAccountCardInfoManager over the
 * card-info response and picks the section headers from the unit's currency. Paints queries that
 * manager for the regular, super and single balances on every call, then draws fixed-pixel panels
 * anchored at tAmountLocationX and bEndLocationY. Each offset is a constant added to a panel's top
 * edge, so moving one block means changing its fill and text rectangles together.
 */
using System;
using System.Drawing;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.Formats;

namespace Albeno.Pos.LoyaltyWeb
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    class SuperCardPaymentPainterAnnual : IFormInfoPainter
    {
        private readonly int amountMaximalLength;

        private readonly bool registeredLoyalty;
        private ILoyaltyCardInfoResponse loyaltyInfoResponce;
        private readonly decimal totalRedemptionAllowed;
        private bool canRedemptionPayment;
        private DraftLoyaltyPayment draftLoyaltyPayment;
        private decimal redeemBonusAmount;
        private string bonusRedemptionText;

        private readonly Host host;
        private readonly int tAmountLocationX;
        private readonly int bEndLocationY;
        private readonly IPaymentAccountCardInfoManager manager;
        private string regularCashBackHeader;
        private string superCashBackHeader;

        internal SuperCardPaymentPainterAnnual(Host host, ILoyaltyCardInfoResponse loyaltyInfoResponce, decimal totalRedemptionAllowed, decimal redeemBonusAmount, string bonusRedemptionText, int tAmountLocationX, int bEndLocationY)
        {
            this.loyaltyInfoResponce = loyaltyInfoResponce;
            // Rounded away from zero to two places, so the large figure in the right-hand panel is
            // this value; 10.005 becomes 10.01, not the banker's 10.00.
            this.totalRedemptionAllowed = decimal.Round(totalRedemptionAllowed, 2, MidpointRounding.AwayFromZero);
            this.redeemBonusAmount = redeemBonusAmount;
            this.bonusRedemptionText = bonusRedemptionText;

            this.host = host;
            this.tAmountLocationX = tAmountLocationX;
            this.bEndLocationY = bEndLocationY;

            this.manager = new PaymentAccountCardInfoManager(loyaltyInfoResponce);
            // The currency short name is upper-cased before SetHeaders compares it, so 'eur' still
            // selects the EUR headers.
            this.SetHeaders(host.User.Point.Sector.Unit.CurrencyDisplayShortName.ToUpper());
        }

        private void SetHeaders(string currency)
        {
            // Exact comparison against the upper-cased code; any other code gets the localized
            // headers with that code in parentheses.
            if (currency == "EUR")
            {
                regularCashBackHeader = "Bonus cashback";
                superCashBackHeader = "Super cashback";
            }
            else
            {
                regularCashBackHeader = String.Format("Stanje redovnih bodova ({0})", currency);
                superCashBackHeader = String.Format("Stanje super bodova ({0})", currency);
            }
        }

        #region IFormInfoPainter Members

        /// <summary>
        /// The main panel is Width wide and 133 tall, starting 50 px below bEndLocationY. Its left
        /// half holds the regular and super account blocks, and its right half holds the amount
        /// that can be redeemed now. The part variable is the vertical offset from the panel top
        /// and is reassigned before each row.
        /// </summary>
        public void Paints(Graphics dr, int Width, int Height)
        {
            var part = 0;
            //rectangle galvenog panela kojemu je unutar ostalih
            var rec = new Rectangle(tAmountLocationX, bEndLocationY + 50, Width, 133);
            dr.DrawRectangle(Pens.DimGray, rec);

            dr.FillRectangle(Brushes.Red, rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 20);

            var recField = new Rectangle(rec.X + 1 + part, rec.Y + 1 + part, Width / 2 - 2, 20);
            dr.DrawString(regularCashBackHeader, Fonts.Bold8, Brushes.White, (RectangleF)recField, Formats.Center);
           
            // Left and Right are the two regular-account balances returned here; either may be
            // null, and the branches below choose the layout from which ones are present.
            var accountSummary = manager.GetBalanceByDate(new PaymentAccountCardInfoConditionMulty(PaymentAccountConditionParameter.RegularAccount));
            // With only Right present it takes the whole left half: grey body at offset 21, amount
            // at offset 14, use-by date at offset 33. With neither present, nothing is drawn under
            // the header.
            if (accountSummary.Left == null)
            {
                if (accountSummary.Right != null)
                {
                    part = 21;
                    dr.FillRectangle(Brushes.GrayLight, rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 43);

                    part = 14;
                    recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 43);
                    dr.DrawString(accountSummary.Right.Amount.ToString("N2", Digits.LocalFull), Fonts.Bold14, Brushes.Black, (RectangleF)recField, Formats.Center);

                    part = 33;
                    recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 43);
                    dr.DrawString(String.Format("Iskoristiti do: {0}", accountSummary.Right.ValidTo.ToShortDateString()), Fonts.Regular8, Brushes.Black, (RectangleF)recField, Formats.Center);
                }
            }
            else
            {
                // With Left present, the left half splits into two quarter-width columns: Left in
                // the first and Right, if any, in the second. For Width 400 each column is 98 px
                // wide and the second starts at rec.X + 101.
                part = 21;
                dr.FillRectangle(Brushes.GrayLight, rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 43);

                part = 14;
                recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 4 - 2, 43);
                dr.DrawString(accountSummary.Left.Amount.ToString("N2", Digits.LocalFull), Fonts.Bold14, Brushes.Black, (RectangleF)recField, Formats.Center);

                if (accountSummary.Right != null)
                {
                    recField = new Rectangle(rec.X + 1 + Width / 4, rec.Y + 1 + part, Width / 4 - 2, 43);
                    dr.DrawString(accountSummary.Right.Amount.ToString("N2", Digits.LocalFull), Fonts.Bold14, Brushes.Black, (RectangleF)recField, Formats.Center);
                }

                part = 33;
                recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 4 - 2, 43);
                dr.DrawString(string.Format("{0}", accountSummary.Left.ValidTo.ToShortDateString()), Fonts.Regular7, Brushes.Black, (RectangleF)recField, Formats.Center);

                if (accountSummary.Right != null)
                {
                    recField = new Rectangle(rec.X + 1 + Width / 4, rec.Y + 1 + part, Width / 4 - 2, 43);
                    dr.DrawString(string.Format("{0}", accountSummary.Right.ValidTo.ToShortDateString()), Fonts.Regular7, Brushes.Black, (RectangleF)recField, Formats.Center);
                }
            }

            /*NASLOV U ODJELJKU 2*/
            part = 65;
                                                                                         //PAINT CRVENA REKTANGLA ZA NASLOV
            dr.FillRectangle(Brushes.Red, rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 20);

            recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 20);
            dr.DrawString(superCashBackHeader, Fonts.Bold8, Brushes.White, (RectangleF)recField, Formats.Center);

            /*REKTANGLA DRUGOG DELA ODJELJKA */
            part = 87;
                                                                                            //PAINT BIJELA REKTANGLA ZA IZNOS       
            dr.FillRectangle(Brushes.White, rec.X + 1, rec.Y + 1 + part, Width - 2, 44);

            // The super balances use the condition built from 5. Left goes in the left half and
            // Right in the right half, and each is drawn only when non-null.
            var accountSummarySuper = manager.GetBalanceByDate(new PaymentAccountCardInfoCondition(5));

            // The amounts at offset 80 and the dates at offset 110 fall inside the full-width
            // white band painted at offset 87, which spans both halves.
            part = 80;

            if (accountSummarySuper.Left != null)
            {
                recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 44);
                dr.DrawString(accountSummarySuper.Left.Amount.ToString("N2", Digits.LocalFull), Fonts.Bold14, Brushes.Black, (RectangleF)recField, Formats.Center);
            }

            if (accountSummarySuper.Right != null)
            {
                recField = new Rectangle(rec.X + 1 + Width / 2, rec.Y + 1 + part, Width / 2 - 2, 44);
                dr.DrawString(accountSummarySuper.Right.Amount.ToString("N2", Digits.LocalFull), Fonts.Bold14, Brushes.Black, (RectangleF)recField, Formats.Center);
            }
                                                        //PONOVO NAJNIZE U ODJELJKU
            part = 87 + 23;
            if (accountSummarySuper.Left != null)
            {
                recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 2 - 2, 20);
                dr.DrawString(String.Format("Iskoristiti do: {0}", accountSummarySuper.Left.ValidTo.ToShortDateString()), Fonts.Regular8, Brushes.Black, (RectangleF)recField, Formats.Center);
            }

            if (accountSummarySuper.Right != null)
            {
                recField = new Rectangle(rec.X + 1 + Width / 2, rec.Y + 1 + part, Width / 2 - 2, 20);
                dr.DrawString(String.Format("Iskoristiti do: {0}", accountSummarySuper.Right.ValidTo.ToShortDateString()), Fonts.Regular8, Brushes.Black, (RectangleF)recField, Formats.Center);
            }

            /*REKTANGLA 3 CETVRTI PANELA PORED DESNO OD GORNJEG DELA */
                                                                  //PAINT CRVENA REKTANGLA ZA NASLOV
            part = 0;
            // Right half of the main panel: a red header at offset 0 and an orange body from
            // offset 21 to 84. The body holds the rounded totalRedemptionAllowed in the largest
            // font, with the account expiry date beneath it, or an empty string when
            // AccountSummary.balance is null.
            dr.FillRectangle(Brushes.Red, rec.X + Width / 2, rec.Y + 1 + part, Width / 2 - 1, 20);   

            recField = new Rectangle(rec.X + Width / 2, rec.Y + 1 + part, Width / 2 - 1, 20);
            dr.DrawString("trenutno možete iskoristiti (" + host.User.Point.Sector.Unit.CurrencyDisplayShortName.ToUpper() + ")", Fonts.Bold8, Brushes.White, (RectangleF)recField, Formats.Center);


            part = 21;
            dr.FillRectangle(Brushes.Orange, rec.X + Width / 2 + 1, rec.Y + 1 + part, Width / 2 - 1, 63);

            part = 24;
            recField = new Rectangle(rec.X + Width / 2 + 1, rec.Y + 2 + part, Width / 2 - 2, 43);

            dr.DrawString(totalRedemptionAllowed.ToString("N2", Digits.LocalFull), Fonts.Bold24, Brushes.Black, (RectangleF)recField, Formats.Center);

            part = 53;
            recField = new Rectangle(rec.X + Width / 2 + 1, rec.Y + 2 + part, Width / 2 - 2, 43);

            dr.DrawString(loyaltyInfoResponce.AccountSummary.balance != null ? string.Format("datum isteka računa :{0}", loyaltyInfoResponce.AccountSummary.balance.validTo.ToShortDateString()) : "", Fonts.Regular8, Brushes.GrayDarker, (RectangleF)recField, Formats.Center);

            // REKTANGLA IZMEDJU 4 CETVRTINE GLAVNOG PANELA
            part = 0;
            // The second panel starts at bEndLocationY + 185, 2 px below the main panel's bottom
            // edge at +183. Its left third is yellow and its right two thirds are khaki.
            rec = new Rectangle(tAmountLocationX, bEndLocationY + 185, Width, 60);
            dr.DrawRectangle(Pens.DimGray, rec);

            // OVA REKTANGLA U IZMEDJU VODI ZA PANEL CLUB PARTNERA
            dr.FillRectangle(Brushes.Yellow, rec.X + 1, rec.Y + 1 + part, Width / 3 - 1, 59);

            var accountSummarySuperSingle = manager.GetAccountSummaryBalanceSingle();

            // The partner-club label and amount appear only for a non-null single balance whose
            // Amount is above 0; otherwise the yellow third stays blank.
            if (accountSummarySuperSingle != null && accountSummarySuperSingle.Amount > 0)
            {
                part = 0;
                recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 3, 20);
                
                dr.DrawString("Klub partnera (" + host.User.Point.Sector.Unit.CurrencyDisplayShortName.ToUpper() + ")", Fonts.Regular8, Brushes.GrayDarker, (RectangleF)recField, Formats.Center);

                part = 17;
                recField = new Rectangle(rec.X + 1, rec.Y + 1 + part, Width / 3 - 2, 44);

                dr.DrawString(accountSummarySuperSingle.Amount.ToString("N2", Digits.LocalFull), Fonts.Bold14, Brushes.GrayDarker, (RectangleF)recField, Formats.Center);
            }

            // OVA REKTANGLA U IZMEDJU VODI ZA PANEL ISKORISCENO BODOVA ZAPORCENE RATE
            part = 0;
            rec = new Rectangle(tAmountLocationX, bEndLocationY + 185, Width, 60);
            dr.DrawRectangle(Pens.DimGray, rec);
            dr.FillRectangle(Brushes.KhakiLight, rec.X + Width / 3 + 1, rec.Y + 1 + part, 2*Width / 3 - 1, 59);

            /*ISPIS ISKORISCENO BODOVA ZAPORCENE RATE*/

            recField = new Rectangle(tAmountLocationX + Width / 3, bEndLocationY + 185, 2 * Width / 3, 20);
            dr.DrawString(bonusRedemptionText.Split('\n')[0], Fonts.Regular8, Brushes.GrayDarker, (RectangleF)recField, Formats.Center);

            part = 22;
            recField = new Rectangle(rec.X + 1 + Width / 3, rec.Y + 1 + part, 2*Width / 3 - 2, 30);
            dr.DrawString(bonusRedemptionText.Split('\n')[1], Fonts.Bold14, Brushes.Black, (RectangleF)recField, Formats.Center);
        }

        #endregion
    }
}
