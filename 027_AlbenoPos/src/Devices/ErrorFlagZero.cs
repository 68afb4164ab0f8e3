using System;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Decodes status byte 0. Bit 3 means no display and bit 2 means date/time not set.
    /// </summary>
    internal class ErrorFlagZero : IPrinterErrorFlag
    {
        private readonly byte _flag;
        private readonly ErrorMessages _errors;
        private string delimiter = ", ";

        internal ErrorFlagZero(byte flag, string delimiter)
        {
            _flag = flag;
            _errors = new ErrorMessages();
            this.delimiter = delimiter;
        }

        public string ErrorMessage()
        {
            try
            {
                var flag = int.Parse(_flag.ToString());
                // The binary text is padded with leading zeros to eight digits, so Substring(7 - i)
                // reads bit i. Example: 136 gives "10001000", and i =
                // 3 reads index 4, which is '1', so NoDisplay is reported.
                var binValue = Convert.ToString(flag, 2).PadLeft(8, '0');
                var len = binValue.Length;
                var result = string.Empty;
                for (var i = 0; i < len; i++)
                {
                    if (i == 3 && binValue.Substring(7 - i, 1) == "1")
                    {
                        result += _errors.NoDisplay + delimiter;
                    }
                    if (i == 2 && binValue.Substring(7 - i, 1) == "1")
                    {
                        result += _errors.DateTimeNotSet + delimiter;
                    }
                }
                return result;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
