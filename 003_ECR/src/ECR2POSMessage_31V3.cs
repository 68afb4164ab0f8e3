/*
 * Builds the V3 request with identifier "31" from a FunctionParamV3 and serialises it for the
 * serial port, either as a framed char sequence or in byte form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace ECR
{
    class ECR2POSMessage_31V3
    {
        public String identifier;
        public String functionNumber;
        public String maintenancePassword;
        public String additionalInformation;

        public static ECR2POSMessage_31V3 create(FunctionParamV3 fp)
        {
            ECR2POSMessage_31V3 message = new ECR2POSMessage_31V3();
            message.identifier = "31";
            message.functionNumber = fp.functionNumber;
            message.maintenancePassword = fp.maintenancePassword;
            message.additionalInformation = fp.additionalInformation;

            return message;
        }

        //Used for transfer to POS
        public Char[] toCharArray()
        {
            // The frame is STX, STX, "31", functionNumber, FS, maintenancePassword, FS,
            // additionalInformation, ETX, LRC. The LRC input skips only the first STX; with "01",
            // "1234" and "" it covers the last 12 of the 13 chars. A null field throws
            // NullReferenceException.
            List<char> charData = new List<char>();
            charData.Add(COMChars.STX);
            charData.Add(COMChars.STX);
            charData.AddRange(identifier.ToCharArray());
            charData.AddRange(functionNumber.ToCharArray());
            charData.Add(COMChars.FS);
            charData.AddRange(maintenancePassword.ToCharArray());
            charData.Add(COMChars.FS);
            charData.AddRange(additionalInformation.ToCharArray());
            charData.Add(COMChars.ETX);
            char lrc = LRC.calculate(charData.GetRange(1, charData.Count - 1).ToArray());
            charData.Add(lrc);
            return charData.ToArray();
        }

        public Byte[] toByteArray()
        {
            char[] buffOut = this.toCharArray();
            //Convert char array to byte array
            int i = 0;
            Byte[] byteArray = new Byte[buffOut.Length];

            foreach (char ch in buffOut)
            {
                try
                {
                    // A char above 255 raises OverflowException, which is swallowed, leaving 0 in
                    // that slot while the index still advances.
                    byteArray[i++] = Convert.ToByte(ch);
                }
                catch (OverflowException)
                {
                }
            }
            return byteArray;
        }

        public static bool isValid(FunctionParamV3 fp)
        {
            return true;
        }
    }
}
