/*
 * Turns a printer status byte into text for bits 2, 3 and 4, following each message with the
 * delimiter.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class ErrorFlagFour : IPrinterErrorFlag
    {
        private readonly byte _flag;
        private readonly ErrorMessages _errors;
        private string delimiter = ", ";

        internal ErrorFlagFour(byte flag, string delimiter)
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
                // The byte becomes an eight-digit binary string, so index 7 - i holds bit i.
                var flag = int.Parse(_flag.ToString());
                var binValue = Convert.ToString(flag, 2).PadLeft(8, '0');
                var len = binValue.Length;
                // Bits are checked from 0 upward, so messages appear in the order bit 2, 3, 4.
                // Example: 24 is "00011000", which gives LessThan50Slots and then
                // FiscalMemoryFull, each with a trailing delimiter.
                for (var i = 0; i < len; i++)
                {
                    if (i == 4 && binValue.Substring(7 - i, 1) == "1")
                    {
                        result += _errors.FiscalMemoryFull + delimiter;
                    }
                    if (i == 3 && binValue.Substring(7 - i, 1) == "1")
                    {
                        result += _errors.LessThan50Slots + delimiter;
                    }
                    if (i == 2 && binValue.Substring(7 - i, 1) == "1")
                    {
                        result += _errors.NoModuleFiscalMemory + delimiter;
                    }
                }
                return result;
            }
            catch
            {
                // Any exception returns an empty string, the same as having no bits set.
                return string.Empty;
            }
        }
    }
}
