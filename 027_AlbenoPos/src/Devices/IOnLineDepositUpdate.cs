/*
 * Parameterless validation that returns Errors, the same shape as IOldSessionCheck.
 */
namespace Albeno.Pos.Devices {
    internal interface IOnLineDepositUpdate{
        Errors Validate();
    }
}
