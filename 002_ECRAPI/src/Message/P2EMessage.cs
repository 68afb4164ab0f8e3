using System;
using System.Globalization;
using System.Linq;
using ECR_API.Exceptions;

namespace ECR_API.Message
{
    /// <summary>
    /// Base of the messages sent by the terminal. The body starts with the same header as an
    /// E2PMessage (terminal 2, source 2, sequence 4 digits); the rest is handed to FillBody.
    /// The parse helpers read one field at an index and return how many bytes it took; a field
    /// that is not mandatory may be empty (next byte a separator, or the end of the body) and
    /// then takes no bytes and reads as null.
    /// </summary>
    public abstract class P2EMessage : ECRMessage
    {
        private const int HeaderSize = 8;

        protected P2EMessage(byte[] body)
        {
            if (body.Length < HeaderSize)
            {
                throw new P2EMessageException("Not enough space for message header");
            }
            try
            {
                ushort value;
                parseInt2(body, 0, out value);
                TerminalId = value;
                parseInt2(body, 2, out value);
                SourceId = value;
                parseInt4(body, 4, out value);
                SequenceNumber = value;
            }
            catch (FormatException)
            {
                throw new P2EMessageException("Wrong format of message header");
            }
            FillBody(body.Skip(HeaderSize).ToArray());
        }

        protected abstract void FillBody(byte[] body);

        #region Parse helpers
        protected int parseFieldSeparator(byte[] body, int index)
        {
            if (index >= body.Length || body[index] != FieldSeparator)
            {
                throw new ECRMessageArgumentException("Field separator expected at " + index + ".");
            }
            return 1;
        }

        /// <summary>
        /// Takes a separator when there is one; at the end of the body it takes nothing.
        /// </summary>
        protected int parseOptionalFieldSeparator(byte[] body, int index)
        {
            return index >= body.Length ? 0 : parseFieldSeparator(body, index);
        }

        protected int parseInt2(byte[] body, int index, out ushort result)
        {
            result = (ushort)parseDigits(body, index, 2);
            return 2;
        }

        protected int parseInt4(byte[] body, int index, out ushort result)
        {
            result = (ushort)parseDigits(body, index, 4);
            return 4;
        }

        protected int parseInt6(byte[] body, int index, out uint result)
        {
            result = (uint)parseDigits(body, index, 6);
            return 6;
        }

        /// <summary>
        /// Fixed-width number of length digits.
        /// </summary>
        protected int parseInt(byte[] body, int index, out uint? result, bool mandatory, int length)
        {
            if (!mandatory && fieldLength(body, index, length) == 0)
            {
                result = null;
                return 0;
            }
            result = (uint)parseDigits(body, index, length);
            return length;
        }

        /// <summary>
        /// Date as ddMMyy; "000000" means no date.
        /// </summary>
        protected int parseDate(byte[] body, int index, out DateTime? result)
        {
            int day = (int)parseDigits(body, index, 2);
            int month = (int)parseDigits(body, index + 2, 2);
            int year = (int)parseDigits(body, index + 4, 2);
            result = day == 0 && month == 0 && year == 0 ? (DateTime?)null : new DateTime(2000 + year, month, day);
            return 6;
        }

        /// <summary>
        /// Time as HHmmss on 1 January of year 1.
        /// </summary>
        protected int parseTime(byte[] body, int index, out DateTime result)
        {
            result = new DateTime(1, 1, 1, (int)parseDigits(body, index, 2), (int)parseDigits(body, index + 2, 2),
                (int)parseDigits(body, index + 4, 2));
            return 6;
        }

        /// <summary>
        /// One character, '1' for true and '0' for false.
        /// </summary>
        protected int parseBoolean(byte[] body, int index, out bool? result, bool mandatory)
        {
            string value;
            int size = parseVariable(body, index, out value, mandatory, 1, c => c == '0' || c == '1');
            result = value == null ? (bool?)null : value == "1";
            return size;
        }

        protected int parseVariableInt(byte[] body, int index, out ulong? result, bool mandatory, int maxLength)
        {
            string value;
            int size = parseVariable(body, index, out value, mandatory, maxLength, c => c >= '0' && c <= '9');
            result = value == null ? (ulong?)null : ulong.Parse(value, NumberStyles.None);
            return size;
        }

        /// <summary>
        /// Letters, digits and spaces.
        /// </summary>
        protected int parseVariableAlphaNum(byte[] body, int index, out string result, bool mandatory, int maxLength)
        {
            return parseVariable(body, index, out result, mandatory, maxLength, c => char.IsLetterOrDigit(c) || c == ' ');
        }

        /// <summary>
        /// Any printable character of the message encoding.
        /// </summary>
        protected int parseVariableAlphaNumExtended(byte[] body, int index, out string result, bool mandatory, int maxLength)
        {
            return parseVariable(body, index, out result, mandatory, maxLength, c => !char.IsControl(c));
        }

        /// <summary>
        /// Exactly length printable characters.
        /// </summary>
        protected int parseAlphaNumExtended(byte[] body, int index, out string result, bool mandatory, int length)
        {
            int size = parseVariableAlphaNumExtended(body, index, out result, mandatory, length);
            if (result != null && size != length)
            {
                throw new FormatException("Field too small");
            }
            return size;
        }

        /// <summary>
        /// Hex digits standing for whole bytes, at most maxLength of them.
        /// </summary>
        protected int parseHex(byte[] body, int index, out string result, bool mandatory, int maxLength)
        {
            int size = parseVariableHex(body, index, out result, mandatory, maxLength);
            if (size % 2 != 0)
            {
                throw new FormatException("Odd number of hex digits");
            }
            return size;
        }

        protected int parseVariableHex(byte[] body, int index, out string result, bool mandatory, int maxLength)
        {
            return parseVariable(body, index, out result, mandatory, maxLength, Uri.IsHexDigit);
        }
        #endregion

        /// <summary>
        /// Reads up to maxLength bytes, stopping at a separator or the end of the body.
        /// </summary>
        private int parseVariable(byte[] body, int index, out string result, bool mandatory, int maxLength,
            Func<char, bool> allowed)
        {
            int size = fieldLength(body, index, maxLength);
            if (size == 0)
            {
                if (mandatory)
                {
                    throw new FormatException("Mandatory field is empty");
                }
                result = null;
                return 0;
            }
            result = MessageEncoding.GetString(body, index, size);
            if (!result.All(allowed))
            {
                throw new FormatException("Invalid character in field");
            }
            return size;
        }

        private int fieldLength(byte[] body, int index, int maxLength)
        {
            int size = 0;
            while (size < maxLength && index + size < body.Length && body[index + size] != FieldSeparator)
            {
                size++;
            }
            return size;
        }

        private ulong parseDigits(byte[] body, int index, int length)
        {
            if (index + length > body.Length)
            {
                throw new FormatException("Not enough space in buffer.");
            }
            return ulong.Parse(MessageEncoding.GetString(body, index, length), NumberStyles.None);
        }
    }
}
