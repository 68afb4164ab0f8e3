/*
 * Holds the POS number that ConfigFile fills in and that TerminalManager sends with each request.
 */
namespace PriteRio
{
    public class ReadPosConfiguration : IReadPosConfiguration
    {
        private int posNumber;

        public int PosNumber { get { return posNumber; } set { posNumber = value; } }
    }
}
