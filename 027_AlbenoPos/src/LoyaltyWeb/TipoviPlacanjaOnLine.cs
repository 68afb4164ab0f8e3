namespace Albeno.Pos.LoyaltyWeb
{
    /// <summary>
    /// Till-side payment line of a sale, copied field by field into the card service library's
    /// payment type by the converter.
    /// </summary>
    public class TipoviPlacanjaOnLine
    {
        /// <summary>
        /// IznosPlacanja (decimal)
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// FormaPlacanja (int)
        /// </summary>
        public int PaymentId { get; set; }

        /// <summary>
        /// KodBaucera (string)
        /// </summary>
        public string VoucherCode { get; set; }

        /// <summary>
        /// ValutaPlacanja (string)
        /// </summary>
        public string CurrencyCode { get; set; }
    }
}
