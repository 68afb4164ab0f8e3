/*
 * Assembles a complete receipt as printer bytes encoded in the generator's code page. The
 * five-argument PrintString emits, in order: the setup commands that are not null, the journal
 * lines, generator rows around the QR code, an optional signature line, the journal's last line,
 * an optional centered footer, any non-fiscal text, six blank lines and the cut command.
 * ParseJournal splits the journal text and holds back its last non-empty line so it prints after
 * the QR code.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;

namespace ESIR_API.Print
{
    /// <summary>
    /// Iako generise veliki broj pomocnih teksktova, generise celu stampu, tako je najlakse
    /// </summary>
    class GenerateSlip
    {
        private const string EOL = "\r\n";
        private const string END = "\r";
        private const string NL = "\n";


        private IQrCodeGenerator qrCoreGenerator;
        /// <summary>
        /// Created from the last journal line's length on the first slip that needs it and then
        /// kept, so later slips reuse that width.
        /// </summary>
        private IFormatter format;
        /// <summary>
        /// Used only for the blank-line strings; the journal text is appended without conversion.
        /// </summary>
        private IEncodingConverter converter = new AsciiConverter();

        
        internal GenerateSlip(IQrCodeGenerator qrCoreGenerator)
        {
            this.qrCoreGenerator = qrCoreGenerator;
            Logger.Log.Info(string.Format("GenerateSlip init"));
        }


        internal string CutPaper()
        {
        
            string s = Convert.ToString((char) 29);
            return s + "V" + (char) 48;
        }

        internal string PrintString(string data)
        {
            return converter.Convert(data);
        }


        /// <summary>
        /// Each line is seven spaces plus CRLF; a count of 0 or below yields an empty string.
        /// </summary>
        internal string PrintEmpty(int count)
        {
            string empty = string.Empty;
            for (int i = 1; i <= count ; i++)
            {
                empty += "       " + EOL;
            }
            return PrintString(empty);
        }

        internal IByteArrayBuilder PrintString(string data, string qr, bool signature, string footerLine, IList<string> nonFiscalText)
        {
            // Text chunks are encoded with this code page, so Cyrillic in the journal is sent as
            // bytes of that page, not transliterated.
            IByteArrayBuilder builder = new ByteArrayBuilder(System.Text.Encoding.GetEncoding((int)qrCoreGenerator.CodePageType));

            // Each setup method is called twice, once to test for null and once to append, so it
            // must return the same bytes each time.
            if(qrCoreGenerator.PrinterSetupCommands.SetAline() != null)
            {
                builder.Append(qrCoreGenerator.PrinterSetupCommands.SetAline());
            }

            if (qrCoreGenerator.PrinterSetupCommands.SetDens() != null) {
                builder.Append(qrCoreGenerator.PrinterSetupCommands.SetDens());
            }
            
            if (qrCoreGenerator.PrinterSetupCommands.SetCodePageCyr() != null) {
                builder.Append(qrCoreGenerator.PrinterSetupCommands.SetCodePageCyr());
            }

            string endOfSlip = string.Empty;
            string journal = this.ParseJournal(data, ref endOfSlip);

            builder.Append(journal);

            qrCoreGenerator.AppendAdditionalRow(builder, PrintEmpty(1));
            
            if (!string.IsNullOrEmpty(qr))
            {
                this.Append(builder, qr);
            }
            
            qrCoreGenerator.AppendAdditionalRow(builder, PrintEmpty(1));
            
            if (signature)
            {
                builder.Append(PadStringMargin() + "Potpis kupca: " + new String('_', 18));
                builder.Append(PrintEmpty(2)); // Dodatni enter za potpis
            }
            
            // endOfSlip keeps its left margin; only trailing whitespace is trimmed.
            builder.Append(endOfSlip.TrimEnd());
            
            if (!string.IsNullOrEmpty(footerLine))
            {
                if (format == null)
                {
                    format = new Formatter(endOfSlip.Length / 2, endOfSlip.Length);
                }
                // Centers the footer under the last journal line: a 32-character last line and a
                // 6-character footer give an offset of 13, and a footer longer than that line gets
                // offset 0.
                int offset = Math.Max(0, (endOfSlip.Length - footerLine.Length) / 2);
                builder.Append(PrintEmpty(1));
                builder.Append(format.AlignRightRightColumn(new String(' ', offset) + footerLine));
            }

            if (nonFiscalText != null && nonFiscalText.Count > 0)
            {
                if (format == null)
                {
                    format = new Formatter(endOfSlip.Length / 2, endOfSlip.Length);    
                }
                foreach (string text in nonFiscalText)
                {
                    builder.Append(PrintEmpty(1));
                    builder.Append(format.AlignLeftLeftColumn(text));
                }
            }

            //
            // Dodavanje 6 enter, da ne bi sisao rolni
            //
            builder.Append(PrintEmpty(6));
                        
            builder.Append(CutPaper());

            return builder;
        }


        /// <summary>
        /// Izdvajanje 
        /// </summary>
        private string ParseJournal(string data, ref string lastLine)
        {
            string journal = string.Empty;
            // At each position the separators are tried in order, so "\r\n" counts as one break,
            // not as an empty line between \r and \n.
            string[] journalLines = data.Split(new string[]{EOL, END, NL}, StringSplitOptions.None);
            // An empty first line yields an empty journal and leaves lastLine as the caller passed
            // it.
            if (journalLines.Length > 0 && !string.IsNullOrEmpty(journalLines[0]))
            {
                int last = journalLines.Length - 1;
                // Trailing empty lines are skipped, and last stops at 0, so a one-line journal
                // puts that line into lastLine and returns an empty journal.
                while (last > 0 && string.IsNullOrEmpty(journalLines[last]))
                {
                    last--;
                }

                for (int j = 0; j <= last; j++)
                {
                    string journalLine = journalLines[j];
                    // With a non-empty margin this test always passes, so blank inner lines are
                    // kept as margin-only lines; with an empty margin they are dropped.
                    if (!string.IsNullOrEmpty(PadStringMargin() + journalLine))
                    {
                        // The last non-empty line goes to lastLine, and
                        // any lines after it are not used. Example: "A\r\nB\r\nC\r\n" splits into
                        // 4 parts, giving a journal of A and B and a lastLine of C.
                        if (j == last)
                        {
                            lastLine = PadStringMargin() + journalLine;
                            break;
                        }
                        journal = journal + PadStringMargin() + journalLine + EOL;
                    }
                }
            }
            return journal;
        }
        
		private string PadStringMargin(){
			return qrCoreGenerator.PadStringMargin;
		}

        
        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCoreGenerator.Append(builder, buffer);
        }
    }
}
