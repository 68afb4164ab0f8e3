/*
 * Declares only SetAline, with the same signature as IPrinterSetupCommands.SetAline, without
 * inheriting that interface.
 */
namespace Albeno.Pos.Devices {
    internal interface IPrinterSetupCommandsAlign58 {
        byte[] SetAline();
    }

}
