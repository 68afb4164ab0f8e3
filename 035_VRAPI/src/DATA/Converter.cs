/*
 * Reads a posted JSON payload back and decodes its base64 PDF bytes. Invalid base64 gives null,
 * but a payload without document_file throws.
 */
using System;
using VR_API.JSON;

namespace VR_API.DATA
{
    public class Converter
    {

        public static byte[] GetMetaDataPDF(string responseContent)
        {
            JVReceiptRoot root = Newtonsoft.Json.JsonConvert.DeserializeObject<JVReceiptRoot>(responseContent);
            string body64 = root.document_file.data;

            byte[] data = null;

            try
            {
                data = Convert.FromBase64String(body64);
            }
            catch{}

            return data;
            
        }

        

    }


}
