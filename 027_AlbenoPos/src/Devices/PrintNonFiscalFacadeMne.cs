/*
 * Prints a slip on the fiscal device as a non-fiscal receipt after appending a QR code, centred
 * extra rows and a dated footer as text lines. The QR command bytes are decoded to a Windows-1251
 * string and added to the document as a single line. All centring comes from a FormatLiner fixed
 * at 42 columns.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.Devices
{
    class PrintNonFiscalFacadeMne : IPrintNonFiscalFacade    
    {
        #region Attributes
        private IByteArrayBuilder builder;
        private readonly string bufferQR;
        private readonly StringCollection additionalCollection;
        private readonly IQrCodeGenerator qrGenerator;
        private readonly IFormatLiner formatLiner;
        private readonly IFiscal fiscal;
        private readonly int papertWidth = 42;
        #endregion Attributes

        #region Constructors
        internal PrintNonFiscalFacadeMne(string bufferQR, StringCollection additionalCollection, IQrCodeGenerator qrGenerator, IFiscal fiscal)
        {
            this.builder = new ByteArrayBuilder(System.Text.Encoding.GetEncoding(1251));
            this.bufferQR = bufferQR;
            this.additionalCollection = additionalCollection;
            this.qrGenerator = qrGenerator;
            this.formatLiner = new FormatLiner(papertWidth);
            this.fiscal = fiscal;
            PrintDateTimeFooter = true;        
        }
        #endregion Constructors

        #region IPrintNonFiscalFacade Members

        public Errors WrapPrintsSlip(StringCollection document)
        {
            // The caller's document is changed in place: each call appends the QR block, the
            // extras and the footer to it, so reusing one collection repeats them.
            builder = new ByteArrayBuilder(System.Text.Encoding.GetEncoding(1251));
            if (!string.IsNullOrEmpty(bufferQR))
            {

                document.Add(formatLiner.Center("       "));
                document.Add(formatLiner.Center("       "));
                qrGenerator.Append(builder, bufferQR);
                // The builder is new for this call, so the decoded string holds only the QR
                // command bytes.
                string buffer = System.Text.Encoding.GetEncoding(1251).GetString(builder.ToArray(), 0, builder.ToArray().Length);
                document.Add(buffer);
                document.Add(formatLiner.Center("       "));
                document.Add(formatLiner.Center("       "));
            }


            foreach (var additionalRow in additionalCollection)
            {
                document.Add(formatLiner.Center(additionalRow));
            }

            document.Add(formatLiner.Center("       "));
            document.Add(new string('=', papertWidth));
            // The footer is the print moment in local time, day first, placed after a 42-character
            // rule of '='.
            document.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

            ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics();
            // Uses the same statistics tag 901 as PrintNonFiscal, and the device's Errors, or
            // null, is returned unchanged.
            receiptsStatistics.Tag = 901;

            var error = fiscal.PrintNonFiscalReceipt(receiptsStatistics, document);
            if (error != null)
            {
                return error;
            }

            return null;
        }

        public bool PrintDateTimeFooter
        {
            get;
            set;
        }
        #endregion
    }
}
