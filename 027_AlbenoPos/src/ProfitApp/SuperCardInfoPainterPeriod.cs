/*
 * Paints a loyalty card panel in two columns. The left column shows the accounting period, the
 * card analytics and the card number; the right column shows point totals, current points and the
 * account balance. Below them come a customer message, an optional benefit-points box and a club
 * membership strip. The constructor stores layout sizes, the card response, the host, the
 * configuration and the card number, and builds a paint helper on the host. Paints uses that
 * helper to measure label widths, so values line up after their labels, and to format club names.
 * When AccountPeriod is null, only the period box with its title, the footer band and the outer
 * frame are drawn.
 */
using System;
using System.Drawing;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.ProfitApp
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// Vertical positions are fixed pixel offsets starting at 23, with 17 pixels per text row and
    /// 84 pixels per box. Only the column width and the heights of the message and benefit boxes
    /// follow the size passed to Paints.
    /// </summary>
    internal class SuperCardInfoPainterPeriod : IFormInfoPainter
    {
        /// <summary>
        /// Gap left of, between and right of the two columns; three of these are taken out of the
        /// width before it is split.
        /// </summary>
        private readonly int border;
        /// <summary>
        /// Inner inset of text from the edges of its box; it is subtracted twice from every text
        /// rectangle width.
        /// </summary>
        private readonly int padding;
        /// <summary>
        /// Source of every figure painted; its AccountPeriod, AccountSummary, Clubs and Message
        /// parts each decide which blocks appear.
        /// </summary>
        private readonly ILoyaltyCardInfoResponse cardResponce;
        private readonly Host host;
        /// <summary>
        /// Read only for its currency code, which picks the wording of one analytics label.
        /// </summary>
        private readonly ILoyaltyCardConfiguration config;
        /// <summary>
        /// Drawn as given in the card row, with no formatting.
        /// </summary>
        private readonly string cardNumber;

        private readonly ISuperCardInfoPaintHelper paintHelper;

        /// <summary>
        /// Nothing is null-checked here; host is dereferenced later through host.User.Point when
        /// Paints runs.
        /// </summary>
        internal SuperCardInfoPainterPeriod(int border, int padding, ILoyaltyCardInfoResponse cardResponce, Host host, ILoyaltyCardConfiguration config, string cardNumber)
        {
            this.border = border;
            this.padding = padding;
            this.cardResponce = cardResponce;
            this.host = host;
            this.config = config;
            this.cardNumber = cardNumber;
            // Built once per painter, so every Paints call measures and formats through the same
            // helper bound to this host.
            paintHelper = new SuperCardInfoPaintHelper(host);
        }

      

        /// <summary>
        /// Draws the whole panel into dr on every call; a box is filled first and its text drawn
        /// over it, so reordering a fill after its text would hide that text.
        /// </summary>
        public void Paints(Graphics dr, Int32 Width, Int32 Height)
        {
          

            // Column width, from the full width less three borders, halved. Example: Width 600 and
            // border 10 give (600 - 30) / 2 = 285, and the right column then starts at x = 285 + 2
            // * 10 = 305.
            int ukupnaDuzina = (Width - border * 3) / 2;
            //-- obracunski period
            dr.FillRectangle(Brushes.White, border, 23 , ukupnaDuzina, 80);
            dr.DrawString("Obračunski period", Fonts.Regular8, Brushes.GrayDark, new RectangleF (border + padding, 23 + 2, ukupnaDuzina - padding * 2, 20), Formats.Center);


            // Every block below, including the card row, the message box and the club strip,
            // depends on an accounting period being present.
            if(cardResponce.AccountPeriod!=null)
            {
                
                // xPos is the x offset of the value column, measured from the widest label in this
                // block plus trailing spaces. It is measured again for each block, so values in
                // one block align with each other but not across blocks.
                float xPos=  paintHelper.GetWidthMeasurestring("datum početka:   ", Fonts.Regular8);
                // Period rows sit at y 42, 57 and 74 (23 + 19, 23 + 34, 23 + 51); the first row
                // has its own offset and the rest step by 17.
                dr.DrawString(String.Format("redni broj: "), Fonts.Regular8, Brushes.Black, new RectangleF(border + padding, 23 + 19, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                // The ordinal is shown with group separators and no decimals.
                dr.DrawString(cardResponce.AccountPeriod.ordinal.ToString("N0", Digits.LocalFull), Fonts.Bold8, Brushes.Black, new RectangleF (border + padding + xPos, 23 + 19, ukupnaDuzina  - padding * 2, 25), Formats.LeftEllipsisWrap);
                dr.DrawString(String.Format("datum početka: "), Fonts.Regular8, Brushes.Black, new RectangleF(border + padding, 23 + (17 * 2), ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                dr.DrawString(String.Format("{0}", cardResponce.AccountPeriod.validFrom.ToShortDateString()), Fonts.Bold8, Brushes.Black, new RectangleF(border + xPos + padding, 23 + (17 * 2), ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                dr.DrawString(String.Format("datum završetka: "), Fonts.Regular8, Brushes.Black, new RectangleF(border + padding, 23 + (17 * 3), ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                dr.DrawString(String.Format("{0}", cardResponce.AccountPeriod.validTo.ToShortDateString()), Fonts.Bold8, Brushes.Black, new RectangleF(border + xPos + padding, 23 + (17 * 3), ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                // The analytics box and the whole right column need the summary; without it the
                // left period box and the card row still appear.
                if(cardResponce.AccountSummary!=null)
                {
                    // The analytics box starts at y 107 (23 + 84) and is 164 high to hold a title
                    // and six rows.
                    dr.FillRectangle(Brushes.White, border, 23 + 84, ukupnaDuzina, 164);
                    dr.DrawString("Analitika kartice", Fonts.Regular8, Brushes.GrayDark, new RectangleF(border + padding, 23 + 84 + 2, ukupnaDuzina - padding * 2, 20), Formats.Center);
                    xPos = paintHelper.GetWidthMeasurestring("datum poslednje transakcije:   ", Fonts.Regular8);
                    // y is advanced by y += 17 inside each label call, so the value drawn on the
                    // next line reuses the y of its label; inserting a row means keeping that
                    // pairing.
                    int y = 23 + 84 + 19;
                    dr.DrawString(String.Format("ukupno potrošen iznos: "), Fonts.Regular8, Brushes.Red, new RectangleF(border + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    // When analytics is null, each value shows "-" while its label is still drawn.
                    dr.DrawString(String.Format("{0}", cardResponce.AccountSummary.analytics != null ? cardResponce.AccountSummary.analytics.amountSpent.ToString("N2", Digits.LocalFull) : "-"), Fonts.Bold8, Brushes.Red, new RectangleF(border + xPos + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    dr.DrawString(String.Format("ukupno iskorišćen iznos: "), Fonts.Regular8, Brushes.Red, new RectangleF(border + padding, y += 17, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(String.Format("{0}", cardResponce.AccountSummary.analytics != null ? cardResponce.AccountSummary.analytics.amountRedeemed.ToString("N2", Digits.LocalFull) : "-"), Fonts.Bold8, Brushes.Red, new RectangleF(border + xPos + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    // The label gets no suffix when config is present and its currency code,
                    // lowercased, is not "eur"; a null config or a "eur" code gives the "ij" form.
                    dr.DrawString(String.Format("ušteda zbog super c{0}ene:", config != null && config.CurrencyCode.ToLower() != "eur" ? string.Empty : "ij"), Fonts.Regular8, Brushes.Red, new RectangleF(border + padding, y += 17, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(String.Format("{0}", cardResponce.AccountSummary.analytics != null ? cardResponce.AccountSummary.analytics.loyaltyPriceSavings.ToString("N2", Digits.LocalFull) : "-"), Fonts.Bold8, Brushes.Red, new RectangleF(border + xPos + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    dr.DrawString(String.Format("ušteda zbog kupona: "), Fonts.Regular8, Brushes.Red, new RectangleF(border + padding, y += 17, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(String.Format("{0}", cardResponce.AccountSummary.analytics != null ? cardResponce.AccountSummary.analytics.offerSavings.ToString("N2", Digits.LocalFull) : "-"), Fonts.Bold8, Brushes.Red, new RectangleF(border + xPos + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    dr.DrawString(String.Format("ušteda ostalo: "), Fonts.Regular8, Brushes.Red, new RectangleF(border + padding, y += 17, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(String.Format("{0}", cardResponce.AccountSummary.analytics != null ? cardResponce.AccountSummary.analytics.otherSavings.ToString("N2", Digits.LocalFull) : "-"), Fonts.Bold8, Brushes.Red, new RectangleF(border + xPos + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    dr.DrawString(String.Format("datum poslednje transakcije: "), Fonts.Regular8, Brushes.Red, new RectangleF(border + padding, y += 17, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(String.Format("{0}", cardResponce.AccountSummary.analytics != null ? cardResponce.AccountSummary.analytics.lastTransactionDate.ToShortDateString() : "-"), Fonts.Bold8, Brushes.Red, new RectangleF(border + xPos + padding, y, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    //--
                    //SECOND COLUMN STARTS
                    //--

                    //-- stanje bodova
                    dr.FillRectangle(Brushes.White,
                        ukupnaDuzina + 2 * border, 23,
                        ukupnaDuzina, 80);
                    // The right column's boxes share the left column's top (23) and width, offset
                    // by one column width plus two borders.
                    dr.DrawString("Stanje bodova", Fonts.Regular8, Brushes.GrayDark,
                        new RectangleF(ukupnaDuzina + 2 * border + padding, 25,
                            ukupnaDuzina - padding * 2, 20), Formats.Center);
                    // Measured from the widest points label so the three values align.
                    xPos = paintHelper.GetWidthMeasurestring("ukupno sakupljenih bodova:   ", Fonts.Regular8);
                    // Row step for the points block, whose first row sits at y 42.
                    const int yPada = 17;
                    // With points null, both label and value become "-", so each of the three rows
                    // shows two dashes.
                    dr.DrawString(cardResponce.AccountSummary.points != null ? String.Format("ukupno sakupljenih bodova: ") : "-",
                        Fonts.Regular8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + padding, 42, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    // Point counts use Digits.Local, whereas money amounts in this method use
                    // Digits.LocalFull.
                    dr.DrawString(cardResponce.AccountSummary.points != null ? String.Format("{0}", cardResponce.AccountSummary.points.collectedPoints.ToString("N0", Digits.Local)) : "-",
                        Fonts.Bold8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + xPos + padding, 42, ukupnaDuzina - padding * 2,25), Formats.LeftEllipsisWrap);
                    dr.DrawString(cardResponce.AccountSummary.points != null ? String.Format("ukupno iskorišćenih bodova: ") : "-",
                        Fonts.Regular8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + padding, 42 + yPada, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(cardResponce.AccountSummary.points != null ? String.Format("{0}", cardResponce.AccountSummary.points.redeemedPoints.ToString("N0", Digits.Local)) : "-",
                         Fonts.Bold8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + xPos + padding, 42 + yPada, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(cardResponce.AccountSummary.points != null ? String.Format("prag: ") : "-",
                        Fonts.Regular8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + padding, 42 + yPada * 2, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);
                    dr.DrawString(cardResponce.AccountSummary.points != null ? String.Format("{0}", cardResponce.AccountSummary.points.threshold.ToString("N0", Digits.Local)) : "-",
                         Fonts.Bold8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + xPos + padding, 42 + yPada * 2, ukupnaDuzina - padding * 2, 25), Formats.LeftEllipsisWrap);

                    //-- TRENUTNO STANJE BODOVA

                    dr.FillRectangle(Brushes.White, ukupnaDuzina + 2 * border, 23 + 84, ukupnaDuzina, 80);
                    // The title states the formula that the next line computes.
                    dr.DrawString("TRENUTNI BODOVI (sakupljeni - iskorišćeni)", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(ukupnaDuzina + 2 * border + padding, 23 + 86, ukupnaDuzina - padding * 2, 20), Formats.Center);
                    // Current points are computed here rather than read. Example: 1500 collected
                    // and 400 redeemed give 1100, shown in the large bold font.
                    dr.DrawString((cardResponce.AccountSummary.points != null) ? (cardResponce.AccountSummary.points.collectedPoints - cardResponce.AccountSummary.points.redeemedPoints).ToString("N0", Digits.Local) : "-", Fonts.Bold18, Brushes.Black,
                        new RectangleF(ukupnaDuzina + 2 * border + padding, 23 + 108, ukupnaDuzina - padding * 2, 54), Formats.Center);

                    //-- SALDO NA RACUNU
                    dr.FillRectangle(Brushes.Orange,
                        ukupnaDuzina + 2 * border, 23 + 84 + 84,
                        ukupnaDuzina, 80);
                    // The balance box is orange and sits third in the right column at y 191 (23 +
                    // 168).
                    dr.DrawString("SALDO NA RAČUNU (kartici)", Fonts.Regular8, Brushes.GrayDarker,
                       new RectangleF(ukupnaDuzina + 2 * border + padding,
                           23 + 84 + 84 + 2,
                           ukupnaDuzina - padding * 2, 20), Formats.Center);

                    // The balance amount shows two decimals, or "-" when balance is null.
                    dr.DrawString(cardResponce.AccountSummary.balance != null ? cardResponce.AccountSummary.balance.amount.ToString("N2", Digits.LocalFull) : "-"
                        , Fonts.Bold18, Brushes.Black,
                       new RectangleF(ukupnaDuzina + 2 * border + padding,
                           23 + 84 + 84 + 16,
                           ukupnaDuzina - padding * 2, 54), Formats.Center);
                    // The expiry line is left empty, not dashed, when balance is null.
                    dr.DrawString(cardResponce.AccountSummary.balance != null ? String.Format("datum isteka računa :{0}", cardResponce.AccountSummary.balance.validTo.ToShortDateString()) : ""
                        , Fonts.Regular8, Brushes.GrayDarker,
                     new RectangleF(ukupnaDuzina + 2 * border + padding,
                         23 + 84 + 84 + 59,
                         ukupnaDuzina - padding * 2, 20), Formats.Center);
                }


                //-- KARTICA  
                xPos = paintHelper.GetWidthMeasurestring("Kartica:   ", Fonts.Regular8);

                // The card row at y 240 lies in the left column under the period box and is drawn
                // whether or not the summary exists.
                dr.DrawString("Kartica: ", Fonts.Regular8, Brushes.GrayDarker,
                    new RectangleF(border + padding,
                        240,
                        ukupnaDuzina - padding * 2, 30), Formats.LeftEllipsisWrap);
                // Drawn after the padded label width xPos, so it starts where the measured label
                // ends.
                dr.DrawString(cardNumber, Fonts.Bold8, Brushes.Black,
                    new RectangleF(border + xPos + padding,
                        240,
                        ukupnaDuzina - padding * 2, 30), Formats.LeftEllipsisWrap);
                
                // Picks a club from the point's collection club and the response clubs through the
                // club manager. The benefit layout follows only when this club's
                // DiscountPercentage is above 0 and the summary, its balance and a positive
                // discountAmount are all present; otherwise the message gets the full width.
                LoyaltyCardClubSifraBenefitPopust card = new LoyaltyCardSuperClubManagerDefault(host.User.Point.CollectionCardClub, cardResponce.Clubs, true).GetLoyaltyCardClubSortedByPercentage();

                //BENEFIT BODOVI
                if (card.DiscountPercentage > 0 && cardResponce.AccountSummary != null && cardResponce.AccountSummary.balance != null && cardResponce.AccountSummary.balance.discountAmount > 0)
                {
                    //Poruka za kupca
                    dr.FillRectangle(Brushes.White,
                        border, 275,
                        ukupnaDuzina, Height - 58 - 275 - 4 - 20);
                    // The message box is half width in the left column, from y 275 with height
                    // Height - 357 (58 footer, 4 and 20 below). Example: Height 500 gives 143.
                    dr.DrawString("Poruka za kupca", Fonts.Regular8,
                        Brushes.GrayDarker,
                        new RectangleF(2 * border + padding, 277,
                            ukupnaDuzina,
                            20),
                        Formats.Center);
                    // A null message is drawn as empty text; the smaller Bold8 font suits the
                    // half-width box.
                    dr.DrawString(cardResponce.Message ?? "",
                        Fonts.Bold8,
                        Brushes.GrayDarker,
                        new RectangleF(2 * border + padding,
                            294,
                            ukupnaDuzina,
                            60),
                        Formats.TopLeftEllipsisWrap);
                    //kolonica za poentu
                    dr.FillRectangle(Brushes.Yellow,
                        ukupnaDuzina + 2 * border, 275,
                        ukupnaDuzina, Height - 58 - 275 - 4 - 20);
                    // The yellow benefit box has the same top and height as the message box beside
                    // it.
                    dr.DrawString("BENEFIT BODOVI", Fonts.Bold8,
                       Brushes.GrayDarker,
                       new RectangleF(ukupnaDuzina + 2 * border + padding, 275,
                           ukupnaDuzina - padding * 2, 20),
                       Formats.Center);
                    // The percentage shows two decimals, followed by the fixed wording.
                    dr.DrawString(card.DiscountPercentage.ToString("N2", Digits.LocalFull) + "% popusta od vrednosti kupovine", Fonts.Regular8, Brushes.GrayDarker,
                        new RectangleF(ukupnaDuzina + 2 * border + padding, 275 + 17, ukupnaDuzina - padding * 2, 20), Formats.Center);

                  
                    // balance is non-null here because the branch condition checked it together
                    // with discountAmount > 0.
                    dr.DrawString(cardResponce.AccountSummary.balance.discountAmount.ToString("N2", Digits.LocalFull), Fonts.Bold18, Brushes.Black,
                        new RectangleF(ukupnaDuzina + 2 * border + padding, 275 + 26, ukupnaDuzina - padding * 2, 54), Formats.Center);
                    // The validity text is fixed wording, not taken from the response; its y is
                    // 275 + 68 - 3 = 340.
                    dr.DrawString(String.Format("datum važenja:{0}", "do kraja meseca (ili do iskorišćenja)"), Fonts.Regular8, Brushes.GrayDarker,
                        new RectangleF(ukupnaDuzina + 2 * border + padding, 275 + 17 * 4 - 3, ukupnaDuzina - padding * 2, 20), Formats.Center);
                }
                else
                {
                    //POruka za kupca
                    dr.FillRectangle(Brushes.White,
                        border, 275,
                        Width -   2 * border, Height - 58 - 275 - 4 - 20);
                    // Without a benefit, the message box spans Width - 2 * border and its text
                    // uses the larger Bold10 font.
                    dr.DrawString("Poruka za kupca", Fonts.Regular8,
                        Brushes.GrayDarker,
                        new RectangleF(2 * border + padding, 277,
                           (Width - padding * 2),
                            20),
                        Formats.Center);
                    // Same text as the half-width case, only wider and larger.
                    dr.DrawString(cardResponce.Message ?? "",
                        Fonts.Bold10,
                        Brushes.GrayDarker,
                        new RectangleF(2 * border + padding,
                            294,
                            (Width - padding * 2),
                            60),
                        Formats.TopLeftEllipsisWrap);
                }

                //Traka za KARTICU CLAN KLUBA
                dr.FillRectangle(Brushes.Khaki,
                    border, 275 + 90,
                    (Width - border*2), 17 + 3);
                // The khaki strip (y 365 to 385, full width) is filled after the message boxes, so
                // it paints over them wherever they reach below y 365, which happens when Height
                // is above 447.
                xPos = paintHelper.GetWidthMeasurestring("KARTICA ČLAN KLUBA:   ", Fonts.Regular8);
                // The label is always drawn; the club names follow only when there are any.
                dr.DrawString("KARTICA ČLAN KLUBA: ", Fonts.Regular8, Brushes.Black,
                    new RectangleF(2 * border + padding,
                        275 + 90,
                        (Width - padding * 2), 17 + 3), Formats.LeftEllipsisWrap);
                // With Clubs null or empty, the strip shows just its label.
                if (cardResponce.Clubs != null && cardResponce.Clubs.Length > 0)
                {
                    // The names are joined by string concatenation, one append per club.
                    string clubs = String.Empty;
                    foreach (var club in cardResponce.Clubs)
                    {
                        // Each club name from the helper is followed by a slash.
                        clubs += paintHelper.GetCardClub(club) + "/";
                    }

                    // TrimEnd drops the final separator. Example: clubs A and B give "A/B/" and
                    // then "A/B"; it would also drop any slashes the last name itself ends with.
                    dr.DrawString(clubs.TrimEnd('/'), Fonts.Bold8, Brushes.Black,
                        new RectangleF(2 * border + xPos + padding,
                            275 + 90,
                            (Width - padding * 2), 17 + 3),
                        Formats.LeftEllipsisWrap);
                }
                
            }
            // The footer band is drawn on every call and after all content, so it covers anything
            // drawn below Height - 58.
            dr.FillRectangle(Brushes.GrayLight, 0, Height - 58, Width, 58);
            // Width - 1 and Height - 1 keep the right and bottom edges of the one-pixel frame
            // inside the surface.
            dr.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);

        }
    }
}
