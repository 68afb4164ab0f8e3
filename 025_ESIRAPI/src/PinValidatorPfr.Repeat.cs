/*
 * Checks that a PIN string parses as an int and has exactly four characters, with a separate
 * message for negative values; Validate returns null when the PIN passes and an Errors value
 * otherwise.
 */
namespace ESIR_API
{
    public class PinValidatorPfr : IPinValidator
    {
        string buffer;
        private int len = 4;
        public PinValidatorPfr(string buffer)
        {
            this.buffer = buffer;
        }

        public Errors Validate()
        {
            int check;
            try
            {
                // int.Parse throws on null or non-numeric text, and the catch gives the length
                // message for it; "-123" parses and has four characters, so it reaches the
                // negative check below.
                check = int.Parse(buffer);
                if (buffer.Length != len)
                    return new Errors(Messages.ERR_MSG_PIN_LEN, ErrorType.PinValidation);
            }
            catch { return new Errors(Messages.ERR_MSG_PIN_LEN, ErrorType.PinValidation); }
            if (check < 0)
                return new Errors(Messages.ERR_MSG_PIN_NONNEGATIVE, ErrorType.PinValidation);
            if (check > 9999)
                return new Errors(Messages.ERR_MSG_PIN_LEN, ErrorType.PinValidation);
            return null;
        }

        public string Pin
        {
            get
            {
                return buffer;
            }
        }
    }
}
