using System.Collections.Generic;
namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for all solnenor. Contains the raw data from the ePay terminal.
    /// </summary>
    public abstract class ePaySolnenorBaseResponseMsg : ePayResponseBase
    {
        public ePaySolnenorBaseResponseMsg()
            : base(true, false)
        { }
        /// <summary>
        /// Gets the ePay Terminal name.
        /// </summary>
        public string TerminalName { get; internal set; }

        /// <summary>
        /// Gets the card identifier.
        /// </summary>
        public string Cuid { get; internal set; }

        /// <summary>
        /// Gets the balance on the card. For zero balance this value will be 0.
        /// </summary>
        public int Balance { get; internal set; }

        /// <summary>
        /// Gets the remaining SpentAmount (amount not spent) that can still be used this period.
        /// </summary>
        public int EcrData { get; internal set; }

        /// <summary>
        /// Gets the raw log data from the card.
        /// </summary>
        public string RawLog { get; internal set; }

        /// <summary>
        /// Gets the decoded log data from the card.
        /// </summary>
        public List<string> Log { get; internal set; }

        /// <summary>
        /// Gets the transaction infomation (like thin openLog) from the card.
        /// </summary>
        public string CardPayload { get; internal set; }

        /// <summary>
        /// Field 1 is the terminal name and field 2 is skipped; later fields are optional and a
        /// non-numeric balance or ECR value leaves the property at 0.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalName = msgParts[1];
            if (msgParts.Length > 3)
                Cuid = msgParts[3];
            int number;
            if (msgParts.Length > 4 && int.TryParse(msgParts[4], out number))
                Balance = number;
            if (msgParts.Length > 5 && int.TryParse(msgParts[5], out number))
                EcrData = number;
            if (msgParts.Length > 6)
                RawLog = msgParts[6];
            // Log stays null for an absent or empty log; an empty entry between two semicolons is
            // kept because the split uses StringSplitOptions.None.
            if (!string.IsNullOrEmpty(RawLog))
            {
                Log = new List<string>(RawLog.Split(new char[] { ';' }, System.StringSplitOptions.None));
            }

            if (msgParts.Length > 7)
                CardPayload = msgParts[7];
        }
    }
}
