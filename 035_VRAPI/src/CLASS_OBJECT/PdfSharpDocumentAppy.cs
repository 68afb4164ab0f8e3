/*
 * Adapts a PdfSharp document to IPdfDocumentApplicator, so it can be saved to a file or to memory,
 * or converted to base64, the same way as the C1 wrapper.
 */
using PdfSharp.Pdf;
using System;

namespace VR_API.CLASS_OBJECT
{
    public class PdfSharpDocumentAppy : IPdfDocumentApplicator
    {
        private readonly PdfDocument pdf;

        public PdfSharpDocumentAppy(PdfDocument pdf)
        {
            this.pdf = pdf;
        }

        public void ApplyInfo()
        {
        }
        public void ApplySecurity()
        {
           
        }

        public void Save(string fileName)
        {
            pdf.Save(fileName);
        }

        public MemoryStreamError MemorySteamConverter()
        {
            Pdf2Base64 p2b = new Pdf2Base64();

            return p2b.Converter(this);
        }

        /// <summary>
        /// Pdf2Base64 calls this with a fresh stream, and the bytes written here become the base64
        /// text.
        /// </summary>
        public void SaveMemoryStream(System.IO.MemoryStream ms)
        {
            pdf.Save(ms);
        }
    }
}
