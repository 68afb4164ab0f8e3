namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Holds the minimum amount per instalment; the default constructor sets it to 0, so any
    /// instalment passes.
    /// </summary>
    class EftConfiguration
    {
        private readonly decimal instalmentMinimalAmount;

        public EftConfiguration()
        {
            this.instalmentMinimalAmount = 0;
        }

        public EftConfiguration(decimal instalmentMinimalAmount)
        {
            this.instalmentMinimalAmount = instalmentMinimalAmount;
        }

        public decimal InstalmentMinimalAmount
        {
            get
            {
                return instalmentMinimalAmount;
            }
        }
    }
}
