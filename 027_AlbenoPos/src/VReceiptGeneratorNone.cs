/*
 * Generator whose Generate does nothing; VReceiptGeneratorFactory returns it whenever generation
 * is not allowed, so callers can call Generate without checks.
 */
using Albeno.Pos.LoyaltyWeb;
namespace Albeno.Pos
{
    internal class VReceiptGeneratorNone : IVReceiptGenerator
    {
        public void Generate(Draft draft, Albeno.Pos.Hosts.Host host)
        {
        }
    }//class VReceiptGeneratorNone
}//namespace Albeno.Pos
