/*
 * Holds the name given to the constructor and returns it as is, null included, from NameDisplay.
 */
namespace ESIR_API
{
    public class TradeItemNameParse : ITradeItemNameParse
    {
        private string name;
        public TradeItemNameParse(string name)
        {
            this.name = name;
        }

        public string NameDisplay()
        {
            return name;
        }
    }
}
