/*
 * Static helpers that return fixed printer byte sequences, with a new array built on every call,
 * plus a test printout in Cyrillic text.
 */
using System;
using System.Linq;
using System.Text;

namespace Albeno.Pos.Configuration
{
    public class PrinterCommands
    {
        public static byte[] SetDens()
        {
            return new byte[] { 0x1F, 0x1B, 0x1F, 0x13, 0x14, 0x03 };
        }

        //Za Epson & Ithaca TP-110
        public static byte[] SetCodePageCyr(ProtocolType protocolType)
        {
            // Only ProtocolType.Epson selects the first sequence; every other protocol value falls
            // into the else branch.
            if (protocolType == ProtocolType.Epson)
            {
                return new byte[] { 0x1B, 0x74, 0x2E };
            }
            else //TransactionRunner
            {
                return new byte[] { 0x1F, 0x1B, 0x1F, 0xff, 0x49, 0x0A, 0x00};
            }
        }

        public static byte[] PrintTestCyr()
        {
            // Code page 1251 encodes each Cyrillic letter as a single byte; with the builder's
            // default ASCII encoding, these letters would become question marks.
            IByteArrayBuilder builder = new ByteArrayBuilder(Encoding.GetEncoding(1251));

            builder.Append("абвгдђежзијклљмнњопрстћуфхцчџш\r\n");
            builder.Append("АБВГДЂЕЖЗИЈКЛЉМНЊОПРСТЋУФХЦЧЏШ\r\n");
            // Five lines holding a single space each follow the two alphabet rows.
            builder.Append(" \r\n");
            builder.Append(" \r\n");
            builder.Append(" \r\n");
            builder.Append(" \r\n");
            builder.Append(" \r\n");

            return builder.ToArray();
        }        

        //Za TP 88
        public static byte[] CutPaper()
        {
            // With the default ASCII builder, the three characters below become exactly three
            // bytes.
            IByteArrayBuilder byteArray = new ByteArrayBuilder();

            string controlChar = Convert.ToString((char)29); //G,S
            byteArray.Append(string.Concat(controlChar, "V", (char)48));

            return byteArray.ToArray();
        }

        //za epsilon u 58 milimetarskom rolu
        public static byte[] SetCodeEpsonAline58()
        {
            return new byte[] { 0x1D, 0x57, 0xA4, 0x1 };
        }

		//Allign center
		public static byte[] SetPrintAllignCenter()
		{
			return new byte[] { 0x1B, 0x61, 0x1 };
		}

		//reset allign 
		public static byte[] ResetPrintAllign()
		{
			return new byte[] { 0x1B, 0x61, 0x0 };
		}
    }
}
