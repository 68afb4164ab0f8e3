namespace ESIR_API
{
    /// <summary>
    /// Stavka kalkulacije
    /// </summary>
    public class TradeItemNameParse : ITradeItemNameParse
    {
        private string name;

        /// <summary>
        /// Inicijalizuje novu instancu <see cref="TradeItemNameParse"/> klase
        /// </summary>
        /// <param name="name">Naziv stavke</param>
        public TradeItemNameParse(string name)
        {
            // Stored as given. Unlike TradeItemNameMeasureUnitParse, line breaks and null are
            // kept.
            this.name = name;
        }

        /// <summary>
        /// Pribavlja prezentabilni zbir stavki
        /// </summary>
        /// <returns>Vraća prezentabilni zbir stavki</returns>
        public string NameDisplay()
        {
            return this.name;
        }
    }
}
