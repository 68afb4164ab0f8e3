/*
 * Implicit values 0 to 4; InitialDepositFalse is the default.
 */
namespace Albeno.Pos.Devices {
    public enum OnLineDepositType {
        InitialDepositFalse,
        InitialDepositTrue,
        InitialDepositFinalize,
        ForceDepositFinalize,
        SendDepositWithoutSlip
    }
}
