/*
 * Accepts a unit only when its price is above zero; tare and text are not checked.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class UnitValidator : IUnitValidator
    {
        public bool Validate(Unit unit)
        {
            return unit.Price > 0;
        }
    }
}
