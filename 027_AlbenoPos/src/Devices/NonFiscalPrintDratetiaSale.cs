/*
 * Builds the text lines of a card-payment slip for a Dratetia authorisation, ready for a thermal
 * printer. The constructor fixes the response, the instalment count and an IFormatter sized from
 * the paper width. PrintSlip then writes the header, merchant block, transaction and card details,
 * amounts, verification and closing text in that order. Labels and values share a line through
 * AlignLeftLeftColumn and AlignRight, and paper narrower than 40 columns moves paired values onto
 * separate lines. Bold lines are wrapped in BoldFont and ResetFontDefault so the style ends on the
 * same line.
 */
using System.Collections.Specialized;

using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;

namespace Albeno.Pos.Devices
{
    internal class NonFiscalPrintDratetiaSale : INonFiscalPrintManager
    {
        /// <summary>
        /// These fields are set once in the constructor and only read by PrintSlip.
        /// </summary>
        private AuthorizationReponse response;
        private IFormatter format;
        private int installments;

        internal NonFiscalPrintDratetiaSale(AuthorizationReponse response, int installments, int width)
        {
            this.response = response;
            this.installments = installments;
            // A positive count in the response overrides the argument: argument 3 with response 6
            // gives 6, while response 0 keeps 3.
            if (response.Installments > 0)
            {
                this.installments = response.Installments;
            }

            // Uses integer division: a width of 33 passes 16 and 33.
            this.format = new Formatter(width / 2, width);
        }

        /// <summary>
        /// Cuts text longer than width to its first width characters, so a 45-character line at
        /// width 40 prints the first 40. Shorter text is returned as is.
        /// </summary>
        private string TrimString(string buffer, int width)
        {
            if (buffer.Length > width)
            {
                return buffer.Substring(0, width);
            }

            return buffer;
        }

        /// <summary>
        /// brojSlipa matters only for the balance block, which prints on slip 1 alone.
        /// </summary>
        public StringCollection PrintSlip(int brojSlipa)
        {
            // Returns null rather than an empty collection when there is no response or no card
            // number, which is the shape of the converter's Empty() placeholder.
            if (response == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(response.CardNumber))
            {
                return null;
            }

            Logger.Log.Info("NonFiscalPrintDratetiaSale -- Print slip");
            StringCollection text = new StringCollection();

            text.Add(ThermalPrinterFormatUtil.BoldFont + format.AlignCenter("PLACANJE KARTICOM") + ThermalPrinterFormatUtil.ResetFontDefault);
            text.Add(new string('=', format.PaperWidth));
            text.Add(format.AlignCenter(TrimString(response.MerchantName, format.PaperWidth)));
            // The address is split on Environment.NewLine, the separator the converter used to
            // join its parts, and each part is truncated and centred on its own line.
            // StringSplitOptions.None keeps empty parts as blank lines.
            string[] array = response.MerchantAddress.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);
            foreach (string line in array)
            {
                text.Add(format.AlignCenter(TrimString(line, format.PaperWidth)));
            }
            text.Add(new string('=', format.PaperWidth));
            text.Add(ThermalPrinterFormatUtil.BoldFont + format.AlignCenter(response.TransactionName.Trim()) + ThermalPrinterFormatUtil.ResetFontDefault);
            text.Add(new string(' ', format.PaperWidth));
            text.Add(format.AlignLeftLeftColumn("TERMINAL:") + format.AlignRight(response.TherminalId, format.LeftColumnWidth));

            // Below 40 columns MID and TID get one line each; at 40 or more they share a line.
            // Width 32 gives two lines, width 42 gives one.
            if (format.PaperWidth < 40)
            {
                text.Add(format.AlignLeftLeftColumn("MID:") + format.AlignRight(response.MidNumber, format.LeftColumnWidth));
                text.Add(format.AlignLeftLeftColumn("TID:") + format.AlignRight(response.TID.Trim(), format.LeftColumnWidth));
            }
            else
            {
                text.Add(format.AlignLeftLeftColumn(string.Format("MID: {0}", response.MidNumber)) + format.AlignRight(string.Format("TID: {0}", response.TID.Trim()), format.LeftColumnWidth));
            }
            text.Add(new string(' ', format.PaperWidth));
            if (format.PaperWidth < 40)
            {
                text.Add(format.AlignLeftLeftColumn("Datum: ") + format.AlignRight(response.TransactionDate, format.LeftColumnWidth));
                text.Add(format.AlignLeftLeftColumn("Vrijeme: ") + format.AlignRight(response.TransactionTime, format.LeftColumnWidth));
            }
            else
            {
                text.Add(format.AlignLeftLeftColumn("Datum: " + response.TransactionDate) + format.AlignRight("Vrijeme: " + response.TransactionTime, format.LeftColumnWidth));
            }
            text.Add(format.AlignLeftLeftColumn("Broj ra\u010Duna:") + format.AlignRight(string.Format("{0}", response.TransactionNumber), format.LeftColumnWidth));
            // The RRN label prints AuthorizationCode, which the converter fills from
            // AuthorizationSequence. RetrievalReferenceNumber prints under its own label only when
            // set.
            text.Add(format.AlignLeftLeftColumn("RRN:") + format.AlignRight(string.Format("{0}", response.AuthorizationCode), format.LeftColumnWidth));
            text.Add(format.AlignLeftLeftColumn("Broj odobrenja:") + format.AlignRight(string.Format("{0}", response.ApprovalCode), format.LeftColumnWidth));
            if (!string.IsNullOrEmpty(response.RetrievalReferenceNumber))
                text.Add(format.AlignLeftLeftColumn("Broj reference:") + format.AlignRight(string.Format("{0}", response.RetrievalReferenceNumber), format.LeftColumnWidth));

            text.Add(format.AlignLeftLeftColumn("Broj prometa:") + format.AlignRight(string.Format("{0}", response.BatchNumber), format.LeftColumnWidth));

            text.Add(new string(' ', format.PaperWidth));
            text.Add(format.AlignLeftLeftColumn(response.CardType.Trim()));
            text.Add(format.AlignLeftLeftColumn(response.CardNumber.Trim()));
            text.Add(format.AlignLeftLeftColumn("Vrijedi do:") + format.AlignRight(response.ExpirationDate, format.LeftColumnWidth));
            text.Add(format.AlignLeftLeftColumn("AID:") + format.AlignRight(response.Aid, format.LeftColumnWidth));
            text.Add(format.AlignLeftLeftColumn(response.CompanyName));
            // installments holds the count chosen in the constructor; zero prints no instalment
            // line.
            if (installments > 0)
            {
                text.Add(format.AlignLeftLeftColumn(string.Format("Broj rata: {0}", installments)));
            }
            if (response.GracePeriod > 0)
            {
                text.Add(format.AlignLeftLeftColumn(string.Format("Grace period: {0}", response.GracePeriod)));
            }
            text.Add(new string(' ', format.PaperWidth));
            // With cash paid out, both parts are shown: Amount1 50.00 and Amount2 10.00 print
            // 40.00 charged and 10.00 paid out. The Dratetia converter sets Amount2 to 0, so its
            // responses print only the total.
            if (response.Amount2 > 0)
            {
                text.Add(format.AlignLeftLeftColumn("Naplaceno:") + format.AlignRight(string.Format(format.Culture, "{0} {1}", (response.Amount1 - response.Amount2).ToString("0.00", Digits.Local), response.CurrencySymbol), format.LeftColumnWidth));
                text.Add(format.AlignLeftLeftColumn("Isplaceno:") + format.AlignRight(string.Format(format.Culture, "{0} {1}", response.Amount2.ToString("0.00", Digits.Local), response.CurrencySymbol), format.LeftColumnWidth));
            }
            // The total is always Amount1 and is printed in bold.
            text.Add(format.AlignLeftLeftColumn("  Ukupno:") + ThermalPrinterFormatUtil.BoldFont + format.AlignRight(string.Format(format.Culture, "{0} {1}", response.Amount1.ToString("0.00", Digits.Local), response.CurrencySymbol), format.LeftColumnWidth) + ThermalPrinterFormatUtil.ResetFontDefault);

            // The PIN note gets its own centred line on narrow paper and a label-value line on
            // wide paper.
            if (response.PinEntryStatus)
            {
                text.Add(new string(' ', format.PaperWidth));
                if (format.PaperWidth < 40)
                {
                    text.Add(format.AlignCenter("AUTORIZOVANO PIN-om"));
                }
                else
                {
                    text.Add(format.AlignLeftLeftColumn("Verifikacija:") + format.AlignRight("AUTORIZOVANO PIN-om", format.LeftColumnWidth));
                }
            }

            text.Add(new string(' ', format.PaperWidth));
            text.Add(ThermalPrinterFormatUtil.BoldFont + format.AlignCenter(response.DisplayMessage.Trim()) + ThermalPrinterFormatUtil.ResetFontDefault);
            text.Add(format.AlignCenter(response.CardReaderInfo.Trim()));

            // A signature area of 30 underscores and a caption is added when the converter matched
            // "signature required"; otherwise only a blank line separates the blocks.
            if (response.SignatureLine == "1")
            {
                text.Add(new string(' ', format.PaperWidth));
                text.Add(format.AlignCenter(new string('_', 30)));
                text.Add(format.AlignCenter("Mjesto za potpis"));
                text.Add(new string(' ', format.PaperWidth));
            }
            else
            {
                text.Add(new string(' ', format.PaperWidth));
            }

            // The remaining balance prints only on slip 1, with a non-empty AuthorizationCode and
            // a positive RemainingValue. The converter sets RemainingValue to 0, so Dratetia
            // responses skip it.
            if (!string.IsNullOrEmpty(response.AuthorizationCode) && brojSlipa == 1)
            {
                if (response.RemainingValue > 0)
                {
                    text.Add(new string(' ', format.PaperWidth));
                    text.Add(format.AlignLeftLeftColumn("Stanje:") + format.AlignRight(string.Format("+{0} {1}", response.RemainingValue.ToString("0.00", Digits.Local), response.CurrencySymbol), format.LeftColumnWidth));
                    text.Add(new string(' ', format.PaperWidth));
                }
            }

            // Below 40 columns the closing texts are split over two centred lines so each part
            // fits.
            if (format.PaperWidth < 40)
            {
                text.Add(format.AlignCenter("Teretite moj račun za"));
                text.Add(format.AlignCenter("navedeni iznos"));
            }
            else
            {
                text.Add(format.AlignCenter("Teretite moj račun za navedeni iznos"));
            }

            text.Add(format.AlignCenter("Hvala na povjerenju"));

            if (format.PaperWidth < 40)
            {
                text.Add(format.AlignCenter("Molimo zadržite za"));
                text.Add(format.AlignCenter("osobnu evidenciju"));
            }
            else
            {
                text.Add(format.AlignCenter("Molimo zadržite za osobnu evidenciju"));
            }

            return text;
        }
    }
}
