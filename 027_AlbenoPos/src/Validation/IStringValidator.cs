/*
 * Declares the same string-validation contract, returning true or false for one input string.
 */
namespace Albeno.Pos.Validation
{
    interface IStringValidator
    {
        bool Validate(string input);
    }
}
