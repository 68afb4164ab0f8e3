// Part of the C1Pdf stand-in, not of the product: PDFsharp finds no system fonts under Mono on Linux, so
// every family the receipts name (Tahoma, Consolas) is drawn with DejaVu from Debian's fonts-dejavu-core:
// Consolas and other monospaced names with DejaVu Sans Mono, the rest with DejaVu Sans.
using System.IO;
using PdfSharp.Fonts;

namespace C1.C1Pdf
{
    internal class DejaVuFontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu/";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string name = familyName.ToLowerInvariant();
            string face = name.Contains("consolas") || name.Contains("mono") || name.Contains("courier") ? "DejaVuSansMono" : "DejaVuSans";
            return new FontResolverInfo(face + (bold ? "-Bold" : string.Empty));
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Folder + faceName + ".ttf");
        }
    }
}
