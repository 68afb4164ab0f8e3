/*
 * Builds the byte stream for one receipt in this order: printer setup commands, journal text with
 * a left margin, a blank row, the QR code, a blank row, an optional signature line, the journal's
 * last line, an optional footer, six blank rows and a cut. The injected IQrCodeGenerator supplies
 * the code page, the setup commands and the margin, and it writes the QR code and extra rows.
 * Journal text is encoded through the builder's code page, not through AsciiConverter. The footer
 * Formatter is created on first use from that call's last line and is kept for later calls.
 */
#region

using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

#endregion

namespace ESIR_API.Print
{
    internal class GenerateSlip
    {
        #region Constants
        private const string EOL = "\r\n";
        private const string END = "\r";
        private const string NL = "\n";
        #endregion

        #region Constructors 
        IQrCodeGenerator qrCoreGenerator;
        IFormatter format;
         IEncodingConverter converter = new AsciiConverter();
  
         internal GenerateSlip (IQrCodeGenerator qrCoreGenerator)
        {
            this.qrCoreGenerator = qrCoreGenerator;
            Logger.Log.Info("GenerateSlip init");
        }
        #endregion
        #region Methods
        internal string CutPaper()
        {
            string s = Convert.ToString((Char)0x1D);
            // Three characters: GS (0x1D), 'V' and 0x30, appended to the builder as text like the
            // other rows.
            return s + "V" + (char) 0x30;
        }
        internal string PrintString(string data)
        {
                return converter.Convert(data);
         }
        internal string PrintEmpty(int count)
        {
            string empty = string.Empty;
            for (int i = 1; i <= count; i++)
            {
                // Each row is seven spaces plus CRLF, so count 2 gives 18 characters; a count of 0
                // or less gives an empty string.
                empty += "       " + EOL;
            }
            return PrintString(empty);
        }
          internal IByteArrayBuilder PrintString(string data, string qr,bool signature, string footerLine)
        {
              IByteArrayBuilder builder = new ByteArrayBuilder(System.Text.Encoding.GetEncoding((int)qrCoreGenerator.CodePageType));
             if (qrCoreGenerator.PrinterSetupCommands.SetAline() != null)
             {
                 builder.Append(qrCoreGenerator.PrinterSetupCommands.SetAline());
             }
             if (qrCoreGenerator.PrinterSetupCommands.SetDens() != null)
             {
                 builder.Append(qrCoreGenerator.PrinterSetupCommands.SetDens());
             }
             if (qrCoreGenerator.PrinterSetupCommands.SetCodePageCyr() != null)
             {
                 builder.Append(qrCoreGenerator.PrinterSetupCommands.SetCodePageCyr());
             }

             string lastLine = string.Empty;
             // The last journal line comes back through lastLine and is appended only after the QR
             // code and the signature.
             string retVal = ParseJournal(data, ref lastLine);
             builder.Append(retVal);

             qrCoreGenerator.AppendAdditionalRow(builder, PrintEmpty(1));
           
              if (!string.IsNullOrEmpty(qr))
                    Append(builder, qr);

              qrCoreGenerator.AppendAdditionalRow(builder, PrintEmpty(1));

            if (signature)
            {
                builder.Append(PadStringMargin() + "Potpis kupca: " + new String('_', 18));
                builder.Append(PrintEmpty(2));
            }

            builder.Append(lastLine.TrimEnd());


            if (!string.IsNullOrEmpty(footerLine))
            {
                if (format == null)
                    format = new Formatter(lastLine.Length / 2, lastLine.Length);
                // E.g. a 40-character last line and a 10-character footer give pad 15; the
                // 25-character result is wider than the 20-column right column, so PadLeft adds
                // nothing and the footer starts at column 15.
                int pad = Math.Max(0, (lastLine.Length - footerLine.Length) / 2);
                builder.Append(PrintEmpty(1));
                builder.Append(format.AlignRightRightColumn(new string(' ', pad) + footerLine));
            }
            
            builder.Append(PrintEmpty(6));
            {
                builder.Append(CutPaper());
            }

            return builder;
        }

        private string ParseJournal(string data,ref string lastLine)
        {
            string parseData = string.Empty;
            // CRLF is listed first, so a CRLF pair counts as one break rather than leaving an
            // empty line between CR and LF.
            string[] lines = data.Split(new string[] { EOL, END, NL }, StringSplitOptions.None);
            // Empty data, or data whose first line is empty, returns nothing and leaves lastLine
            // empty, so the whole journal is skipped.
            if (lines.Length > 0 && !String.IsNullOrEmpty(lines[0]))
            {
                // The last non-empty line is taken as the last text line.
                int last = lines.Length - 1;
                // E.g. "A\r\nB\r\n" splits into "A", "B" and ""; last becomes 1, so "B" is the
                // last line and only "A" goes into the result.
                while (last > 0 && lines[last].Length == 0)
                    last--;
                for (int i = 0; i <= last; i++)
                {
                    var line = lines[i];
                    // The concatenation is empty only when both margin and line are empty, so when
                    // a margin is set, empty lines stay as margin-only rows.
                    if (string.IsNullOrEmpty(PadStringMargin() + line))
                    {
                        continue;
                    }
                    if (i == last)
                    {
                        lastLine = PadStringMargin() + line;
                        break;                        
                    }
                    parseData += (PadStringMargin() + line+EOL);
                }
            }
            return parseData;
        }
        

        private string PadStringMargin()
        {
            return qrCoreGenerator.PadStringMargin;
        }

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCoreGenerator.Append(builder,buffer);
        }
        #endregion
    }
}
