/*
 * Reports a single paper message when any of bits 0, 2 or 4 of the status byte is set.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class ErrorFlagTwo : IPrinterErrorFlag
    {
        private readonly byte _flag;
        private readonly ErrorMessages _errors;
        private string delimiter = ", ";

        internal ErrorFlagTwo(byte flag, string delimiter)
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
                var binValue = Convert.ToString(flag, 2).PadLeft(8, '0');
                var len = binValue.Length;
                for (var i = 0; i < len; i++)
                {
                    if ((i == 0 && binValue.Substring(7 - i, 1) == "1") ||
                        (i == 2 && binValue.Substring(7 - i, 1) == "1") ||
                        (i == 4 && binValue.Substring(7 - i, 1) == "1"))
                    {
                        // Assignment plus break makes the message appear once even if several of
                        // these bits are set. Example: 5 ("00000101") sets bits 0 and 2 and still
                        // yields one message with one trailing delimiter.
                        result = _errors.PaperCheckGeneral + delimiter;
                        break;
                    }
                }
                return result;
            }
            catch
            {
                // A failure returns empty text, the same as no bits set.
                return string.Empty;
            }
        }
    }
}
