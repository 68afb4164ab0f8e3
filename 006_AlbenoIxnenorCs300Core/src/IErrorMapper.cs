/*
 * Declares mapping an error number string to an ErrorType, building a ScaleException for it, and
 * deciding whether to retry.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IErrorMapper
    {
        ErrorType Get(string errorNumber);

        ScaleException CreateException(ErrorType type);

        bool ShouldRetry(ErrorType type);
    }
}
