/*
 * Read-only ErrorOccurred value of type Errors.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal interface IReceiptModifierError
    {
        Errors ErrorOccurred { get; }
    }
}
