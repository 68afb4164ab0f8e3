/*
 * Plain data holder: a Gratis flag plus a decimal Start and Step.
 */
namespace Albeno.Pos.Hosts
{
    internal class PromoL1
    {
        public bool Gratis;
        public decimal Start;
        public decimal Step;
    }
}
