/*
 * Wraps a C1 PDF document so the savers can stamp document info, lock editing, write the document
 * to a file or to memory, or get it as base64. The receipt number given here becomes part of the
 * document title.
 */
using System;

namespace VR_API.CLASS_OBJECT
{
    public class PdfC1DocumentAppy : IPdfDocumentApplicator
    {
        private readonly C1.C1Pdf.C1PdfDocument pdf;
        private readonly string receiptNo;

        /// <summary>
        /// receiptNo is used only to build the title in ApplyInfo.
        /// </summary>
        public PdfC1DocumentAppy(C1.C1Pdf.C1PdfDocument pdf, string receiptNo)
        {
            this.pdf = pdf;
            this.receiptNo = receiptNo;
        }

        /// <summary>
        /// Without a receipt number the title is the fixed prefix followed by an empty string.
        /// </summary>
        public PdfC1DocumentAppy(C1.C1Pdf.C1PdfDocument pdf) : this(pdf, string.Empty)
        {
        }

        public void ApplyInfo()
        {
            pdf.DocumentInfo.Title = "Kopija racuna " + receiptNo;
            pdf.DocumentInfo.Author = "Fabrikam (c) 2020";
            pdf.DocumentInfo.Creator = "Fabrikam ERP";
            pdf.DocumentInfo.Producer = "FK";
        }

        /// <summary>
        /// Turns off annotation and content editing but leaves printing allowed.
        /// </summary>
        public void ApplySecurity()
        {
            pdf.Security.AllowEditAnnotations = false;
            pdf.Security.AllowEditContent = false;
            pdf.Security.AllowPrint = true;
        }

        public void Save(string fileName)
        {
            pdf.Save(fileName);
        }

        /// <summary>
        /// Pdf2Base64 calls back into SaveMemoryStream on this instance to get the bytes.
        /// </summary>
        public MemoryStreamError MemorySteamConverter()
        {
            Pdf2Base64 p2b = new Pdf2Base64();

            return p2b.Converter(this);
        }

        public void SaveMemoryStream(System.IO.MemoryStream ms)
        {
            pdf.Save(ms);
        }
    }
}
