namespace Albeno.Pos.LoyaltyWeb
{
    /// <summary>
    /// Till-side bill line sent with a sale; the converter copies every property one to one into
    /// the library's line type.
    /// </summary>
    public class StavkeRacuna
    {
        /// <summary>
        /// IdArtikal (int)
        /// </summary>
        public int IdArtikal { get; set; }

        /// <summary>
        /// Cena (decimal)
        /// </summary>
        public decimal Price{ get; set; }

        /// <summary>
        /// Kolicina ili tezina (decimal)
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        /// Bodovi (decimal)
        /// </summary>
        public decimal Bodovi { get; set; }

        /// <summary>
        /// FlagZaPopustSaKase (bool)
        /// </summary>
        public bool FlagZaPopustSaKase { get; set; }
    }
}
