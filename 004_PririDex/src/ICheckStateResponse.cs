/*
 * Outcome of a terminal state check: error flag, code, message and a numeric tag.
 */
namespace PririDex
{
    public interface ICheckStateResponse
    {
        bool HasErrorOccured { get; set; }

        int ErrorCode { get; set; }

        string ErrorMessage { get; set; }

        int Tag { get; set; }
    }
}
