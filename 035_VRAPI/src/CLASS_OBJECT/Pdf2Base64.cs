/*
 * Renders a PDF through IPdfDocumentApplicator into a memory stream and returns it as base64 text,
 * turning any failure into message text instead of an exception. Callers tell success from failure
 * by checking MessageError against an empty string.
 */
using System;
using System.Linq;

namespace VR_API.CLASS_OBJECT
{
    public class Pdf2Base64
    {
        /// <summary>
        /// On any exception Data is empty and MessageError holds the exception message; on success
        /// MessageError stays empty.
        /// </summary>
        public MemoryStreamError Converter(IPdfDocumentApplicator pdfDocumentApplicator)
        {
            string base64String = string.Empty;
            string messageError = string.Empty;

            try
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    ms.Position = 0;
                    pdfDocumentApplicator.SaveMemoryStream(ms);
                    var bytes = ms.ToArray();
                    base64String = Convert.ToBase64String(bytes);
                }
            }
            catch (Exception ex)
            {
                messageError = ex.Message;
                base64String = string.Empty;
            }


            return new MemoryStreamError
            {
                Data = base64String,
                MessageError = messageError,
            };
        }
    }
}
