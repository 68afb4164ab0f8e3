/*
 * Parameterless reset that reports its outcome as Errors.
 */
namespace Albeno.Pos.Devices {
    internal interface IReceiptCountResetYear {

        Errors ResetCount();
    }
}
