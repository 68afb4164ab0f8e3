/*
 * A boolean check with no inputs; the implementation holds whatever state decides it.
 */
namespace Albeno.Pos.Devices {
    internal interface IOnLineDepositStatus{
        bool DepositInOK();
    }
}
