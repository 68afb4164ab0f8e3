using System;
using System.Collections.Generic;

namespace Dratetia.ePay.Messages.Async
{
    /// <summary>
    /// Amount confirmation request with id 070. The terminal asks the register to confirm an amount
    /// within a range.
    /// </summary>
    public class ePayConfirmAmountReq : ePayAsyncMsgBase
    {
        /// <summary>
        /// Unique terminal identifier.
        /// </summary>
        public string TerminalId { get; private set; }

        /// <summary>
        /// Minimum transaction amount.
        /// </summary>
        public int MinAmount { get; private set; }

        /// <summary>
        /// Maximum transaction amount.
        /// </summary>
        public int MaxAmount { get; private set; }

        /// <summary>
        /// Current amount in the flow (for example total amount of a batch)
        /// </summary>
        public int? CurrentAmount { get; private set; }

        /// <summary>
        /// Card type (Visa/MasterCard/...).
        /// </summary>
        public string CardName { get; private set; }

        /// <summary>
        /// Payment card number (masked)
        /// </summary>
        public string PAN { get; private set; }

        /// <summary>
        /// Flag indicating whether card is EMV card (with chip).
        /// </summary>
        public bool IsEmv { get; private set; }

        /// <summary>
        /// Additional data associated with current transaction (custom ECR payload).
        /// </summary>
        public string CustomData { get; private set; }

        /// <summary>
        /// List of additional data associated with current transaction (custom ECR payload).
        /// </summary>
        public List<string> CustomDataList { get; private set; }

        /// <summary>
        /// Defaults to true when the message is too short to carry the flag.
        /// </summary>
        public bool CanAmountChange { get; private set; }
        /// <summary>
        /// Null means the terminal did not send the field, as opposed to sending false.
        /// </summary>
        public bool? IsMultiTid { get; private set; }

        public ePayConfirmAmountReq()
        {
            // Created in the constructor so the list is never null, even before decoding.
            CustomDataList = new List<string>();
            CanAmountChange = true;
        }

        /// <summary>
        /// Fields 1 to 7 are required. A shorter message throws IndexOutOfRangeException, and
        /// non-numeric amounts throw FormatException.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
            // The maximum comes before the minimum in the message.
            MaxAmount = int.Parse(msgParts[2]);
            MinAmount = int.Parse(msgParts[3]);
            CardName = msgParts[4];
            PAN = msgParts[5];
            // Only the exact value "1" counts as true. Anything else, including an empty field, is
            // false.
            IsEmv = msgParts[6] == "1";
            CustomData = msgParts[7];
            // Splits on commas and drops empty entries. For example "a,,b" gives [a, b], and an
            // empty field gives an empty list.
            CustomDataList.AddRange(msgParts[7].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            // Fields 8 to 10 are optional and checked by length, so older terminals that send
            // fewer fields still decode.
            if (msgParts.Length > 8)
                CanAmountChange = msgParts[8] == "1";
            if (msgParts.Length > 9)
                CurrentAmount = int.Parse(msgParts[9]);
            if (msgParts.Length > 10)
                IsMultiTid = (msgParts[10] == "1");
        }

        public override string ToString()
        {
            // The text includes the custom data only when at least one non-empty item was found.
            if (CustomDataList.Count > 0)
                return string.Format("Amount confirm request for card {0} and custom data '{1}'.", CardName, CustomData);

            return string.Format("Amount confirm request for card {0}.", CardName);
        }
    }
}
