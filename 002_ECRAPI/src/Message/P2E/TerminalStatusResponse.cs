/*
 * Parses a terminal status reply whose fields come in a fixed order. First is a three-digit
 * application status that must be a declared enum member. Next are a one-digit hardware status, a
 * twelve-character last error in the form ddd:ddd:dddd, and a display message of at most 25
 * characters. Each parser returns how many bytes it used, and FillBody adds that to a running
 * offset so the next parser starts where the previous one stopped. Reordering the calls would
 * shift every later field.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// Represent a Terminal Status Response message to be sent from End Device,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class TerminalStatusResponse : P2EMessage, MessageDisplayable
    {
        public ApplicationStatusField ApplicationStatus { get; private set; }
        public ushort HWStatus { get; private set; }
        public ulong LastError { get; private set; }
        /// <summary>
        /// This is the only property with a public setter; the parser fills it from the body.
        /// </summary>
        public string DisplayMessage { get; set; }

        /// <summary>
        /// Constructor that creates the message from static binary representation of the message.
        /// </summary>
        /// <param name="body">Body of message</param>
        public TerminalStatusResponse(byte[] body) : base(body) {}

        /// <summary>
        /// Fills the Body of message from byte array with values.
        /// </summary>
        /// <param name="body">Array of bytes to fill from</param>
        protected override void FillBody(byte[] body)
        {
            // The offset starts at 0, and each parse call advances it by the width that field
            // used.
            int ret = 0;

            ret += parseApplicationStatus(body, ret);
            ret += parseHWStatus(body, ret);
            ret += parseLastError(body, ret);
            ret += parseDisplayMessage(body, ret);
        }

        #region private parsers
        private int parseApplicationStatus(byte[] body, int index)
        {
            uint? value;
            int ret;
            try
            {
                ret = parseInt(body, index, out value, true, 3);
                // The value is narrowed to ushort before the enum check. IsDefined throws
                // ArgumentException, which is not caught here, if ApplicationStatusField's
                // underlying type is not ushort.
                if (Enum.IsDefined(typeof(ApplicationStatusField), Convert.ToUInt16(value)))
                {
                    ApplicationStatus = (ApplicationStatusField) Enum.ToObject(typeof(ApplicationStatusField),
                        Convert.ToUInt16(value));
                }
                else
                {
                    // An undefined status is raised as a FormatException, so it reaches the same
                    // message exception as a badly formed number.
                    throw new FormatException("Nonexisting enum value");
                }
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Application status.");
            }

            return ret;
        }

        private int parseHWStatus(byte[] body, int index)
        {
            uint? value;
            int ret;
            try
            {
                ret = parseInt(body, index, out value, true, 1);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of HW status.");
            }
            // The conversion happens after the try, so any exception it raises is not turned into
            // a message exception.
            HWStatus = Convert.ToUInt16(value);
            return ret;
        }

        private int parseLastError(byte[] body, int index)
        {
            string value;
            int ret;
            try
            {
                // Twelve characters is exactly the regex pattern length: 3 + 1 + 3 + 1 + 4.
                ret = parseAlphaNumExtended(body, index, out value, true, 12);
                // \A and \Z anchor the whole string, so extra characters or missing colons are
                // rejected.
                if (!Regex.IsMatch(value, @"\A\d{3}:\d{3}:\d{4}\Z"))
                {
                    throw new FormatException("Invalid format");
                }
                // The colons are removed and the ten digits are read as one number: "123:456:7890"
                // becomes 1234567890. NumberStyles.None allows no sign or spaces.
                LastError = ulong.Parse(value.Replace(":", ""), NumberStyles.None);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Last error.");
            }

            return ret;
        }

        private int parseDisplayMessage(byte[] body, int index)
        {
            string value;
            int ret;
            try
            {
                // This field is read last, with a maximum of 25 characters.
                ret = parseVariableAlphaNum(body, index, out value, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Display message.");
            }
            DisplayMessage = value;

            return ret;
        }
        #endregion private parsers
    }
}
