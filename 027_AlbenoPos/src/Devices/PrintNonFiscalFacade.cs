/*
 * Assembles a raw Windows-1251 byte stream for a thermal printer and sends it through
 * ESIR_API.Configuration.Print, inserting a QR code and extra rows near the end of the slip. The
 * QR bytes come from the injected IQrCodeGenerator, the row of asterisks is papertWidth long, and
 * Tm88ByteSequences supplies the closing paper cut.
 */
using System.Collections.Specialized;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;
using ESIR_API;

namespace Albeno.Pos.Devices
{
    class PrintNonFiscalFacade : IPrintNonFiscalFacade
    {
        #region Attributes

        private IByteArrayBuilder builder;
        private readonly string bufferQR;
        private readonly StringCollection additionalCollection;
        private readonly IQrCodeGenerator qrGenerator;
        private readonly int papertWidth;
        private readonly IByteSequences byteSequences;

        #endregion Attributes
        #region Constructors

        internal PrintNonFiscalFacade(string bufferQR, StringCollection additionalCollection,
            IQrCodeGenerator qrGenerator, int papertWidth)
        {
            this.builder = new ByteArrayBuilder(System.Text.Encoding.GetEncoding(1251));
            this.bufferQR = bufferQR;
            this.additionalCollection = additionalCollection;
            this.qrGenerator = qrGenerator;
            this.papertWidth = papertWidth;
            this.byteSequences = new Tm88ByteSequences();
            PrintDateTimeFooter = true;
        }

        #endregion Constructors
        #region IPrintNonFiscalFacade Members

        public Errors WrapPrintsSlip(StringCollection document)
        {
            string newString = "\r\n";
            int collectionCount = document.Count;
            int index = 0;
            bool dodatna = true;
            // A fresh builder is made for each call, so bytes from an earlier slip are never
            // reprinted.
            builder = new ByteArrayBuilder(System.Text.Encoding.GetEncoding(1251));
            
            foreach (var item in document)
            {
                index++;
                if (index < collectionCount - 1)
                {
                    builder.Append(item + newString);
                    continue;
                }

                if (dodatna)
                {
                    // Without a QR buffer there is no asterisk rule and no blank rows, but the
                    // additional rows are still written.
                    if (!string.IsNullOrEmpty(bufferQR))
                    {
                        builder.Append(new string('*', papertWidth));
                        builder.Append("       " + newString);

                        builder.Append("       " + newString);
                        qrGenerator.Append(builder, bufferQR);
                        builder.Append("       " + newString);
                        builder.Append("       " + newString);
                    }
                    foreach (var additionalRow in additionalCollection)
                    {
                        builder.Append(additionalRow + newString);
                    }
                    dodatna = false;
                }
                builder.Append(item + newString);
            }
            builder.Append("       " + newString);
            builder.Append(byteSequences.PaperCut);

            ESIR_API.Errors printError = ESIR_API.Configuration.Print(builder.ToArray());
            // A device error is rewrapped as a local Errors with the same message, and null
            // signals success.
            if (printError != null)
            {
                return new Errors(printError.Message);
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
