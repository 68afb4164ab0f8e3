/*
 * Quantity check that accepts every count without showing anything.
 */
namespace Albeno.Pos.SCO
{
    internal class QuantityControlerNull : IQuantityControler
    {
        public bool Controler(bool checkCount, string item, decimal count)
        {
            return true;
        }
    }
}
