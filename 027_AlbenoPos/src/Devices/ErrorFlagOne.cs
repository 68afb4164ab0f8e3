/*
 * Reports the printer lid as opened when bit 5 of the status byte is set, and returns an empty
 * string otherwise.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class ErrorFlagOne : IPrinterErrorFlag
    {
        private readonly byte _flag;
        private readonly ErrorMessages _errors;
        private string delimiter = ", ";

        internal ErrorFlagOne(byte flag, string delimiter)
        {
            _flag = flag;
            _errors = new ErrorMessages();
            this.delimiter = delimiter;
        }

        public string ErrorMessage()
        {
            try
            {
                string result = string.Empty;
                var flag = int.Parse(_flag.ToString());
                // Example: 32 is "00100000"; index 7 - 5 = 2 holds '1', so the result is the lid
                // message followed by the delimiter.
                var binValue = Convert.ToString(flag, 2).PadLeft(8, '0');
                var len = binValue.Length;
                for (var i = 0; i < len; i++)
                {
                    if (i == 5 && binValue.Substring(7 - i, 1) == "1")
                    {
                        result += _errors.LidOpened + delimiter;
                    }
                }
                return result;
            }
            catch
            {
                // A failure is reported as no error.
                return string.Empty;
            }
        }
    }
}
