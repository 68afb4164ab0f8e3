namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for rTrConfirm messages.
    /// </summary>
    public sealed class ePayTrConfirmRsp : ePayResponseBase
    {
        /// <summary>
        /// Gets whether the user confirmed the transaction.
        /// </summary>
        public bool Confirmed { get; set; }

        public ePayTrConfirmRsp()
            : base(true, false)
        { }
        
        protected override void DecodeInternal(string[] msgParts)
        {
            // Only the exact string "1" counts as confirmed; anything else, including empty, is
            // false.
            Confirmed = msgParts[2] == "1";
        }
    }
}
