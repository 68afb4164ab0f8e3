namespace ESIR_API
{
    /// <summary>
    /// Stavka kalkulacije
    /// </summary>
    public class TradeItemNameMeasureUnitParse : ITradeItemNameParse
    {
        private string name;
        private string measureUnit;

        /// <summary>
        /// Inicijalizuje novu instancu <see cref="TradeItemNameMeasureUnitParse"/> klase
        /// </summary>
        /// <param name="name">Naziv stavke</param>
        /// <param name="measureUnit">Stavka razmere</param>
        public TradeItemNameMeasureUnitParse(string name, string measureUnit)
        {
            // Line breaks are removed, not replaced by spaces: "Milk\r\n1L" becomes "Milk1L". A
            // null name stays null, because the Replace failure returns the input.
            this.name = ReplaceNewlines(name, string.Empty);
            // A null unit becomes empty, so NameDisplay shows no brackets.
            this.measureUnit = measureUnit ?? string.Empty;
        }

        /// <summary>
        /// Pribavlja prezentabilni zbir stavki
        /// </summary>
        /// <returns>Vraća prezentabilni zbir stavki</returns>
        public string NameDisplay()
        {
            // "Milk" with unit "l" gives "Milk [l]".
            if (string.IsNullOrEmpty(this.measureUnit))
                return this.name;
            else
                return string.Format("{0} [{1}]", this.name, this.measureUnit);
        }

        private string ReplaceNewlines(string input, string replaceWith)
        {
            try
            {
                return input.Replace("\r\n", replaceWith).Replace("\n", replaceWith).Replace("\r", replaceWith);
            }
            catch
            {
                return input;
            }
        }
    }
}
