/*
 * Paints the card info panel onto a Graphics surface, placing each part at fixed pixel offsets.
 * The parts are a period box at top left, a regular balance box at top right, a full-width banner
 * for account type 5, a partner-club box, a customer message area, a club membership strip and a
 * footer band. All balances come from a PaymentAccountCardInfoManager built over the same
 * response: GetBalanceByDate is called twice with different conditions and
 * GetAccountSummaryBalanceSingle once. Header texts depend on the host currency and are fixed in
 * the constructor. Everything between the period box title and the footer is painted only when the
 * response has an AccountPeriod.
 */
using System;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

using Graphics = System.Drawing.Graphics;
using RectangleF = System.Drawing.RectangleF;
using GrpFonts = Albeno.Pos.UI.Graphics.Fonts;
using GrpBrsh = Albeno.Pos.UI.Graphics.Brushes;
using GrpPens = Albeno.Pos.UI.Graphics.Pens;
using GrpFormats = Albeno.Pos.UI.Graphics.Formats;


namespace Albeno.Pos.ProfitApp
{
    internal class SuperCardInfoPainterAnnual : IFormInfoPainter
    {
        /// <summary>
        /// Gap in pixels between the boxes and around the panel edge.
        /// </summary>
        private readonly int border;
        /// <summary>
        /// Inner margin in pixels between a box edge and its text.
        /// </summary>
        private readonly int padding;
        private readonly ILoyaltyCardInfoResponse cardResponce;
        private readonly string cardNumber;
        private readonly ISuperCardInfoPaintHelper paintHelper;
        private readonly IPaymentAccountCardInfoManager manager;

        /// <summary>
        /// Set once by SetHeaders; they depend only on the currency short name read in the
        /// constructor.
        /// </summary>
        private string regularCashBackHeader;
        private string superCashBackHeader;
        private string clubPartnerHeader;

        /// <summary>
        /// Builds its own paint helper and manager from the host and the response. The currency
        /// comes from host.User.Point.Sector.Unit, so every link in that chain must be non-null.
        /// </summary>
        internal SuperCardInfoPainterAnnual (int border, int padding, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber)
        {
            this.border = border;
            this.padding = padding;
            this.cardResponce = cardResponce;
            this.cardNumber = cardNumber;
            this.paintHelper = new SuperCardInfoPaintHelper (host);
            this.manager = new PaymentAccountCardInfoManager (cardResponce);
            SetHeaders (host.User.Point.Sector.Unit.CurrencyDisplayShortName.ToUpper ());
        }

        /// <summary>
        /// The width is split into two equal columns with border before, between and after them:
        /// middleWidth = (Width - 3 * border) / 2. For example, Width 400 and border 4 give 194,
        /// with the left box starting at x 4 and the right box at x 202. Vertical positions are
        /// fixed; only the message area's height depends on Height.
        /// </summary>
        public void Paints (Graphics dr, int Width, int Height)
        {
            const int PART_BOTTOM_HEIGHT = 58;
            // Gornji deo (okvir kartice, broj, datum od i do) 
            int middleWidth = (Width - border * 3) / 2;
            // Okvir kartice
            dr.FillRectangle (GrpBrsh.White, border, 23, middleWidth, 80);

            dr.DrawString ("Obračunski period", GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (border + padding, 25, middleWidth - padding * 2, 20), GrpFormats.Center);
            if (cardResponce.AccountPeriod != null)
            {
                // Each value starts after the measured width of this label plus its trailing
                // spaces, so the card number and both dates line up in one column.
                float widthText = paintHelper.GetWidthMeasurestring ("datum početka:   ", GrpFonts.Regular8);

                // Broj kartice
                dr.DrawString (string.Format ("KARTICA: "), GrpFonts.Bold8, GrpBrsh.Black, new RectangleF (border + padding, 42, middleWidth - padding * 2, 25), GrpFormats.LeftEllipsisWrap);
                dr.DrawString (string.Format ("{0}", cardNumber), GrpFonts.Bold8, GrpBrsh.Black, new RectangleF (border + widthText + padding, 42, middleWidth - padding * 2, 25), GrpFormats.LeftEllipsisWrap);
                // Datum od 
                dr.DrawString (string.Format ("datum početka: "), GrpFonts.Regular8, GrpBrsh.Black, new RectangleF (border + padding, 59, middleWidth - padding * 2, 25), GrpFormats.LeftEllipsisWrap);
                dr.DrawString (string.Format ("{0}", cardResponce.AccountPeriod.validFrom.ToShortDateString ()), GrpFonts.Bold8, GrpBrsh.Black, new RectangleF (border + widthText + padding, 59, middleWidth - padding * 2, 25), GrpFormats.LeftEllipsisWrap);
                // Datum do
                dr.DrawString (string.Format ("datum završetka: "), GrpFonts.Regular8, GrpBrsh.Black, new RectangleF (border + padding, 76, middleWidth - padding * 2, 25), GrpFormats.LeftEllipsisWrap);
                dr.DrawString (string.Format ("{0}", cardResponce.AccountPeriod.validTo.ToShortDateString ()), GrpFonts.Bold8, GrpBrsh.Black, new RectangleF (border + widthText + padding, 76, middleWidth - padding * 2, 25), GrpFormats.LeftEllipsisWrap);

                // Srednji deo (dva pravougaonika) regularCashBackHeader, superCashBackHeader
                // Stanje bodova
                PaymentAccountCardInfoAnnual annual = this.manager.GetBalanceByDate (new PaymentAccountCardInfoConditionMulty (PaymentAccountConditionParameter.RegularAccount));
                dr.FillRectangle (GrpBrsh.White, middleWidth + 2 * border, 23, middleWidth, 80);
                
                dr.DrawString (regularCashBackHeader, GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (middleWidth + 2 * border + padding, 25, middleWidth - padding * 2, 20), GrpFormats.Center);

                // When there is a single date bucket, it is in Right and is centred in green. With
                // two buckets, the earlier one (Left) is drawn a quarter-width left of centre in
                // green and the later one (Right) a quarter-width right of centre in light gray.
                // When no item matches, only the header is drawn.
                if (annual.Left == null) // centrirani
                {
                    if (annual.Right != null)
                    {
                        dr.DrawString (annual.Right.Amount.ToString ("N2", Digits.LocalFull), GrpFonts.Bold18, GrpBrsh.GreenReal, new RectangleF (middleWidth + 2 * border + padding, 55, middleWidth - padding * 2, 20), GrpFormats.Center);
                        dr.DrawString (string.Format ("Iskoristiti do: {0}", annual.Right.ValidTo.ToShortDateString ()), GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (middleWidth + 2 * border + padding, 80, middleWidth - padding * 2, 20), GrpFormats.Center);

                    }
                }
                else
                {
                    dr.DrawString (annual.Left.Amount.ToString ("N2", Digits.LocalFull), GrpFonts.Bold18, GrpBrsh.GreenReal, new RectangleF (middleWidth - middleWidth / 4 + 2 * border + padding, 55, middleWidth - padding * 2, 20), GrpFormats.Center);
                    dr.DrawString (string.Format ("Iskoristiti do: {0}", annual.Left.ValidTo.ToShortDateString ()), GrpFonts.Regular8, GrpBrsh.Black, new RectangleF (middleWidth - middleWidth / 4 + 2 * border + padding, 80, middleWidth - padding * 2, 20), GrpFormats.Center);
                    if (annual.Right != null)
                    {
                        dr.DrawString (annual.Right.Amount.ToString ("N2", Digits.LocalFull), GrpFonts.Bold18, GrpBrsh.GrayLite, new RectangleF (middleWidth + middleWidth / 4 + 2 * border + padding, 55, middleWidth - padding * 2, 20), GrpFormats.Center);
                        dr.DrawString (string.Format ("Iskoristiti do: {0}", annual.Right.ValidTo.ToShortDateString ()), GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (middleWidth + middleWidth / 4 + 2 * border + padding, 80, middleWidth - padding * 2, 20), GrpFormats.Center);
                    }
                }

                // Banner za SuperCashback
                PaymentAccountCardInfoAnnual annualBanner = this.manager.GetBalanceByDate (new PaymentAccountCardInfoCondition (5));
                // The banner spans the full width. The earlier type-5 bucket (Left) is drawn in
                // the left column and the later one (Right) in the right column.
                dr.FillRectangle (GrpBrsh.Orange, border, 107, Width - 2 * border, 80);

                dr.DrawString (this.superCashBackHeader, GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (2 * border + padding, 109, Width - padding * 2, 20), GrpFormats.Center);
                if (annualBanner.Right != null)
                {
                    dr.DrawString (annualBanner.Right.Amount.ToString ("N2", Digits.LocalFull), GrpFonts.Bold18, GrpBrsh.Black, new RectangleF (middleWidth + 2 * border + padding, 139, middleWidth - padding * 2, 20), GrpFormats.Center);
                    dr.DrawString (string.Format ("Iskoristiti do: {0}", annualBanner.Right.ValidTo.ToShortDateString ()), GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (middleWidth + 2 * border + padding, 164, middleWidth - padding * 2, 20), GrpFormats.Center);
                }
                if (annualBanner.Left != null)
                {
                    dr.DrawString (annualBanner.Left.Amount.ToString ("N2", Digits.LocalFull), GrpFonts.Bold18, GrpBrsh.Black, new RectangleF (border + padding, 139, middleWidth - padding * 2, 20), GrpFormats.Center);
                    dr.DrawString (string.Format ("Iskoristiti do: {0}", annualBanner.Left.ValidTo.ToShortDateString ()), GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (border + padding, 164, middleWidth - padding * 2, 20), GrpFormats.Center);
                }

                dr.FillRectangle (GrpBrsh.Yellow, middleWidth + 2 * border, 191, middleWidth, 80);
                // A zero discount leaves out the percentage suffix, and a zero or negative amount
                // leaves only the header in the box. For example, a discount of 10 appends "[10%
                // popusta]" to the header.
                PaymentAccountSuperCard superCard = this.manager.GetAccountSummaryBalanceSingle ();
                dr.DrawString (clubPartnerHeader + (superCard != null && superCard.DiscountPercentage > 0 ? string.Format ("     [{0}% popusta]", superCard.DiscountPercentage) : string.Empty), GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (middleWidth + 2 * border + padding, 193, middleWidth - padding * 2, 20), GrpFormats.Center);
                if (superCard != null && superCard.Amount > 0)
                {
                    dr.DrawString (superCard.Amount.ToString ("N2", Digits.LocalFull), GrpFonts.Bold18, GrpBrsh.Black, new RectangleF (middleWidth + 2 * border + padding, 221, middleWidth - padding * 2, 20), GrpFormats.Center);
                    dr.DrawString (string.Format ("Iskoristiti do: {0}", superCard.ValidTo.ToShortDateString ()), GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (middleWidth + 2 * border + padding, 248, middleWidth - padding * 2, 20), GrpFormats.Center);
                }

                // Donji deo - porke za kupca, kartica član kluba
                dr.FillRectangle (GrpBrsh.White, border, 275, Width - 2 * border, Height - PART_BOTTOM_HEIGHT - 275 - 4 - 20);
                // The message box above this text is Height minus the 58-pixel footer, its top of
                // 275 and 24 pixels of spacing. For example, Height 500 gives a box 143 pixels
                // tall.
                dr.DrawString ("Poruka za kupca", GrpFonts.Regular8, GrpBrsh.GrayDarker, new RectangleF (2 * border + padding, 277, Width - padding * 2, 20), GrpFormats.Center);
                dr.DrawString (cardResponce.Message ?? "", GrpFonts.Bold10, GrpBrsh.GrayDarker, new RectangleF (2 * border + padding, 294, Width - padding * 2, 60), GrpFormats.TopLeftEllipsisWrap);
                dr.FillRectangle (GrpBrsh.Khaki, border, 365, Width - 2 * border, 20);
                // widthText is reused for the club label so that the club names start just after
                // it.
                widthText = paintHelper.GetWidthMeasurestring ("KARTICA ČLAN KLUBA:   ", GrpFonts.Regular8);
                dr.DrawString ("KARTICA ČLAN KLUBA: ", GrpFonts.Regular8, GrpBrsh.Black, new RectangleF (2 * border + padding, 365, Width - padding * 2, 20), GrpFormats.LeftEllipsisWrap);
                if (cardResponce.Clubs != null && cardResponce.Clubs.Length > 0)
                {
                    string clubs = string.Empty;
                    // Each club code is mapped by paintHelper.GetCardClub and joined with '/', and
                    // the trailing slash is trimmed afterwards. For example, two clubs print as
                    // "X/Y".
                    foreach (string item in cardResponce.Clubs)
                    {
                        clubs += paintHelper.GetCardClub (item) + "/";
                    }
                    dr.DrawString (clubs.TrimEnd ('/'), GrpFonts.Bold8, GrpBrsh.Black, new RectangleF (2 * border + widthText + padding, 365, Width - padding * 2, 20), GrpFormats.LeftEllipsisWrap);
                }
            }

            // Flag od zaposlenog
            dr.FillRectangle (GrpBrsh.GrayLight, 0, (Height - PART_BOTTOM_HEIGHT), Width, PART_BOTTOM_HEIGHT);
            // The footer band and the outer frame are drawn even without an AccountPeriod. The
            // frame is Width - 1 by Height - 1 so that its right and bottom edges fall inside the
            // surface.
            dr.DrawRectangle (GrpPens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// The partner header always includes the currency. For EUR, the two balance headers are
        /// fixed texts without a currency; any other currency is shown in both. The comparison is
        /// exact, which works because the constructor passes the name in upper case.
        /// </summary>
        private void SetHeaders (string currency)
        {
            this.clubPartnerHeader = string.Format ("Klub partnera ({0})", currency);
            if (currency == "EUR")
            {
                this.regularCashBackHeader = "Bonus cashback";
                this.superCashBackHeader = "Super cashback";
                return;
            }
            this.regularCashBackHeader = string.Format ("Stanje redovnih bodova ({0})", currency);
            this.superCashBackHeader = string.Format ("Stanje super bodova ({0})", currency);
        }
    }
}
