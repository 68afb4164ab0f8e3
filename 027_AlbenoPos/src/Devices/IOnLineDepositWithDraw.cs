/*
 * Forced withdrawal action that takes no arguments and reports Errors.
 */
namespace Albeno.Pos.Devices {
    internal interface IOnLineDepositWithDraw {
        Errors DepositWithDrawForced();
    }
}
