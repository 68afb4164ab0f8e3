/*
 * Checks that a PIN string is a four-character integer that is not negative. It returns an Errors
 * of type PinValidation on failure and null when the PIN passes.
 */
namespace ESIR_API
{
    public class PinValidatorPfr : IPinValidator
    {
        private string buffer;
        private int len = 4;

        public PinValidatorPfr(string buffer)
        {
            this.buffer = buffer;
        }

        public Errors Validate()
        {
            try
            {
                // int.Parse accepts a sign and surrounding whitespace, so "0123" passes as 123 and
                // " 123" also passes. "-123" reaches the negative check, while "12a4" or null
                // throws and is caught as a length error.
                int newPin = int.Parse(this.buffer);
                if (this.buffer.Length != len)
                {
                    return new Errors(Messages.ERR_MSG_PIN_LEN, ErrorType.PinValidation);
                }
            }
            catch
            {
                return new Errors(Messages.ERR_MSG_PIN_LEN, ErrorType.PinValidation);
            }

            int pinNumber = int.Parse(this.buffer);
            if (pinNumber < 0)
            {
                return new Errors(Messages.ERR_MSG_PIN_NONNEGATIVE, ErrorType.PinValidation);
            }

            if (pinNumber > 9999)
            {
                return new Errors(Messages.ERR_MSG_PIN_LEN, ErrorType.PinValidation);
            }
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
