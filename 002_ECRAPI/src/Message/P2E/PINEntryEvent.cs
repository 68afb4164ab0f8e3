using System;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// PIN entry progress on the terminal, two digits.
    /// </summary>
    public class PINEntryEvent : P2EMessage
    {
        public PINEntryStatusField PINEntryStatus { get; private set; }

        public PINEntryEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body)
        {
            ushort value;
            try
            {
                parseInt2(body, 0, out value);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of PIN entry status.");
            }
            if (!Enum.IsDefined(typeof(PINEntryStatusField), value))
            {
                throw new ECRMessageArgumentException("Wrong format of PIN entry status.");
            }
            PINEntryStatus = (PINEntryStatusField)value;
        }
    }
}
