namespace VR_API.ENUM
{
    /// <summary>
    /// Marks whether a payment line is a single payment type, a recap or the total.
    /// </summary>
    public enum PDFVReceiptPaymentFlag
    {
        PaymentType = 0,
        Recap = 1,        
        Total = 2,
        /// <summary>
        /// Names the till uses: None for a single payment line, Common for a recap, and
        /// PaymentLineAfterItems for the change line that follows the payments.
        /// </summary>
        None = PaymentType,
        Common = Recap,
        PaymentLineAfterItems = 3
    }
}
