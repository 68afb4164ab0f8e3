/*
 * Declares a yes-or-no check of whether a Unit is acceptable.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IUnitValidator
    {
        bool Validate(Unit unit);
    }
}
