namespace VR_API.ENUM
{
    /// <summary>
    /// Marks whether a payment line is a single payment type, a recap or the total.
    /// </summary>
    public enum PDFVReceiptPaymentFlag
    {
        PaymentType = 0,
        Recap = 1,        
        Total = 2
    }
}
